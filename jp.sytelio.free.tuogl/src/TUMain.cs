/*
 * Hosts an OpenGL-drawn Windows Forms window and turns window events into overridable callbacks
 * for a subclass. The constructor registers the instance in a static slot, wires the mouse
 * handlers and blocks inside Application.Run until the window closes. Painting goes through
 * GL0.begin, a one-time onCreated, onChanged on size change, onDraw and GL0.end. A
 * self-rescheduling one-shot timer drives onTimer at the rate given to setFrameRate. Mouse
 * position, key states, the current font and two reusable vertex buffers are static, so every
 * static helper works against the single live window and shared buffers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using System.Drawing;
using System.Windows.Forms;

namespace jp.sytelio.free.tuogl 
{
	/// <summary>
	/// Subclasses override the empty on* methods; getWidth, getHeight and UnProjectMouse read s_o,
	/// so they need a constructed instance.
	/// </summary>
	public class TUMain: System.Windows.Forms.Form
	{
		private static TUMain s_o = null;
		/// <summary>
		/// Static, so onCreated fires at most once per process, even if a second window is made.
		/// </summary>
		private static bool s_bCreated = false;
		private int m_iWidth;
		private int m_iHeight;
		private Timer m_timer;

		public static int MouseX;
		public static int MouseY;
		public static int MouseLX;
		public static int MouseLY;
		/// <summary>
		/// Drag deltas: reset to zero on each left press and summed by every move, pressed or not.
		/// </summary>
		public static int MouseDX;
		public static int MouseDY;
		public static bool MouseL;

		public static TUBufferEx s_fb = null;
		public static TUBufferEx s_sb = null;

		[DllImport("winmm.dll")]
		private static extern uint timeGetTime();

		public TUMain()
		{
			// Stays false if Application.Run throws, so the finally block disposes the form only
			// on that path.
			bool ran = false;
			try
			{
				TUMain.s_o = this;
				this.MouseClick += new MouseEventHandler(mouseClick);
				this.MouseDown += new MouseEventHandler(mouseDown);
				this.MouseMove += new MouseEventHandler(mouseMove);
				this.MouseUp += new MouseEventHandler(mouseUp);
				this.MouseWheel += new MouseEventHandler(mouseWheel);
				// Blocks until the window closes; code after the constructor runs only then.
				Application.Run(this);
				ran = true;
			}
			finally
			{
				if (!ran) 
				{
					base.Dispose(true);
				}
			}
		}

		protected void mouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				this.onMouseClickL(e.X, e.Y);
			}
			if (e.Button == MouseButtons.Right)
			{
				this.onMouseClickR(e.X, e.Y);
			}
		}
		
		protected void mouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				TUMain.MouseLX = e.X;
				TUMain.MouseLY = e.Y;
				TUMain.MouseDX = 0;
				TUMain.MouseDY = 0;
				TUMain.MouseL = true;
				this.onMouseDownL(e.X, e.Y);
				return;
			}
		}
		
		protected void mouseMove(object sender, MouseEventArgs e)
		{
			// MouseX and MouseY start at 0, so the very first move adds its full coordinates to
			// the deltas.
			TUMain.MouseDX += e.X - TUMain.MouseX;
			TUMain.MouseDY += e.Y - TUMain.MouseY;
			TUMain.MouseX = e.X;
			TUMain.MouseY = e.Y;
			this.onMouseMove(e.X, e.Y);
		}
		
		protected void mouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				TUMain.MouseL = false;
				this.onMouseUpL(e.X, e.Y);
				return;
			}
		}
		
		protected void mouseWheel(object sender, MouseEventArgs e)
		{
			// Converts the wheel delta to notches with integer division: 240 gives 2, while a
			// fine-grained 60 gives 0.
			this.onMouseWheel(e.Delta / 120);
		}
		
		protected void eventProcessor(object sender, EventArgs e)
		{
			// Stopping first makes every tick one-shot; timer() restarts it with a freshly
			// computed interval.
			this.m_timer.Stop();
			this.timer();
		}
		
		public static bool isKeyDown(int code)
		{
			// Positive means currently held; released keys hold -1 and never-pressed keys 0. The
			// code must lie within 0–255.
			return TUMain.s_sbaKey[code] > 0;
		}
		
		public static bool isKeyDown(Keys code)
		{
			return TUMain.isKeyDown((int)code);
		}
		
		protected override void OnLoad(EventArgs e)
		{
			// The GL context is set up on the window handle before the subclass's onLoad runs.
			GL0.init(this.Handle);
			this.onLoad();
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			GL0.begin(e);
			if (!TUMain.s_bCreated)
			{
				TUMain.s_bCreated = true;
				this.onCreated();
			}
			Size clientSize = this.ClientSize;
			// m_iWidth and m_iHeight start at 0, so the first paint of a non-empty window also
			// raises onChanged.
			if (this.m_iWidth != clientSize.Width || this.m_iHeight != this.ClientSize.Height)
			{
				clientSize = this.ClientSize;
				this.m_iWidth = clientSize.Width;
				clientSize = this.ClientSize;
				this.m_iHeight = clientSize.Height;
				this.onChanged(this.m_iWidth, this.m_iHeight);
			}
			this.onDraw();
			GL0.end();
		}
		
		/// <summary>
		/// Left empty so the default background erase never runs; all drawing is left to the GL
		/// calls in OnPaint.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
		
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Forces a repaint so OnPaint can notice the new size and call onChanged.
			this.Invalidate();
		}
		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			TUMain.s_sbaKey[(int)e.KeyCode] = 1;
			this.onKeyDown(e.KeyCode);
		}
		
		protected override void OnKeyUp(KeyEventArgs e)
		{
			TUMain.s_sbaKey[(int)e.KeyCode] = -1;
			this.onKeyUp(e.KeyCode);
		}
		
		public virtual void onKeyDown(int code)
		{
		}
		
		public virtual void onKeyDown(Keys code)
		{
			this.onKeyDown((int)code);
		}
		
		public virtual void onKeyUp(int code)
		{
		}
		
		public virtual void onKeyUp(Keys code)
		{
			this.onKeyUp((int)code);
		}

		public static long currentTimeMillis()
		{
			// timeGetTime returns milliseconds as a uint, widened here to long.
			return timeGetTime();
		}

		protected static TUFont s_font = null;
		public static TUFont getFont()
		{
			// Created lazily at size 24 with 256 as the second argument unless a setFont overload
			// ran first.
			if (TUMain.s_font == null)
			{
				TUMain.s_font = new TUFont((short)24, 256);
			}
			return TUMain.s_font;
		}
		
		public void setFrameRate(float fps)
		{
			this.m_fFrameRate = fps;
			if (this.m_timer == null)
			{
				this.m_timer = new Timer();
				this.m_timer.Tick += new EventHandler(this.eventProcessor);
			}
			// Frame deadlines are measured from this instant; calling again restarts the count
			// from zero.
			this.m_lTimerStart = TUMain.currentTimeMillis();
			this.m_iTimerCount = 0;
			// The first tick fires after 1 ms; later intervals come from timer().
			this.m_timer.Interval = 1;
			this.m_timer.Start();
		}

		/// <summary>
		/// Frames counted since setFrameRate, so frame n is due at n*1000/fps ms after
		/// m_lTimerStart.
		/// </summary>
		protected int m_iTimerCount;
		// fields
		protected float m_fFrameRate;
		protected long m_lTimerStart;
		
		/// <summary>
		/// Runs one frame of onTimer, then returns the ms left until the next frame's deadline. At
		/// 60 fps with 3 frames done and 40 ms elapsed: 3000/60 − 40 = 10.
		/// </summary>
		protected int countTimer()
		{
			this.onTimer();
			this.m_iTimerCount = this.m_iTimerCount + 1;
			return (int)((float)(this.m_iTimerCount * 1000) / (double)this.m_fFrameRate - (float)(TUMain.currentTimeMillis() - this.m_lTimerStart));
		}
		
		protected void timer()
		{
			int delay = this.countTimer();
			// A result below 1 means the schedule has fallen behind, so onTimer runs again without
			// a repaint to catch up.
			while (delay < 1)
			{
				// On the first frame, rather than catch up, the start is moved back so that
				// frame's deadline is now. For example, at 60 fps and 20 ms late, start becomes
				// now − 16.
				if (this.m_iTimerCount <= 1)
				{
					this.m_lTimerStart = TUMain.currentTimeMillis() - (long)((float)(this.m_iTimerCount * 1000) / (double)this.m_fFrameRate);
					delay = 1;
					break;
				}
				delay = this.countTimer();
			}
			// The next tick always waits at least 1 ms, because the loop leaves only with delay >=
			// 1.
			this.startTimer(delay);
		}
		
		protected void startTimer(int d)
		{
			this.m_timer.Interval = d;
			this.m_timer.Start();
		}
		
		public virtual void onChanged(int width, int height)
		{
		}
		
		public virtual void onCreated()
		{
		}
		
		public virtual void onDraw()
		{
		}
		
		public virtual void onLoad()
		{
		}
		
		public virtual void onMouseClickL(int x, int y)
		{
		}
		
		public virtual void onMouseClickR(int x, int y)
		{
		}
		
		public virtual void onMouseDownL(int x, int y)
		{
		}
		
		public virtual void onMouseMove(int x, int y)
		{
		}
		
		public virtual void onMouseUpL(int x, int y)
		{
		}
		
		public virtual void onMouseWheel(int d)
		{
		}
		
		public virtual void onTimer()
		{
		}
		
		public virtual bool onTouchDown(float x, float y)
		{
			return false;
		}
		
		/// <summary>
		/// One entry per key code, indexed by the integer Keys value.
		/// </summary>
		private static sbyte[] s_sbaKey = new sbyte[256];
		
		/// <summary>
		/// MouseW is the array returned by both UnProjectMouse overloads, so the next call
		/// overwrites any result a caller still holds.
		/// </summary>
		public static float[] MouseW = new float[3];
		public static float[] WrkFA = new float[3];
		
		/// <summary>
		/// One shared float buffer grown on demand; a large enough buffer is only re-limited to
		/// length and rewound. GLSize 2 matches the x,y pairs the draw helpers write.
		/// </summary>
		protected static TUBufferEx allocFB(int length)
		{
			if (TUMain.s_fb == null)
			{
				TUMain.s_fb = new TUBufferEx(length, GL1.GL_FLOAT);
				TUMain.s_fb.GLSize = 2;
			}
			else
			{
				if (TUMain.s_fb.capacityIdx() < length)
				{
					TUMain.s_fb.capacityIdx(length);
				}
				else
				{
					TUMain.s_fb.limitIdx(length);
					TUMain.s_fb.positionIdx(0);
				}
			}
			return TUMain.s_fb;
		}
		
		/// <summary>
		/// Same grow-or-reuse rule as allocFB, for a shared short buffer.
		/// </summary>
		protected static TUBufferEx allocSB(int length)
		{
			if (TUMain.s_sb == null)
			{
				TUMain.s_sb = new TUBufferEx(length, GL1.GL_SHORT);
				TUMain.s_sb.GLSize = 2;
			}
			else
			{
				if (TUMain.s_sb.capacityIdx() < length)
				{
					TUMain.s_sb.capacityIdx(length);
				}
				else
				{
					TUMain.s_sb.limitIdx(length);
					TUMain.s_sb.positionIdx(0);
				}
			}
			return TUMain.s_sb;
		}
		
		/// <summary>
		/// Builds every 4-bit RGB combination as opaque ARGB, indexed r*256+g*16+b. Multiplying a
		/// 4-bit value by 17 spreads it to 8 bits (15 → 255), and the factors place it in each
		/// byte, so r=1, g=2, b=3 gives 0xFF112233.
		/// </summary>
		public static uint[] createTexImageRGB444()
		{
			uint[] array = new uint[4096];
			int i = 0;
			for (int r = 0; r < 16; r++)
			{
				for (int g = 0; g < 16; g++)
				{
					for (int b = 0; b < 16; b++)
					{
						array[i] = (uint)(r * 1114112 | -16777216 | g * 4352 | b * 17);
						i = i + 1;
					}
				}
			}

			return array;
		}
		
		public static void drawLine(float x0, float y0, float x1, float y1)
		{
			TUBufferEx fb = TUMain.allocFB(4);
			fb.set(x0);
			fb.set(y0);
			fb.set(x1);
			fb.set(y1);
			fb.position(0);
			// Client state is enabled only when it was off and restored afterward, so callers keep
			// their own vertex-array setting.
			bool enabled = GL1.IsEnabled(GL1.GL_VERTEX_ARRAY);
			if (!enabled)
			{
				GL1.EnableClientState(GL1.GL_VERTEX_ARRAY);
			}
			fb.VertexPointer();
		    GL1.DrawArrays(GL1._LINES, 0, 2);
			if (!enabled)
			{
				GL1.DisableClientState(GL1.GL_VERTEX_ARRAY);
			}
		}
		
		public static float drawText(string text, float x, float y, float width, float height)
		{
			return TUMain.getFont().draw(text, x, y, width, height);
		}
		
		public static float drawText(char[] text, float x, float y, float width, float height)
		{
			return TUMain.getFont().draw(text, x, y, width, height);
		}
		
		public static float drawText(char wc, float x, float y, float width, float height)
		{
			return TUMain.getFont().draw(wc, x, y, width, height);
		}
		
		public static float drawText(string text, float x, float y)
		{
			return TUMain.getFont().draw(text, x, y);
		}
		
		public static float drawText(char[] text, float x, float y)
		{
			return TUMain.getFont().draw(text, x, y);
		}
		
		public static float drawText(char wc, float x, float y)
		{
			return TUMain.getFont().draw(wc, x, y);
		}
		
		public static void fillRect(float left, float top, float right, float bottom)
		{
			// The four corners go in strip order (left-bottom, left-top, right-bottom, right-top),
			// giving two triangles that cover the rectangle.
			TUBufferEx fb = TUMain.allocFB(8);
			fb.set(left);
			fb.set(bottom);
			fb.set(left);
			fb.set(top);
			fb.set(right);
			fb.set(bottom);
			fb.set(right);
			fb.set(top);
			fb.position(0);
			bool enabled = GL1.IsEnabled(GL1.GL_VERTEX_ARRAY);
			if (!enabled)
			{
				GL1.EnableClientState(GL1.GL_VERTEX_ARRAY);
			}
			fb.VertexPointer();
			GL1.DrawArrays(GL1.GL_TRIANGLE_STRIP, 0, 4);
			if (!enabled)
			{
				GL1.DisableClientState(GL1.GL_VERTEX_ARRAY);
			}
		}
		
		public static int getHeight()
		{
			return TUMain.s_o.ClientSize.Height;
		}
		
		public static int getWidth()
		{
			return TUMain.s_o.ClientSize.Width;
		}

		public static Bitmap readAssetsBitmap(string fileName)
		{
			// Plain string concatenation, so AssetsPath needs its trailing separator: "assets/" +
			// "a.png".
			return new Bitmap(AppDomain.CurrentDomain.BaseDirectory + TUMain.AssetsPath + fileName);
		}
		
		public static void setColor(uint argb)
		{
			GL1.Color4(argb);
		}
		
		public static void setFont(short fontsize, int texsize)
		{
			TUMain.s_font = new TUFont(fontsize, texsize);
		}
		
		public static void setFont(short fontsize)
		{
			TUMain.s_font = new TUFont(fontsize);
		}
		
		public static void setFont(TUFont tuf)
		{
			TUMain.s_font = tuf;
		}
		
		public static void setLineWidth(float width)
		{
			GL1.LineWidth(width);
		}
		
		public static float[] UnProjectMouse(float z)
		{
			// Window y is flipped to GL's bottom-left origin, so with height 480 a mouse y of 0
			// becomes 479. The point is unprojected at near depth 0 and far depth 1.
			GL1.UnProject(TUMain.MouseX, TUMain.getHeight() - TUMain.MouseY - 1, 0f, TUMain.MouseW);
			GL1.UnProject(TUMain.MouseX, TUMain.getHeight() - TUMain.MouseY - 1, 1f, TUMain.WrkFA);
			// The fraction along the near-to-far ray where world z equals the requested z, used to
			// interpolate x and y.
			float t = (float)(((double)z - TUMain.MouseW[2]) / ((double)TUMain.WrkFA[2] - TUMain.MouseW[2]));
			TUMain.MouseW[0] = (float)(TUMain.MouseW[0] + ((double)TUMain.WrkFA[0] - TUMain.MouseW[0]) * t);
			TUMain.MouseW[1] = (float)(TUMain.MouseW[1] + ((double)TUMain.WrkFA[1] - TUMain.MouseW[1]) * t);
			TUMain.MouseW[2] = z;
			return TUMain.MouseW;
		}
		
		public static float[] UnProjectMouse()
		{
			GL1.UnProject(TUMain.MouseX, TUMain.getHeight() - TUMain.MouseY - 1, TUMain.MouseW);
			return TUMain.MouseW;
		}

		public static Bitmap readBitmap(string fileName)
		{
			return new Bitmap(AppDomain.CurrentDomain.BaseDirectory + fileName);
		}
		
		public void requestRender()
		{
			// Only schedules a repaint; the drawing happens later in OnPaint.
			this.Invalidate();
		}

		public static string AssetsPath = "assets/";
		/// <summary>
		/// Instance method, but it sets the static path used by every readAssetsBitmap call.
		/// </summary>
		public void setAssetsPath(string path)
		{
			TUMain.AssetsPath = path;
		}
	}
}
