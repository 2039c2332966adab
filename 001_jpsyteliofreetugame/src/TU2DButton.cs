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
			// Short-circuit order matters: no chooser means no hit test, and the chooser is only
			// asked when the point lies inside the border.
			return Choose != null && isBorder(x, y) && Choose.choose(this);
		}
		public override void draw(float x, float y)
		{
			base.draw(x, y);
			CA0.draw(x, y);
			CA1.draw(x, y);
		}
		public bool isDown()
		{
			// Held down only while the left button is pressed and the cursor is inside the border.
			return jp.sytelio.free.tuogl.TUMain.MouseL && isBorder(TUGame.MouseXf, TUGame.MouseYf);
		}
		protected void init()
		{
			// Registration happens in every constructor, so each button stays in the click list
			// and receives every left click.
			TUGame.MouseClickL.Add((ITUMouseClickL)this);
			// Alpha 0xaa over black gives the translucent dark look.
			ARGB = 0xaa000000u;
		}
	}
}
