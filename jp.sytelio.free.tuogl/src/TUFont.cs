/*
 * Draws text from a glyph atlas: one alpha texture is split into square cells, and each cell holds
 * one character's bitmap, filled on first use. A character draw finds or fills a cell through
 * getIndex, points the texture coordinates at it and draws a four-vertex strip. Text draws add up
 * the advance each glyph returns. The use counts in m_fa and their total fCount choose which cell
 * a new character evicts. createTUElements runs the same draw path with m_build set, collecting
 * quads into a TUElements that draw(TUElements) replays.
 */
using System;
using System.Drawing;

namespace jp.sytelio.free.tuogl
{
	public class TUFont
	{
		public float fSize = SIZE;
		/// <summary>
		/// When true, quads grow upward from y instead of downward, both in immediate drawing and
		/// in addQuad.
		/// </summary>
		public bool bReverse = false;
		/// <summary>
		/// Extra advance that getWidth adds to every glyph, halved along with the rest for
		/// characters TULib.isHankaku accepts.
		/// </summary>
		public float m_fBetween = 0;

		/// <summary>
		/// ARGB; zero skips the shadow and border and keeps the current GL colour.
		/// </summary>
		public uint Color;
		/// <summary>
		/// ARGB outline colour; zero draws none.
		/// </summary>
		public uint Border;
		public static float SIZE = 24;
		/****************************/
		/* TUアプリの共通パターンで */
		/* プロパティとメソッドを統一 */
		/* ********************** *****/
		protected int iTexID;
		protected int iTexSize;
		protected short sFontSize;
		protected char[] wca;
		/// <summary>
		/// Use count per cell; fCount tracks their total.
		/// </summary>
		protected float[] m_fa;
		protected float fCount;
		protected int iIdx;
		/// <summary>
		/// Set while the texture matrix is pushed and scaled, so nested draws skip doing it again.
		/// </summary>
		protected bool bScaleTexture;
		protected Font font;
		/// <summary>
		/// Scratch corners and texel coordinates for one immediate quad, rewritten for each glyph.
		/// </summary>
		protected TUBufferEx tubeVertex = new TUBufferEx(new float[8], GL1.GL_FLOAT);
		protected TUBufferEx tubeTexCoord = new TUBufferEx(new short[8], GL1.GL_SHORT);

		public TUFont(short fontsize, int texsize)
		{
			init(fontsize, texsize);
		}

		public TUFont(short fontsize)
		{
			init(fontsize);
		}

		/// <summary>
		/// Returns whether 2D texturing was already on; callers turn it off again only when this
		/// returns false.
		/// </summary>
		public bool checkInit()
		{
			if (!isInit())
			{
				init(24);
			}
			if (GL1.IsEnabled(GL1.GL_TEXTURE_2D))
			{
				return true;
			}
			else GL1.Enable(GL1.GL_TEXTURE_2D);
			return false;
		}

		/// <summary>
		/// A false result means this call pushed the texture matrix, and the caller must call
		/// popMatrix.
		/// </summary>
		public bool checkScaleTexture()
		{
			if (bScaleTexture) return true;
			pushMatrix();
			return false;
		}

		public float draw(string str, float x, float y, float f, float w, float h)
		{
			float r = draw(str.ToCharArray(), x, y, f, w, h);
			return r;
		}

		public float draw(string str, float x, float y, float width, float height)
		{
			float r = draw(str.ToCharArray(), x, y, width, height);
			return r;
		}

		public float draw(string str, float x, float y)
		{
			float r = draw(str, x, y, fSize, fSize);
			return r;
		}

		/// <summary>
		/// Wraps when the next advance would pass w: the pen goes back to x and y drops by h. The
		/// result is the final pen x. With Color zero, f 24, x 0 and w 50, the pen goes 24, 48,
		/// then 48+24 &gt; 50 wraps, and it ends at 24.
		/// </summary>
		public float draw(char[] wca, float x, float y, float f, float w, float h)
		{
			int i;
			float width;
			float xx = x;
			for (i = 0; i < wca.Length; i++)
			{
				if (xx + getWidth(wca[i], f) > w)
				{
					xx = x;
					y -= h;
				}
				xx += draw(wca[i], xx, y, f, f);
			}
			width = xx;
			return width;
		}

