using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using System.Drawing;
using System.Windows.Forms;

namespace jp.sytelio.free.tuogl 
{
	public class TUMain: System.Windows.Forms.Form
	{
		private static TUMain s_o = null;
		private static bool s_bCreated = false;
		private int m_iWidth;
		private int m_iHeight;
		private Timer m_timer;

		public static int MouseX;
		public static int MouseY;
		public static int MouseLX;
		public static int MouseLY;
		public static int MouseDX;
		public static int MouseDY;
		public static bool MouseL;

		public static TUBufferEx s_fb = null;
		public static TUBufferEx s_sb = null;

		[DllImport("winmm.dll")]
		private static extern uint timeGetTime();

		public TUMain()
		{
			bool flag = false;
			try
			{
				TUMain.s_o = this;
				this.MouseClick += new MouseEventHandler(mouseClick);
				this.MouseDown += new MouseEventHandler(mouseDown);
				this.MouseMove += new MouseEventHandler(mouseMove);
				this.MouseUp += new MouseEventHandler(mouseUp);
				this.MouseWheel += new MouseEventHandler(mouseWheel);
				// Application.Run blocks until the window closes, so the constructor does not
				// return while the app runs.
				Application.Run(this);
				flag = true;
			}
			finally
			{
				// Disposes the form only when Run threw; a normal close is left to Run.
				if (!flag) 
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
			// Deltas add up across moves and are cleared only on left button down, so they give
			// the drag offset since the press.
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
			// One wheel notch is 120 units, so this passes whole notches; a smaller delta becomes
			// 0.
			this.onMouseWheel(e.Delta / 120);
		}
		
		protected void eventProcessor(object sender, EventArgs e)
		{
			// Stopped here and restarted by startTimer with a fresh interval, so each tick sets
			// its own delay.
			this.m_timer.Stop();
			this.timer();
		}
		
		public static bool isKeyDown(int code)
		{
			int flag;
			// Entries are 1 after key down, -1 after key up and 0 if never pressed; only a
			// positive value counts as down.
			if (TUMain.s_sbaKey[code] > 0)
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool result = flag != 0;
			return result;
		}
		
		public static bool isKeyDown(Keys code)
		{
			bool result = TUMain.isKeyDown((int)code);
			return result;
		}
		
		protected override void OnLoad(EventArgs e)
		{
			GL0.init(this.Handle);
			this.onLoad();
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			GL0.begin(e);
			// onCreated runs once, on the first paint, after the GL setup in OnLoad.
			if (!TUMain.s_bCreated)
			{
				TUMain.s_bCreated = true;
				this.onCreated();
			}
			Size clientSize = this.ClientSize;
			// onChanged runs before onDraw on the first paint and after every resize.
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
		/// Left empty so the form does not clear its background before GL draws, which would cause
		/// flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
		
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Forces a repaint so onChanged and onDraw see the new size.
			this.Invalidate();
		}
		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Keys codes at or above 256 would fall outside this 256-entry table.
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
			long result = (long)timeGetTime();
			return result;
		}

		protected static TUFont s_font = null;
		/// <summary>
		/// Built on first use at size 24 with texture size 256 unless setFont was called earlier.
		/// </summary>
		public static TUFont getFont()
		{
			if (TUMain.s_font == null)
			{
				TUMain.s_font = new TUFont((short)24, 256);
			}
			TUFont result = TUMain.s_font;
			return result;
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
			// First tick comes as soon as possible; timer() then works out the real delay.
			this.m_timer.Interval = 1;
			this.m_timer.Start();
		}

		protected int m_iTimerCount;
		// fields
		protected float m_fFrameRate;
		protected long m_lTimerStart;
		
