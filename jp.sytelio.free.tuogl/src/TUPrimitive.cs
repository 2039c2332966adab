/*
 * Holds one shape as separate attribute buffers, with Vertex drawn as a triangle list, so each
 * three vertices form one triangle. The static builders make axis-aligned rectangles of two
 * triangles and cubes of six such faces. createNormalPlane then gives each triangle one flat
 * normal, and createInterleave packs vertex, texcoord, normal and colour into one byte record per
 * vertex for TUElements. draw instead feeds the separate buffers as client arrays. It turns on
 * each array and the texture matrix only for the call, and only when not already set.
 */
namespace jp.sytelio.free.tuogl
{
	public class TUPrimitive
	{
		public TUBufferEx Vertex;
		public TUBufferEx Normal;
		public TUBufferEx Color;
		public TUBufferEx TexCoord;
		public TUBufferEx Interleave;
		public TUTexture Texture;
		/// <summary>
		/// draw prefers ColorARGB, then ColorRGB; both zero keep the current GL colour.
		/// </summary>
		public uint ColorARGB;
		public int ColorRGB;
		/// <summary>
		/// Whether TUElements.draw sends normals and per-vertex colours.
		/// </summary>
		public static bool bNormal = false;
		public static bool bColor = true;

		/// <summary>
		/// The model in the assets folder under name; see TUAssets.readTUPrimitive.
		/// </summary>
		public static TUPrimitive readAssets(string name)
		{
			return TUAssets.readTUPrimitive(name);
		}

		public TUPrimitive(float[] src, int size)
		{
			Vertex = new TUBufferEx(src, GL1.GL_FLOAT);
			Vertex.GLSize = size;
			Vertex.GLMode = GL1.GL_TRIANGLES;
		}

		public TUPrimitive(short[] src, int size)
		{
			Vertex = new TUBufferEx(src, GL1.GL_SHORT);
			Vertex.GLSize = size;
			Vertex.GLMode = GL1.GL_TRIANGLES;
		}

		/// <summary>
		/// Only vertices are appended; the other attributes of tup are dropped.
		/// </summary>
		public void add(TUPrimitive tup)
		{
			Vertex.add(tup.Vertex);
		}

		/// <summary>
		/// Thirty-six vertices. Halves use integer division: sx 5 puts the x faces at x-2 and x+2,
		/// while each y and z face spans five units. Each opposite face gets a negated size, which
		/// mirrors its corner order and reverses its winding.
		/// </summary>
		public static TUPrimitive createCube(short x, short y, short z, short sx, short sy, short sz)
		{
			TUPrimitive tup = null;
			tup = createRect3Dx((short)(x - sx / 2), y, z, sy, sz);
			tup.add(createRect3Dy(x, (short)(y - sy / 2), z, sx, sz));
			tup.add(createRect3Dz(x, y, (short)(z - sz / 2), (short)(-sx), sy));
			tup.add(createRect3Dx((short)(x + sx / 2), y, z, (short)(-sy), sz));
			tup.add(createRect3Dy(x, (short)(y + sy / 2), z, (short)(-sx), sz));
			tup.add(createRect3Dz(x, y, (short)(z + sz / 2), sx, sy));
			return tup;
		}

		public static TUPrimitive createCube(float x, float y, float z, float sx, float sy, float sz)
		{
			TUPrimitive tup = null;
			tup = createRect3Dx((float)(x - sx / 2.0), y, z, sy, sz);
			tup.add(createRect3Dy(x, (float)(y - sy / 2.0), z, sx, sz));
			tup.add(createRect3Dz(x, y, (float)(z - sz / 2.0), -sx, sy));
			tup.add(createRect3Dx((float)(x + sx / 2.0), y, z, -sy, sz));
			tup.add(createRect3Dy(x, (float)(y + sy / 2.0), z, -sx, sz));
			tup.add(createRect3Dz(x, y, (float)(z + sz / 2.0), sx, sy));
			return tup;
		}

