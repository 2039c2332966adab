/*
 * Holds text with a position and size, and draws it with the font from TUMain. The first draw
 * builds a TUElements from the font, and later draws reuse it. Changing the text, position or size
 * releases it so the next draw rebuilds it.
 */
namespace jp.sytelio.free.tuogl
{
  public class TUString
  {
	public TUElements mTUE;

    protected TUFont mTUF = null;

	protected char[] mWCA = null;
    protected float mX = 0;
    protected float mY = 0;
    protected float mWidth;
    protected float mHeight;
	protected uint mColor = 0;
	protected uint mBorder = 0;

	public TUString(string s, float x, float y, float width, float height)
	  { init( s.ToCharArray(), x, y, width, height ); }
	public TUString(char[] wca, float x, float y, float width, float height)
	  { init( wca, x, y, width, height ); }

	public TUString(string s, float x, float y)
	  { init( s.ToCharArray(), x, y ); }
	public TUString(string s)
	  { init( s.ToCharArray(), 0, 0 ); }

	public TUString(char[] wca, float x, float y)
	  { init( wca, x, y ); }
	public TUString(char[] wca)
	  { init( wca, 0, 0 ); }

	public TUString()
	  { init( null, 0, 0 ); }

	public void draw(float x, float y)
	  { setXY(x, y); draw(); }

    public void draw()
	{

	  if(mTUF==null) {
		mTUF = TUMain.getFont();
		// A zero color or border means the font's own value is used.
		if(mColor==0) { mColor = mTUF.Color; }
		if(mBorder==0) { mBorder = mTUF.Border; }
	  }
	  if(mTUE==null) {
		// The font is shared, so this string's colors are written onto it before the elements are
		// built; a zero width or height becomes the font size.
		mTUF.Color = mColor; mTUF.Border = mBorder;
		if(mWidth==0) { mWidth = this.mTUF.fSize; }
		if(mHeight==0) { mHeight = this.mTUF.fSize; }
		mTUE = mTUF.createTUElements(mWCA, mX, mY, mWidth, mHeight);
	  }
	  bool bCSEnabled = begin();
	  mTUF.draw(mTUE);
	  // This runs only when begin changed the color array state, and it sets that state back to
	  // its earlier value.
	  if(bCSEnabled)
		{ GL1.setClientState(GL1.GL_COLOR_ARRAY, !isColorArray()); }
	}

	public float getHeight() { float f = mHeight; return f ; }

	public float getWidth() { float f = mWidth; return f ; }

	public void init(char[] wca, float x, float y, float width, float height)
	{
	  init(wca, x, y);
	  mWidth = width; mHeight = height;
	}

	public void init(char[] wca, float x, float y)
	{
	  mWCA = wca;
	  mX = x; mY = y;
	  // Size is reset to zero here; the five-argument init sets it again afterwards.
	  mWidth = 0; mHeight = 0;
	}

	public bool isColorArray()
	{
	  int i = ( mColor==0 && mBorder==0 ) ? 0 : 1 ;
	  bool b = ( i != 0 ) ;
	  return b;
	}

	public void set(char[] wca)
	{
		// Releasing the cached elements makes draw rebuild them with the new text.
		if(mTUE!=null)
		{
			mTUE.release(); mTUE=null;
		}
		mWCA = wca;
	}

	public void set(string s)
	  { set( s.ToCharArray() ); }

	public void setWH(float width, float height)
	{
		// サイズを変更する際は、TUElements を無効にする。
		if(mTUE!=null)
		{
			// The cache is kept when the size has not changed.
			if(mWidth != width || mHeight != height)
			{
				mTUE.release(); mTUE=null;
			}
		}
		mWidth = width;
		mHeight = height;
	}

	public void setXY(float x, float y)
	{
		// 位置を変更する際は、TUElements を無効にする。
		if(mTUE!=null)
		{
			if(mX != x || mY != y)
			{
				mTUE.release(); mTUE=null;
			}
		}
		mX = x;
		mY = y;
	}

	public string toString()
	  { string s = new string( mWCA ) ; return s ; }

    protected bool begin()
    {
		// This returns true only if it flipped the state, for example turning the color array on
		// when mColor is nonzero.
		if( GL1.IsEnabled(GL1.GL_COLOR_ARRAY) == isColorArray() ) return false ;
    	GL1.setClientState( GL1.GL_COLOR_ARRAY, isColorArray() );
    	return true ;
    }
  }
}