		protected int countTimer()
		{
			this.onTimer();
			this.m_iTimerCount = this.m_iTimerCount + 1;
			// Time still owed until frame m_iTimerCount is due: count*1000/fps minus elapsed ms
			// since m_lTimerStart. At 60 fps, frame 3 is due at 50 ms; with 40 ms elapsed this
			// returns 10. Zero or negative means the frame is late.
			int result = (int)((double)((float)(this.m_iTimerCount * 1000)) / (double)this.m_fFrameRate - (float)(TUMain.currentTimeMillis() - this.m_lTimerStart));
			return result;
		}
		
		protected void timer()
		{
			int num = this.countTimer();
			// Late frames are caught up by calling onTimer again without waiting, so the count of
			// onTimer calls keeps pace with wall time.
			while (num < 1)
			{
				// On the first frame there is nothing to catch up; the start time is moved back so
				// this frame counts as on time and the next waits one frame period.
				if (this.m_iTimerCount <= 1)
				{
					this.m_lTimerStart = TUMain.currentTimeMillis() - (long)((double)((float)(this.m_iTimerCount * 1000)) / (double)this.m_fFrameRate);
					num = 1;
					break;
				}
				num = this.countTimer();
			}
			// The next tick always waits at least 1 ms, because the loop leaves only with num >=
			// 1.
			this.startTimer(num);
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
			bool result = false;
			return result;
		}
		
		private static sbyte[] s_sbaKey = new sbyte[256];
		
		public static float[] MouseW = new float[3];
		public static float[] WrkFA = new float[3];
		