		public float draw(char[] wca, float x, float y, float width, float height)
		{
			int i;
			for (i = 0; i < wca.Length; i++)
			{
				x += draw(wca[i], x, y, width, height);
			}
			return x;
		}

		public float draw(char[] wca, float x, float y)
		{
			float r = draw(wca, x, y, fSize, fSize);
			return r;
		}

		/// <summary>
		/// With Color set and width 24, fscale is about 2.18 and the returned advance wi about
		/// 21.82. For characters TULib.isHankaku accepts, wi is about 17.45 and the quad about
		/// 39.27 wide. This advance is wi, not getWidth.
		/// </summary>
		public float draw(char wc, float x, float y, float width, float height)
		{
			if (Color != 0x00000000)
			{
				float w = width;
				float h = height;
				float fscale = (float)(w / 11.0);
				float wi = (float)(w - fscale);
				// 置き場所と大きさを修正する
				if (TULib.isHankaku(wc))
				{
					wi = (float)(wi * 4.0 / 5.0);
					w = (float)(wi * 2.0 + fscale * 2.0);
					y = (float)(y + fscale / 4.0);
				}
				else
				{
					y = (float)(y + fscale / 2.0);
				}
				x = (float)(x - fscale / 2.0);
				if (Border != 0x00000000)
				{
					setColor(Border);
					drawMain(wc, x - 0.125f, y + 0.125f, w, h);
					drawMain(wc, x + 0.375f, y + 0.125f, w, h);
					drawMain(wc, x - 0.125f, y - 0.375f, w, h);
					drawMain(wc, x + 0.375f, y - 0.375f, w, h);
				}
				// Shadow: the alpha byte is masked with 0xaa (0xFF becomes 0xAA) and the copy is
				// shifted +0.25 in x and -0.25 in y, under the full-colour glyph.
				setColor(Color & 0xaaffffff);
				drawMain(wc, (float)(x + 0.25), (float)(y - 0.25), w, h);
				setColor(Color);
				drawMain(wc, x, y, w, h);
				return wi;
			}
			else
			{
				return drawMain(wc, x, y, width, height);
			}
		}

		public float draw(char wc, float x, float y)
		{
			float r = draw(wc, x, y, fSize, fSize);
			return r;
		}

		protected float drawMain(char wc, float x, float y, float width, float height)
		{
			int idx;
			bool b1, b2;
			float r;

			// While collecting, the quad is recorded and nothing is drawn.
			if (m_build != null) return addQuad(wc, x, y, width, height);

			bool alreadyInit = checkInit();

			// Bound before the lookup, since a missing character is uploaded into the bound
			// texture.
			GL1.BindTexture(GL1.GL_TEXTURE_2D, (uint)iTexID);
			b1 = GL1.IsEnabled(GL1.GL_TEXTURE_COORD_ARRAY);
			if (!b1)
			{
				GL1.EnableClientState(GL1.GL_TEXTURE_COORD_ARRAY);
			}

			b2 = checkScaleTexture();

			idx = TexCoordPointer(wc);
			VertexPointerWH(x, y, width, height);
			DrawArrays();

			if (!b2)
				popMatrix();

			if (!b1)
			{
				GL1.DisableClientState(GL1.GL_TEXTURE_COORD_ARRAY);
			}

			if (!alreadyInit)
			{
				GL1.Disable(GL1.GL_TEXTURE_2D);
			}

			// TUアプリの共通パターンで追記
			m_fa[idx] = (float)(m_fa[idx] + 1.0);
			// Higher counts make this cell less likely to be evicted.
			fCount = (float)(fCount + 1.0);

			r = getWidth(wc, width);
			return r;
		}

		/// <summary>
		/// Element vertices are shorts in 1/UNIT steps, so glyphs keep their fractional placement.
		/// </summary>
		protected const float UNIT = 16f;
		/// <summary>
		/// While createTUElements runs, drawMain collects each glyph's quad here (x, y, z, s, t and
		/// R, G, B, A per vertex) instead of drawing it.
		/// </summary>
		protected System.Collections.Generic.List<short> m_build = null;
		protected System.Collections.Generic.List<byte> m_buildColor = null;
		/// <summary>
		/// Colour stored with each collected vertex; it starts from Color.
		/// </summary>
		protected uint m_uColor;

