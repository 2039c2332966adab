/*
 * A game window built on TUMain that turns platform callbacks into wm* hooks for subclasses after
 * doing shared work first. A resize sets the viewport, divides the window size by OrthoMag into
 * Widthf and Heightf, and resets the projection. Each draw counts a frame, clears the screen and
 * draws DrawList, and the timer turns the frame count into a per-second rate shown in the title.
 * Mouse positions become centred, y-up view units and go to registered listeners first, and any
 * listener can consume the event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using jp.sytelio.free.tuogl;
using System.Runtime.InteropServices;

namespace jp.sytelio.free.tugame
{
    public class TUGame : TUMain
    {
        /// <summary>
        /// Window pixels per view unit; view sizes and mouse positions are divided by it.
        /// </summary>
        public static float OrthoMag = 1;
        /// <summary>
        /// The depth range passed by the two-argument Ortho and Frustum wrappers.
        /// </summary>
        public static float ViewNear = -32768;
        public static float ViewFar = 32767;
        public static List<ITUMouseClickL> MouseClickL = new List<ITUMouseClickL>();
        public static List<ITUMouseMove> MouseMove = new List<ITUMouseMove>();
        static long s_lLogTime;
        static long s_lLogMem;
        /// <summary>
        /// The last viewport set through Viewport(x, y, w, h); the width and height start at 1.
        /// </summary>
        protected static int s_iViewportX = -1;
        protected static int s_iViewportY = -1;
        protected static int s_iViewportW = 1;
        protected static int s_iViewportH = 1;

        /// <summary>
        /// ClearMask stays 0 until setClear is called, and clear does nothing while it is 0.
        /// </summary>
        public static uint ClearARGB;
        public static int ClearMask;

        public static string Title = null;

        public static List<ITU2DDraw> DrawList = new List<ITU2DDraw>();

        public static float MouseXf;
        public static float MouseYf;

        /// <summary>
        /// Frames drawn in the current second, the count from the last finished second, and that
        /// second as a whole number.
        /// </summary>
        public static int s_iRefreshCount;
        public static int s_iRefreshRate;
        public static long s_lRefreshTime;

	    public static Random s_rnd = new Random();

        /// <summary>
        /// The view size in units, set on each resize.
        /// </summary>
        public static float Widthf;
        public static float Heightf;

        public void clear() {
    	    if (ClearMask != 0) {
    		    GL1.ClearColor(ClearARGB);
                GL1.Clear(ClearMask);
    	    }
        }

        public override void onChanged(int width, int height)
        {
            // The viewport is stored here as well, because toXf and toYf read the stored width and
            // height.
            Viewport(0, 0, width, height);
            Widthf = width / OrthoMag;
            Heightf = height / OrthoMag;
            setOrtho(Widthf, Heightf);
	        if (Title != null) setTitle();
            wmChanged(Widthf, Heightf);
        }

        public override void onCreated()
        {
            wmCreated();
        }

        public override void onDraw()
        {
            s_iRefreshCount++;
            clear();
            wmDraw();
        }

        public override void onLoad()
        {
            wmLoad();
        }

        public override void onTimer()
        {
	        // This runs only when the whole second changes: the frames counted since the last
	        // change become the rate. For example, 60 draws give s_iRefreshRate 60.
	        long timeSec = currentTimeMillis() / 1000;
	        if (timeSec != s_lRefreshTime) {
		        s_lRefreshTime = timeSec;
		        s_iRefreshRate = s_iRefreshCount;
		        s_iRefreshCount = 0;
		        if (Title != null) setTitle();
	        }
	        wmTimer();
        }

        public override void onMouseClickL(int x, int y)
        {
            ITUMouseClickL tumc = null;
	        float xf = toXf(x);
	        float yf = toYf(y);
			// Listeners are tried in list order; the first one returning true stops the rest and
			// also the subclass hook.
			foreach (ITUMouseClickL i in MouseClickL) {
                tumc = i;
                if (tumc.wmMouseClickL(this, xf, yf)) {
		            return;
	            }
            }
            wmMouseClickL(xf, yf);
        }

        public override void onMouseClickR(int x, int y)
        {
            wmMouseClickR(toXf(x), toYf(y));
        }

        public override void onMouseMove(int x, int y)
        {
            ITUMouseMove tumm = null;
	        // The converted position is kept in MouseXf and MouseYf even when a listener consumes
	        // the move.
	        MouseXf = toXf(x);
	        MouseYf = toYf(y);
			foreach(ITUMouseMove i in MouseMove) {
				tumm = i;
		        if (tumm.wmMouseMove(this, MouseXf, MouseYf)) {
			        return;
		        }
            }
	        wmMouseMove(MouseXf, MouseYf);
        }

        public static float getHeightf()
        {
            return getHeight() / OrthoMag;
        }

        public static float getWidthf()
        {
            return getWidth() / OrthoMag;
        }

        public static void fillTriangle(float x0, float y0, float x1, float y1, float x2, float y2) {
    	    TUBufferEx tub = null;
	        // Three vertices go in as six floats, and the buffer is rewound to 0 before it is used
	        // as the vertex pointer.
	        tub = allocFB(6);
            tub.set(x0);
            tub.set(y0);
            tub.set(x1);
            tub.set(y1);
            tub.set(x2);
            tub.set(y2);
            tub.position(0);
            // The vertex array state is restored afterwards, so a caller that had already enabled
            // it keeps it enabled.
            bool enabled = GL1.IsEnabled(GL0._VERTEX_ARRAY);
            if (!enabled) {
	    	    GL1.EnableClientState(GL0._VERTEX_ARRAY);
            }
            tub.VertexPointer();
            GL1.DrawArrays(GL0._TRIANGLE_STRIP, 0, 3);
            if (!enabled) {
                GL1.DisableClientState(GL0._VERTEX_ARRAY);
            }
        }

        public static long freeMemory() {
            // Reports the bytes the garbage collector counts as allocated, without forcing a
            // collection, just as totalMemory does.
            return GC.GetTotalMemory(false);
        }

        public static void Frustum(double width, double height)
        {
            GL1.Frustum(width, height, ViewNear, ViewFar);
        }

        public static void Ortho(double width, double height)
        {
            GL1.Ortho(width, height, ViewNear, ViewFar);
        }

        public static int rnd(int max) {
	        // Returns 0 to max - 1; Random.Next throws on a negative max.
	        return s_rnd.Next(max);
        }

        public static float rnd() {
    	    return (float)s_rnd.NextDouble();
        }

        public void setClear(uint argb)
        {
            ClearARGB = argb;
            // Once set, the colour, depth and stencil buffers are all cleared on every frame.
            ClearMask = (GL0._COLOR_BUFFER_BIT | GL0._DEPTH_BUFFER_BIT | GL0._STENCIL_BUFFER_BIT);
        }

        /// <summary>
        /// Clears each frame to the opaque colour 0xRRGGBB.
        /// </summary>
        public void setBackground(int rgb)
        {
            // Example: 0x336699 becomes 0xFF336699.
            setClear(0xFF000000 | (uint)rgb);
        }

        /// <summary>
        /// Reads from the assets folder when assets is true, else from the exe folder.
        /// </summary>
        public static Bitmap readBMP(string fileName, bool assets)
        {
            return assets ? readAssetsBitmap(fileName) : readBitmap(fileName);
        }

        public void setClientSize(int width, int height)
        {
            ClientSize = new Size(width, height);
            Viewport(0, 0, width, height);
        }

        public static void setColorb(byte argb)
        {
            setColor(TULib.toARGB8888b(argb));
        }

        public static void setColors(ushort argb)
        {
            setColor(TULib.toARGB8888s(argb));
        }

        public static void setFrustum(double width, double height, double zNear, double zFar)
        {
            GL1.LoadIdentity();
            // The frustum is centred: width 2 and height 1 give left -1, right 1, bottom -0.5 and
            // top 0.5.
            GL1.Frustum(-width / 2, width / 2, -height / 2, height / 2, zNear, zFar);
        }

        public static void setFrustum(double width, double height)
        {
            GL1.LoadIdentity();
            Frustum(width, height);
        }

        public static void setOrtho(float width, float height)
        {
            GL1.LoadIdentity();
            Ortho(width, height);
        }

        public static void setOrtho2D(float width, float height)
        {
            GL1.LoadIdentity();
            // Maps 0..width from left to right and 0..height from top to bottom.
            GL1.Ortho(0, width, height, 0, -32768, 32767);
        }

        public static void setAlphaTest([MarshalAs(UnmanagedType.U1)] bool b) {
            setMode(GL0._ALPHA_TEST, b);
        }

        public static void setMode(int cap, [MarshalAs(UnmanagedType.U1)] bool b)
        {
            if (b) {
                GL1.Enable(cap);
            } else {
                GL1.Disable(cap);
            }
        }

        public static void setDepthTest([MarshalAs(UnmanagedType.U1)] bool b) {
            setMode(GL0._DEPTH_TEST, b);
        }

        public static void setPerspectiveView(double width, double height, double zNear, double zFar)
        {
            GL1.MatrixMode(GL0._PROJECTION);
            setFrustum(width, height, zNear, zFar);
            GL1.MatrixMode(GL0._MODELVIEW);
            GL1.LoadIdentity();
        }

        public static void setTexture2D([MarshalAs(UnmanagedType.U1)] bool b) {
            setMode(GL0._TEXTURE_2D, b);
        }

        protected void setTitle(string s) {
            Text = s;
        }

        public virtual void setTitle() {
    	    // Appends the size from getWidth and getHeight and the last frames-per-second count to
    	    // Title.
    	    setTitle(Title + "  " + getWidth() + "x" + getHeight() + " " + s_iRefreshRate +"Hz");
        }

        public static void to2D() {
	        // Resets the projection to the 2D view of the current size, then resets the model-view
	        // matrix.
	        GL1.MatrixMode(GL0._PROJECTION);
	        setOrtho(Widthf, Heightf);
	        GL1.MatrixMode(GL0._MODELVIEW);
	        GL1.LoadIdentity();
        }

        public static long totalMemory() {
            return GC.GetTotalMemory(false);
        }

        public static float toXf(int x) {
            // Integer halving puts the origin at the viewport's centre: width 800, OrthoMag 1 and
            // x 500 give 100.
            return (x - s_iViewportW / 2) / OrthoMag;
        }

        public static float toYf(int y) {
            // Y is flipped so that up is positive: with height 600, y 0 gives 299 and y 599 gives
            // -300.
            return (s_iViewportH / 2 - y - 1) / OrthoMag;
        }

        public static void Viewport(int x, int y, int width, int height) {
            // The values are stored so that Viewport() can restore them and the mouse conversion
            // can use them.
            s_iViewportX = x;
	        s_iViewportY = y;
	        s_iViewportW = width;
	        s_iViewportH = height;
            GL1.Viewport(x, y, width, height);
        }

        public static void Viewport() {
    	    GL1.Viewport(s_iViewportX, s_iViewportY, s_iViewportW, s_iViewportH);
        }

        public static void WriteLineLog(object o) {
	        long time;
	        long mem = currentTimeMillis();
            time = freeMemory();
            // The bracketed difference is the previous reading minus the current one, so it is
            // positive when allocated memory went down.
            Console.WriteLine("" + "[" + totalMemory() + "]" + "[" + (s_lLogMem - time) + "]" + " " + o);
            s_lLogTime = mem;
            s_lLogMem = time;
        }

        public virtual void wmChanged(float width, float height) 
        {
        }

        public virtual void wmCreated()
        {
        }

        public virtual void wmLoad()
        {
        }

        /// <summary>
        /// Keys that a TUPanel receives are recorded in TUKey, where TUKeyPad reads them.
        /// </summary>
        public virtual void wmKeyDown(Keys code)
        {
            TUKey.wmDown((int)code);
        }

        public virtual void wmKeyUp(Keys code)
        {
            TUKey.wmUp((int)code);
        }

        /// <summary>
        /// Called from a TUPanel's paint, with the panel's Graphics current.
        /// </summary>
        public virtual void wmPaint()
        {
        }

        public virtual void wmMouseClickL(float x, float y)
        {
        }

        public virtual void wmMouseClickR(float x, float y)
        {
        }

        public virtual void wmMouseMove(float x, float y)
        {
        }

        public virtual void wmTimer()
        {
        }

        public virtual void wmDraw() {
            // Each entry is drawn in list order at offset 0, 0.
            ITU2DDraw tud2d= null;
			foreach (ITU2DDraw i in DrawList) {
                tud2d = i;
                tud2d.draw(0, 0);
	        }
        }
    }
}
