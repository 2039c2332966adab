/*
 * Gives a window an OpenGL rendering context through Win32. The window's handle yields a device
 * context; a pixel format is chosen from a tagPIXELFORMATDESCRIPTOR and set on it; a context is
 * created on it and made current; and finished frames are shown with SwapBuffers. The handle
 * structs stand for native handles and travel only as pointers. The pixel format has to be set
 * before wglCreateContext, and a device context taken with GetDC goes back through ReleaseDC.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace jp.sytelio.free.tuogl
{
    /// <summary>
    /// Opaque Win32 handles; only pointers to them are passed around.
    /// </summary>
    public struct HGLRC__ { public int unused; }
    public struct HDC__ { public int unused; }
    public struct HWND__ { public int unused; }

    /// <summary>
    /// PIXELFORMATDESCRIPTOR in its Win32 layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tagPIXELFORMATDESCRIPTOR
    {
        /// <summary>
        /// Sequential layout keeps these fields in the native order and size. Win32 expects nSize
        /// to hold this struct's byte size and nVersion to be 1.
        /// </summary>
        public ushort nSize;
        public ushort nVersion;
        public uint dwFlags;
        public byte iPixelType;
        public byte cColorBits;
        public byte cRedBits;
        public byte cRedShift;
        public byte cGreenBits;
        public byte cGreenShift;
        public byte cBlueBits;
        public byte cBlueShift;
        public byte cAlphaBits;
        public byte cAlphaShift;
        public byte cAccumBits;
        public byte cAccumRedBits;
        public byte cAccumGreenBits;
        public byte cAccumBlueBits;
        public byte cAccumAlphaBits;
        public byte cDepthBits;
        public byte cStencilBits;
        public byte cAuxBuffers;
        public byte iLayerType;
        public byte bReserved;
        public uint dwLayerMask;
        public uint dwVisibleMask;
        public uint dwDamageMask;
    }

    /// <summary>
    /// Win32 entry points that GL0 uses to bind OpenGL to a window.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe class Win32
    {
        /// <summary>
        /// The PFD_ flags are ORed together into dwFlags, and PFD_TYPE_RGBA goes into iPixelType.
        /// </summary>
        public const uint PFD_DOUBLEBUFFER = 0x00000001;
        public const uint PFD_DRAW_TO_WINDOW = 0x00000004;
        public const uint PFD_SUPPORT_OPENGL = 0x00000020;
        public const byte PFD_TYPE_RGBA = 0;

        [DllImport("user32.dll")] public static extern HDC__* GetDC(HWND__* hWnd);
        [DllImport("user32.dll")] public static extern int ReleaseDC(HWND__* hWnd, HDC__* hDC);
        /// <summary>
        /// ChoosePixelFormat returns the 1-based index of the closest matching format, or 0 when
        /// none matches. SetPixelFormat takes that index, and a window's pixel format can be set
        /// only once.
        /// </summary>
        [DllImport("gdi32.dll")] public static extern int ChoosePixelFormat(HDC__* hDC, tagPIXELFORMATDESCRIPTOR* ppfd);
        [DllImport("gdi32.dll")] public static extern int SetPixelFormat(HDC__* hDC, int format, tagPIXELFORMATDESCRIPTOR* ppfd);
        [DllImport("gdi32.dll")] public static extern int SwapBuffers(HDC__* hDC);
        /// <summary>
        /// The context is usable only after wglMakeCurrent binds it, together with a device
        /// context, to the calling thread.
        /// </summary>
        [DllImport("opengl32.dll")] public static extern HGLRC__* wglCreateContext(HDC__* hDC);
        [DllImport("opengl32.dll")] public static extern int wglMakeCurrent(HDC__* hDC, HGLRC__* hGLRC);
        /// <summary>
        /// Reads n texture names starting at the pointer.
        /// </summary>
        [DllImport("opengl32.dll")] public static extern void glDeleteTextures(int n, uint* textures);
    }
}
