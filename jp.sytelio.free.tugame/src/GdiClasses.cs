/*
 * A small 2D game toolkit on Windows Forms and GDI+. Sprite wraps a TUImage, drawn centred on its
 * position, with box collision and key-driven movement. TUImageChip cuts a sheet into equal cells,
 * caching each cell on first use, and TUImageMap draws a row-major grid of cell indices through
 * it. TUKey keeps one static pressed/released flag per key code, which TUKeyPad reads. TUPanel
 * forwards key and paint events to TUGame; its draw methods use the Graphics held only while
 * OnPaint runs, so they must be called from inside wmPaint.
 */
using System;			// AppDomain, Enum, Math
using System.Windows.Forms;	// Form, Keys
using System.Drawing;		// Bitmap, Graphics, Font, Color

namespace jp.sytelio.free.tugame
{

/////////////////////////////////
// スプライト
public class Sprite
{
	private TUImage m_tui;		// TUImage
	public  float   m_x, m_y;	// 表示座標
	/// <summary>
	/// Zero means unset: the collision getters then fall back to the displayed size, so a
	/// zero-sized hit box cannot be set.
	/// </summary>
	private float   m_fCollisionW;	// 当たり判定本来の横幅
	private float   m_fCollisionH;	// 当たり判定本来の高さ
	private float   m_fMoveSpeed = 1;	// キーボードで移動する移動速度

	public Sprite(TUImage tui)
	{
		m_tui = tui;
	}

	public Sprite(string fname)
	{
		m_tui = new TUImage(fname);
	}

	public Sprite(string fname, int x, int y, int w, int h)
	{
		m_tui = new TUImage(fname).getSubimage(x, y, w, h);
	}

	// exe と同じディレクトリから読み出す
	public static Bitmap readBMP(string fname)
	{
		return new Bitmap(AppDomain.CurrentDomain.BaseDirectory + fname);
	}

	// キーボードによる移動速度にaを加える
	public void addMoveSpeed(float a)
	{
		this.m_fMoveSpeed += a;
	}

	public void draw(Graphics g)
	{
		m_tui.drawCenter(g, m_x, m_y);
	}

	// 当たり判定本来の高さを返す 未設定なら getHeight()
	public float getCollisionHeight()
	{
		// Collision size is independent of the image, so a hit box can be smaller than the sprite,
		// e.g. 16x16 on a 32x32 image.
		if (this.m_fCollisionH != 0) return this.m_fCollisionH;
		return this.getHeight();
	}

	// 当たり判定本来の横幅を返す 未設定なら getWidth()
	public float getCollisionWidth()
	{
		if (this.m_fCollisionW != 0) return this.m_fCollisionW;
		return this.getWidth();
	}

	// 実際に表示する高さを返す
	public float getHeight()
	{
		return m_tui.getHeight();
	}

	// 実際に表示する横幅を返す
	public float getWidth()
	{
		return m_tui.getWidth();
	}

	// 当たり判定
	public bool isCollision(Sprite sp)
	{
		// Both boxes are centred on m_x/m_y, matching drawCenter, not anchored at the top-left.
		return this.isCollision(sp.m_x, sp.m_y, sp.getCollisionWidth(), sp.getCollisionHeight());
	}

	// 当たり判定
	public bool isCollision(float x, float y, float w, float h)
	{
		return isCollision(m_x, m_y, getCollisionWidth(), getCollisionHeight(), x, y, w, h);
	}

	// 当たり判定
	public static bool isCollision(float x0, float y0, float w0, float h0, float x1, float y1, float w1, float h1)
	{
		// Boxes overlap when the centre distance is within half the summed sizes on both axes;
		// with x0=100, w0=32, x1=130, w1=32 this gives 30 <= 32, a hit. Touching edges count
		// because the test uses <=.
		return System.Math.Abs(x0 - x1) <= (w0 + w1) / 2 && System.Math.Abs(y0 - y1) <= (h0 + h1) / 2;
	}

	public void move(int kc)
	{
		// Moves one 32-pixel step per call, so calling it once per key-down event gives grid
		// movement; m_fMoveSpeed is not used here.
		if (kc == (int)Keys.Right) m_x += 32;
		if (kc == (int)Keys.Left ) m_x -= 32;
		if (kc == (int)Keys.Up   ) m_y -= 32;
		if (kc == (int)Keys.Down ) m_y += 32;
	}

	public void move(sbyte[] key)
	{
		// Continuous movement: each pressed key adds m_fMoveSpeed per call, so diagonals move the
		// full speed on both axes.
		if (key[(int)Keys.Right] > 0) m_x += m_fMoveSpeed;
		if (key[(int)Keys.Left ] > 0) m_x -= m_fMoveSpeed;
		if (key[(int)Keys.Down ] > 0) m_y += m_fMoveSpeed;
		if (key[(int)Keys.Up   ] > 0) m_y -= m_fMoveSpeed;
	}