		protected void setColor(uint argb)
		{
			m_uColor = argb;
			if (m_build == null) GL1.Color4(argb);
		}

		/// <summary>
		/// Builds the text once as elements, one textured quad per glyph, laid out as
		/// draw(char[], x, y, width, height) lays it out.
		/// </summary>
		public TUElements createTUElements(char[] wca, float x, float y, float width, float height)
		{
			System.Collections.Generic.List<short> build = new System.Collections.Generic.List<short>();
			System.Collections.Generic.List<byte> color = new System.Collections.Generic.List<byte>();
			m_build = build;
			m_buildColor = color;
			m_uColor = Color;
			try
			{
				draw(wca, x, y, width, height);
			}
			finally
			{
				// Cleared even if drawing throws, so later draws render again.
				m_build = null;
				m_buildColor = null;
			}
			// Five shorts per vertex, x y z s t, and six vertices per glyph: two glyphs give n =
			// 12.
			int n = build.Count / 5;
			short[] vtx = new short[n * 3];
			short[] tex = new short[n * 2];
			for (int i = 0; i < n; i++)
			{
				build.CopyTo(i * 5, vtx, i * 3, 3);
				build.CopyTo(i * 5 + 3, tex, i * 2, 2);
			}
			TUPrimitive tup = new TUPrimitive(vtx, 3);
			tup.TexCoord = new TUBufferEx(tex, GL1.GL_SHORT);
			tup.TexCoord.GLSize = 2;
			tup.Color = new TUBufferEx(color.ToArray(), GL1.GL_UNSIGNED_BYTE);
			tup.Color.GLSize = 4;
			tup.createNormalPlane(GL1.GL_BYTE);
			return new TUElements(tup);
		}

		protected float addQuad(char wc, float x, float y, float width, float height)
		{
			if (!isInit()) init(24);
			GL1.BindTexture(GL1.GL_TEXTURE_2D, (uint)iTexID);
			int idx = getIndex(wc);
			// Texel coordinates: cell 23 of a 10-column atlas with 24-pixel glyphs starts at (75,
			// 50).
			short tx0 = getX(idx), ty0 = getY(idx);
			short tx1 = (short)(tx0 + sFontSize), ty1 = (short)(ty0 + sFontSize);
			float y1 = bReverse ? y + height : y - height;
			// Strip order as VertexPointerWH gives it, drawn as the triangles 0 1 2 and 2 1 3.
			float[] vx = { x, x, x + width, x + width };
			float[] vy = { y, y1, y, y1 };
			short[] ts = { tx0, tx0, tx1, tx1 };
			short[] tt = { ty0, ty1, ty0, ty1 };
			foreach (int v in new int[] { 0, 1, 2, 2, 1, 3 })
			{
				// Stored in 1/UNIT steps: 10.3 becomes 165, and coordinates past about ±2047.9
				// overflow a short.
				m_build.Add((short)Math.Round(vx[v] * UNIT));
				m_build.Add((short)Math.Round(vy[v] * UNIT));
				m_build.Add(0);
				m_build.Add(ts[v]);
				m_build.Add(tt[v]);
				// Bytes 2, 1, 0 and 3 of the ARGB value give R, G, B, A.
				m_buildColor.Add(TULib.toByte(m_uColor, 2));
				m_buildColor.Add(TULib.toByte(m_uColor, 1));
				m_buildColor.Add(TULib.toByte(m_uColor, 0));
				m_buildColor.Add(TULib.toByte(m_uColor, 3));
			}
			// The quads name cell positions, so they show whatever character occupies those cells
			// when drawn.
			m_fa[idx] = (float)(m_fa[idx] + 1.0);
			fCount = (float)(fCount + 1.0);
			return getWidth(wc, width);
		}