		/// <summary>
		/// One shared float buffer is reused by all draw calls; it grows when too small, otherwise
		/// limit and position are reset for the new length.
		/// </summary>
		protected static TUBufferEx allocFB(int length)
		{
			if (TUMain.s_fb == null)
			{
				TUMain.s_fb = new TUBufferEx(length, 5126);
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
			TUBufferEx result = TUMain.s_fb;
			return result;
		}
		
		protected static TUBufferEx allocSB(int length)
		{
			if (TUMain.s_sb == null)
			{
				TUMain.s_sb = new TUBufferEx(length, 5122);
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
			TUBufferEx result = TUMain.s_sb;
			return result;
		}
		
		public static uint[] createTexImageRGB444()
		{
			uint[] array = new uint[4096];
			int num4 = 0;
			for (int num3 = 0; num3 < 16; num3++)
			{
				for (int num2 = 0; num2 < 16; num2++)
				{
					for (int num = 0; num < 16; num++)
					{
						// Each 4-bit channel value v becomes v*17 in 8 bits, so 15 maps to 255.
						// The table lists all 4096 RGB444 colours with full alpha, red in the
						// outer loop.
						array[num4] = (uint)(num3 * 1114112 | -16777216 | num2 * 4352 | num * 17);
						num4 = num4 + 1;
					}
				}
			}

			uint[] result = array;
			return result;
		}
		
		public static void drawLine(float x0, float y0, float x1, float y1)
		{
			TUBufferEx tUBufferEx = null;
			tUBufferEx = TUMain.allocFB(4);
			tUBufferEx.set(x0);
			tUBufferEx.set(y0);
			tUBufferEx.set(x1);
			tUBufferEx.set(y1);
			tUBufferEx.position(0);
			// The client state is switched on only for this call and then restored to how the
			// caller had it.
			bool flag = GL1.IsEnabled(32884);
			if (!flag)
			{
				GL1.EnableClientState(32884);
			}
			tUBufferEx.VertexPointer();
		    GL1.DrawArrays(1, 0, 2);
			if (!flag)
			{
				GL1.DisableClientState(32884);
			}
		}
		
		public static float drawText(string text, float x, float y, float width, float height)
		{
			float result = TUMain.getFont().draw(text, x, y, width, height);
			return result;
		}
		
		public static float drawText(char[] text, float x, float y, float width, float height)
		{
			float result = TUMain.getFont().draw(text, x, y, width, height);
			return result;
		}
		
		public static float drawText(char wc, float x, float y, float width, float height)
		{
			float result = TUMain.getFont().draw(wc, x, y, width, height);
			return result;
		}
		
		public static float drawText(string text, float x, float y)
		{
			float result = TUMain.getFont().draw(text, x, y);
			return result;
		}
		
		public static float drawText(char[] text, float x, float y)
		{
			float result = TUMain.getFont().draw(text, x, y);
			return result;
		}
		
		public static float drawText(char wc, float x, float y)
		{
			float result = TUMain.getFont().draw(wc, x, y);
			return result;
		}
		
		public static void fillRect(float left, float top, float right, float bottom)
		{
			TUBufferEx tUBufferEx = null;
			tUBufferEx = TUMain.allocFB(8);
			// Vertex order bottom-left, top-left, bottom-right, top-right makes the two triangles
			// of a strip cover the rectangle.
			tUBufferEx.set(left);
			tUBufferEx.set(bottom);
			tUBufferEx.set(left);
			tUBufferEx.set(top);
			tUBufferEx.set(right);
			tUBufferEx.set(bottom);
			tUBufferEx.set(right);
			tUBufferEx.set(top);
			tUBufferEx.position(0);
			bool flag = GL1.IsEnabled(32884);
			if (!flag)
			{
				GL1.EnableClientState(32884);
			}
			tUBufferEx.VertexPointer();
			GL1.DrawArrays(5, 0, 4);
			if (!flag)
			{
				GL1.DisableClientState(32884);
			}
		}
		
		public static int getHeight()
		{
			int result = TUMain.s_o.ClientSize.Height;
			return result;
		}
		
		public static int getWidth()
		{
			int result = TUMain.s_o.ClientSize.Width;
			return result;
		}

		public static Bitmap readAssetsBitmap(string fileName)
		{
			// The path is relative to the exe folder; AssetsPath must end with a separator.
			Bitmap result = new Bitmap(AppDomain.CurrentDomain.BaseDirectory + TUMain.AssetsPath + fileName);
			return result;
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
			// Window Y goes down and GL Y goes up, so Y is flipped with height-1-MouseY.
			GL1.UnProject((float)TUMain.MouseX, (float)(TUMain.getHeight() - TUMain.MouseY - 1), 0f, TUMain.MouseW);
			GL1.UnProject((float)TUMain.MouseX, (float)(TUMain.getHeight() - TUMain.MouseY - 1), 1f, TUMain.WrkFA);
			// Fraction along the ray from near point (depth 0) to far point (depth 1) where world
			// z is hit; the ray is parallel to that plane when both z values are equal.
			float num = (float)(((double)z - (double)TUMain.MouseW[2]) / ((double)TUMain.WrkFA[2] - (double)TUMain.MouseW[2]));
			TUMain.MouseW[0] = (float)(TUMain.MouseW[0] + ((double)TUMain.WrkFA[0] - (double)TUMain.MouseW[0]) * (double)num);
			TUMain.MouseW[1] = (float)(TUMain.MouseW[1] + ((double)TUMain.WrkFA[1] - (double)TUMain.MouseW[1]) * (double)num);
			TUMain.MouseW[2] = z;
			// The same static array is returned each time, so a later call overwrites earlier
			// results.
			float[] result = TUMain.MouseW;
			return result;
		}
		
		public static float[] UnProjectMouse()
		{
			GL1.UnProject((float)TUMain.MouseX, (float)(TUMain.getHeight() - TUMain.MouseY - 1), TUMain.MouseW);
			float[] result = TUMain.MouseW;
			return result;
		}

		public static Bitmap readBitmap(string fileName)
		{
			Bitmap result = new Bitmap(AppDomain.CurrentDomain.BaseDirectory + fileName);
			return result;
		}
		
		public void requestRender()
		{
			this.Invalidate();
		}

		public static string AssetsPath = "assets/";
		public void setAssetsPath(string path)
		{
			TUMain.AssetsPath = path;
		}
	}
}