	public void move()
	{
		if (TUKeyPad.isRight()) m_x += m_fMoveSpeed;
		if (TUKeyPad.isLeft() ) m_x -= m_fMoveSpeed;
		if (TUKeyPad.isDown() ) m_y += m_fMoveSpeed;
		if (TUKeyPad.isUp()   ) m_y -= m_fMoveSpeed;
	}

	// TUImage
	public void set(TUImage tui)
	{
		this.m_tui = tui;
	}

	// 当たり判定を設定する
	public void setCollision(float width, float height)
	{
		this.m_fCollisionW = width;
		this.m_fCollisionH = height;
	}

	// キーボードで移動時の移動速度を設定する
	public void setMoveSpeed(float v)
	{
		m_fMoveSpeed = v;
	}
} // Sprite

/////////////////////////////////
// image
public class TUImage
{
	private Bitmap m_bmp;	// Bitmap

	public TUImage(string fname)
	{
		m_bmp = TUGame.readBMP(fname, true);
	}

	public TUImage(Bitmap bmp)
	{
		m_bmp = bmp;
	}

	public void draw(Graphics g, float x, float y)
	{
		g.DrawImage(m_bmp, x, y);
	}

	public void drawCenter(Graphics g, float x, float y)
	{
		// Shifts by half the bitmap size so (x, y) becomes the image centre.
		draw(g, x - getWidth() / 2, y - getHeight() / 2);
	}

	// 部分画像
	public static Bitmap getSubimage(Bitmap bmp, int x, int y, int w, int h)
	{
		// Cloning keeps the source pixel format; the rectangle must lie inside the bitmap.
		return bmp.Clone(
			new Rectangle(x, y, w, h),
			bmp.PixelFormat
		);
	}

	public static Bitmap readBMP(string fname)
	{
		// exe と同じディレクトリから読み出す
		return new Bitmap(AppDomain.CurrentDomain.BaseDirectory + fname);
	}

	public int getHeight()
	{
		return m_bmp.Height;
	}

	public int getWidth()
	{
		return m_bmp.Width;
	}

	// 部分画像
	public TUImage getSubimage(int x, int y, int w, int h)
	{
		return new TUImage(getSubimage(m_bmp, x, y, w, h));
	}
} // TUImage

/////////////////////////////////
// image
// 敵の画像 idx を指定すると画像が切り替わる
public class TUImageChip
{
	private TUImage m_tui;		// TUImage
	private TUImage[] m_tuia;	// 自分で作る部分画像
	private int m_width, m_height;	// 画像１枚あたり

	public TUImageChip(string fname, int width, int height)
	{
		init(new TUImage(fname), width, height);
	}

	public TUImageChip(TUImage tui, int width, int height)
	{
		init(tui, width, height);
	}

	// 横枚数
	public int column()
	{
		// Integer division drops partial cells: a 100-pixel-wide sheet with 32-pixel cells gives 3
		// columns.
		return m_tui.getWidth() / m_width;
	}

	// 初期化
	private void init(TUImage tui, int width, int height)
	{
		this.m_tui = tui;
		this.m_width = width;
		this.m_height = height;
		// Cells are only allocated as slots here; getImage fills them on demand. width and height
		// must be nonzero for column() and row().
		this.m_tuia = new TUImage[column() * row()];
	}

	// 描画
	public void draw(int idx, Graphics g, float x, float y)
	{
		getImage(idx).draw(g, x, y);
	}

	// TUImage
	public TUImage getImage(int idx)
	{
		if (m_tuia[idx] == null) {	// 作ってない
			// Cell indices run left to right, then down: with 3 columns, idx 5 is column 2, row 1,
			// cut from pixel (64, 32). idx must be below column()*row().
			int x = idx % column();
			int y = idx / column();
			m_tuia[idx] = m_tui.getSubimage(x * m_width, y * m_height, m_width, m_height);
		}
		return m_tuia[idx];
	}

	// 高さ
	public int getHeight()
	{
		return m_height;
	}

	// 横幅
	public int getWidth()
	{
		return m_width;
	}

	// 縦枚数
	public int row()
	{
		return m_tui.getHeight() / m_height;
	}
} // TUImageChip

/////////////////////////////////
// map
public class TUImageMap
{
	private TUImageChip m_tuic;	// 表示に使うTUImageChip
	private int m_column, m_row;	// 横の数、縦の数
	/// <summary>
	/// Row-major: entry y*m_column + x is the chip index for tile (x, y).
	/// </summary>
	private short[] m_sa;		// タイプ配列 (横x縦)

