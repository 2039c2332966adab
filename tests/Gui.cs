using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using jp.sytelio.free.tuogl;
using jp.sytelio.free.tugame;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Window tests open one form after another in this process: what TUMain and TUGame keep in
/// statics for the first window is put back before each, and pixels are read back with GL.
/// </summary>
static class Gui
{
	/// <summary>
	/// The runner's application base has no trailing separator, which the asset paths expect.
	/// </summary>
	public static void Assets()
	{
		if (!System.AppDomain.CurrentDomain.BaseDirectory.EndsWith("/"))
		{
			TUAssets.Path = TUMain.AssetsPath = "/assets/";
		}
	}

	public static void Reset()
	{
		Assets();
		typeof(TUMain).GetField("s_bCreated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		TUMain.setFont((TUFont)null);
		TUGame.DrawList.Clear();
		TUGame.MouseClickL.Clear();
		TUGame.MouseMove.Clear();
		TUGame.OrthoMag = 1;
		TUGame.ClearMask = 0;
	}

	/// <summary>
	/// A closed window's frame timer would go on ticking in this process; it is stopped.
	/// </summary>
	public static T Done<T>(T w) where T : TUMain
	{
		((Timer)typeof(TUMain).GetField("m_timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w)).Stop();
		return w;
	}

	/// <summary>
	/// Puts the window at the top left, where the whole of it is on the screen to capture.
	/// </summary>
	public static void Home(Form f)
	{
		f.StartPosition = FormStartPosition.Manual;
		f.Location = Point.Empty;
	}

	/// <summary>
	/// What the screen shows of the form's client area.
	/// </summary>
	public static Bitmap Capture(Form f)
	{
		Bitmap bmp = new Bitmap(f.ClientSize.Width, f.ClientSize.Height);
		using (Graphics g = Graphics.FromImage(bmp))
		{
			g.CopyFromScreen(f.PointToScreen(Point.Empty), Point.Empty, f.ClientSize);
		}
		return bmp;
	}

	/// <summary>
	/// ARGB at x, y counted from the bottom left, as GL counts.
	/// </summary>
	public static uint Pixel(Bitmap bmp, int x, int y)
	{
		return (uint)bmp.GetPixel(x, bmp.Height - 1 - y).ToArgb();
	}

	public static uint[] Pixels(Bitmap bmp, int x, int y, int w, int h)
	{
		uint[] argb = new uint[w * h];
		for (int i = 0; i < argb.Length; i++)
		{
			argb[i] = Pixel(bmp, x + i % w, y + i / w);
		}
		return argb;
	}

	/// <summary>
	/// Pixel under a point of a TUGame's logical screen (origin at the centre, y up).
	/// </summary>
	public static uint At(Bitmap bmp, float xf, float yf)
	{
		return Pixel(bmp, (int)(xf * TUGame.OrthoMag + bmp.Width / 2), (int)(yf * TUGame.OrthoMag + bmp.Height / 2));
	}

	public static object Get(System.Type t, string name)
	{
		return t.GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public).GetValue(null);
	}

	public static object Get(object o, string name)
	{
		return o.GetType().BaseType.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}
}

/// <summary>
/// A game's test steps, one a timer tick once a frame has been drawn since the step before; the
/// window closes after the last step or the first that fails.
/// </summary>
class Stepper<T> where T : Form
{
	public List<Action<T>> Steps;
	public Exception Error;
	public int Done;
	int m_drawn = -1;

	public Stepper(Action<T>[] steps)
	{
		Steps = steps.ToList();
	}

	public void Tick(T form, int frames)
	{
		if (form.IsDisposed) return;
		// Frames go on while the game itself draws nothing new.
		form.Invalidate();
		if (Error != null || frames == m_drawn) return;
		m_drawn = frames;
		if (Done == Steps.Count)
		{
			form.Close();
			return;
		}
		try
		{
			Steps[Done++](form);
		}
		catch (Exception e)
		{
			Error = e;
			form.Close();
		}
	}

	public void Check()
	{
		if (Error != null) throw new Exception("step failed", Error);
		Assert.Equal(Steps.Count, Done);
	}
}
