/*
 * Tests the tugame and tuogl helpers. Two tests run real forms and check their captured pixels or
 * GL matrices; the others call the text, date, database, map, key, window and collision helpers
 * directly. PanelGame paints a tile map and a sprite moved by the arrow keys onto a GDI TUPanel.
 * RetroWindow draws ETrain's menu assets, a bordered button and a textured sprite, and records
 * matrices on its third frame. On a later tick it captures its client area, clicks a menu button
 * and closes. Window tests call Gui.Reset first and pass the new form to Gui.Done.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using jp.sytelio.free.tuogl;
using jp.sytelio.free.tugame;
using Xunit;
using GSprite = jp.sytelio.free.tugame.Sprite;
using TUPrimitive = jp.sytelio.free.tugame.TUPrimitive;
using TUTexture = jp.sytelio.free.tuogl.TUTexture;

/// <summary>
/// The README's example of the GDI part: a TUPanel hosting a TUGame's wmPaint, with a map and a
/// sprite that the arrow keys move.
/// </summary>
class PanelGame : TUGame
{
	public TUPanel Panel;
	public TUImageMap Map = new TUImageMap(4, 4);
	public GSprite Player;

	public override void wmCreated()
	{
		Map.set(new TUImageChip("ground.png", 8, 8));
		// Only the first four cells, which is the top row of the 4-wide map, get types. As
		// ImageMapTypesByPosition shows, a shorter array leaves the other cells as they were.
		Map.set(new short[] { 0, 1, 2, 3 });
		Player = new GSprite("syobon.png");
		Player.m_x = 16;
		Player.m_y = 16;
		Panel = new TUPanel(this, 64, 64);
		Panel.Show();
		setFrameRate(30);
	}

	public override void wmTimer()
	{
		Player.move();
		// Invalidating the panel makes it repaint, and the panel paints through this game's
		// wmPaint.
		Panel.Invalidate();
	}

	public override void wmPaint()
	{
		Panel.draw(Map, 0, 0);
		Panel.draw(Player);
	}
}

public class TugameTests
{
	class Chooser : ITUChoose
	{
		/// <summary>
		/// choose returns Answer and records the object it was offered.
		/// </summary>
		public bool Answer = true;
		public object Chosen;
		public bool choose(object obj) { Chosen = obj; return Answer; }
	}

	/// <summary>
	/// A retro game with the menu window and buttons of ETrain's asset files, a hidden window, a
	/// textured sprite, and the view helpers.
	/// </summary>
	class RetroWindow : TURetroGame, ITUChoose
	{
		public Dictionary<string, TU2DWindow> Wnd;
		public TU2DMenu Menu = new TU2DMenu(2, 3);
		public TUSprite Sprite;
		public TU2DButton Plain;
		public object Chosen;
		/// <summary>
		/// Starts as true, so reading false later shows that draw was called and returned false.
		/// </summary>
		public bool TitleDrawn = true;
		public float W, H;
		public double[] Proj, View, Ortho;
		public Bitmap Shot;
		int m_frames;

		public bool choose(object obj) { Chosen = obj; return true; }

		public override void wmLoad()
		{
			base.wmLoad();
			Gui.Home(this);
		}

		public override void wmCreated()
		{
			// Grey is the value the assertions expect wherever nothing else is drawn.
			setClear(0xFF808080);
			Wnd = TU2DWindow.readAssetsHash("Window.tsv");
			// The chooser is set before the buttons. set then gives it to every button that has no
			// chooser of its own, as MenuHandsItsHandlerOn shows.
			Menu.setChoose(this);
			Menu.set(TU2DButton.readAssets("Button/Menu.tsv"));
			Menu.setParent(Wnd["Menu"]);
			Wnd["Menu"].BorderWidth = 1;
			Wnd["Title"].Enable = false;
			add(Wnd["Title"]);
			add(Wnd["Menu"]);
			Plain = new TU2DButton(45, 20, 10, 10) { BorderWidth = 1 };
			Sprite = new TUSprite("ground.png");
			Sprite.m_x = 50;
			Sprite.m_y = -20;
			// Replaces the sprite's mesh with a 16-by-16 rectangle and gives its four vertices
			// texture coordinates of two values each.
			Sprite.m_tup.m_tube = TUBufferEx.createRect3Dz(0, 0, 0, 16, 16);
			Sprite.m_tup.m_tube.setTexCoordPointer(new TUBufferEx(new int[] { 0, 1, 1, 1, 0, 0, 1, 0 }) { GLSize = 2 });
			setFrameRate(30);
		}

		public override void wmDraw()
		{
			base.wmDraw();
			TitleDrawn = Wnd["Title"].draw();
			Plain.draw(5, 0);
			setTexture2D(true);
			Sprite.draw();
			setTexture2D(false);
			// Runs only on the third draw. Push and Pop leave the game's own matrices as they
			// were.
			if (m_frames++ == 2)
			{
				W = Widthf;
				H = Heightf;
				GL1.MatrixMode(GL0._PROJECTION);
				GL1.PushMatrix();
				GL1.LoadIdentity();
				new TUProjection(8, 6, 1, 10, false).exec();
				Proj = GL1.GetDoublev(GL0.GL_PROJECTION_MATRIX, 16);
				GL1.LoadIdentity();
				new TUView { m_dSize = 2, m_dNear = -1, m_dFar = 1 }.Ortho(new TUTexture(new Bitmap(4, 2)));
				Ortho = GL1.GetDoublev(GL0.GL_PROJECTION_MATRIX, 16);
				GL1.PopMatrix();
				GL1.MatrixMode(GL0._MODELVIEW);
				GL1.PushMatrix();
				GL1.LoadIdentity();
				new TUCamera(0, 0, 5, 0, 0, 0, 0, 1, 0).LookAt();
				// Looking from (0, 0, 5) at the origin yields a z translation of -5 in element 14.
				View = GL1.GetDoublev(GL0._MODELVIEW_MATRIX, 16);
				GL1.PopMatrix();
			}
		}

		public override void wmTimer()
		{
			requestRender();
			if (m_frames > 4 && Shot == null)
			{
				Shot = Gui.Capture(this);
				// The button LAY of Button/Menu.tsv is at (-16, 13).
				onMouseClickL(getWidth() / 2 - 16 * 8, getHeight() / 2 - 13 * 8 - 1);
				Close();
			}
		}
	}

	[Fact]
	public void RetroGameDrawsWindowsMenuAndSpriteAndClicksButtons()
	{
		Gui.Reset();
		RetroWindow w = Gui.Done(new RetroWindow());
		// The logical size stays 128 by 72 even though the window is 1024 by 576.
		Assert.Equal(128f, w.W);
		Assert.Equal(72f, w.H);
		Assert.Same(w.Menu.mTU2DB[0], w.Chosen);
		Assert.False(w.TitleDrawn);
		// Menu window (0, 6.5, 66 x 28): border, fill, grey outside; the hidden title shows nothing.
		Assert.Equal(0xFFFFFFFFu, Gui.At(w.Shot, -32.5f, 6.5f));
		Assert.True((Gui.At(w.Shot, 0, -6) & 0xFF) < 0x40);
		Assert.Equal(0xFF808080u, Gui.At(w.Shot, -45, 25));
		Assert.Equal(0xFF3C8C3Cu, Gui.At(w.Shot, 50, -20));
		// A button without captions, drawn 5 to the right, has its border moved with its fill.
		Assert.Equal(0xFFFFFFFFu, Gui.At(w.Shot, 45.5f, 20));
		Assert.Equal(0xFF808080u, Gui.At(w.Shot, 40.5f, 20));
		Assert.Equal(0.25, w.Proj[0], 6);
		Assert.Equal(0.25, w.Ortho[0], 6);
		Assert.Equal(-5.0, w.View[14], 6);
	}

	[Fact]
	public void PanelShowsMapAndSpriteMovedByArrowKeys()
	{
		// Set to 1 dpi; the final assertion holds only if clearResolution changes that value.
		Bitmap dpi = new Bitmap(1, 1);
		dpi.SetResolution(1, 1);
		Gui.Reset();
		Bitmap shot = null;
		PanelGame game = null;
		// The timer is started before the game is constructed, and it finds the game through
		// OpenForms. It does nothing until wmCreated has made the panel. Right is held from tick 2
		// to tick 12, and the panel is captured at tick 16.
		System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 50 };
		int ticks = 0;
		t.Tick += (s, e) =>
		{
			game = (PanelGame)Application.OpenForms[0];
			if (game.Panel == null) return;
			ticks++;
			if (ticks == 2) game.wmKeyDown(Keys.Right);
			if (ticks == 12) game.wmKeyUp(Keys.Right);
			if (ticks == 16)
			{
				// After its paint events the panel still reads the window's DPI.
				game.Panel.clearResolution(dpi);
				shot = new Bitmap(64, 64);
				game.Panel.DrawToBitmap(shot, new Rectangle(0, 0, 64, 64));
				t.Stop();
				game.Panel.Close();
				game.Close();
			}
		};
		t.Start();
		Gui.Done(new PanelGame());
		Assert.True(game.Player.m_x > 16);
		Assert.Equal(16, game.Player.m_y);
		int x = (int)game.Player.m_x;
		Assert.Equal(Color.FromArgb(0xF0, 0xD0, 0x40), shot.GetPixel(x, 16));
		Assert.Equal(Color.FromArgb(0x3C, 0x8C, 0x3C), shot.GetPixel(2, 2));
		Assert.True(dpi.HorizontalResolution > 1);
	}

	[Fact]
	public void CharArrayLaysOutNumbers()
	{
		TUCharArray ca = new TUCharArray(5);
		// Numbers are right-aligned in the given width. Later calls write only their own width, so
		// positions outside it keep their old characters.
		ca.set(-42, 5);
		Assert.Equal("  -42", ca.toString());
		ca.set(7, 3, '0');
		Assert.Equal("  007", ca.toString());
		ca.setd(3.25, 2, 2, ' ', 5);
		Assert.Equal(" 3.25", ca.toString());
		// Writing 4 characters leaves the last '5' of " 3.25" in place, which gives "-1.55".
		ca.setd(-1.5, 2, 1, ' ', 4);
		Assert.Equal("-1.55", ca.toString());
		ca.setd(0.29, 2, 2, ' ', 5);
		Assert.Equal(" 0.29", ca.toString());
		Assert.Equal(5, ca.Size);
		// Size comes out as 3 for "aあ", so あ takes two positions.
		ca.set("aあ");
		Assert.Equal(3, ca.Size);
	}

	[Fact]
	public void DateFieldsAndFormat()
	{
		// The first argument is ticks per second. With 60, 90 ticks is 1 second and 500
		// milliseconds, and 60 × 86400 ticks reaches day 2.
		TUDate d = new TUDate(60, 1970, 1, 1, 0, 0, 0).set(90);
		Assert.Equal(1, d.get(5));
		Assert.Equal(500, d.get(6));
		d.setFormat("yyyy/MM/dd HH:mm:ss.ff");
		Assert.Equal("1970/01/01 00:00:01.50", d.toString());
		Assert.Equal(2, d.set(60L * 86400).get(2));
	}

	[Fact]
	public void DBColumnsAndShiftJisCells()
	{
		// The column widths 1, 2 and 4 give offsets 0, 1 and 3 and a row of 7 bytes. With 15
		// bytes, count is 2 and the last byte is left over.
		TUDB db = new TUDB(new int[] { 1, 2, 4 });
		Assert.Equal(new int[] { 0, 1, 3 }, db.Idx);
		db.Bin = new byte[] { 5, 0x34, 0x12, 0x82, 0xA0, 0, 0, 9, 0, 0, 0x41, 0x42, 0x43, 0x44, 1 };
		// Multi-byte columns are little-endian: bytes 0x34 0x12 read as 0x1234, and row 1 begins
		// at byte 7.
		Assert.Equal(2, db.count());
		Assert.Equal(5, db.get(0, 0));
		Assert.Equal(0x1234, db.get(1, 0));
		Assert.Equal(9, db.get(0, 1));
		// Sums wrap within the column's width: 0x1234 + 0xFFFF = 0x11233, which keeps 0x1233.
		db.add(1, 0, 0xFFFF);
		Assert.Equal(0x1233, db.get(1, 0));
		// A one-byte column takes only its own byte.
		db.add(0, 0, 1);
		Assert.Equal(6, db.get(0, 0));
		Assert.Equal(0x1233, db.get(1, 0));
		// gets decodes the bytes 0x82 0xA0 as Shift_JIS and stops at the zero bytes that follow.
		Assert.Equal("あ", db.gets(2, 0));
		Assert.Equal("ABCD", new string(db.getca(2, 1)));
	}

	[Fact]
	public void TextSplitsAndSearches()
	{
		string path = Path.GetTempFileName();
		// The file is written in Shift_JIS. getJag keeps empty fields, so "a,b,,c" splits into 4.
		File.WriteAllText(path, "a,b,,c\nx,y\n", Encoding.GetEncoding("shift_jis"));
		TUText t = new TUText(path);
		string[][] jag = t.getJag(',');
		Assert.Equal(4, jag[0].Length);
		Assert.Equal("", jag[0][2]);
		Assert.Equal(2, jag[1].Length);
		// search looks in the given column and returns the row index, or -1. "b" is in column 1,
		// so a search of column 0 finds nothing.
		Assert.Equal(1, t.search("y", 1, ','));
		Assert.Equal(-1, t.search("b", 0, ','));
	}

	[Fact]
	public void WindowAndButtonHitTestAndEnable()
	{
		// Every new TU2DButton registers itself in this static list, so buttons from earlier tests
		// are removed first.
		TUGame.MouseClickL.Clear();
		TU2DWindow w = new TU2DWindow(0, 0, 20, 10) { Margin = 1, BorderWidth = 1 };
		Assert.True(w.isBorder(0, 0));
		Assert.True(w.isBorder(7.9f, 2.9f));
		Assert.False(w.isBorder(8, 0));
		Assert.False(w.isBorder(0, -3));
		w.Enable = false;
		Assert.False(w.draw());

		TU2DButton b = new TU2DButton(10, 10, 10, 10);
		Assert.Contains(b, TUGame.MouseClickL);
		// With no chooser set, even a click on the button returns false. A click outside it, or a
		// chooser that answers false, also returns false.
		Assert.False(b.wmMouseClickL(null, 10, 10));
		Chooser c = new Chooser();
		b.Choose = c;
		Assert.True(b.wmMouseClickL(null, 10, 10));
		Assert.Same(b, c.Chosen);
		Assert.False(b.wmMouseClickL(null, 20, 10));
		c.Answer = false;
		Assert.False(b.wmMouseClickL(null, 12, 8));
		b.Enable = false;
		Assert.False(b.draw(0, 0));

		TU2DMenu m = new TU2DMenu(1, 1);
		m.setChoose(c);
		TU2DButton mb = new TU2DButton(0, 0, 10, 10);
		m.set(0, mb);
		m.setParent(w);
		c.Answer = true;
		// While the parent window is disabled, the held button is not down and a click on it
		// returns false. Enabling the parent changes both.
		TUMain.MouseL = true;
		TUGame.MouseXf = TUGame.MouseYf = 0;
		Assert.False(mb.wmMouseClickL(null, 0, 0));
		Assert.False(mb.isDown());
		w.Enable = true;
		Assert.True(mb.isDown());
		Assert.True(mb.wmMouseClickL(null, 0, 0));
		TUMain.MouseL = false;
	}

	[Fact]
	public void MenuHandsItsHandlerOn()
	{
		Chooser own = new Chooser(), menu = new Chooser(), all = new Chooser();
		TU2DMenu m = new TU2DMenu(1, 2);
		m.setChoose(menu);
		TU2DButton b0 = new TU2DButton(0, 0, 4, 4) { Choose = own };
		TU2DButton b1 = new TU2DButton(0, 0, 4, 4);
		m.set(new TU2DButton[] { b0, b1 });
		// A button keeps a chooser it already has, but setChoose called after set replaces the
		// chooser on every button.
		Assert.Same(own, b0.Choose);
		Assert.Same(menu, b1.Choose);
		m.setChoose(all);
		Assert.Same(all, b0.Choose);
		m.Enable = false;
		Assert.False(m.draw(0, 0));

		TU2DWindow parent = new TU2DWindow();
		m.setParent(parent);
		Assert.Same(m, parent.Children[0]);
	}

	[Fact]
	public void GameMapsPixelsToLogicalScreen()
	{
		// toXf subtracts half the width and divides by OrthoMag. toYf maps row 0 to 299 and row
		// 599 to -300. At OrthoMag 2, pixel 800 maps to (800 - 400) / 2 = 200.
		TUGame.OrthoMag = 1;
		TUGame.Viewport(0, 0, 800, 600);
		Assert.Equal(0f, TUGame.toXf(400));
		Assert.Equal(299f, TUGame.toYf(0));
		Assert.Equal(-300f, TUGame.toYf(599));
		TUGame.OrthoMag = 2;
		Assert.Equal(200f, TUGame.toXf(800));
		TUGame.OrthoMag = 1;
	}

	static Bitmap Sheet()
	{
		// Four columns and two rows of 4 by 4 tiles, tile n filled with red n * 30.
		Bitmap bmp = new Bitmap(18, 8);
		for (int y = 0; y < 8; y++)
			for (int x = 0; x < 18; x++)
				bmp.SetPixel(x, y, Color.FromArgb(x / 4 * 30 + y / 4 * 120, 0, 0));
		return bmp;
	}

	[Fact]
	public void ImageChipNumbersTilesByRows()
	{
		TUImageChip chip = new TUImageChip(new TUImage(Sheet()), 4, 4);
		Assert.Equal(4, chip.column());
		Assert.Equal(2, chip.row());
		// Tile images are 4 wide, and getImage returns the same instance each time for a tile.
		Assert.Equal(6, chip.getImage(6).getWidth() + 2);
		Bitmap shot = new Bitmap(4, 4);
		using (Graphics g = Graphics.FromImage(shot)) chip.draw(6, g, 0, 0);
		Assert.Equal(180, shot.GetPixel(1, 1).R);
		Assert.Same(chip.getImage(6), chip.getImage(6));
	}

	[Fact]
	public void ImageMapTypesByPosition()
	{
		TUImageMap map = new TUImageMap(3, 2);
		map.set(new TUImageChip(new TUImage(Sheet()), 4, 4));
		map.set(new short[] { 0, 1, 2, 3, 4, 5, 6, 7 });
		// Types are stored row by row: in a map 3 wide, cell (2, 1) is index 5.
		Assert.Equal(5, map.getTypei(2, 1));
		// Positions are divided by the 4-pixel chip size, so (5, 7.9) falls in cell (1, 1), index
		// 4. A sprite at x 9 and y 1 falls in cell (2, 0).
		Assert.Equal(4, map.getTypef(5, 7.9f));
		GSprite s = new GSprite(new TUImage(new Bitmap(2, 2))) { m_x = 9, m_y = 1 };
		Assert.Equal(2, map.getType(s));
		// A shorter array replaces only the leading cells.
		map.set(new short[] { 7 });
		Assert.Equal(7, map.getTypei(0, 0));
		Assert.Equal(5, map.getTypei(2, 1));
	}

	[Fact]
	public void KeyPadAngles()
	{
		// The key table is static, so it is cleared before and after the test.
		System.Array.Clear(TUKey.s_sbaKey, 0, TUKey.s_sbaKey.Length);
		Assert.Equal(-1, TUKeyPad.getAngle8());
		TUKey.wmDown((int)Keys.Right);
		Assert.Equal(0, TUKeyPad.getAngle8());
		TUKey.wmDown((int)Keys.Up);
		Assert.Equal(1, TUKeyPad.getAngle8());
		TUKey.wmDown((int)Keys.Left);
		// Angles count eighths counterclockwise from Right. Left and Right cancel each other, so
		// Up alone gives 2, and once Up is released the result is -1. Left with Down gives 5.
		Assert.Equal(2, TUKeyPad.getAngle8());
		TUKey.wmUp((int)Keys.Up);
		Assert.Equal(-1, TUKeyPad.getAngle8());
		TUKey.wmUp((int)Keys.Right);
		TUKey.wmDown((int)Keys.Down);
		Assert.Equal(5, TUKeyPad.getAngle8());
		System.Array.Clear(TUKey.s_sbaKey, 0, TUKey.s_sbaKey.Length);
	}

	[Fact]
	public void SpritesCollideWhenBoxesTouch()
	{
		GSprite a = new GSprite(new TUImage(new Bitmap(10, 10)));
		GSprite b = new GSprite(new TUImage(new Bitmap(10, 10))) { m_x = 10 };
		// Boxes that only touch count as colliding. Moving b 0.5 further apart separates them, and
		// setCollision(12, 12) enlarges b's box until they meet again.
		Assert.True(a.isCollision(b));
		b.m_x = 10.5f;
		Assert.False(a.isCollision(b));
		b.setCollision(12, 12);
		Assert.True(a.isCollision(b));
		// Two boxes 2 high at y 0 and y 3 have a gap of 1 between them.
		Assert.False(GSprite.isCollision(0, 0, 2, 2, 0, 3, 2, 2));
	}
}