	public TUImageMap(int column, int row)
	{
		init(column, row);
	}

	// 初期化
	private void init(int column, int row)
	{
		this.m_column = column;
		this.m_row = row;
		m_sa = new short[column * row];
	}

	// 書く
	public void draw(Graphics g, float x, float y)
	{
		// The chip must have been set with set(TUImageChip) first; tile size comes from its cell
		// size.
		int cw = m_tuic.getWidth();
		int ch = m_tuic.getHeight();
		int i = 0;
		for (int j = 0; j < m_row; j++) {
			// i runs through m_sa continuously while k resets each row, so it stays equal to
			// j*m_column + k.
			for (int k = 0; k < m_column; i++, k++)
				m_tuic.draw(m_sa[i], g,
					x + k * cw,
					y + j * ch
				);
		}
	}

	// Spriteの座標からタイプを取得
	public short getType(Sprite s)
	{
		return getTypef(s.m_x, s.m_y);
	}

	public short getTypef(float x, float y)
	{
		return getTypei(getXf(x), getYf(y));
	}

	public short getTypei(int x, int y)
	{
		return m_sa[y * m_column + x];
	}

	public int getX(Sprite s)
	{
		return getXf(s.m_x);
	}

	// 指定した座標がどのタイルに位置するか
	public int getXf(float x)
	{
		// Converts a pixel coordinate to a tile column by truncating division: x=70 with 32-pixel
		// tiles gives column 2.
		return (int)(x / m_tuic.getWidth());
	}

	public int getY(Sprite s)
	{
		return getYf(s.m_y);
	}

	public int getYf(float y)
	{
		return (int)(y / m_tuic.getHeight());
	}

	// TUImageChip
	public void set(TUImageChip tuic)
	{
		m_tuic = tuic;
	}

	// 配列 (0 - m_tuic.length()-1)
	public void set(short[] sa)
	{
		// 大きい配列を突っ込んでも大丈夫・小さい配列の場合は残りはそのまま
		for (int i = 0; i < sa.Length && i < m_sa.Length; i++)
			m_sa[i] = sa[i];
	}
} // TUImageMap

/////////////////////////////////
// key
public class TUKey
{
	/// <summary>
	/// Indexed directly by key code, so the array needs at least 256 entries; values are 1 while
	/// held and 0 after release. Static, so every TUKey and TUKeyPad user shares it.
	/// </summary>
	public static sbyte[]  s_sbaKey = new sbyte[Math.Max(256, Enum.GetNames(typeof(Keys)).Length)];

	// WM_KEYDOWNが来た
	public static void wmDown(int code)
	{
		s_sbaKey[code] = 1;
	}

	// WM_KEYUPが来た
	public static void wmUp(int code)
	{
		s_sbaKey[code] = 0;
	}
}

/////////////////////////////////
// keypad
public class TUKeyPad : TUKey
{
	public static sbyte getA()
	{
		// Z and Enter both act as the A button; the larger flag wins, so either key reports 1.
		return Math.Max(s_sbaKey[(int)Keys.Z], s_sbaKey[(int)Keys.Enter]);
	}

	// 方向 0=右 2=上 4=左 6=下 -1=なし
	public static int getAngle8()
	{
		int n = 0;
		// Indexed by the bit mask built below (right=1, up=2, left=4, down=8). Right+Up is 3,
		// giving 1, a diagonal. Opposite keys cancel: Right+Left is 5, giving -1, and
		// Right+Up+Left is 7, leaving up (2).
		int[] ia = {-1, 0, 2, 1, 4, -1, 3, 2, 6, 7, -1, 0, 5, 6, 4, -1};
		if (isRight()) n |= 1;
		if (isUp()   ) n |= 2;
		if (isLeft() ) n |= 4;
		if (isDown() ) n |= 8;
		return ia[n];
	}

	public static bool isRight()
	{
		return s_sbaKey[(int)Keys.Right] > 0;
	}

	public static bool isLeft()
	{
		return s_sbaKey[(int)Keys.Left] > 0;
	}

	public static bool isDown()
	{
		return s_sbaKey[(int)Keys.Down] > 0;
	}

	public static bool isUp()
	{
		return s_sbaKey[(int)Keys.Up] > 0;
	}
}

/////////////////////////////////
// panel
public class TUPanel : Form
{
	private TUGame m_tug;
	private Graphics m_g;
	private SolidBrush m_sb;	// 描画色
	private Font m_font;

	private float m_fScaleX, m_fScaleY;	// スケール (倍率変更)

	public TUPanel(TUGame tug)
	{
		init(tug);
	}

