/*
 * Stand-in for the Windows-only calls of the tuogl OpenGL wrapper (user32, gdi32, the wgl part
 * of opengl32, winmm), written over Xlib and GLX so that the program's real OpenGL 1.1 calls
 * (Mesa's libGL) draw into its WinForms window under Mono. A device context is the X window id
 * that GetDC was given; Mono's Graphics.GetHdc gives no window DC, so wglMakeCurrent and
 * SwapBuffers act on the window of the last GetDC.
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <GL/glx.h>
#include <stdint.h>
#include <time.h>

static Display *s_dpy;
static Window s_win;
static XVisualInfo *s_vi;
static int s_double;

static Display *display(void)
{
	if (!s_dpy) s_dpy = XOpenDisplay(NULL);
	return s_dpy;
}

void *GetDC(void *hwnd)
{
	s_win = (Window)(uintptr_t)hwnd;
	return hwnd;
}

int ReleaseDC(void *hwnd, void *hdc)
{
	(void)hwnd; (void)hdc;
	return 1;
}

/* The pixel format is the window's own visual, which GLX can draw into. */
int ChoosePixelFormat(void *hdc, const void *pfd)
{
	XWindowAttributes wa;
	XVisualInfo tmpl;
	int n = 0;
	(void)pfd;
	if (!display() || !XGetWindowAttributes(s_dpy, (Window)(uintptr_t)hdc, &wa)) return 0;
	tmpl.visualid = XVisualIDFromVisual(wa.visual);
	s_vi = XGetVisualInfo(s_dpy, VisualIDMask, &tmpl, &n);
	if (!s_vi || n < 1) return 0;
	glXGetConfig(s_dpy, s_vi, GLX_DOUBLEBUFFER, &s_double);
	return (int)tmpl.visualid;
}

int SetPixelFormat(void *hdc, int format, const void *pfd)
{
	(void)hdc; (void)pfd;
	return s_vi && (int)s_vi->visualid == format;
}

void *wglCreateContext(void *hdc)
{
	(void)hdc;
	if (!s_vi) return NULL;
	return glXCreateContext(s_dpy, s_vi, NULL, True);
}

/*
 * Mono sizes a form's client window to the whole form (frame included) inside a parent of the
 * client size, so GL's bottom-left origin would sit below the visible area; on Windows the DC is
 * the client area. The window is fitted to its parent before drawing.
 */
static void fit(Window w)
{
	Window root, parent, *kids = NULL;
	unsigned int n;
	XWindowAttributes a, pa;
	if (!XQueryTree(s_dpy, w, &root, &parent, &kids, &n)) return;
	if (kids) XFree(kids);
	if (parent == root || !XGetWindowAttributes(s_dpy, w, &a) || !XGetWindowAttributes(s_dpy, parent, &pa)) return;
	if (a.width > pa.width || a.height > pa.height) XResizeWindow(s_dpy, w, pa.width, pa.height);
}

int wglMakeCurrent(void *hdc, void *hglrc)
{
	(void)hdc;
	if (!display()) return 0;
	if (!hglrc) return glXMakeCurrent(s_dpy, None, NULL);
	fit(s_win);
	return glXMakeCurrent(s_dpy, s_win, (GLXContext)hglrc);
}

void *wglGetProcAddress(const char *name)
{
	return (void *)glXGetProcAddressARB((const GLubyte *)name);
}

int SwapBuffers(void *hdc)
{
	(void)hdc;
	if (!s_dpy || !s_win) return 0;
	/* A visual without a back buffer draws to the front: flushing shows it. */
	if (s_double) glXSwapBuffers(s_dpy, s_win);
	else glFinish();
	return 1;
}

unsigned int timeGetTime(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (unsigned int)(ts.tv_sec * 1000u + ts.tv_nsec / 1000000);
}
