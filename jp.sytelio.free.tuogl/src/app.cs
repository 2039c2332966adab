/*
 * Declares the native OpenGL and GLU entry points that GL1 calls. Core functions are imported
 * directly from opengl32.dll and glu32.dll. Buffer-object and vertex-array functions, which
 * opengl32.dll does not export, are looked up by name through wglGetProcAddress and cached as
 * delegates on first use. The cached delegates are shared by all callers and never refreshed, so
 * the first call of each needs a current GL context that provides the function.
 */
using System.Runtime.InteropServices;
using System.Security;
using jp.sytelio.free.tuogl.java.nio;
namespace jp.sytelio.free.tuogl
{
    /// <summary>
    /// Skips the unmanaged-code permission stack walk on each call into these functions, which
    /// lowers the per-call cost of frequent GL calls.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe class app
    {
        private const string GL = "opengl32.dll";
        private const string GLU = "glu32.dll";

        [DllImport(GL)] public static extern void glAlphaFunc(uint func, float re);
        [DllImport(GL)] public static extern void glBindTexture(uint target, uint texture);
        [DllImport(GL)] public static extern void glBlendFunc(uint sfactor, uint dfactor);
        [DllImport(GL)] public static extern void glClearStencil(int s);
        [DllImport(GL)] public static extern void glColor3ub(byte red, byte green, byte blue);
        [DllImport(GL)] public static extern void glColor4f(float red, float green, float blue, float alpha);
        [DllImport(GL)] public static extern void glColor4ub(byte red, byte green, byte blue, byte alpha);
        [DllImport(GL)] public static extern void glColorMask(byte red, byte green, byte blue, byte alpha);
        [DllImport(GL)] public static extern void glColorPointer(int size, uint type, int stride, void* pointer);
        [DllImport(GL)] public static extern void glClear(uint mask);
        [DllImport(GL)] public static extern void glClearColor(float red, float green, float blue, float alpha);
        [DllImport(GL)] public static extern void glColorMaterial(uint face, uint mode);
        [DllImport(GL)] public static extern void glCopyTexSubImage2D(uint target, int level, int xoffset, int yoffset, int x, int y, int width, int height);
        [DllImport(GL)] public static extern void glCullFace(uint mode);
        [DllImport(GL)] public static extern void glDisable(uint cap);
        [DllImport(GL)] public static extern void glDisableClientState(uint array);
        [DllImport(GL)] public static extern void glDrawArrays(uint mode, int first, int count);
        [DllImport(GL)] public static extern void glDrawElements(uint mode, int count, uint type, void* indices);
        [DllImport(GL)] public static extern void glDrawBuffer(uint mode);
        [DllImport(GL)] public static extern void glEnable(uint cap);
        [DllImport(GL)] public static extern void glEnableClientState(uint array);
        [DllImport(GL)] public static extern void glFrustum(double left, double right, double bottom, double top, double zNear, double zFar);
        [DllImport(GL)] public static extern void glFlush();
        [DllImport(GL)] public static extern void glGenTextures(int n, uint* textures);
        [DllImport(GL)] public static extern void glGetDoublev(uint pname, double* prms);
        [DllImport(GL)] public static extern void glGetFloatv(uint pname, float* prms);
        [DllImport(GL)] public static extern void glGetIntegerv(uint pname, int* prms);
        /// <summary>
        /// GLboolean is one byte, so the return type is byte; GL1.IsEnabled treats any nonzero
        /// value as true.
        /// </summary>
        [DllImport(GL)] public static extern byte glIsEnabled(uint cap);
        [DllImport(GL)] public static extern void glLightfv(uint light, uint pname, float* prms);
        [DllImport(GL)] public static extern void glLineWidth(float width);
        [DllImport(GL)] public static extern void glLoadIdentity();
        [DllImport(GL)] public static extern void glMatrixMode(uint mode);
        [DllImport(GL)] public static extern void glMultMatrixd(double* m);
        [DllImport(GL)] public static extern void glMultMatrixf(float* m);
        [DllImport(GL)] public static extern void glNormalPointer(uint type, int stride, void* pointer);
        [DllImport(GL)] public static extern void glOrtho(double left, double right, double bottom, double top, double zNear, double zFar);
        [DllImport(GL)] public static extern void glPopMatrix();
        [DllImport(GL)] public static extern void glPushMatrix();
        [DllImport(GL)] public static extern void glReadBuffer(uint mode);
        [DllImport(GL)] public static extern void glRotatef(float angle, float x, float y, float z);
        [DllImport(GL)] public static extern void glScaled(double x, double y, double z);
        [DllImport(GL)] public static extern void glScalef(float x, float y, float z);
        [DllImport(GL)] public static extern void glScissor(int x, int y, int width, int height);
        [DllImport(GL)] public static extern void glStencilFunc(uint func, int re, uint mask);
        [DllImport(GL)] public static extern void glStencilOp(uint fail, uint zfail, uint zpass);
        [DllImport(GL)] public static extern void glTexCoordPointer(int size, uint type, int stride, void* pointer);
        [DllImport(GL)] public static extern void glTexEnvf(uint target, uint pname, float prm);
        [DllImport(GL)] public static extern void glTexGendv(uint coord, uint pname, double* prms);
        [DllImport(GL)] public static extern void glTexGeni(uint coord, uint pname, int param);
        [DllImport(GL)] public static extern void glTexImage2D(uint target, int level, int internalformat, int width, int height, int border, uint format, uint type, void* pixels);
        [DllImport(GL)] public static extern void glTexParameteri(uint target, uint pname, int param);
        [DllImport(GL)] public static extern void glTexSubImage2D(uint target, int level, int xoffset, int yoffset, int width, int height, uint format, uint type, void* pixels);
        [DllImport(GL)] public static extern void glTranslated(double x, double y, double z);
        [DllImport(GL)] public static extern void glTranslatef(float x, float y, float z);
        [DllImport(GL)] public static extern void glVertexPointer(int size, uint type, int stride, void* pointer);
        [DllImport(GL)] public static extern void glViewport(int x, int y, int width, int height);
        [DllImport(GL)] public static extern void glReadPixels(int x, int y, int width, int height, uint format, uint type, void* pixels);

        /// <summary>
        /// Returns the address of a function for the context current on this thread; name must
        /// match the GL function name exactly.
        /// </summary>
        [DllImport(GL)] public static extern System.IntPtr wglGetProcAddress(string name);

        /// <summary>
        /// Each delegate must match its native prototype argument for argument, since calls are
        /// marshalled with these types. The size parameter is IntPtr to match the pointer-sized
        /// GLsizeiptr.
        /// </summary>
        public delegate void PFNGLGENBUFFERSPROC(int n, uint* buffers);
        public delegate void PFNGLBINDBUFFERPROC(uint target, uint buffer);
        public delegate void PFNGLBUFFERDATAPROC(uint target, System.IntPtr size, void* data, uint usage);
        public delegate void PFNGLDELETEBUFFERSPROC(int n, uint* buffers);
        public delegate void PFNGLBINDVERTEXARRAYPROC(uint array);
        public delegate void PFNGLDELETEVERTEXARRAYSPROC(int n, uint* arrays);

        /// <summary>
        /// Looked up once a context is current, on first use.
        /// </summary>
        public static T getProc<T>(ref T proc, string name) where T : class
        {
            // The lookup runs only while the field is null; after that the same delegate is
            // returned, even if a different context is current.
            if (proc == null)
            {
                // The delegate is created as typeof(T), so the cast to T matches it.
                proc = Marshal.GetDelegateForFunctionPointer(wglGetProcAddress(name), typeof(T)) as T;
            }
            return proc;
        }
        /// <summary>
        /// One cache field per function, filled through the ref parameter of getProc.
        /// </summary>
        private static PFNGLGENBUFFERSPROC s_genBuffers;
        private static PFNGLBINDBUFFERPROC s_bindBuffer;
        private static PFNGLBUFFERDATAPROC s_bufferData;
        private static PFNGLDELETEBUFFERSPROC s_deleteBuffers;
        private static PFNGLBINDVERTEXARRAYPROC s_bindVertexArray;
        private static PFNGLDELETEVERTEXARRAYSPROC s_deleteVertexArrays;
        /// <summary>
        /// Each wrapper fetches or reuses its delegate and calls it straight away with the same
        /// arguments.
        /// </summary>
        public static void glGenBuffers(int n, uint* buffers) { getProc(ref s_genBuffers, "glGenBuffers")(n, buffers); }
        public static void glBindBuffer(uint target, uint buffer) { getProc(ref s_bindBuffer, "glBindBuffer")(target, buffer); }
        public static void glBufferData(uint target, System.IntPtr size, void* data, uint usage) { getProc(ref s_bufferData, "glBufferData")(target, size, data, usage); }
        public static void glDeleteBuffers(int n, uint* buffers) { getProc(ref s_deleteBuffers, "glDeleteBuffers")(n, buffers); }
        public static void glBindVertexArray(uint array) { getProc(ref s_bindVertexArray, "glBindVertexArray")(array); }
        public static void glDeleteVertexArrays(int n, uint* arrays) { getProc(ref s_deleteVertexArrays, "glDeleteVertexArrays")(n, arrays); }

        [DllImport(GLU)] public static extern void gluLookAt(double eyex, double eyey, double eyez, double centerx, double centery, double centerz, double upx, double upy, double upz);
        [DllImport(GLU)] public static extern void gluPerspective(double fovy, double aspect, double zNear, double zFar);
        /// <summary>
        /// Writes the three object coordinates through objx, objy and objz, from the given matrices
        /// and viewport rather than from GL state.
        /// </summary>
        [DllImport(GLU)] public static extern int gluUnProject(double winx, double winy, double winz, double* modelMatrix, double* projMatrix, int* viewport, double* objx, double* objy, double* objz);
    }
}