	public TUPanel(TUGame tug, int width, int height)
	{
		init(tug);
		setClientSize(width, height);
	}

	// 初期化
	private void init(TUGame tug)
	{
		m_tug = tug;
		// init also sets a white brush, so draw(string) and fillRect work before any setColor
		// call.
		this.m_font = new Font("MS UI Gothic", 16);
		this.setDoubleBuffer(true);
		this.setColor(0xffffff);
	}

	// WM_KEYDOWN
	protected override void OnKeyDown(KeyEventArgs e)
	{
		// e.KeyCode has modifier bits removed, so the value fits the 256-entry key array.
		m_tug.wmKeyDown(e.KeyCode);
	}

	// WM_KEYUP
	protected override void OnKeyUp(KeyEventArgs e)
	{
		m_tug.wmKeyUp(e.KeyCode);
	}

	// WM_PAINT つまり描画処理・描画命令のチャンス
	protected override void OnPaint(PaintEventArgs e)
	{
		// The Graphics is kept so that the draw methods called from wmPaint can use it. It belongs
		// to the paint event, which disposes it, so it is dropped once wmPaint returns.
		m_g = e.Graphics;

		// スケールが設定されている時だけ変換する (0だと何も表示されない)
		if (m_fScaleX != 0 && m_fScaleY != 0) {
			m_g.ScaleTransform(m_fScaleX, m_fScaleY);
			// 画像ファイルのぼやけを消す
			m_g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			// ピクセルのずれを補正
			m_g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
		}

		// Every draw method below reads m_g, which is non-null only during this call unless
		// clearResolution created one.
		m_tug.wmPaint();
		m_g = null;
	}

	// DPIを合わせるメソッド m_gは 今のDC と同じ
	public void clearResolution(Bitmap bmp)
	{
		if (m_g == null) m_g = this.CreateGraphics();
		// Matching the bitmap DPI to the screen stops DrawImage from rescaling it by the DPI
		// ratio.
		bmp.SetResolution(m_g.DpiX, m_g.DpiY);
	}

	// 描画 (Sprite)
	public void draw(Sprite s)
	{
		s.draw(m_g);
	}

	// 描画 (TUImage)
	public void draw(TUImage tui, float x, float y)
	{
		tui.draw(m_g, x, y);
	}

	// 描画 (TUImageMap)
	public void draw(TUImageMap tuim, float x, float y)
	{
		tuim.draw(m_g, x, y);
	}

	// 描画 (文字)
	public void draw(string s, float x, float y)
	{
		m_g.DrawString(s, m_font, m_sb, x, y);
	}

	// 塗りつぶし矩形
	public void fillRect(int x, int y, int width, int height)
	{
		// If m_sb is null, nothing is drawn.
		if (m_sb == null) return;
		m_g.FillRectangle(m_sb, x, y, width, height);
	}

	// Graphics取得
	public Graphics getGraphics()
	{
		return m_g;
	}

	// 背景色変更
	public void setBackground(int rgb)
	{
		this.BackColor = getColorRGB(rgb);
	}

	// 画面サイズ
	public void setClientSize(int width, int height)
	{
		this.ClientSize = new Size(width, height);
	}

	// 描画色
	public void setColor(int rgb)
	{
		// A new brush is made on each call, and the previous one is disposed.
		if (m_sb != null) m_sb.Dispose();
		m_sb = new SolidBrush(getColorRGB(rgb)); 
	}

	// 画面左上の座標
	public void setDesktopLocation(int x, int y)
	{
		this.DesktopLocation = new Point(x, y);
	}

	// ダブルバッファリング (ちらつき防止)
	public void setDoubleBuffer(bool b)
	{
		SetStyle(ControlStyles.DoubleBuffer,   b);
		// UserPaint and AllPaintingInWmPaint make the form paint only in OnPaint, so the buffered
		// frame is shown whole.
		SetStyle(ControlStyles.UserPaint,      b);
		SetStyle(ControlStyles.AllPaintingInWmPaint,  b);

	}

	// スケール
	public void setScale(float x, float y)
	{
		m_fScaleX = x;
		m_fScaleY = y;
	}

	// 表示された時の座標
	public void setStartLocation(int x, int y)
	{
		// Location only takes effect at first show when StartPosition is Manual.
		this.StartPosition = FormStartPosition.Manual;
		this.Location = new Point(x, y);
	}

	// COLORREF (RGB値) -> Color
	public static Color getColorRGB(int rgb)
	{
		// ARGBに変換つまりα値を加える
		return Color.FromArgb(unchecked((int)0xff000000) | rgb);
	}
} // TUPanel

} // jp.sytelio.free.tugame
