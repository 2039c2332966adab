/*
 * Keeps a window's position, enabled flag and list of drawable items; drawing hands each item the
 * caller's offset plus the window's own position, so an outer caller can add its own origin.
 */
namespace jp.sytelio.free.tugame {
	using System.Windows.Forms;

	public class TUBaseWindow
	{
		public bool m_bEnable; //ウィンドウの有効フラグ
		public float m_fX; //ウィンドウのX位置。
		public float m_fY; //ウィンドウのY位置。
		protected System.Collections.Generic.List<ITU2DDraw> m_vDraw; //描画する情報。

		//コンストラクタ
		public TUBaseWindow(float x, float y)
		{
			m_fX = x;
			m_fY = y;
			m_bEnable = true;
			m_vDraw = new System.Collections.Generic.List<ITU2DDraw>();
		}

		/// <summary>
		/// X and Y stay at their default of 0.
		/// </summary>
		public TUBaseWindow()
		{
			m_bEnable = true;
			m_vDraw = new System.Collections.Generic.List<ITU2DDraw>();
		}



		/// <summary>
		/// Goes through getX and getY, so a subclass that overrides them moves every item it draws.
		/// </summary>
		public virtual void draw(ITU2DDraw d, float x, float y)
		{
			d.draw(x + getX(), y + getY());
		}

		public virtual void draw(float x, float y)
		{
			for(int i=0;i<m_vDraw.Count;++i){
				draw(m_vDraw[i], x, y);
			}
		}

		public virtual void draw()
		{
			draw(0, 0);
		}

		public virtual float getX()
		{
			return m_fX;
		}

		public virtual float getY()
		{
			return m_fY;
		}
		public virtual bool isEnable()
		{
			return m_bEnable;
		}
		/// <summary>
		/// Replaces an existing entry only; idx must be below m_vDraw.Count or the list throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void set(int idx, ITU2DDraw tu2dd)
		{
			m_vDraw[idx] = tu2dd;
		}


		public virtual void setEnable(bool b)
		{
			m_bEnable = b;
		}
		/// <summary>
		/// The base window always returns false.
		/// </summary>
		public virtual bool wmTimer()
		{
			return false;
		}

	}
}
