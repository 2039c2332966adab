using jp.sytelio.free.tuogl.java.nio;

namespace jp.sytelio.free.tuogl
{
	/// <summary>
	/// Indexed, interleaved form of a primitive; Buf holds records of GLStride bytes and Ind holds
	/// unsigned short indices into them.
	/// </summary>
	public class TUElements
	{
		public int GLSizeColor;
		public int GLSizeVertex;
		public int GLIDA;
		public int GLIDE;
		public int GLIDV;
		public TUBufferEx Buf;
		public TUBufferEx Ind;

		public TUElements(int bsize, int isize, TUElements tue)
		{
			init(bsize, isize);
			GLSizeColor = tue.GLSizeColor;
			GLSizeVertex = tue.GLSizeVertex;
			// ストライドはGLMode依存ではない
			Ind.GLMode = tue.Ind.GLMode;
			Ind.GLType = tue.Ind.GLType;
			Buf.GLStride = tue.Buf.GLStride;
		}

		public TUElements(int bsize, int isize)
		{
			init(bsize, isize);
		}

		public TUElements(TUPrimitive tup)
		{
			GLSizeColor = tup.Color.GLSize;
			GLSizeVertex = tup.Vertex.GLSize;

			Buf = tup.createInterleave();
			// Starts with identity indices 0..n-1; eraseOverlap later shares equal records. Vertex
			// counts above 65535 cannot be indexed.
			Ind = new TUBufferEx(tup.Vertex.count(), GL1.GL_UNSIGNED_SHORT);
			Ind.GLMode = tup.Vertex.GLMode;
			for (ushort i = 0; i < Ind.limitIdx(); i++)
			{
				Ind.setCast(i, i);
			}
		}

		public void init(int bsize, int isize)
		{
			Buf = new TUBufferEx(bsize);
			Ind = new TUBufferEx(isize);
			Buf.limit(0);
			Ind.limit(0);
		}

		/// <summary>
		/// Appends another element set, rebasing its indices by the current record count and
		/// shifting its x, y, z position shorts by the given offset.
		/// </summary>
		public void add(TUElements tue, short x, short y, short z)
		{
			int i, j;
			int idx;
			// Elements(primitive indexer)の追加
			idx = tue.Ind.position();
			Ind.putLimit(tue.Ind);
			tue.Ind.position(idx);
			for (i = tue.Ind.lengthIdx(); i > 0; i--)
			{
				// Adds the pre-append record count to each newly copied index so it points into
				// tue's records now placed after the existing ones.
				Ind.addShort(Ind.limit() - i * Ind.sizeType(), Buf.limitStride());
			}

			// Buf(primitive indexer)の追加
			idx = tue.Buf.position();
			Buf.putLimit(tue.Buf);
			tue.Buf.position(idx);
			for (i = tue.Buf.lengthStride(); i > 0; i--)
			{
				j = Buf.limit() - i * Buf.GLStride;
				Buf.addShort(j, x);
				Buf.addShort(j + 2, y);
				Buf.addShort(j + 4, z);
			}
		}

		public void bind()
		{
			GLIDA = GL1.GenBuffer();
			GL1.BindBuffer(GL1.GL_ARRAY_BUFFER, (uint)GLIDA);
			GL1.BufferData(GL1.GL_ARRAY_BUFFER, Buf.capacity(), Buf.Buf, GL1.GL_STATIC_DRAW);
			GLIDE = GL1.GenBuffer();
			GL1.BindBuffer(GL1.GL_ELEMENT_ARRAY_BUFFER, (uint)GLIDE);
			GL1.BufferData(GL1.GL_ELEMENT_ARRAY_BUFFER, Ind.capacity(), Ind.Buf, GL1.GL_STATIC_DRAW);
			GL1.BindBuffer(GL1.GL_ARRAY_BUFFER, 0);
			GL1.BindBuffer(GL1.GL_ELEMENT_ARRAY_BUFFER, 0);
		}

		public void release()
		{
			if (GLIDA != 0)
			{
				GL1.DeleteBuffer((uint)GLIDA);
				GLIDA = 0;
			}
			if (GLIDE != 0)
			{
				GL1.DeleteBuffer((uint)GLIDE);
				GLIDE = 0;
			}
			if (GLIDV != 0)
			{
				GL1.DeleteVertexArray((uint)GLIDV);
				GLIDV = 0;
			}
		}

