/*
 * Drives a WGL OpenGL rendering context for a WinForms window, supplies GL enum values, and maps
 * .NET element types to those values. init creates the context from a window handle and keeps it
 * in s_hGLRC. Each frame then runs begin, drawing, end: begin(PaintEventArgs) borrows the paint
 * Graphics' HDC and binds the context to it, and end swaps buffers, unbinds and hands the HDC
 * back. The type helpers getType, getUType and sizeType let buffer code pick a GL type code and a
 * byte size from an array or buffer, with 0 meaning unsupported.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using jp.sytelio.free.tuogl;


namespace jp.sytelio.free.tuogl {

public partial class
GL0
{

/// <summary>
/// Context made by init; it is null until init runs, and stays null when createContext finds no
/// pixel format, in which case MakeCurrent binds no context.
/// </summary>
private static unsafe HGLRC__* s_hGLRC= null;

/// <summary>
/// Must follow init; it holds the paint Graphics' HDC until end(), so end() has to run before the
/// paint handler returns.
/// </summary>
public static void begin(PaintEventArgs e) {
	MakeCurrent(e);
}

/// <summary>
/// Rebinds the context to the HDC kept from the last begin(PaintEventArgs); before any such call
/// s_hDC is zero.
/// </summary>
public static void begin() {
	MakeCurrent();
}

/// <summary>
/// HDC taken from the paint Graphics by begin(PaintEventArgs); SwapBuffers and both MakeCurrent
/// overloads read it, and it keeps its old value after end() releases it.
/// </summary>
private static IntPtr s_hDC= default(IntPtr);

/// <summary>
/// The order is needed: buffers are swapped while the context is still current, then the context is
/// unbound, and only then is the HDC released, because SwapBuffers and wglMakeCurrent both use
/// s_hDC.
/// </summary>
public static void end() {
	SwapBuffers();
	MakeCurrent((PaintEventArgs)null);
	// The paint Graphics stays busy while its HDC is held, so it is handed back here.
	if (s_g != null) {
		s_g.ReleaseHdc(s_hDC);
		s_g= null;
	}
}

/// <summary>
/// Graphics of the paint event whose HDC is held until end().
/// </summary>
private static Graphics s_g= null;

public static int _FIXED= 0x1404;
public static int _INT= 0x1404;
public static int _UNSIGNED_INT= 0x1405;
public static int _DOUBLE= 0x140A;
public static int _BGRA= 0x80E1;
public static int _CLAMP= 0x2900;
public static int _COMPARE_R_TO_TEXTURE= 0x884E;
public static int _DEPTH_ATTACHMENT_EXT= 0x8D00;
public static int _DEPTH_COMPONENT= 0x1902;
public static int _DEPTH_TEXTURE_MODE= 0x884B;
public static int _EYE_LINEAR= 0x2400;
public static int _EYE_PLANE= 0x2502;
public static int _FRAMEBUFFER_EXT= 0x8D40;
public static int _NONE= 0x0000;
public static int _QUADS= 0x0007;
public static int _Q= 0x2003;
public static int _R= 0x2002;
public static int _S= 0x2000;
public static int _T= 0x2001;
public static int _TEXTURE_COMPARE_FUNC= 0x884D;
public static int _TEXTURE_COMPARE_MODE= 0x884C;
public static int _TEXTURE_GEN_MODE= 0x2500;
public static int _TEXTURE_GEN_S= 0x0C60;
public static int _TEXTURE_GEN_T= 0x0C61;
public static int _TEXTURE_GEN_R= 0x0C62;
public static int _TEXTURE_GEN_Q= 0x0C63;
public static int _BYTE= 0x1400;
public static int _FLOAT= 0x1406;
public static int _SHORT= 0x1402;
public static int _UNSIGNED_BYTE= 0x1401;
public static int _UNSIGNED_SHORT= 0x1403;
public static int _ALPHA= 0x1906;
public static int _ALPHA_TEST= 0x0BC0;
public static int _ALWAYS= 0x0207;
public static int _AMBIENT= 0x1200;
public static int _AMBIENT_AND_DIFFUSE= 0x1602;
public static int _ARRAY_BUFFER= 0x8892;
public static int _BACK= 0x0405;
public static int _BLEND= 0x0BE2;
public static int _COLOR_ARRAY= 0x8076;
public static int _COLOR_BUFFER_BIT= 0x4000;
public static int _COLOR_MATERIAL= 0x0B57;
public static int _CULL_FACE= 0x0B44;
public static int _DEPTH_BUFFER_BIT= 0x0100;
public static int _DEPTH_TEST= 0x0B71;
public static int _DIFFUSE= 0x1201;
public static int _ELEMENT_ARRAY_BUFFER= 0x8893;
public static int _EQUAL= 0x0202;
public static int _FALSE= 0x0000;
public static int _FRONT= 0x0404;
public static int _FRONT_AND_BACK= 0x0408;
public static int _GEQUAL= 0x0206;
public static int _GREATER= 0x0204;
public static int _KEEP= 0x1E00;
public static int _LEQUAL= 0x0203;
public static int _LESS= 0x0201;
public static int _LIGHT0= 0x4000;
public static int _LIGHTING= 0x0B50;
public static int _LINEAR= 0x2601;
public static int _LINES= 0x0001;
public static int _MODULATE= 0x2100;
public static int _MODELVIEW= 0x1700;
public static int _MODELVIEW_MATRIX= 0x0BA6;
public static int _NORMAL_ARRAY= 0x8075;
public static int _NEAREST= 0x2600;
public static int _NOTEQUAL= 0x0205;
public static int _ONE_MINUS_SRC_ALPHA= 0x0303;
public static int _POSITION= 0x1203;
public static int _PROJECTION= 0x1701;
public static int _REPLACE= 0x1E01;
public static int _RGBA= 0x1908;
public static int _SCISSOR_TEST= 0x0C11;
public static int _SRC_ALPHA= 0x0302;
public static int _STATIC_DRAW= 0x88E4;
public static int _STENCIL_TEST= 0x0B90;
public static int _STENCIL_BUFFER_BIT= 0x0400;
public static int _TEXTURE= 0x1702;
public static int _TEXTURE_2D= 0x0DE1;
public static int _TEXTURE_COORD_ARRAY= 0x8078;
public static int _TEXTURE_ENV= 0x2300;
public static int _TEXTURE_ENV_MODE= 0x2200;
public static int _TEXTURE_MAG_FILTER= 0x2800;
public static int _TEXTURE_MIN_FILTER= 0x2801;
public static int _TEXTURE_WRAP_S= 0x2802;
public static int _TEXTURE_WRAP_T= 0x2803;
public static int _TRIANGLE_STRIP= 0x0005;
public static int _TRIANGLES= 0x0004;
public static int _TRUE= 0x0001;
public static int _VERTEX_ARRAY= 0x8074;
public static int _VIEWPORT= 0x0BA2;

/// <summary>
/// The GL_NAME spellings that GL1, TUElements, TUFont, TUPrimitive and TUString read.
/// </summary>
public static int GL_ALPHA= _ALPHA;
public static int GL_ARRAY_BUFFER= _ARRAY_BUFFER;
public static int GL_BGRA= _BGRA;
public static int GL_BLEND= _BLEND;
public static int GL_BYTE= _BYTE;
public static int GL_COLOR_ARRAY= _COLOR_ARRAY;
public static int GL_DEPTH_COMPONENT= _DEPTH_COMPONENT;
public static int GL_DOUBLE= _DOUBLE;
public static int GL_ELEMENT_ARRAY_BUFFER= _ELEMENT_ARRAY_BUFFER;
public static int GL_FLOAT= _FLOAT;
public static int GL_INT= _INT;
public static int GL_KEEP= _KEEP;
public static int GL_LIGHTING= _LIGHTING;
public static int GL_LINEAR= _LINEAR;
public static int GL_MODELVIEW= _MODELVIEW;
public static int GL_NEAREST= _NEAREST;
public static int GL_NONE= _NONE;
public static int GL_NORMAL_ARRAY= _NORMAL_ARRAY;
public static int GL_ONE_MINUS_SRC_ALPHA= _ONE_MINUS_SRC_ALPHA;
public static int GL_PROJECTION= _PROJECTION;
public static int GL_SHORT= _SHORT;
public static int GL_SRC_ALPHA= _SRC_ALPHA;
public static int GL_STATIC_DRAW= _STATIC_DRAW;
public static int GL_TEXTURE= _TEXTURE;
public static int GL_TEXTURE_2D= _TEXTURE_2D;
public static int GL_TEXTURE_COORD_ARRAY= _TEXTURE_COORD_ARRAY;
public static int GL_TEXTURE_MAG_FILTER= _TEXTURE_MAG_FILTER;
public static int GL_TEXTURE_MIN_FILTER= _TEXTURE_MIN_FILTER;
public static int GL_TEXTURE_WRAP_S= _TEXTURE_WRAP_S;
public static int GL_TEXTURE_WRAP_T= _TEXTURE_WRAP_T;
public static int GL_TRIANGLES= _TRIANGLES;
public static int GL_TRIANGLE_STRIP= _TRIANGLE_STRIP;
public static int GL_UNSIGNED_BYTE= _UNSIGNED_BYTE;
public static int GL_UNSIGNED_INT= _UNSIGNED_INT;
public static int GL_UNSIGNED_SHORT= _UNSIGNED_SHORT;
public static int GL_VERTEX_ARRAY= _VERTEX_ARRAY;
public static int GL_PROJECTION_MATRIX= 0x0BA7;


/// <summary>
/// Shared scratch array that toFloatArray fills and returns; every call overwrites it, so a caller
/// that keeps a result must copy it before the next call.
/// </summary>
public static float[] FloatArray4= new float[4];

//
//引数の例外処理は無視して高速処理を優先する。
//(array は境界値ミスが出ないならテストなし
//

public static int getType<T>(T[] ary) {
	int type;
	if (typeof(T) == typeof(byte)) {
		type= _UNSIGNED_BYTE;
	}
	else if (typeof(T) == typeof(ushort)) {
		type= _UNSIGNED_SHORT;
	}
	else if (typeof(T) == typeof(uint)) {
		type= _UNSIGNED_INT;
	}
	else if (typeof(T) == typeof(sbyte)) {
		type= _BYTE;
	}
	else if (typeof(T) == typeof(short)) {
		type= _SHORT;
	}
	else if (typeof(T) == typeof(int)) {
		type= _INT;
	}
	else if (typeof(T) == typeof(float)) {
		type= _FLOAT;
	}
	else if (typeof(T) == typeof(double)) {
		type= _DOUBLE;
	}
	else {
		type= 0;
	}
	return type;
}

/// <summary>
/// Same mapping, decided from the runtime type of src, which must not be null; only exact
/// one-dimensional arrays of the eight listed types match, so float[,] gives 0.
/// </summary>
public static int getType(System.Array src) {
	int type;
	System.Type aryType= null;
	aryType= src.GetType();
	if (aryType == typeof(byte[])) {
		type= _UNSIGNED_BYTE;
	}
	else if (aryType == typeof(ushort[])) {
		type= _UNSIGNED_SHORT;
	}
	else if (aryType == typeof(uint[])) {
		type= _UNSIGNED_INT;
	}
	else if (aryType == typeof(sbyte[])) {
		type= _BYTE;
	}
	else if (aryType == typeof(short[])) {
		type= _SHORT;
	}
	else if (aryType == typeof(int[])) {
		type= _INT;
	}
	else if (aryType == typeof(float[])) {
		type= _FLOAT;
	}
	else if (aryType == typeof(double[])) {
		type= _DOUBLE;
	}
	else {
		type= 0;
	}
	return type;
}

/// <summary>
/// Tests buf against each GBuffer&lt;T&gt; in turn with IsInstanceOfType, so subclasses of those
/// types also match, while a null buf matches none and gives 0.
/// </summary>
public static int getType(jp.sytelio.free.tuogl.java.nio.Buffer buf) {
	int type;
	if(typeof( jp.sytelio.free.tuogl.java.nio.GBuffer<sbyte> ).IsInstanceOfType( buf ) ){
		type= _BYTE;
	}
	else if(typeof( jp.sytelio.free.tuogl.java.nio.GBuffer<short> ).IsInstanceOfType( buf ) ){
		type= _SHORT;
	}
	else if(typeof( jp.sytelio.free.tuogl.java.nio.GBuffer<int> ).IsInstanceOfType( buf ) ){
		type= _INT;
	}
	else if(typeof( jp.sytelio.free.tuogl.java.nio.GBuffer<float> ).IsInstanceOfType( buf ) ){
		type= _FLOAT;
	}
	else if(typeof( jp.sytelio.free.tuogl.java.nio.GBuffer<double> ).IsInstanceOfType( buf ) ){
		type= _DOUBLE;
	}
	else if(typeof( jp.sytelio.free.tuogl.java.nio.GBuffer<byte> ).IsInstanceOfType( buf ) ){
		type= _UNSIGNED_BYTE;
	}
	else if(typeof( jp.sytelio.free.tuogl.java.nio.GBuffer<ushort> ).IsInstanceOfType( buf ) ){
		type= _UNSIGNED_SHORT;
	}
	else if(typeof( jp.sytelio.free.tuogl.java.nio.GBuffer<uint> ).IsInstanceOfType( buf ) ){
		type= _UNSIGNED_INT;
	}
	else {
		type= 0;
	}
	return type;
}

/// <summary>
/// Folds the signed byte code into the unsigned one, so sbyte[] and byte[] both give
/// _UNSIGNED_BYTE; every other code, 0 included, passes through unchanged.
/// </summary>
public static int getUType<T>(T[] ary) {
	int utype;
	int type= getType<T>(ary);
	if (type == _BYTE) {
		utype= _UNSIGNED_BYTE;
	}
	else {
		utype= type;
	}
	return utype;
}

/// <summary>
/// Buffer form of the same folding, so a GBuffer&lt;sbyte&gt; also yields _UNSIGNED_BYTE.
/// </summary>
public static int getUType(jp.sytelio.free.tuogl.java.nio.Buffer buf) {
	int utype;
	int type= getType(buf);
	if (type == _BYTE) {
		utype= _UNSIGNED_BYTE;
	}
	else {
		utype= type;
	}
	return utype;
}

/// <summary>
/// Bytes per element for a code from the getType family, for example _SHORT gives 2 and _DOUBLE
/// gives 8; an unknown code gives 0, so any length times this size becomes 0.
/// </summary>
public static int sizeType(int type) {
	int typeSize;
	if (type == _BYTE) {
		typeSize= 1;
	}
	else if (type == _UNSIGNED_BYTE) {
		typeSize= 1;
	}
	else if (type == _SHORT) {
		typeSize= 2;
	}
	else if (type == _UNSIGNED_SHORT) {
		typeSize= 2;
	}
	else if (type == _INT) {
		typeSize= 4;
	}
	else if (type == _FLOAT) {
		typeSize= 4;
	}
	else if (type == _UNSIGNED_INT) {
		typeSize= 4;
	}
	else if (type == _DOUBLE) {
		typeSize= 8;
	}
	else {
		typeSize= 0;
	}
	return typeSize;
}

/// <summary>
/// Elements 0 to 3 take TULib.toFloat components 2, 1, 0 and then 3 of argb, and all four, the last
/// included, are scaled by intensity; with intensity 0.5 every element is halved.
/// </summary>
public static float[] toFloatArray(uint argb, float intensity) {
	FloatArray4[0]= TULib.toFloat(argb, 2) * intensity;
	FloatArray4[1]= TULib.toFloat(argb, 1) * intensity;
	FloatArray4[2]= TULib.toFloat(argb, 0) * intensity;
	FloatArray4[3]= TULib.toFloat(argb, 3) * intensity;
	return FloatArray4;
}

#region gl.ver.cs

public static unsafe void DeleteTextures(int n, uint* textures) {
	Win32.glDeleteTextures(n, textures);
}

/// <summary>
/// Reinterprets the int pointer as uint, so the texture names reach glDeleteTextures bit for bit.
/// </summary>
public static unsafe void DeleteTextures(int n, int* textures) {
	Win32.glDeleteTextures(n, (uint*)textures);
}

#endregion

#region gl.ver.cs

/// <summary>
/// The bitmap is not inspected, so every caller gets _RGBA.
/// </summary>
public static int getInternalFormat(System.Drawing.Bitmap bitmap) {
	int internalFormat= _RGBA;
	return internalFormat;
}

/// <summary>
/// Borrows the window's DC only long enough to set its pixel format and create the context; the
/// context is kept in s_hGLRC for later begin calls while the DC goes back to the window.
/// </summary>
public static unsafe void init(
 IntPtr ipHWnd,
 tagPIXELFORMATDESCRIPTOR pfd
) {
	HDC__* hDC;
	HWND__ *hWnd= (HWND__*)ipHWnd.ToInt32();
	hDC= Win32.GetDC(hWnd);
	s_hGLRC= createContext(hDC, pfd);
	Win32.ReleaseDC(hWnd, hDC);
}

/// <summary>
/// A default double-buffered RGBA format with 32-bit colour, 24-bit depth and 8-bit stencil.
/// </summary>
public static void init(IntPtr ipHWnd) {
	tagPIXELFORMATDESCRIPTOR pfd= new tagPIXELFORMATDESCRIPTOR();
	// nSize must hold the marshalled size of the struct for the Win32 pixel format calls to accept
	// it.
	pfd.nSize= (ushort)System.Runtime.InteropServices.Marshal.SizeOf(typeof(tagPIXELFORMATDESCRIPTOR));
	pfd.nVersion= 1;
	pfd.dwFlags= Win32.PFD_DRAW_TO_WINDOW | Win32.PFD_SUPPORT_OPENGL | Win32.PFD_DOUBLEBUFFER;
	pfd.iPixelType= Win32.PFD_TYPE_RGBA;
	pfd.cColorBits= 32;
	pfd.cDepthBits= 24;
	pfd.cStencilBits= 8;
	init(ipHWnd, pfd);
}

/// <summary>
/// Chooses and sets the pixel format closest to pfd on the device context, then creates a
/// rendering context for it; returns null when no format fits.
/// </summary>
public static unsafe HGLRC__* createContext(HDC__* hDC, tagPIXELFORMATDESCRIPTOR pfd) {
	int format= Win32.ChoosePixelFormat(hDC, &pfd);
	// Both Win32 calls return 0 on failure, and the || skips SetPixelFormat when no format was
	// chosen.
	if (format == 0 || Win32.SetPixelFormat(hDC, format, &pfd) == 0) {
		return null;
	}
	return Win32.wglCreateContext(hDC);
}

/// <summary>
/// A null argument unbinds the context from the stored HDC instead of binding it; end() relies on
/// this path.
/// </summary>
public static unsafe void MakeCurrent(PaintEventArgs e) {
	if (e == null) {
		Win32.wglMakeCurrent((HDC__*)s_hDC.ToInt32(), null);
	}
	else {
		s_g = e.Graphics;
		// GetHdc keeps the Graphics locked until ReleaseHdc, which end() performs.
		s_hDC = e.Graphics.GetHdc();
		MakeCurrent();
	}
}

public static unsafe void MakeCurrent() {
	Win32.wglMakeCurrent((HDC__*)s_hDC.ToInt32(), s_hGLRC);
}


public static unsafe void SwapBuffers() {
	Win32.SwapBuffers((HDC__*)s_hDC.ToInt32());
}
#endregion

}

}