		/// <summary>
		/// Draws elements made by createTUElements from the font texture, then puts back the
		/// texture state and matrices it changed.
		/// </summary>
		public void draw(TUElements tue)
		{
			bool alreadyInit = checkInit();
			GL1.BindTexture(GL1.GL_TEXTURE_2D, (uint)iTexID);
			bool b1 = GL1.IsEnabled(GL1.GL_TEXTURE_COORD_ARRAY);
			if (!b1)
			{
				GL1.EnableClientState(GL1.GL_TEXTURE_COORD_ARRAY);
			}
			bool b2 = checkScaleTexture();
			GL1.PushMatrix();
			// Undoes the UNIT factor of the stored positions.
			GL1.Scalef(1f / UNIT, 1f / UNIT, 1f);
			tue.draw();
			GL1.PopMatrix();
			if (!b2)
				popMatrix();
			if (!b1)
			{
				GL1.DisableClientState(GL1.GL_TEXTURE_COORD_ARRAY);
			}
			if (!alreadyInit)
			{
				GL1.Disable(GL1.GL_TEXTURE_2D);
			}
		}

		/// <summary>
		/// Scaling the texture matrix once here lets the inner draw skip its own push and pop.
		/// </summary>
		public float drawMatrix(char wc, float x, float y, float f)
		{
			bool alreadyInit = checkInit();
			pushMatrix();
			float r;
			r = draw(wc, x, y, f, f);
			popMatrix();
			if (!alreadyInit) GL1.Disable(GL1.GL_TEXTURE_2D);
			return r;
		}

		/// <summary>
		/// f 24 with m_fBetween 2 gives 26, or 13 for characters TULib.isHankaku accepts.
		/// </summary>
		public float getWidth(char wc, float f)
		{
			float width;
			// 送った文字サイズに応じて,文字の位置を決める
			float width0 = (float)(f + m_fBetween);
			if (TULib.isHankaku(wc))
			{
				width = (float)(width0 / 2.0);
			}
			else
			{
				width = width0;
			}
			return width;
		}

		/// <summary>
		/// The texture is allocated without data, so a cell holds nothing usable until a glyph is
		/// uploaded into it.
		/// </summary>
		public void init(short fontsize, int texsize)
		{
			sFontSize = fontsize;
			iTexSize = texsize;
			if (font != null) font.Dispose();
			font = new Font("MS Gothic", fontsize, GraphicsUnit.Pixel);
			wca = new char[size()];
			m_fa = new float[size()];
			if (iTexID != 0) GL1.DeleteTexture(iTexID);
			iTexID = (int)GL1.GenTexture();
			GL1.BindTexture(GL1.GL_TEXTURE_2D, (uint)iTexID);
			GL1.TexImage2D(GL1.GL_TEXTURE_2D, 0, GL1.GL_ALPHA, texsize, texsize, 0, GL1.GL_ALPHA, GL1.GL_UNSIGNED_BYTE, (java.nio.Buffer)null);
			GL1.EnableClientState(GL1.GL_VERTEX_ARRAY);
			GL1.Enable(GL1.GL_BLEND);
			GL1.BlendFunc(GL1.GL_SRC_ALPHA, GL1.GL_ONE_MINUS_SRC_ALPHA);	// 透過処理が必要なときのみ有効にすべき
			bool alreadyInit = GL1.IsEnabled(GL1.GL_TEXTURE_2D);			// 初期化前にテクスチャ機能が有効かどうかを調べる
			GL1.Enable(GL1.GL_TEXTURE_2D);
			GL1.TexParameterFilter(GL1.GL_LINEAR); // 拡大
			if (!alreadyInit)
			{
				GL1.Disable(GL1.GL_TEXTURE_2D);								// 他の初期化処理を準備中の可能性があるため無効化しておく
			}
		}

		public void init(short fontsize)
		{
			init(fontsize, 256);
		}

		public bool isInit()
		{
			return iTexID != 0 ? true : false;
		}

		/// <summary>
		/// Searches round-robin from iIdx for a cell used no more than the average fCount/size();
		/// since fCount moves with m_fa, such a cell exists. Its count leaves the total before the
		/// glyph is uploaded.
		/// </summary>
		protected int addTexSubImage2D(char wc)
		{
			/* TUアプリの共通パターンで変更 */
			int idx;
			do
			{
				idx = iIdx;
				iIdx++;
				if (iIdx >= size()) iIdx = 0;
			} while (m_fa[idx] * (float)size() > fCount);
			wca[idx] = wc;
			fCount = (float)(fCount - m_fa[idx]);
			m_fa[idx] = 0;
			TexSubImage2D(idx, wc);
			return idx;
		}