		public void draw(float x, float y, float z)
		{
			GL1.Translatef(x, y, z);
			draw();
			GL1.Translatef(-x, -y, -z);
		}

		public void draw()
		{
			if (GLIDV != 0)
			{
				// A vertex array object, when present, takes priority over the buffer objects,
				// which take priority over client memory.
				GL1.BindVertexArray((uint)GLIDV);
				GL1.DrawElements(Ind.GLMode, Ind.capacityIdx(), Ind.GLType, 0);
				GL1.BindVertexArray(0);
			}
			else if (GLIDA != 0)
			{
				GL1.BindBuffer(GL1.GL_ARRAY_BUFFER, (uint)GLIDA);
				GL1.BindBuffer(GL1.GL_ELEMENT_ARRAY_BUFFER, (uint)GLIDE);
				// With a buffer bound, the last argument is a byte offset inside each record, not
				// a memory pointer.
				Buf.VertexPointer(GLSizeVertex, GL1.GL_SHORT, 0);
				Buf.TexCoordPointer(2, GL1.GL_SHORT, 3 * 2);
				Buf.NormalPointer(GL1.GL_BYTE, 3 * 2 + 2 * 2);
				Buf.ColorPointer(GLSizeColor, GL1.GL_UNSIGNED_BYTE, 3 * 2 + 2 * 2 + 3);
				GL1.DrawElements(Ind.GLMode, Ind.capacityIdx(), GL1.GL_UNSIGNED_SHORT, 0);
				GL1.BindBuffer(GL1.GL_ELEMENT_ARRAY_BUFFER, 0);
				GL1.BindBuffer(GL1.GL_ARRAY_BUFFER, 0);
			}
			else
			{
				Buf.position(0);
				Buf.VertexPointer(GLSizeVertex, GL1.GL_SHORT);
				Buf.position(3 * 2);
				Buf.TexCoordPointer(2, GL1.GL_SHORT);
				Buf.position(3 * 2 + 2 * 2);
				Buf.NormalPointer(GL1.GL_BYTE);
				Buf.position(3 * 2 + 2 * 2 + 3);
				Buf.ColorPointer(GLSizeColor, GL1.GL_UNSIGNED_BYTE);
				Ind.DrawElements();
			}
		}

		/// <summary>
		/// Keeps only the first copy of each identical record, then points every index at that
		/// copy.
		/// </summary>
		public void eraseOverlap()
		{
			int i, j;
			TUBufferEx tube = null;
			TUBufferEx backup = null;

			// buf重複部の削除
			tube = new TUBufferEx(Buf.capacity(), Buf.GLType);	// TUBufferEx作成
			tube.GLStride = Buf.GLStride;
			for (i = 0; i < Buf.capacityStride(); i++)
			{
				// A record is kept only when the first match of it found is itself.
				if (search(Buf, i * Buf.GLStride) != i)
					continue;
				for (j = 0; j < Buf.GLStride; j++)
					tube.putByte(Buf.getByte(i * Buf.GLStride + j));
			}

			tube.capacity(tube.position());
			tube.position(0);

			backup = Buf;	// Bufを退避
			Buf = tube;	// Bufを上書き
			for (i = 0; i < Ind.lengthIdx(); i++)
			{
				// Searched against the compacted Buf, so each index gets the new position of its
				// record.
				Ind.setCast(i, search(backup, i * Buf.GLStride));
			}
		}

		/// <summary>
		/// Returns the first record in Buf equal byte for byte to the record at byte offset idx of
		/// a, or -1 if none.
		/// </summary>
		public int search(TUBufferEx a, int idx)
		{
			int i, j;
			int s = -1;
			for (i = 0; i < Buf.capacityStride(); i++)
			{
				for (j = 0; j < Buf.GLStride; j++)
				{
					if (Buf.getByte(i * Buf.GLStride + j) != a.getByte(idx + j))
						break;
				}

				if (j == Buf.GLStride)
				{
					s = i;  // 一致した直前座標までで終了
					break;
				}
			}
			return s;
		}
	}
}