		public TUBufferEx createInterleave()
		{
			TUBufferEx tube = null;
			int i;
			int capacity = Vertex.count();
			// Record layout: three vertex shorts, two texcoord shorts, three normal bytes, then
			// the colour bytes. TUElements.draw reads these at offsets 0, 6, 10 and 13. With 4
			// colour bytes that is 17, padded to 18 to keep offsets even.
			int size = Color.GLSize + 3 * 2 + 2 * 2 + 3; // Color + Vertex + Texcoord + Normal
			if ((size & 1) != 0)
			{             // 中途半端だったら調整
				size += 1;
			}
			tube = new TUBufferEx(capacity * size, GL1.GL_BYTE);
			tube.GLStride = size;
			// Saved and restored so the source buffers end where they began.
			int pv = Vertex.position();
			int pt = TexCoord.position();
			int pn = Normal.position();
			int pc = Color.position();
			for (i = 0; i < capacity; i++)
			{
				// Each record starts at its own stride slot; the padding byte is left as it is.
				tube.position(i * size);
				tube.putRecord(Vertex);
				tube.putRecord(TexCoord);
				tube.putRecord(Normal);
				tube.putRecord(Color);
			}
			Vertex.position(pv);
			TexCoord.position(pt);
			Normal.position(pn);
			Color.position(pc);
			tube.position(0);
			return tube;
		}

		/// <summary>
		/// Handles one triangle from ver's element position. The first three values of f after
		/// TULib.cross fill all nine normal slots, so the triangle's corners share one normal.
		/// Stepping nine elements assumes 3-component vertices. Returning false once nor is full
		/// ends the caller's loop.
		/// </summary>
		public static bool createNormalPlane(TUBufferEx ver, TUBufferEx nor, float nlen)
		{
			if (!nor.hasRemaining()) return false;
			int i;
			float[] f = null;

			int idx = ver.positionIdx();
			f = ver.createArrayf((idx + 3), 3 * 2);
			for (i = 0; i < 3 * 2; i++) f[i] = (float)(f[i] - ver.toFloat(idx + i));
			TULib.cross(f, nlen);
			for (i = 0; i < 9; i++) nor.setCast(idx + i, f[i % 3]);
			ver.positionIdx(idx + 9);
			nor.positionIdx(idx + 9);
			return true;
		}

		/// <summary>
		/// Normal has as many elements as Vertex, so the loop runs once per triangle: a 36-vertex
		/// cube has 108 elements and takes 12 passes.
		/// </summary>
		public TUPrimitive createNormalPlane(int type, float nlen)
		{
			int size = Vertex.capacityIdx();
			Normal = new TUBufferEx(size, type);
			Normal.GLSize = 3;
			Vertex.position(0);
			Normal.position(0);
			while (createNormalPlane(Vertex, Normal, nlen))
			{
			}
			// Rewound so interleaving and drawing start at the first vertex.
			Vertex.position(0);
			Normal.position(0);
			return this;
		}

		public TUPrimitive createNormalPlane(int type)
		{
			float nlen = 1f;
			// nlen is the largest positive value of the integer type; other types keep 1.
			if (type == GL1.GL_BYTE) nlen = 127f;
			if (type == GL1.GL_SHORT) nlen = 32767f;
			if (type == GL1.GL_INT) nlen = 2147483647f;
			return createNormalPlane(type, nlen);
		}

		/// <summary>
		/// Two components per vertex, so createNormalPlane, which steps three, does not fit it.
		/// </summary>
		public static TUPrimitive createRect2D(short x, short y, short sx, short sy)
		{
			short[] src = null;
			short x0 = (short)(x - sx / 2);
			short y0 = (short)(y - sy / 2);
			short x1 = (short)(x0 + sx);
			short y1 = (short)(y0 + sy);
			src = new short[] {
					x0, y0, x1, y0, x0, y1, x1, y1, 		// 上からみて、反時計回りにすれば、表
					x0, y1, x1, y0, // 上からみて、時計回りにすれば、裏
				};
			return new TUPrimitive(src, 2);
		}