		/// <summary>
		/// Cells are sFontSize+1 texels: font size 24 on a 256 texture gives 10 by 10, 100 cells.
		/// </summary>
		protected int column()
		{
			return iTexSize / (sFontSize + 1);
		}

		protected int row()
		{
			return iTexSize / (sFontSize + 1);
		}

		protected int size()
		{
			return column() * row();
		}

		public void DrawArrays()
		{
			GL1.DrawArrays(GL1.GL_TRIANGLE_STRIP, 0, 4);
		}

		protected int getIndex(char wc)
		{
			int i;
			for (i = wca.Length - 1; i >= 0; i--)
			{
				if (wca[i] == wc) return i;
			}
			return addTexSubImage2D(wc);		// 見つからなかったときだけ関数
		}

		protected short getX(int idx)
		{
			return (short)((idx % column()) * (sFontSize + 1));	/* TUアプリの共通パターンで変更 */
		}

		protected short getY(int idx)
		{
			return (short)((idx / column()) * (sFontSize + 1));	/* TUアプリの共通パターンで変更 */
		}

		public void popMatrix()
		{
			GL1.MatrixMode(GL1.GL_TEXTURE);
			GL1.PopMatrix();
			GL1.MatrixMode(GL1.GL_MODELVIEW);
			bScaleTexture = false;
		}

		public void pushMatrix()
		{
			checkInit();
			GL1.MatrixMode(GL1.GL_TEXTURE);
			GL1.PushMatrix();
			scaleTexture();
		}

		/// <summary>
		/// 1/iTexSize maps texel coordinates to 0..1: 128 on a 256 texture becomes 0.5.
		/// </summary>
		public void scaleTexture()
		{
			checkInit();
			GL1.MatrixMode(GL1.GL_TEXTURE);
			GL1.LoadIdentity();
			GL1.Scalef((float)(1.0 / iTexSize), (float)(1.0 / iTexSize), 1f);
			GL1.MatrixMode(GL1.GL_MODELVIEW);
			bScaleTexture = true;
		}

		/// <summary>
		/// Same corner order as VertexPointer, so the strip maps the cell onto the quad.
		/// </summary>
		public void TexCoordPointer(short x, short y)
		{
			short x1 = (short)(x + sFontSize);
			short y1 = (short)(y + sFontSize);
			tubeTexCoord.set(0, x);
			tubeTexCoord.set(1, y);
			tubeTexCoord.set(2, x);
			tubeTexCoord.set(3, y1);
			tubeTexCoord.set(4, x1);
			tubeTexCoord.set(5, y);
			tubeTexCoord.set(6, x1);
			tubeTexCoord.set(7, y1);
			tubeTexCoord.GLSize = 2;
			tubeTexCoord.TexCoordPointer();
		}

		public int TexCoordPointer(char wc)
		{
			int idx = getIndex(wc);
			TexCoordPointer(getX(idx), getY(idx));
			return idx;
		}

		public void TexSubImage2D(int x, int y, char wc)
		{
			GL1.TexSubImage2D<byte>(GL1.GL_TEXTURE_2D, 0, x, y, sFontSize, sFontSize, GL1.GL_ALPHA, TULib.getFontData(wc, font));
		}

		public void TexSubImage2D(int idx, char wc)
		{
			TexSubImage2D(getX(idx), getY(idx), wc);
			wca[idx] = wc;
		}

		public void VertexPointer(float x0, float y0, float x1, float y1)
		{
			tubeVertex.set(0, x0);
			tubeVertex.set(1, y0);
			tubeVertex.set(2, x0);
			tubeVertex.set(3, y1);
			tubeVertex.set(4, x1);
			tubeVertex.set(5, y0);
			tubeVertex.set(6, x1);
			tubeVertex.set(7, y1);
			tubeVertex.GLSize = 2;
			tubeVertex.VertexPointer();
		}

		/// <summary>
		/// By default y is the top edge and the quad extends down; bReverse makes it extend up.
		/// </summary>
		public void VertexPointerWH(float x, float y, float sx, float sy)
		{
			if (bReverse) VertexPointer(x, y, x + sx, y + sy);
			else VertexPointer(x, y, x + sx, y - sy);
		}
	}
}
