using System;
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

		/// <summary>
		/// Empty; the record format comes from the first element added.
		/// </summary>
		public TUElements()
		{
			init(0, 0);
		}

		public TUElements(TUPrimitive tup)
		{
			GLSizeColor = tup.Color.GLSize;
			GLSizeVertex = tup.Vertex.GLSize;

			Buf = tup.createInterleave();
			// Starts with identity indices 0..n-1; eraseOverlap later shares equal records. Vertex
			// counts above 65535 cannot be indexed: their indices wrap.
			Ind = new TUBufferEx(tup.Vertex.count(), GL1.GL_UNSIGNED_SHORT);
			Ind.GLMode = tup.Vertex.GLMode;
			for (int i = 0; i < Ind.limitIdx(); i++)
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

		public void add(TUElements tue, float x, float y, float z)
		{
			add(tue, x, y, z, 0, 0, 0, 1, 1, 1);
		}

		public void add(TUElements tue, float x, float y, float z, float rx, float ry, float rz)
		{
			add(tue, x, y, z, rx, ry, rz, 1, 1, 1);
		}

		/// <summary>
		/// Appends tue as the short add does, growing the buffers as needed; the appended vertices
		/// are scaled, rotated about x, then y, then z (degrees), then moved, and their normals
		/// turned the same way.
		/// </summary>
		public void add(TUElements tue, float x, float y, float z, float rx, float ry, float rz, float sx, float sy, float sz)
		{
			if (Buf.GLStride == 0)
			{
				GLSizeColor = tue.GLSizeColor;
				GLSizeVertex = tue.GLSizeVertex;
				Ind.GLMode = tue.Ind.GLMode;
				Ind.GLType = tue.Ind.GLType;
				Buf.GLType = tue.Buf.GLType;
				Buf.GLStride = tue.Buf.GLStride;
			}
			grow(Ind, tue.Ind.length());
			grow(Buf, tue.Buf.length());
			int start = Buf.limit();
			add(tue, (short)0, (short)0, (short)0);
			float[] v = new float[3];
			float[] n = new float[3];
			for (int j = start; j < Buf.limit(); j += Buf.GLStride)
			{
				for (int i = 0; i < 3; i++)
				{
					v[i] = Buf.getShort(j + i * 2);
					n[i] = Buf.getByte(j + 3 * 2 + 2 * 2 + i);
				}
				v[0] *= sx;
				v[1] *= sy;
				v[2] *= sz;
				rotate(v, rx, ry, rz);
				rotate(n, rx, ry, rz);
				Buf.putShort(j, (short)Math.Round(v[0] + x));
				Buf.putShort(j + 2, (short)Math.Round(v[1] + y));
				Buf.putShort(j + 4, (short)Math.Round(v[2] + z));
				for (int i = 0; i < 3; i++)
				{
					Buf.putByte(j + 3 * 2 + 2 * 2 + i, (sbyte)Math.Round(n[i]));
				}
			}
		}

		/// <summary>
		/// Turns v about x, then y, then z by the given degrees.
		/// </summary>
		private static void rotate(float[] v, float rx, float ry, float rz)
		{
			double a, c, s, t;
			a = rx * Math.PI / 180; c = Math.Cos(a); s = Math.Sin(a);
			t = v[1] * c - v[2] * s; v[2] = (float)(v[1] * s + v[2] * c); v[1] = (float)t;
			a = ry * Math.PI / 180; c = Math.Cos(a); s = Math.Sin(a);
			t = v[0] * c + v[2] * s; v[2] = (float)(-v[0] * s + v[2] * c); v[0] = (float)t;
			a = rz * Math.PI / 180; c = Math.Cos(a); s = Math.Sin(a);
			t = v[0] * c - v[1] * s; v[1] = (float)(v[0] * s + v[1] * c); v[0] = (float)t;
		}

		/// <summary>
		/// Makes room for len more bytes after the limit, keeping the limit.
		/// </summary>
		private static void grow(TUBufferEx tube, int len)
		{
			int limit = tube.limit();
			if (tube.capacity() < limit + len)
			{
				tube.capacity(Math.Max(limit + len, tube.capacity() * 2));
				tube.limit(limit);
			}
		}

		public bool isEmpty()
		{
			return Ind.limit() == 0;
		}

		/// <summary>
		/// Only empties; the buffers keep their capacity.
		/// </summary>
		public void clear()
		{
			Buf.position(0).limit(0);
			Ind.position(0).limit(0);
		}

		/// <summary>
		/// Draws moved to x, y, z and turned by angle about the axis, then puts the matrix back.
		/// </summary>
		public void draw(float x, float y, float z, float angle, float ax, float ay, float az)
		{
			GL1.PushMatrix();
			GL1.Translatef(x, y, z);
			GL1.Rotatef(angle, ax, ay, az);
			draw();
			GL1.PopMatrix();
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
				if (TUPrimitive.bNormal) Buf.NormalPointer(GL1.GL_BYTE, 3 * 2 + 2 * 2);
				if (TUPrimitive.bColor) Buf.ColorPointer(GLSizeColor, GL1.GL_UNSIGNED_BYTE, 3 * 2 + 2 * 2 + 3);
				GL1.DrawElements(Ind.GLMode, Ind.capacityIdx(), GL1.GL_UNSIGNED_SHORT, 0);
				GL1.BindBuffer(GL1.GL_ELEMENT_ARRAY_BUFFER, 0);
				GL1.BindBuffer(GL1.GL_ARRAY_BUFFER, 0);
			}
			else
			{
				// The position is put back, since add copies from it.
				int pos = Buf.position();
				Buf.position(0);
				Buf.VertexPointer(GLSizeVertex, GL1.GL_SHORT);
				Buf.position(3 * 2);
				Buf.TexCoordPointer(2, GL1.GL_SHORT);
				Buf.position(3 * 2 + 2 * 2);
				if (TUPrimitive.bNormal) Buf.NormalPointer(GL1.GL_BYTE);
				Buf.position(3 * 2 + 2 * 2 + 3);
				if (TUPrimitive.bColor) Buf.ColorPointer(GLSizeColor, GL1.GL_UNSIGNED_BYTE);
				Buf.position(pos);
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
				// The record each index points at is searched for in the compacted Buf, so the index
				// gets that record's new position.
				Ind.setCast(i, search(backup, (int)Ind.toFloat(i) * Buf.GLStride));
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