		/// <summary>
		/// The triangles are (y0,z0) (y0,z1) (y1,z0) and (y1,z1) (y1,z0) (y0,z1), sharing one
		/// diagonal; the y and z builders follow the same pattern.
		/// </summary>
		public static TUPrimitive createRect3Dx(float x, float y, float z, float sy, float sz)
		{
			float[] src = null;
			float y0 = (float)(y - sy / 2.0);
			float y1 = (float)(y0 + sy);
			float z0 = (float)(z - sz / 2.0);
			float z1 = (float)(z0 + sz);
			src = new float[] {
				x, y0, z0, x, y0, z1, x, y1, z0, x, y1, z1, // 左からみて、反時計回りにすれば、表
				x, y1, z0, x, y0, z1, // 左からみて、時計回りにすれば、裏
			};
			return new TUPrimitive(src, 3);
		}

		public static TUPrimitive createRect3Dx(short x, short y, short z, short sy, short sz)
		{
			short[] src = null;
			short y0 = (short)(y - sy / 2);
			short y1 = (short)(y0 + sy);
			short z0 = (short)(z - sz / 2);
			short z1 = (short)(z0 + sz);
			src = new short[] {
				x, y0, z0, x, y0, z1, x, y1, z0, x, y1, z1, // 左からみて、反時計回りにすれば、表
				x, y1, z0, x, y0, z1, // 左からみて、時計回りにすれば、裏
			};
			return new TUPrimitive(src, 3);
		}

		public static TUPrimitive createRect3Dy(float x, float y, float z, float sx, float sz)
		{
			float[] src = null;
			float x0 = (float)(x - sx / 2.0);
			float x1 = (float)(x0 + sx);
			float z0 = (float)(z - sz / 2.0);
			float z1 = (float)(z0 + sz);
			src = new float[] {
				x0, y, z0, x1, y, z0, x0, y, z1, x1, y, z1, // 反時計回りにすれば、表
				x0, y, z1, x1, y, z0, // 時計回りにすれば、裏
			};
			return new TUPrimitive(src, 3);
		}

		public static TUPrimitive createRect3Dy(short x, short y, short z, short sx, short sz)
		{
			short[] src = null;
			short x0 = (short)(x - sx / 2);
			short x1 = (short)(x0 + sx);
			short z0 = (short)(z - sz / 2);
			short z1 = (short)(z0 + sz);
			src = new short[] {
				x0, y, z0, x1, y, z0, x0, y, z1, x1, y, z1, // 反時計回りにすれば、表
				x0, y, z1, x1, y, z0, // 時計回りにすれば、裏
			};
			return new TUPrimitive(src, 3);
		}

		public static TUPrimitive createRect3Dz(float x, float y, float z, float sx, float sy)
		{
			float[] src = null;
			float x0 = (float)(x - sx / 2.0);
			float x1 = (float)(x0 + sx);
			float y0 = (float)(y - sy / 2.0);
			float y1 = (float)(y0 + sy);
			src = new float[] {
				x0, y0, z, x1, y0, z, x0, y1, z, x1, y1, z, // 反時計回りに(o)
				x0, y1, z, x1, y0, z, // 時計回りに(o)
			};
			return new TUPrimitive(src, 3);
		}

		public static TUPrimitive createRect3Dz(short x, short y, short z, short sx, short sy)
		{
			short[] src = null;
			short x0 = (short)(x - sx / 2);
			short x1 = (short)(x0 + sx);
			short y0 = (short)(y - sy / 2);
			short y1 = (short)(y0 + sy);
			src = new short[] {
				x0, y0, z, x1, y0, z, x0, y1, z, x1, y1, z, // 反時計回りに(o)
				x0, y1, z, x1, y0, z, // 時計回りに(o)
			};
			return new TUPrimitive(src, 3);
		}

