using System;
using System.Drawing;
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
	/// <summary>
	/// OpenGL拡張・レトロゲーム: a fixed low-resolution logical screen of 128 by 72 units whatever
	/// the window's size, in a window that opens at 1024 by 576.
	/// </summary>
	public class TURetroGame : TUGame
	{
		public static float ScreenWidth = 128;
		public static float ScreenHeight = 72;
		/// <summary>
		/// The size the shared font draws at by default.
		/// </summary>
		public static float FontWidth = 8;
		public static float FontHeight = 8;

		public override void wmLoad()
		{
			ClientSize = new Size(1024, 576);
			base.wmLoad();
		}

		/// <summary>
		/// The shared font draws white text at FontWidth before the game sets itself up.
		/// </summary>
		public override void onCreated()
		{
			getFont().fSize = FontWidth;
			getFont().Color = 0xFFFFFFFF;
			base.onCreated();
		}

		/// <summary>
		/// OrthoMag follows the window so the whole logical screen fits in it.
		/// </summary>
		public override void onChanged(int width, int height)
		{
			OrthoMag = Math.Min(width / ScreenWidth, height / ScreenHeight);
			base.onChanged(width, height);
		}

		/// <summary>
		/// The item is drawn every frame by wmDraw.
		/// </summary>
		public void add(ITU2DDraw item)
		{
			DrawList.Add(item);
		}
	}
}
