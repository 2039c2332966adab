namespace jp.sytelio.free.tugame
{
	public class TU2DButton : TU2DWindow, ITUMouseClickL
	{
		public ITUChoose Choose;
		public TU2DCharArray CA0;
		public TU2DCharArray CA1;
		public TU2DButton(float x, float y, float width, float height, string s0, string s1) : base(x, y, width, height)
		{
			init();
			CA0 = new TU2DCharArray(x - 4.5F, y + 3.5F, s0);
			CA1 = new TU2DCharArray(x - 4.5F, y - 1.5F, s1);
			// The small caption uses a third of the game font width and half its height; the large
			// caption keeps the defaults.
			CA1.FontWidth = (float)(TURetroGame.FontWidth / 3.0);
			CA1.FontHeight = (float)(TURetroGame.FontHeight / 2.0);
		}
		public TU2DButton(float x, float y, float width, float height) : base(x, y, width, height)
		{
			init();
		}
		public virtual bool wmMouseClickL(object obj, float x, float y)
		{
			// Short-circuit order matters: no chooser or a hidden button means no hit test, and the
			// chooser is only asked when the point lies inside the border.
			return Choose != null && isShown() && isBorder(x, y) && Choose.choose(this);
		}
		public override bool draw(float x, float y)
		{
			if (!base.draw(x, y)) return false;
			// The four-argument constructor makes a button without captions.
			if (CA0 != null) CA0.draw(x, y);
			if (CA1 != null) CA1.draw(x, y);
			return true;
		}

		/// <summary>
		/// One button a row: x, y, width, height, caption, small caption.
		/// </summary>
		public static TU2DButton[] readAssets(string path)
		{
			string[][] sj = jp.sytelio.free.tuogl.TUAssets.readTSV(path);
			TU2DButton[] tub = new TU2DButton[sj.Length];
			for (int i = 0; i < sj.Length; i++)
			{
				tub[i] = new TU2DButton(jp.sytelio.free.tuogl.TULib.toFloat(sj[i][0]), jp.sytelio.free.tuogl.TULib.toFloat(sj[i][1]),
					jp.sytelio.free.tuogl.TULib.toFloat(sj[i][2]), jp.sytelio.free.tuogl.TULib.toFloat(sj[i][3]), sj[i][4], sj[i][5]);
			}
			return tub;
		}
		public bool isDown()
		{
			// Held down only while the button is shown, the left button is pressed and the cursor is
			// inside the border.
			return isShown() && jp.sytelio.free.tuogl.TUMain.MouseL && isBorder(TUGame.MouseXf, TUGame.MouseYf);
		}
		protected void init()
		{
			// Registration happens in every constructor, so each button stays in the click list
			// and receives every left click; a hidden one lets it pass.
			TUGame.MouseClickL.Add((ITUMouseClickL)this);
			// Alpha 0xaa over black gives the translucent dark look.
			ARGB = 0xaa000000u;
		}
	}
}