		/// <summary>
		/// Undone by the opposite translation, not a matrix push.
		/// </summary>
		public void draw(float x, float y, float z)
		{
			GL1.Translatef(x, y, z);
			draw();
			GL1.Translatef(-x, -y, -z);
		}

		/**
		 * TUBufferExから図形を作成します
		 */
		public void draw()
		{
			bool outVertex = false, outNormal = false, outTex = false, outColor = false, outTexMatrix = false;

			outColor = outTex = outNormal = outVertex = false;

			if (ColorARGB != 0x00000000) GL1.Color4(ColorARGB);
			else if (ColorRGB != 0x00000000) GL1.Color3((uint)ColorRGB);
			
			// Each array is enabled only if it was off, and the out flags disable just those
			// afterwards, keeping the caller's state.
			if (Color != null)
			{
				if (!GL1.IsEnabled(GL1.GL_COLOR_ARRAY))
				{
					outColor = true;
					GL1.EnableClientState(GL1.GL_COLOR_ARRAY);
				}
				Color.ColorPointer();
			}

			// Texcoords go only while 2D texturing is on; normals only while lighting is on.
			if (TexCoord != null && GL1.IsEnabled(GL1.GL_TEXTURE_2D))
			{
				if (!GL1.IsEnabled(GL1.GL_TEXTURE_COORD_ARRAY))
				{
					outTex = true;
					GL1.EnableClientState(GL1.GL_TEXTURE_COORD_ARRAY);
				}
				if (Texture != null)
				{
					// Integer texcoords are texel units: scaling by 1/size maps them to 0..1, and
					// the half-texel shift samples texel centres. The texture matrix is put back
					// after drawing.
					if (TexCoord.GLType != GL1.GL_FLOAT)
					{
						outTexMatrix = true;
						GL1.MatrixMode(GL1.GL_TEXTURE);
						GL1.PushMatrix();
						GL1.LoadIdentity();
						// The scale applies first: texcoord 10 on a 256-wide texture becomes
						// 10.5/256.
						GL1.Translatef((float)(0.5 / Texture.Width), (float)(0.5 / Texture.Height), 0f);
						GL1.Scalef((float)(1.0 / Texture.Width), (float)(1.0 / Texture.Height), 1f);
						GL1.MatrixMode(GL1.GL_MODELVIEW);
					}
				}
				TexCoord.TexCoordPointer();
			}

			if (Normal != null && GL1.IsEnabled(GL1.GL_LIGHTING))
			{
				if (!GL1.IsEnabled(GL1.GL_NORMAL_ARRAY))
				{
					outNormal = true;
					GL1.EnableClientState(GL1.GL_NORMAL_ARRAY);
				}
				Normal.NormalPointer();
			}

			if (!GL1.IsEnabled(GL1.GL_VERTEX_ARRAY))
			{
				outVertex = true;
				GL1.EnableClientState(GL1.GL_VERTEX_ARRAY);
			}
			Vertex.VertexPointer();
			// Uses Vertex's mode, GL_TRIANGLES from either constructor.
			Vertex.DrawArrays();

			if (outVertex) GL1.DisableClientState(GL1.GL_VERTEX_ARRAY);
			if (outNormal) GL1.DisableClientState(GL1.GL_NORMAL_ARRAY);
			if (outTex) GL1.DisableClientState(GL1.GL_TEXTURE_COORD_ARRAY);
			if (outColor) GL1.DisableClientState(GL1.GL_COLOR_ARRAY);
			if (outTexMatrix)
			{
				GL1.MatrixMode(GL1.GL_TEXTURE);
				GL1.PopMatrix();
				GL1.MatrixMode(GL1.GL_MODELVIEW);
			}
		}
	}
}
