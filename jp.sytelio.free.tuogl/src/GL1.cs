/*
 * Wraps fixed-function OpenGL and GLU calls as static helpers. Each helper converts the int
 * symbolic constants to the unsigned values the native entry points in app take. In place of raw
 * pointers, helpers accept managed arrays, Buffer objects, packed colors or bitmaps. Convenience
 * overloads fill in defaults and forward to the one overload that makes the native call. Arrays
 * given to the vertex and color pointer calls stay pinned in static handles, because GL keeps
 * their address and reads it at draw time, while texture uploads pin only for the duration of the
 * call. TUBufferEx adds element-indexed access and draw helpers on a byte buffer, TUTexture
 * manages one texture name with its size, and every call acts on the GL context current on the
 * calling thread.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Runtime.InteropServices;
using System.Drawing;
using jp.sytelio.free.tuogl.java.nio;
using Buffer = jp.sytelio.free.tuogl.java.nio.Buffer;
namespace jp.sytelio.free.tuogl
{
    public partial class GL1 : GL0
    {
        /// <summary>
        /// The int constant is reinterpreted as uint for the native call; re is the reference value
        /// the alpha test compares each fragment's alpha against.
        /// </summary>
        public static void AlphaFunc(int func, float re) {
            app.glAlphaFunc((uint)func, re);
        }
    
        /// <summary>
        /// Sets the alpha and stencil tests through the four-argument overload, then the stencil
        /// operation. A fragment failing the stencil test or the depth test keeps its stored
        /// stencil value, and zpass decides what happens when both tests pass.
        /// </summary>
        public static void AlphaStencilFunc(int af, float ar, int sf, int sr, int zpass) {
            AlphaStencilFunc(af, ar, sf, sr);
            StencilOp(GL_KEEP, GL_KEEP, zpass);
        }
        
        public static void AlphaStencilFunc(int af, float ar, int sf, int sr) {
            AlphaFunc(af, ar);
            // A mask of -1 becomes 0xFFFFFFFF once StencilFunc casts it to uint, so every stencil
            // bit takes part in the comparison.
            StencilFunc(sf, sr, -1);
        }
        
        public static void BindTexture(int target, uint texture) {
            app.glBindTexture((uint)target, texture);
        }
        
        /// <summary>
        /// The int is reinterpreted as uint, so a negative value turns into a large texture name
        /// rather than raising an error here.
        /// </summary>
        public static void BindTexture(int target, int texture) {
            BindTexture(target, (uint)texture);
        }

        /// <summary>
        /// Binds to GL_TEXTURE_2D, the target all the texture helpers in this file use.
        /// </summary>
        public static void BindTexture(uint texture) {
            BindTexture(GL_TEXTURE_2D, texture);
        }
        
        public static void BlendFunc(int sfactor, int dfactor) {
            app.glBlendFunc((uint)sfactor, (uint)dfactor);
        }
        
        /// <summary>
        /// Uploads from the Buffer's native address; size is a byte count, as glBufferData takes
        /// it, and must not exceed the bytes the Buffer holds.
        /// </summary>
        public static unsafe void BufferData(int target, int size, Buffer data, int usage) {
            BufferData(target, size, data.ptr(), usage);
        }
        
        public static void ClearStencil(int s) {
            app.glClearStencil(s);
        }
        
        public static void Color3(uint argb) {
            // Splits the packed value by byte index: index 2 goes to red, 1 to green and 0 to
            // blue. Byte 3 is not read, and glColor3 sets alpha to full.
            Color3ub(TULib.toByte(argb, 2), TULib.toByte(argb, 1), TULib.toByte(argb, 0));
        }
    
        public static void Color3ub(byte red, byte green, byte blue) {
            app.glColor3ub(red, green, blue);
        }
    
        public static void Color4(int rgb, int a) {
            // Uses the same byte split for the color, but alpha comes from a; the (byte) cast
            // keeps only its low 8 bits, so 256 gives 0 and 511 gives 255.
            Color4ub(TULib.toByte((uint)rgb, 2), TULib.toByte((uint)rgb, 1), TULib.toByte((uint)rgb, 0), (byte)a);
        }
    
        public static void Color4(uint argb) {
            // Byte 3 becomes alpha, so a value whose top byte is zero draws fully transparent once
            // blending or the alpha test is on.
            Color4ub(TULib.toByte(argb, 2), TULib.toByte(argb, 1), TULib.toByte(argb, 0), TULib.toByte(argb, 3));
        }
    
        public static void Color4ABGR(uint abgr) {
            // Reverses the order used by Color4: byte 0 is red, 1 green, 2 blue and 3 alpha.
            Color4ub(TULib.toByte(abgr, 0), TULib.toByte(abgr, 1), TULib.toByte(abgr, 2), TULib.toByte(abgr, 3));
        }

        public static void Color4f(float red, float green, float blue, float alpha) {
            app.glColor4f(red, green, blue, alpha);
        }
        
        /// <summary>
        /// Color4ub
        /// </summary>
        /// <param name="red">Red</param>
        /// <param name="green">Green</param>
        /// <param name="blue">Blue</param>
        /// <param name="alpha">Alpha</param>
        public static void Color4ub(byte red, byte green, byte blue, byte alpha) {
            app.glColor4ub(red, green, blue, alpha);
        }
        
        
        public static void ColorMask(byte b) {
            // One flag drives all four channels: 0 stops writes to every color channel, and any
            // nonzero value allows them all.
            app.glColorMask(b, b, b, b);
        }
        
        /// <summary>
        /// GL keeps this pointer and reads through it at draw time, so the memory behind it must
        /// stay at a fixed address until the array is drawn or replaced.
        /// </summary>
        public static unsafe void ColorPointer(int size, int type, int stride, void* pointer) {
            app.glColorPointer(size, (uint)type, stride, pointer);
        }
        
        public static void ColorPointer<T>(int size, int stride, T[] pointer) {
            // The GL type is derived from the array by getUType, and the call resolves to the
            // generic four-argument overload, which pins the array in s_hColor.
            ColorPointer<T>(size, getUType(pointer), stride, pointer);
        }
        
        public static void ColorPointer<T>(int size, T[] pointer) {
            // A stride of 0 tells GL the color components are tightly packed.
            ColorPointer<T>(size, 0, pointer);
        }
        
        public static unsafe void ColorPointer(int size, int type, int stride, int offset) {
            // With a buffer object bound to GL_ARRAY_BUFFER, GL reads the pointer argument as a
            // byte offset into that buffer, so offset is cast to a pointer and never dereferenced.
            app.glColorPointer(size, (uint)type, stride, (void*)offset);
        }
        
        public static unsafe void ColorPointer(int size, int type, int stride, Buffer pointer) {
            app.glColorPointer(size, (uint)type, stride, pointer.ptr());
        }
        
        public static bool ColorPointer(int size, Buffer pointer) {
            // Returns false before touching GL state when getUType gives GL_NONE for the buffer,
            // so the caller learns the element type was not usable.
            int typ = getUType(pointer);
            if (typ == GL_NONE) {
                return false;
            }
            ColorPointer(size, typ, 0, pointer);
            return true;
        }
        
        /// <summary>
        /// Clear
        /// </summary>
        /// <param name="mask">
        /// Specifies the bitwise OR of masks that indicate the buffers to be 
        /// cleared.
        /// The four masks are GL_COLOR_BUFFER_BIT, GL_DEPTH_BUFFER_BIT, 
        /// GL_ACCUM_BUFFER_BIT, and GL_STENCIL_BUFFER_BIT.
        /// </param>
        public static void Clear(int mask) {
            app.glClear((uint)mask);
        }

        /// <summary>
        /// ClearColor
        /// </summary>
        /// <param name="r">R</param>
        /// <param name="g">G</param>
        /// <param name="b">B</param>
        /// <param name="a">A</param>
        public static void ClearColor(float r, float g, float b, float a) {
            app.glClearColor(r, g, b, a);
        }

        /// <summary>
        /// ClearColor
        /// </summary>
        /// <param name="argb">ARGB</param>
        public static void ClearColor(uint argb) {
            // Scales each byte into the 0 to 1 range glClearColor expects: 255 maps to 1.0, 128 to
            // about 0.502 and 0 to 0.0. Byte index 2 is red, 1 green, 0 blue and 3 alpha.
            ClearColor((float)TULib.toBytei(argb, 2) / 255.0f,
                (float)TULib.toBytei(argb, 1) / 255.0f,
                (float)TULib.toBytei(argb, 0) / 255.0f,
                (float)TULib.toBytei(argb, 3) / 255.0f);
        }
    
        public static void ColorMaterial(int face, int mode) {
            app.glColorMaterial((uint)face, (uint)mode);
        }
        
        public static void CopyTexSubImage2D(int target, int level, int xoffset, int yoffset, int x, int y, int width, int height) {
            app.glCopyTexSubImage2D((uint)target, level, xoffset, yoffset, x, y, width, height);
        }

        /// <summary>
        /// CullFace
        /// </summary>
        /// <param name="mode">
        /// Specifies whether front- or back-facing facets are candidates for 
        /// culling.
        /// Symbolic constants <see cref="jp.sytelio.free.tuogl.GL0.GL_FRONT"/>, 
        /// <see cref="jp.sytelio.free.tuogl.GL0.GL_BACK"/>, and 
        /// <see cref="jp.sytelio.free.tuogl.GL0.GL_FRONT_AND_BACK"/> are 
        /// accepted.
        /// The initial value is <see cref="jp.sytelio.free.tuogl.GL0.GL_BACK"/>.
        /// </param>
        public static void CullFace(int mode) {
            app.glCullFace((uint)mode);
        }
        
        public static void Disable(int[] caps) {
            // Disables each capability in array order; an empty array makes no GL call.
            for (int cnt = 0; cnt < caps.Length; cnt++) {
                Disable(caps[cnt]);
            }
        }
        
        /// <summary>
        /// Disable
        /// </summary>
        /// <param name="cap">
        /// Specifies a symbolic constant indicating a GL capability. 
        /// </param>
        public static void Disable(int cap) {
            app.glDisable((uint)cap);
        }
        
        /// <summary>
        /// DisableClientState
        /// </summary>
        /// <param name="ary">
        /// Specifies the capability to disable.
        /// Symbolic constants 
        /// <see cref="jp.sytelio.free.tuogl.GL0.GL_COLOR_ARRAY"/>,
        /// <see cref="jp.sytelio.free.tuogl.GL0.GL_EDGE_FLAG_ARRAY"/>,
        /// <see cref="jp.sytelio.free.tuogl.GL0.GL_INDEX_ARRAY"/>,
        /// <see cref="jp.sytelio.free.tuogl.GL0.GL_NORMAL_ARRAY"/>,
        /// <see cref="jp.sytelio.free.tuogl.GL0.GL_TEXTURE_COORD_ARRAY"/>, and
        /// <see cref="jp.sytelio.free.tuogl.GL0.GL_VERTEX_ARRAY"/>
        /// are accepted.
        /// </param>
        public static void DisableClientState(int ary) {
            app.glDisableClientState((uint)ary);
        }
        
        public static void DrawArrays<T>(int mode, int first, int count, int size, int stride, T[] pointer) {
            // Sets the vertex array from pointer, which also pins it in s_hVertex, then draws.
            // GL_VERTEX_ARRAY must already be enabled for the draw to read it.
            VertexPointer(size, stride, pointer);
            DrawArrays(mode, first, count);
        }

        public static void DrawArrays<T>(int mode, int size, T[] pointer) {
            // Draws every whole vertex in the array. 12 floats with size 3 give a count of 4, and
            // integer division drops a trailing partial vertex, so 13 floats also give 4.
            DrawArrays(mode, 0, pointer.Length / size, size, 0, pointer);
        }
        
        public static void DrawArrays(int mode, int first, int count) {
            app.glDrawArrays((uint)mode, first, count);
        }

        public static unsafe void DrawElements(int mode, int count, int type, void* indices) {
            app.glDrawElements((uint)mode, count, (uint)type, indices);
        }
        
        public static unsafe void DrawElements(int mode, int count, int type, int offset) {
            // As with the pointer calls, offset is taken as a byte offset into the buffer bound to
            // GL_ELEMENT_ARRAY_BUFFER.
            app.glDrawElements((uint)mode, count, (uint)type, (void*)offset);
        }

        public static unsafe void DrawElements(int mode, int count, int type, Buffer indices) {
            // Without a bound element buffer, the Buffer must hold count indices of the given type
            // at its native address.
            app.glDrawElements((uint)mode, count, (uint)type, indices.ptr());
        }
        
        public static void DrawBuffer(int mode) {
            app.glDrawBuffer((uint)mode);
        }
        
        public static void Enable(int[] cap) {
            // Enables each capability in array order.
            for (int cnt = 0; cnt < cap.Length; cnt++) {
                Enable(cap[cnt]);
            }
        }
        
        /// <summary>
        /// Enable
        /// </summary>
        /// <param name="cap">
        /// Specifies a symbolic constant indicating a GL capability.
        /// </param>
        public static void Enable(int cap) {
            app.glEnable((uint)cap);
        }
        
        /// <summary>
        /// EnableClientState
        /// </summary>
        /// <param name="ary">
        /// Specifies the capability to enable.
        /// Symbolic constants 
        /// <see cref="jp.sytelio.free.tuogl.GL0.GL_COLOR_ARRAY"/>,
        /// <see cref="jp.sytelio.free.tuogl.GL0.GL_EDGE_FLAG_ARRAY"/>,
        /// <see cref="jp.sytelio.free.tuogl.GL0.GL_INDEX_ARRAY"/>,
        /// <see cref="jp.sytelio.free.tuogl.GL0.GL_NORMAL_ARRAY"/>,
        /// <see cref="jp.sytelio.free.tuogl.GL0.GL_TEXTURE_COORD_ARRAY"/>, and
        /// <see cref="jp.sytelio.free.tuogl.GL0.GL_VERTEX_ARRAY"/>
        /// are accepted.
        /// </param>
        public static void EnableClientState(int ary) {
            app.glEnableClientState((uint)ary);
        }
        
        public static void Frustum(double left, double right, double bottom,
            double top, double zNear, double zFar) {

            app.glFrustum(left, right, bottom, top, zNear, zFar);
        }
        
        public static void Frustum(double width, double height, 
            double zNear, double zFar) {

            // Builds a frustum centred on the view axis: width 4 and height 2 become left -2,
            // right 2, bottom -1 and top 1 at the near plane.
            width /= 2;
            height /= 2;
            Frustum(-width, width, -height, height, zNear, zFar);
        }
        
        public static void Flush() {
            app.glFlush();
        }

        public static unsafe void GenTextures(int n, uint* textures) {
            app.glGenTextures(n, textures);
        }
        
        public static unsafe void GenTextures(int n, int* textures) {
            // The int pointer is reinterpreted as uint*, which works because both types are 32
            // bits; GL writes n names through it.
            app.glGenTextures(n, (uint*)textures);
        }
        
        public static double[] GetDoublev(int pname, int size) {
            // Allocates size elements for the result. size must be at least the number of values
            // GL writes for pname, because the native call receives no length.
            return GetDoublev(pname, new double[size]);
        }
        
        public static float[] GetFloatv(int pname, int size) {
            // Follows the same size rule as GetDoublev.
            return GetFloatv(pname, new float[size]);
        }
        
        public static int[] GetIntegerv(int pname, int size) {
            // Follows the same size rule as GetDoublev.
            return GetIntegerv(pname, new int[size]);
        }
        
        public static bool IsEnabled(int cap) {
            // glIsEnabled returns a one-byte GL flag, and any nonzero value counts as enabled.
            return app.glIsEnabled((uint)cap) != 0;
        }
        
        public static unsafe void Lightfv(int light, int pname, float* prms) {
            app.glLightfv((uint)light, (uint)pname, prms);
        }
        
        public static void Lightfv(int light, int pname, uint argb, float intensity) {
            // Converts the packed color and intensity with toFloatArray, then passes the result
            // through the float[] overload, which fixes the array for the call.
            Lightfv(light, pname, toFloatArray(argb, intensity));
        }
        
        /// <summary>
        /// LineWidth
        /// </summary>
        /// <param name="width">Width</param>
        public static void LineWidth(float width) {
            app.glLineWidth(width);
        }

        /// <summary>
        /// LoadIdentity
        /// </summary>
        public static void LoadIdentity() {
            app.glLoadIdentity();
        }

        public static void LookAt(double eyex, double eyey, double eyez, double centerx, 
                double centery, double centerz, double upx, double upy, double upz) {
            // gluLookAt multiplies onto the current matrix, so the modelview matrix is normally
            // selected and reset before this call.
            app.gluLookAt(eyex, eyey, eyez, centerx, centery, centerz, upx, upy, upz);
        }

        /// <summary>
        /// MatrixMode
        /// </summary>
        /// <param name="mode">PROJECTION or MODELVIEW</param>
        public static void MatrixMode(int mode) {
            app.glMatrixMode((uint)mode);
        }

        public static unsafe void MultMatrixd(double* m) {
            app.glMultMatrixd(m);
        }
        
        public static unsafe void MultMatrixf(float* m) {
            app.glMultMatrixf(m);
        }
        
        public static unsafe void NormalPointer(int type, int stride, void* pointer) {
            app.glNormalPointer((uint)type, stride, pointer);
        }
        
        public static unsafe void NormalPointer(int type, int stride, int offset) {
            // offset is a byte offset into the buffer bound to GL_ARRAY_BUFFER.
            app.glNormalPointer((uint)type, stride, (void*)offset);
        }
        
        public static unsafe void NormalPointer(int type, int stride, Buffer pointer) {
            NormalPointer(type, stride, pointer.ptr());
        }
        
        public static void NormalPointer(Buffer pointer) {
            // The element type comes from getType and the stride is 0. Normals always have three
            // components, so glNormalPointer takes no size.
            NormalPointer(getType(pointer), 0, pointer);
        }
        
        /// <summary>
        /// Ortho
        /// </summary>
        /// <param name="left">左端位置</param>
        /// <param name="right">右端</param>
        /// <param name="bottom">底位置</param>
        /// <param name="top">上位置</param>
        /// <param name="zNear">前位置</param>
        /// <param name="zFar">後位置</param>
        public static void Ortho(double left, double right, double bottom, 
            double top, double zNear, double zFar) {

            app.glOrtho(left, right, bottom, top, zNear, zFar);
        }

        /// <summary>
        /// Ortho
        /// </summary>
        /// <param name="width">横の幅</param>
        /// <param name="height">縦の幅</param>
        /// <param name="zNear">前位置</param>
        /// <param name="zFar">後位置</param>
        public static void Ortho(double width, double height, double zNear, 
                double zFar) {
            width /= 2;
            height /= 2;
            // Uses the same halving as Frustum: width 800 and height 600 give a box from -400 to
            // 400 across and -300 to 300 up, centred on the origin.
            Ortho(-width, width, -height, height, zNear, zFar);
        }

        public static void PopMatrix() {
            app.glPopMatrix();
        }

        public static void PushMatrix() {
            app.glPushMatrix();
        }

        /// <summary>
        /// Perspective
        /// </summary>
        /// <param name="fovy">上下視野角</param>
        /// <param name="aspect">比率</param>
        /// <param name="zNear">近いクリップ平面</param>
        /// <param name="zFar">遠いクリップ平面</param>
        public static void Perspective(double fovy, double aspect, 
            double zNear, double zFar) {

            // gluPerspective multiplies onto the current matrix, so the projection matrix is
            // normally selected and reset first, as TUTexture.Viewport(true) does.
            app.gluPerspective(fovy, aspect, zNear, zFar);
        }
        
        public static void ReadBuffer(int mode) {
            app.glReadBuffer((uint)mode);
        }
        
        /// <summary>
        /// Rotatef
        /// </summary>
        /// <param name="angle">(x,y,z)の周りを回転する角度(deg)</param>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        /// <param name="z">Z</param>
        public static void Rotatef(float angle, float x, float y, float z) {
            app.glRotatef(angle, x, y, z);
        }

        public static void Scale(float s) {
            // Scales the same amount on all three axes.
            Scalef(s, s, s);
        }
        
        public static void Scale(double s) {
            Scaled(s, s, s);
        }
        
        /// <summary>
        /// Scaled
        /// </summary>
        /// <param name="x">Xスケール</param>
        /// <param name="y">Yスケール</param>
        /// <param name="z">Zスケール</param>
        public static void Scaled(double x, double y, double z) {
            app.glScaled(x, y, z);
        }

        /// <summary>
        /// Scalef
        /// </summary>
        /// <param name="x">Xスケール</param>
        /// <param name="y">Yスケール</param>
        /// <param name="z">Zスケール</param>
        public static void Scalef(float x, float y, float z) {
            app.glScalef(x, y, z);
        }

        /// <summary>
        /// Scissor
        /// </summary>
        public static void Scissor(int x, int y, int width, int height) {
            app.glScissor(x, y, width, height);
        }
    
        /// <summary>
        /// StencilFunc
        /// </summary>
        /// <param name="func">比較方法</param>
        /// <param name="re">Stencilとの比較に使われる参照値</param>
        /// <param name="mask">参照値とStencil値とのANDを取るマスク</param>
        public static void StencilFunc(int func, int re, int mask) {
            // mask is cast to uint, so -1 selects every stencil bit.
            app.glStencilFunc((uint)func, re, (uint)mask);
        }
        
        /// <summary>
        /// StencilOp
        /// </summary>
        /// <param name="fail">ステンシルテストに失敗した時の動作</param>
        /// <param name="zfail">ステンシルテストには成功したが、デプステストには
        /// 失敗したときの動作</param>
        /// <param name="zpass">ステンシルテストとデプステストの両者に成功した
        /// ときの動作</param>
        public static void StencilOp(int fail, int zfail, int zpass) {
            app.glStencilOp((uint)fail, (uint)zfail, (uint)zpass);
        }
        
        public static unsafe void TexCoordPointer(int size, int type, int stride, void* pointer) {
            app.glTexCoordPointer(size, (uint)type, stride, pointer);
        }
        
        public static unsafe void TexCoordPointer(int size, int type, int stride, int offset) {
            // offset is a byte offset into the buffer bound to GL_ARRAY_BUFFER.
            app.glTexCoordPointer(size, (uint)type, stride, (void*)offset);
        }
        
        public static unsafe void TexCoordPointer(int size, int type, int stride, Buffer pointer) {
            TexCoordPointer(size, type, stride, pointer.ptr());
        }

        public static void TexEnvf(int target, int pname, float prm) {
            app.glTexEnvf((uint)target, (uint)pname, prm);
        }
        
        public static unsafe void TexGendv(int coord, int pname, double* prms) {
            app.glTexGendv((uint)coord, (uint)pname, prms);
        }
        
        public static void TexGendv(int[] coord, int pname, double[][] prms) {
            // Pairs coord[cnt] with prms[cnt], so prms needs at least as many rows as coord has
            // entries. Each row must be long enough for pname and is fixed only for its own call.
            for (int cnt = 0; cnt < coord.Length; cnt++) {
                TexGendv(coord[cnt], pname, prms[cnt]);
            }
        }

        public static void TexGeni(int[] coord, int pname, int param) {
            for (int cnt = 0; cnt < coord.Length; cnt++) {
                // Applies the same pname and param to each coordinate in turn.
                TexGeni(coord[cnt], pname, param);
            }
        }

        public static void TexGeni(int coord, int pname, int param) {
            app.glTexGeni((uint)coord, (uint)pname, param);
        }

        public static unsafe void TexImage2D(int target, int level, int internalformat, int width, int height, int border, int format, int type, IntPtr pixels) {
            app.glTexImage2D((uint)target, level, internalformat, width, height, border, (uint)format, (uint)type, (void*)pixels);
        }

        public static unsafe void TexImage2D(int target, int level, int internalformat, int width, int height, int border, int format, int type, void* pixels) {
            app.glTexImage2D((uint)target, level, internalformat, width, height, border, (uint)format, (uint)type, pixels);
        }

        public static unsafe void TexImage2D(int target, int level, int internalformat, int width, int height, int border, int format, int type, Buffer pixels) {
            // A null Buffer passes a zero pointer, which makes GL allocate the texture storage
            // with undefined contents, for example as a copy or render target.
            if (pixels == null) {
                TexImage2D(target, level, internalformat, width, height, border, format, type, (IntPtr)0);
                return;
            }
            TexImage2D(target, level, internalformat, width, height, border, format, type, pixels.ptr());
        }
        
        /// <summary>
        /// TexImage2D
        /// </summary>
        /// <param name="target">GL_TEXTURE_2D</param>
        /// <param name="level">0</param>
        /// <param name="internalformat">GL_RGBA</param>
        /// <param name="border">0</param>
        public static void TexImage2D(int target, int level, int internalformat, Bitmap bitmap, int border) {
            // Bitmap uploads default to unsigned-byte components.
            TexImage2D(target, level, internalformat, bitmap, GL_UNSIGNED_BYTE, border);
        }

        /// <summary>
        /// TexImage2D
        /// </summary>
        /// <param name="target">GL_TEXTURE_2D</param>
        /// <param name="level">0</param>
        /// <param name="border">0</param>
        public static void TexImage2D(int target, int level, Bitmap bitmap, int border) {
            // Takes the internal format from the bitmap through getInternalFormat.
            TexImage2D(target, level, getInternalFormat(bitmap), bitmap, border);
        }

        /// <summary>
        /// TexImage2D
        /// </summary>
        public static void TexImage2D(Bitmap bitmap) {
            // Uploads the whole bitmap into level 0 of the bound GL_TEXTURE_2D, with no border.
            TexImage2D(GL_TEXTURE_2D, 0, bitmap, 0);
        }

        /// <summary>
        /// TexParameterFilter
        /// </summary>
        /// <param name="param">GL_LINEAR or GL_NEAREST</param>
        public static void TexParameterFilter(int param) {
            // Sets both minification and magnification on the bound 2D texture. GL's default
            // minifying filter uses mipmaps, so a texture with only level 0 cannot be sampled
            // until the min filter is set to GL_NEAREST or GL_LINEAR, as here.
            TexParameterx(GL_TEXTURE_2D, GL_TEXTURE_MIN_FILTER, param);
            TexParameterx(GL_TEXTURE_2D, GL_TEXTURE_MAG_FILTER, param);
        }

        /// <summary>
        /// TexParameterFilter
        /// </summary>
        /// <param name="linear">True:GL_LINEAR,False:GL_NEAREST</param>
        public static void TexParameterFilter(bool linear) {
            // Starts from GL_NEAREST, so false keeps it.
            int filter = GL_NEAREST;
            if (linear) {
                filter = GL_LINEAR;
            }
            TexParameterFilter(filter);
        }

        /// <summary>
        /// TexParameterWrap
        /// </summary>
        /// <param name="param">GL_CLAMP or GL_REPEAT</param>
        public static void TexParameterWrap(int param) {
            // Sets the same wrap mode on both the S and T axes of the bound texture.
            TexParameterx(GL_TEXTURE_2D, GL_TEXTURE_WRAP_S, param);
            TexParameterx(GL_TEXTURE_2D, GL_TEXTURE_WRAP_T, param);
        }
        
        public static void TexParameteri(int target, int[] pname, int[] param) {
            // Pairs pname[cnt] with param[cnt]. param needs at least as many entries as pname, or
            // an IndexOutOfRangeException is thrown partway through, after the earlier pairs have
            // already been applied.
            for (int cnt = 0; cnt < pname.Length; cnt++) {
                TexParameterx(target, pname[cnt], param[cnt]);
            }
        }

        public static void TexParameteri(int target, int pname, int param) {
            app.glTexParameteri((uint)target, (uint)pname, param);
        }
        
        /// <summary>
        /// TexParameterx
        /// </summary>
        /// <param name="target">GL_TEXTURE_2D</param>
        /// <param name="pname">
        /// GL_TEXTURE_MIN_FILTER,GL_TEXTURE_MAG_FILTER,GL_TEXTURE_WRAP_S or GL_TEXTURE_WRAP_T
        /// </param>
        /// <param name="param">
        /// GL_LINEAR,GL_NEAREST etc.
        /// </param>
        public static void TexParameterx(int target, int pname, int param) {
            app.glTexParameteri((uint)target, (uint)pname, param);
        }

        /// <summary>
        /// TexSubImage2D
        /// </summary>
        /// <param name="target">GL_TEXTURE_2D</param>
        /// <param name="level">0</param>
        /// <param name="xoffset">0</param>
        /// <param name="yoffset">0</param>
        /// <param name="format">GL_RGBA</param>
        /// <param name="type">GL_UNSIGNED_BYTE</param>
        /// <param name="pixels">ポイント</param>
        public static unsafe void TexSubImage2D(int target, int level, int xoffset, int yoffset, int width, int height, int format, int type, void* pixels) {
            app.glTexSubImage2D((uint)target, level, xoffset, yoffset, width, height, (uint)format, (uint)type, pixels);
        }
    
        /// <summary>
        /// TexSubImage2D
        /// </summary>
        /// <param name="target">GL_TEXTURE_2D</param>
        /// <param name="level">0</param>
        /// <param name="xoffset">0</param>
        /// <param name="yoffset">0</param>
        /// <param name="pixels">ポイント</param>
        public static void TexSubImage2D<T>(int target, int level, int xoffset, int yoffset, int width, int height, T[] pixels) {
            // Assumes the pixels are in BGRA order, the same order the bitmap uploads use.
            TexSubImage2D<T>(target, level, xoffset, yoffset, width, height, GL_BGRA, pixels);
        }
        
        /// <summary>
        /// TexSubImage2D
        /// </summary>
        public static void TexSubImage2D(int target, int level, int xoffset, int yoffset, Bitmap bitmap) {
            // Replaces a bitmap-sized region starting at the offsets with the bytes from
            // TULib.getPixels. The bytes go through the generic overload, which pins them only for
            // that call.
            TexSubImage2D<byte>(target, level, xoffset, yoffset, bitmap.Width, 
                bitmap.Height, TULib.getPixels(bitmap));
        }
        
        /// <summary>
        /// TexSubImage2D
        /// </summary>
        public static bool TexSubImage2D(int xoffset, int yoffset, Bitmap bitmap) {
            // A null bitmap returns false before any GL call.
            if (bitmap == null) {
                return false;
            }
            TexSubImage2D(GL_TEXTURE_2D, 0, xoffset, yoffset, bitmap);
            return true;
        }
        
        public static void Translated(double x, double y, double z) {
            app.glTranslated(x, y, z);
        }
        
        public static void Translatef(float x, float y, float z) {
            app.glTranslatef(x, y, z);
        }
    
        public static unsafe int UnProject(double winx, double winy,
                double winz, double* modelMatrix, double* projMatrix, int* viewport,
                double* objx, double* objy, double* objz) {

            return app.gluUnProject(
                winx, winy, winz, modelMatrix, projMatrix, viewport, objx, objy, objz);
        }
        
        /// <summary>
        /// UnProject
        /// </summary>
        /// <param name="winx">X</param>
        /// <param name="winy">Y</param>
        /// <param name="obj">変換された横,縦,奥?座標</param>
        public static int UnProject(float winx, float winy, float[] obj) {
            // Reads the depth at the pixel under (winx, winy), with the coordinates truncated to
            // ints, so 10.7 reads column 10. GL counts window y from the bottom row, so
            // coordinates measured from the top need flipping before this call.
            return UnProject(winx, winy,
                    ReadPixelFloat((int)winx, (int)winy, GL_DEPTH_COMPONENT),
                    obj);
        }
        
        /// <summary>
        /// UnProject
        /// </summary>
        /// <param name="winx">X</param>
        /// <param name="winy">Y</param>
        /// <param name="winz">深度バッファ上の値</param>
        public static float[] UnProject(float winx, float winy, float winz) {
            float[] obj = null;
            // The result code from gluUnProject is dropped here; the overload taking obj returns
            // it.
            obj = new float[3];
            UnProject(winx, winy, winz, obj);
            return obj;
        }
            
        /// <summary>
        /// UnProject
        /// </summary>
        /// <param name="winx">X</param>
        /// <param name="winy">Y</param>
        /// <returns>変換された横,縦,奥?座標</returns>
        public static float[] UnProject(float winx, float winy) {
            float[] obj = null;
            // Reads the depth from the depth buffer like the obj overload, and drops the result
            // code in the same way.
            obj = new float[3];
            UnProject(winx, winy, obj);
            return obj;
        }

        /// <summary>
        /// VertexPointer
        /// </summary>
        /// <param name="size">
        /// 点を形作る要素の数 
        /// size が 2 は 頂点 に2次元の座
        /// 標が必要です。3 は 3 次元座標 を必要とします。 
        /// size は、 2 ～ 4 の 数 か、ゼロのどれかです。ゼロは、 配列を 頂点 で
        /// 使わないことを意味します。
        /// </param>
        /// <param name="type">
        /// 型 配列に格納された座標の データ型を指定します。
        /// GL_DOUBLE
        /// GL_FLOAT
        /// GL_INT
        /// GL_SHORT
        /// が許される値です。
        /// </param>
        /// <param name="stride">
        /// 配列を作る 分離したアドレスの要素の間の バイトで、会計のオプションが含
        /// まれていません。 要素が切れ目なく詰まっていると分かると stride はゼロ
        /// を使います。
        /// </param>
        /// <param name="pointer">
        /// vertexs 配列 の一番目の要素の アドレスを指定します。型 は vertexs 配列で
        /// 値を説明します。
        /// </param>
        public static unsafe void VertexPointer(int size, int type, int stride, void* pointer) {
            app.glVertexPointer(size, (uint)type, stride, pointer);
        }
        
        public static void VertexPointer<T>(int size, int stride, T[] pointer) {
            // The GL type comes from TULib.getGLType, and the call lands in the generic overload
            // that pins the array in s_hVertex.
            VertexPointer(size, TULib.getGLType(pointer), stride, pointer);
        }
        
        public static void VertexPointer<T>(int size, T[] pointer) {
            // A stride of 0 means the vertex components are tightly packed.
            VertexPointer(size, 0, pointer);
        }

        /// <summary>
        /// offset is a byte offset into the buffer bound to GL_ARRAY_BUFFER.
        /// </summary>
        public static unsafe void VertexPointer(int size, int type, int stride, int offset) {
            app.glVertexPointer(size, (uint)type, stride, (void*)offset);
        }
        
        public static unsafe void VertexPointer(int size, int type, int stride, Buffer pointer) {
            VertexPointer(size, type, stride, pointer.ptr());
        }

        public static void VertexPointer(int size, Buffer pointer) {
            // size gives the components per vertex, and the type comes from getType with a stride
            // of 0.
            VertexPointer(size, getType(pointer), 0, pointer);
        }

        /// <summary>
        /// Viewport
        /// </summary>
        /// <param name="x">Xの始め</param>
        /// <param name="y">Yの始め</param>
        /// <param name="width">Xの幅</param>
        /// <param name="height">Yの幅</param>
        public static void Viewport(int x, int y, int width, int height) {
            app.glViewport(x, y, width, height);
        }
    
        public static void Viewport(int[] prms) {
            // prms must have at least four entries, read in the order x, y, width, height.
            Viewport(prms[0], prms[1], prms[2], prms[3]);
        }

        /// <summary>
        /// ReadPixels
        /// </summary>
        /// <param name="x">左下 X
        /// 読み込まれる最初のピクセルの x 座標を指定します。 
        /// pixels から読み込まれるデータが、 framebuffer メモリにアクセ
        /// スするのは一切許しません。特定には、値x＋width と y＋height を、
        /// frame buffer の座標限界 (GL_MAX_VIEWPORT_DIMS) より大きくしては
        /// ならないという規制です。値がシステム依存の最大値よりも大きい場
        /// 合には、その結果は定義されていません。
        /// </param>
        /// <param name="y">左下 Y
        /// 読み込まれる最初のピクセルの y 座標を
        /// 指定します。
        /// pixels から読み込まれるデータが、 framebuffer メモリにアクセ
        /// スするのは一切許しません。特定には、値x＋width と y＋height を、
        /// frame buffer の座標限界 (GL_MAX_VIEWPORT_DIMS) より大きくしては
        /// ならないという規制です。値がシステム依存の最大値よりも大きい場
        /// 合には、その結果は定義されていません。
        /// </param>
        /// <param name="width">
        /// ピクセルの幅を x 次元に指定します。 width はピクセルで効果的に左
        /// 下の位置開始する x の相対的な指定です。
        /// pixels から読み込まれるデータが、 framebuffer メモリにアクセ
        /// スするのは一切許しません。特定には、値x＋width と y＋height を、
        /// frame buffer の座標限界 (GL_MAX_VIEWPORT_DIMS) より大きくしては
        /// ならないという規制です。値がシステム依存の最大値よりも大きい場
        /// 合には、その結果は定義されていません。
        /// </param>
        /// <param name="height">
        /// ピクセルの高さを y 次元に指定します。 height はピクセルで効果的に
        /// 左下の位置開始する y の相対的な指定です。
        /// pixels から読み込まれるデータが、 framebuffer メモリにアクセ
        /// スするのは一切許しません。特定には、値x＋width と y＋height を、
        /// frame buffer の座標限界 (GL_MAX_VIEWPORT_DIMS) より大きくしては
        /// ならないという規制です。値がシステム依存の最大値よりも大きい場
        /// 合には、その結果は定義されていません。
        /// </param>
        /// <param name="format">
        /// 読み込むピクセル データの形式を指定します。 
        /// GL_COLOR_INDEX、
        /// GL_STENCIL_INDEX、 
        /// GL_DEPTH_COMPONENT、 
        /// GL_RED、
        /// GL_GREEN、 
        /// GL_BLUE、
        /// GL_ALPHA、 
        /// GL_RGB、
        /// GL_BGR、 
        /// GL_RGBA、
        /// GL_BGRA、 
        /// GL_LUMINANCE、
        /// GL_LUMINANCE_ALPHA が許される値です。
        /// すべての拡張機能も同様に動作 が許されます。
        /// OpenGL 機能 が使われてない と、 （入／出力） の効果的な振る舞いは 
        /// GL_COLOR_INDEX に初期化さ れます。
        /// </param>
        /// <param name="type">
        /// 読み込むピクセル データの型を指定します。 次の値が許されます。
        /// GL_UNSIGNED_BYTE、
        /// GL_BYTE、 
        /// GL_BITMAP、 
        /// GL_UNSIGNED_SHORT、
        /// GL_SHORT、 
        /// GL_UNSIGNED_INT、
        /// GL_INT、 
        /// GL_FLOAT、
        /// GL_UNSIGNED_BYTE_3_3_2、
        /// GL_UNSIGNED_BYTE_2_3_3_REV、  
        /// GL_UNSIGNED_SHORT_5_6_5、 
        /// GL_UNSIGNED_SHORT_5_6_5_REV、 
        /// GL_UNSIGNED_SHORT_4_4_4_4、 
        /// GL_UNSIGNED_SHORT_4_4_4_4_REV、 
        /// GL_UNSIGNED_SHORT_5_5_5_1、 
        /// GL_UNSIGNED_SHORT_1_5_5_5_REV、 
        /// GL_UNSIGNED_INT_8_8_8_8、 
        /// GL_UNSIGNED_INT_8_8_8_8_REV、 
        /// GL_UNSIGNED_INT_10_10_10_2 及び 
        /// GL_UNSIGNED_INT_2_10_10_10_REV。 
        /// 他の拡張機能拡張も動作が許されます。い
        /// くつかの点からピクセルデータが GL サーバに読まれたあと、指定形式と
        /// 型に従って転換されます。いくつかの点は、拡張機能によって異なります。
        /// </param>
        public static unsafe void ReadPixels(int x, int y, 
                int width, int height, int format, 
                int type, void* pixels) {
            // pixels must have room for width × height pixels of the given format and type, so a
            // 2×2 GL_RGBA, GL_UNSIGNED_BYTE read writes 16 bytes.
            app.glReadPixels(x, y, width, height, (uint)format, (uint)type, pixels);
        }

        public static unsafe void BindBuffer(int target, uint buffer) {
            app.glBindBuffer((uint)target, buffer);
        }

        public static unsafe void BindVertexArray(uint array) {
            app.glBindVertexArray(array);
        }

        public static unsafe void BufferData(int target, int size, void* data, int usage) {
            // size is widened to IntPtr because glBufferData takes a pointer-sized byte count.
            app.glBufferData((uint)target, (IntPtr)size, data, (uint)usage);
        }

        public static unsafe void DeleteBuffer(uint buffer) {
            // &buffer is the address of the parameter's own copy, which is all a deletion of one
            // name needs.
            app.glDeleteBuffers(1, &buffer);
        }

        public static unsafe void DeleteTexture(int texture) {
            // Passes the address of the parameter's copy with a count of one.
            DeleteTextures(1, &texture);
        }

        public static unsafe void DeleteVertexArray(uint array) {
            app.glDeleteVertexArrays(1, &array);
        }

        public static unsafe int GenBuffer() {
            // Starts at 0, a value GL never generates as a buffer name. The name returns as int,
            // so a value above int.MaxValue would turn negative.
            uint buffer = 0;
            app.glGenBuffers(1, &buffer);
            return (int)buffer;
        }

        public static unsafe int GenTexture() {
            // Starts at 0, which GL reserves as the default texture and never generates.
            int texture = 0;
            GenTextures(1, &texture);
            return texture;
        }

        public static unsafe double[] GetDoublev(int pname, double[] prms) {
            // fixed pins prms only while GL writes into it, which is enough because glGet copies
            // the values out before returning.
            fixed (double* p = prms) app.glGetDoublev((uint)pname, p);
            return prms;
        }

        public static unsafe float[] GetFloatv(int pname, float[] prms) {
            fixed (float* p = prms) app.glGetFloatv((uint)pname, p);
            return prms;
        }

        public static unsafe int[] GetIntegerv(int pname, int[] prms) {
            fixed (int* p = prms) app.glGetIntegerv((uint)pname, p);
            return prms;
        }

        public static unsafe void Lightfv(int light, int pname, float[] prms) {
            // fixed pins prms for the call only; glLight copies the values before returning.
            fixed (float* p = prms) Lightfv(light, pname, p);
        }

        /// <summary>
        /// Reads the value of one pixel of the given format, for example its depth.
        /// </summary>
        public static unsafe float ReadPixelFloat(int x, int y, int format) {
            // A 1×1 read of type GL_FLOAT has room for a single float. format must therefore give
            // one component per pixel, such as GL_DEPTH_COMPONENT.
            float value = 0;
            ReadPixels(x, y, 1, 1, format, GL_FLOAT, &value);
            return value;
        }

        public static void setClientState(int array, bool enable) {
            // Chooses enable or disable from the flag.
            if (enable) {
                EnableClientState(array);
            } else {
                DisableClientState(array);
            }
        }

        public static unsafe void TexGendv(int coord, int pname, double[] prms) {
            // fixed pins prms only for this call; GL copies the values immediately.
            fixed (double* p = prms) TexGendv(coord, pname, p);
        }

        /// <summary>
        /// Uploads the bitmap's 32-bit pixels, which System.Drawing keeps in B, G, R, A order.
        /// </summary>
        public static unsafe void TexImage2D(int target, int level, int internalformat, Bitmap bitmap, int type, int border) {
            // fixed pins the pixel array only for the upload, since glTexImage2D copies the pixels
            // before returning.
            fixed (byte* p = TULib.getPixels(bitmap)) {
                TexImage2D(target, level, internalformat, bitmap.Width, bitmap.Height, border, GL_BGRA, type, p);
            }
        }

        public static unsafe void TexSubImage2D<T>(int target, int level, int xoffset, int yoffset, int width, int height, int format, T[] pixels) {
            // The handle is freed in finally, so the array is unpinned even if the call throws.
            // Pinning for the call alone is enough because GL copies the pixels before returning.
            GCHandle h = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try {
                TexSubImage2D(target, level, xoffset, yoffset, width, height, format, getUType(pixels), (void*)h.AddrOfPinnedObject());
            } finally {
                h.Free();
            }
        }

        /// <summary>
        /// Maps window coordinates back to object coordinates with the current modelview,
        /// projection and viewport; returns 0 when the matrices cannot be inverted.
        /// </summary>
        public static unsafe int UnProject(float winx, float winy, float winz, float[] obj) {
            // Reads the matrices and viewport as they stand now, so the result matches earlier
            // drawing only if they have not changed since that drawing.
            double[] mv = GetDoublev(_MODELVIEW_MATRIX, 16);
            double[] pr = GetDoublev(GL_PROJECTION_MATRIX, 16);
            int[] vp = GetIntegerv(_VIEWPORT, 4);
            double x, y, z;
            int result;
            // x, y and z are stack locals with fixed addresses, so only the managed arrays need
            // fixed.
            fixed (double* m = mv, p = pr) fixed (int* v = vp) {
                result = UnProject(winx, winy, winz, m, p, v, &x, &y, &z);
            }
            // obj needs at least three elements, and the doubles are narrowed to float.
            obj[0] = (float)x;
            obj[1] = (float)y;
            obj[2] = (float)z;
            return result;
        }

        /// <summary>
        /// Client arrays handed to GL stay pinned until the next array of the same kind replaces
        /// them, since GL reads them only when drawing.
        /// </summary>
        private static GCHandle s_hVertex, s_hColor;

        /// <summary>
        /// If the handle already pins the same array, its address is returned without pinning
        /// again. Otherwise the previous array is released and the new one pinned. Each handle
        /// holds one array, so setting vertex array A and then B leaves only B pinned.
        /// </summary>
        private static unsafe void* pin(ref GCHandle h, Array ary) {
            if (h.IsAllocated) {
                if (h.Target == ary) {
                    return (void*)h.AddrOfPinnedObject();
                }
                h.Free();
            }
            // A pinned GCHandle cannot be made for arrays whose elements hold references, so T
            // must be a plain value type.
            h = GCHandle.Alloc(ary, GCHandleType.Pinned);
            return (void*)h.AddrOfPinnedObject();
        }

        public static unsafe void ColorPointer<T>(int size, int type, int stride, T[] pointer) {
            // Uses its own handle, s_hColor, so a color array and a vertex array can both stay
            // pinned for the same draw.
            ColorPointer(size, type, stride, pin(ref s_hColor, pointer));
        }

        public static unsafe void VertexPointer<T>(int size, int type, int stride, T[] pointer) {
            // Uses s_hVertex, so pinning a new vertex array releases only the previous vertex
            // array.
            VertexPointer(size, type, stride, pin(ref s_hVertex, pointer));
        }
    }

    public class GL2 : GL1
    {
    }


    /// <summary>
    /// A byte buffer whose Idx methods count in elements of GLType instead of bytes, and whose GL
    /// fields describe how the pointer and draw calls use the data.
    /// </summary>
    public class TUBufferEx : TUBuffer
    {
        /// <summary>
        /// Primitive mode used by DrawArrays, DrawElements and draw; it stays 0 until it is set.
        /// </summary>
        public int GLMode;
        /// <summary>
        /// Byte distance between records, as passed to the pointer calls. 0 means tightly packed,
        /// but the Stride methods divide by this value and need it nonzero.
        /// </summary>
        public int GLStride = 0;
        /// <summary>
        /// Components per record, for example 3 for x, y, z; count() divides the element count by
        /// it.
        /// </summary>
        public int GLSize = 1;
        /// <summary>
        /// Element type read by sizeType() and toFloat, so changing it reinterprets bytes already
        /// stored.
        /// </summary>
        public int GLType = GL0.GL_UNSIGNED_BYTE;
        
        public TUBufferEx(Array src, int type) : base(src) {GLType = type;}
        /// <summary>
        /// length counts elements and is turned into bytes with the size of the given type.
        /// </summary>
        public TUBufferEx(int length, int type) : base(length * GL0.sizeType(type)) {GLType = type;}
        public TUBufferEx(Array src) : base(src) {GLType = GL0.getType(src);}
        /// <summary>
        /// length is passed on unchanged, and GLType keeps its GL_UNSIGNED_BYTE default.
        /// </summary>
        public TUBufferEx(int length) : base(length){}
        
        /// <summary>
        /// Texture coordinates drawn with this buffer's vertices; null draws none.
        /// </summary>
        public TUBufferEx TexCoord;

        public TUBufferEx setTexCoordPointer(TUBufferEx tube) {
            // Returns this, so the call can be chained before draw().
            TexCoord = tube;
            return this;
        }

        /// <summary>
        /// The rectangle of TUPrimitive.createRect3Dy as a 4-vertex triangle strip.
        /// </summary>
        public static TUBufferEx createRect3Dy(float x, float y, float z, float sx, float sz) {
            return toStrip(TUPrimitive.createRect3Dy(x, y, z, sx, sz).Vertex);
        }

        public static TUBufferEx createRect3Dz(float x, float y, float z, float sx, float sy) {
            // Works like createRect3Dy, but is built from TUPrimitive.createRect3Dz.
            return toStrip(TUPrimitive.createRect3Dz(x, y, z, sx, sy).Vertex);
        }

        private static TUBufferEx toStrip(TUBufferEx tube) {
            // Limits the buffer to four records; with GLSize 3 that is 12 elements.
            tube.limitIdx(4 * tube.GLSize);
            tube.GLMode = GL0.GL_TRIANGLE_STRIP;
            return tube;
        }

        /// <summary>
        /// Draws the vertices in GLMode with TexCoord when set, enabling the client arrays it
        /// needs and restoring them afterwards.
        /// </summary>
        public TUBufferEx draw() {
            // Records which client arrays this call turns on, so that only those are turned off
            // afterwards and the caller's state is left as found.
            bool outTex = false, outVertex = false;
            if (TexCoord != null) {
                // glIsEnabled accepts client array names, so it reports the same state that
                // EnableClientState sets.
                if (!GL1.IsEnabled(GL0.GL_TEXTURE_COORD_ARRAY)) {
                    outTex = true;
                    GL1.EnableClientState(GL0.GL_TEXTURE_COORD_ARRAY);
                }
                // The texture coordinate pointer uses TexCoord's own GLSize, GLType and GLStride,
                // not this buffer's.
                TexCoord.TexCoordPointer();
            }
            if (!GL1.IsEnabled(GL0.GL_VERTEX_ARRAY)) {
                outVertex = true;
                GL1.EnableClientState(GL0.GL_VERTEX_ARRAY);
            }
            VertexPointer();
            // Draws count() vertices in GLMode, starting from vertex 0.
            DrawArrays();
            // Only the arrays this call enabled are disabled, in reverse order.
            if (outVertex) GL1.DisableClientState(GL0.GL_VERTEX_ARRAY);
            if (outTex) GL1.DisableClientState(GL0.GL_TEXTURE_COORD_ARRAY);
            return this;
        }

        public TUBufferEx capacityIdx(int newIdx) {
            // With a 4-byte element type, capacityIdx(10) asks for 40 bytes.
            capacity(newIdx * sizeType());
            return this;
        }
        
        public int capacityIdx() {
            // Integer division drops any partial element.
            return capacity() / sizeType();
        }

        public int capacityStride() {
            // Requires a nonzero GLStride.
            return capacity() / GLStride;
        }

        public TUBufferEx ColorPointer(int size, int type, int offset) {
            // offset is a byte offset into the bound array buffer.
            GL1.ColorPointer(size, type, GLStride, offset);
            return this;
        }
        
        public TUBufferEx ColorPointer(int size, int type) {
            GL1.ColorPointer(size, type, GLStride, (Buffer)Buf);
            return this;
        }
        
        public TUBufferEx ColorPointer() {
            GL1.ColorPointer(GLSize, GLType, GLStride, (Buffer)Buf);
            return this;
        }
        
        public int count() {
            // 12 float elements with GLSize 3 give 4 records, which is the vertex count DrawArrays
            // uses.
            return lengthIdx() / GLSize;
        }
        
        public int lengthIdx() {
            return length() / sizeType();
        }

        public int lengthStride() {
            return length() / GLStride;
        }

        /// <summary>
        /// Converts len consecutive elements, starting at element idx, to float through toFloat, so
        /// every type toFloat handles reads back the same way.
        /// </summary>
        public float[] createArrayf(int idx, int len) {
            float[] pp = null;
            pp = new float[len];
            for (int cnt = 0; cnt < len; cnt++) {
                pp[cnt] = toFloat(idx++);
            }
            return pp;
        }

        public TUBufferEx DrawArrays() {
            GL1.DrawArrays(GLMode, 0, count());
            return this;
        }
        
        public TUBufferEx DrawElements() {
            // Uses every element as an index and GLType as the index type; GL accepts unsigned
            // byte, unsigned short and unsigned int index types here.
            GL1.DrawElements(GLMode, lengthIdx(), GLType, (Buffer)Buf);
            return this;
        }

        public TUBufferEx limitIdx(int newIdx) {
            // limitIdx(n) sets the limit to the byte size of n elements.
            limit(newIdx * sizeType());
            return this;
        }
        
        public int limitIdx() {
            return limit() / sizeType();
        }
        
        public int limitStride() {
            return limit() / GLStride;
        }
        
        public TUBufferEx NormalPointer(int type, int offset) {
            GL1.NormalPointer(type, GLStride, offset);
            return this;
        }
        
        public TUBufferEx NormalPointer(int type) {
            GL1.NormalPointer(type, GLStride, (Buffer)Buf);
            return this;
        }
        
        public TUBufferEx NormalPointer() {
            GL1.NormalPointer(GLType, GLStride, (Buffer)Buf);
            return this;
        }

        public TUBufferEx positionIdx(int newIdx) {
            position(newIdx * sizeType());
            return this;
        }
        
        public int positionIdx() {
            return position() / sizeType();
        }

        public int positionStride() {
            return position() / GLStride;
        }

        public TUBufferEx putRecord(TUBufferEx src) {
            // Hands put src together with the byte size of one src record; GLSize 3 of 4-byte
            // floats gives 12.
            put(src, src.record());
            return this;
        }
        
        public int record() {
            return GLSize * sizeType();
        }
        
        public TUBufferEx set(int idx, byte val) {
            // idx is scaled by this buffer's element size, not by the width of the value, so on a
            // GL_FLOAT buffer set(2, (byte)7) writes one byte at byte offset 8.
            putByte(idx * sizeType(), (sbyte)val);
            return this;
        }
        
        public TUBufferEx set(byte val) {
            // Without idx, the position-relative put is used.
            putByte((sbyte)val);
            return this;
        }

        public TUBufferEx set(int idx, ushort val) {
            putUShort(idx * sizeType(), val);
            return this;
        }

        public TUBufferEx set(int idx, short val) {
            putShort(idx * sizeType(), val);
            return this;
        }
        
        public TUBufferEx set(int idx, int val) {
            putInt(idx * sizeType(), val);
            return this;
        }
        
        public TUBufferEx set(int idx, float val) {
            putFloat(idx * sizeType(), val);
            return this;
        }
        
        public TUBufferEx set(int idx, double val) {
            putDouble(idx * sizeType(), val);
            return this;
        }
        
        public TUBufferEx set(int idx, sbyte val) {
            putByte(idx * sizeType(), val);
            return this;
        }
        
        public TUBufferEx set(ushort val) {
            putUShort(val);
            return this;
        }

        public TUBufferEx set(short val) {
            putShort(val);
            return this;
        }
        
        public TUBufferEx set(int val) {
            putInt(val);
            return this;
        }
        
        public TUBufferEx set(float val) {
            putFloat(val);
            return this;
        }
        
        public TUBufferEx set(double val) {
            putDouble(val);
            return this;
        }
        
        public TUBufferEx set(sbyte val) {
            putByte(val);
            return this;
        }

        /// <summary>
        /// Converts a float to GLType before storing it at element idx, truncating fractions toward
        /// zero. Types not listed, such as GL_UNSIGNED_INT, store nothing.
        /// </summary>
        public TUBufferEx setCast(int idx, float val) {
            if (GLType == GL0.GL_BYTE) {
                return set(idx, (sbyte)val);
            } else if (GLType == GL0.GL_FLOAT) {
                return set(idx, val);
            } else if (GLType == GL0.GL_INT) {
                return set(idx, (int)val);
            } else if (GLType == GL0.GL_SHORT) {
                return set(idx, (short)val);
            } else if (GLType == GL0.GL_UNSIGNED_BYTE) {
                // Going through int keeps the unsigned bit pattern: 200f becomes int 200 and then
                // sbyte -56, whose byte 0xC8 reads back as 200 unsigned.
                return set(idx, (sbyte)(int)val);
            } else if (GLType == GL0.GL_UNSIGNED_SHORT) {
                // Keeps only the low 16 bits, so 70000f becomes 70000 & 0xFFFF = 4464.
                return set(idx, (ushort)((uint)val & 0xFFFF));
            } else if (GLType == GL0.GL_DOUBLE) {
                return set(idx, (double)val);
            }
            return this;
        }
        
        public int sizeType() {
            return GL0.sizeType(GLType);
        }
        
        public TUBufferEx TexCoordPointer(int size, int type, int offset) {
            GL1.TexCoordPointer(size, type, GLStride, offset);
            return this;
        }
        
        public TUBufferEx TexCoordPointer(int size, int type) {
            GL1.TexCoordPointer(size, type, GLStride, (Buffer)Buf);
            return this;
        }
        
        public TUBufferEx TexCoordPointer() {
            GL1.TexCoordPointer(GLSize, GLType, GLStride, (Buffer)Buf);
            return this;
        }

        /// <summary>
        /// Reads element idx according to GLType, scaling idx by the element width itself (1, 2, 4
        /// or 8 bytes). Types not listed read as 0.
        /// </summary>
        public float toFloat(int idx) {
            if (GLType == GL0.GL_BYTE) {
                return this.getByte(idx);
            } else if (GLType == GL0.GL_SHORT) {
                return this.getShort(idx * 2);
            } else if (GLType == GL0.GL_INT) {
                return (float)this.getInt(idx * 4);
            } else if (GLType == GL0.GL_FLOAT) {
                return this.getFloat(idx * 4);
            } else if (GLType == GL0.GL_UNSIGNED_SHORT) {
                return this.getUShort(idx * 2);
            } else if (GLType == GL0.GL_UNSIGNED_BYTE) {
                return this.getUByte(idx);
            } else if (GLType == GL0.GL_UNSIGNED_INT) {
                return (float)this.getUInt(idx * 4);
            } else if (GLType == GL0.GL_DOUBLE) {
                return (float)this.getDouble(idx * 8);
            }
            return 0;
        }
        
        public TUBufferEx VertexPointer(int size, int type, int offset) {
            GL1.VertexPointer(size, type, GLStride, offset);
            return this;
        }
        
        public TUBufferEx VertexPointer(int size, int type) {
            GL1.VertexPointer(size, type, GLStride, (Buffer)Buf);
            return this;
        }
        
        public TUBufferEx VertexPointer() {
            GL1.VertexPointer(GLSize, GLType, GLStride, (Buffer)Buf);
            return this;
        }
    }


    /// <summary>
    /// Owns one GL texture name and its size. An ID of 0 means no name has been generated yet,
    /// since GL never generates 0.
    /// </summary>
    public class TUTexture
    {
        /// <summary>
        /// A static table shared by every instance, keyed by string and queried through
        /// containsKey.
        /// </summary>
        public static Dictionary<String, TUTexture> s_hash = new Dictionary<String, TUTexture>();
        
        public int ID;
        public int Height;
        public int Width;
        
        public TUTexture(Bitmap bmp, bool linear) {
            init(bmp, linear);
        }
        
        public TUTexture(Bitmap bmp) {
            init(bmp, true);
        }
        
        /// <summary>
        /// Creates a depth texture of the given size whose storage is allocated but holds no data,
        /// and leaves it bound.
        /// </summary>
        public TUTexture(int width, int height, bool linear) {
            Width = width;
            Height = height;
            bind();
            TexImage2D();
            GL1.TexParameterFilter(linear);
        }

        public void init(Bitmap bmp, bool linear) {
            Height = bmp.Height;
            Width = bmp.Width;
            // bind comes first so that the upload and the filter apply to this texture; the filter
            // call makes the level-0-only texture usable for sampling.
            bind();
            GL1.TexImage2D(bmp);
            GL1.TexParameterFilter(linear);
        }
        
        public void bind() {
            // A name is generated only once; later calls only bind it.
            if (ID == 0) {
                ID = (int)GL1.GenTexture();
            }
            GL1.BindTexture(GL0.GL_TEXTURE_2D, (uint)ID);
        }
        
        /// <summary>
        /// CopyTexSubImage2D
        /// </summary>
        public void CopyTexSubImage2D()
        {
            // Copies a Width×Height block from the lower-left of the read buffer into whichever
            // texture is bound, so bind() must come first for the copy to reach this one.
            GL1.CopyTexSubImage2D(GL0.GL_TEXTURE_2D, 0, 0, 0, 
                0, 0, Width, Height);
        }

        public static bool containsKey(string fname) {
            return s_hash.ContainsKey(fname);
        }

        public void DeleteTexture()
        {
            GL1.DeleteTexture(ID);
            // Resetting ID to 0 makes the next bind generate a fresh name.
            ID = 0;
        }
    
        public bool isSize(int width, int height) {
            return width == Width && height == Height ? true : false;
        }

        public void Perspective(double fovy, double zNear, double zFar, bool bMV) {
            // With bMV the modelview matrix is selected and reset to identity, and the perspective
            // is then multiplied onto that current matrix.
            if (bMV) {
                GL1.MatrixMode(GL0.GL_MODELVIEW);
                GL1.LoadIdentity();
            }
            Perspective(fovy, zNear, zFar);
        }

        public void Perspective(double fovy, double zNear, double zFar) {
            // The aspect comes from the texture size: 512×256 gives 2.0, and a Height of 0 gives
            // infinity.
            GL1.Perspective(fovy, (double)Width / Height, zNear, zFar);
        }
    
        public bool resize(int width, int height) {
            // The size is updated first. An existing name is deleted and replaced by a freshly
            // bound one with no storage, so an upload such as TexImage2D() has to follow before
            // the texture is used.
            Width = width;
            Height = height;
            if (ID != 0) {
                DeleteTexture();
                bind();
            }
            return true;
        }

        public unsafe void TexImage2D() {
            // Allocates Width×Height depth storage at level 0 of the bound texture; the zero
            // pointer means no data is uploaded.
            GL1.TexImage2D(GL0.GL_TEXTURE_2D, 0, GL0.GL_DEPTH_COMPONENT, Width, Height, 0,
                GL0.GL_DEPTH_COMPONENT, GL0.GL_UNSIGNED_BYTE, (void*)0);
        }
        
        public TUTexture Viewport(bool bProj) {
            // The viewport covers the whole texture. With bProj the projection matrix is also
            // selected and reset, and it stays the current matrix mode afterwards.
            GL1.Viewport(0, 0, Width, Height);
            if (bProj) {
                GL1.MatrixMode(GL0.GL_PROJECTION);
                GL1.LoadIdentity();
            }
            return this;
        }
    }
}
