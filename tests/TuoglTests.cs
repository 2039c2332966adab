/*
 * Tests the library through xUnit. One test uses a DrawWindow built on TUMain. It draws a red
 * rectangle, green text, a blue TUString and a textured triangle. After six frames it captures its
 * own pixels through Gui, times a few timer ticks after setting the frame rate again, and then
 * closes. The test reads those fields after Gui.Done returns. The other tests work on buffers,
 * parsing helpers, primitives and element merging directly, with no window.
 */
using System;
using System.IO;
using System.Linq;
using jp.sytelio.free.tuogl;
using jp.sytelio.free.tuogl.java.nio;
using Xunit;

public class TuoglTests
{
	/// <summary>
	/// A TUMain window drawing in pixels, origin at the bottom left.
	/// </summary>
	class DrawWindow : TUMain
	{
		/// <summary>
		/// Ticks counts onTimer calls and Frames counts onDraw calls; the capture waits for six
		/// frames so that drawn content is already on screen.
		/// </summary>
		public int Ticks, Frames;
		/// <summary>
		/// Rect holds one captured pixel, while Text and Str hold pixel blocks over the drawText
		/// area and the TUString area.
		/// </summary>
		public uint Rect;
		public uint[] Text, Str;
		public TUString Label;
		/// <summary>
		/// Built keeps the elements made by the first Label draw, so the test can check that later
		/// draws reuse that same object.
		/// </summary>
		public TUElements Built;
		public double[] TexMatrix;
		public System.Diagnostics.Stopwatch Restart;
		/// <summary>
		/// Stall stays -1 unless tick 32 is reached, and -1 fails the test's 0 to 500 range check.
		/// </summary>
		public long Stall = -1;

		public override void onLoad() { Gui.Home(this); }

		public override void onCreated() { setFrameRate(30); }

		public override void onChanged(int width, int height)
		{
			// The projection is reset on every resize, so one unit stays one pixel at any window
			// size.
			GL1.Viewport(0, 0, width, height);
			GL1.MatrixMode(GL0._PROJECTION);
			GL1.LoadIdentity();
			GL1.Ortho(0, width, 0, height, -1, 1);
			GL1.MatrixMode(GL0._MODELVIEW);
			GL1.LoadIdentity();
		}

		public override void onDraw()
		{
			GL1.ClearColor(0xFF000000);
			GL1.Clear(GL0._COLOR_BUFFER_BIT);
			setColor(0xFFFF0000);
			fillRect(10, 40, 40, 10);
			setColor(0xFF00FF00);
			drawText("WW", 60, 40, 24, 24);
			// Blue is set only for the first Label draw and then cleared to 0, so the later green
			// drawText is not tinted; the test asserts Text has no blue above 100.
			if (Label == null)
			{
				getFont().Color = 0xFF0000FF;
				Label = new TUString("WW", 120, 40, 24, 24);
				Label.draw();
				getFont().Color = 0;
				Built = Label.mTUE;
			}
			Label.draw();
			if (TexMatrix == null)
			{
				// Texel texcoords scale the texture matrix only while their own primitive draws.
				TUPrimitive tp = new TUPrimitive(new short[] { 200, 0, 0, 210, 0, 0, 200, 10, 0 }, 3);
				// Six zero shorts give three vertices two texture coordinates each.
				tp.TexCoord = new TUBufferEx(new short[6], GL0.GL_SHORT) { GLSize = 2 };
				tp.Texture = new TUTexture(new System.Drawing.Bitmap(4, 4));
				GL1.Enable(GL0.GL_TEXTURE_2D);
				tp.draw();
				GL1.Disable(GL0.GL_TEXTURE_2D);
				// The matrix is read after draw returns and texturing is off, so element 0 equal
				// to 1.0 shows the scaling did not outlive the primitive.
				TexMatrix = GL1.GetDoublev(0x0BA8, 16);
			}
			Frames++;
		}

		public override void onTimer()
		{
			Ticks++;
			requestRender();
			// Text == null makes the capture happen once.
			if (Frames >= 6 && Text == null)
			{
				System.Drawing.Bitmap bmp = Gui.Capture(this);
				Rect = Gui.Pixel(bmp, 25, 25);
				Text = Gui.Pixels(bmp, 60, 16, 48, 24);
				Str = Gui.Pixels(bmp, 120, 16, 48, 24);
			}
			// A new rate after many frames keeps the ticks coming at that rate.
			if (Ticks == 30)
			{
				// Restart times ticks 30 to 32; at 30 per second that is two intervals, about 67
				// ms, well under the allowed 500.
				setFrameRate(30);
				Restart = System.Diagnostics.Stopwatch.StartNew();
			}
			if (Ticks == 32)
			{
				Stall = Restart.ElapsedMilliseconds;
				Close();
			}
		}
	}

	/// <summary>
	/// Each pixel is split as ARGB with alpha ignored, so 0xFF00FF00 gives r=0, g=255, b=0.
	/// </summary>
	static bool Has(uint[] px, Func<int, int, int, bool> rgb)
	{
		return px.Any(p => rgb((int)(p >> 16 & 255), (int)(p >> 8 & 255), (int)(p & 255)));
	}

	[Fact]
	public void WindowDrawsRectTextAndStringAndTicks()
	{
		Gui.Reset();
		DrawWindow w = Gui.Done(new DrawWindow());
		Assert.InRange(w.Stall, 0, 500);
		Assert.Equal(0xFFFF0000, w.Rect);
		Assert.True(Has(w.Text, (r, g, b) => g > 200 && r < 60 && b < 60));
		Assert.False(Has(w.Text, (r, g, b) => b > 100));
		Assert.True(Has(w.Str, (r, g, b) => b > 200 && r < 60 && g < 60));
		Assert.Same(w.Built, w.Label.mTUE);
		Assert.Equal(1.0, w.TexMatrix[0]);
	}

	[Fact]
	public void BufferPutGetViewsAndGrowth()
	{
		// Three shorts give 6 bytes, and getShort takes a byte offset, so offset 4 is the third
		// value, -3.
		TUBuffer tub = new TUBuffer(new short[] { 1, 2, -3 });
		Assert.Equal(6, tub.capacity());
		Assert.Equal(-3, tub.getShort(4));
		Assert.Equal(2, tub.getShortView().getShort(2));
		// getShort(0) reading 0x0304 shows the low half of the int is stored first.
		tub.putInt(0, 0x01020304);
		Assert.Equal(0x0304, tub.getShort(0));

		ByteBuffer bb = ByteBuffer.allocateDirect(16);
		bb.position(2);
		// Source elements 1 and 2 (1.5 and 7) go to bytes 4 and 8, and position stays at 2.
		bb.put<float>(4, new float[] { 9f, 1.5f, 7f }, 1, 2);
		Assert.Equal(2, bb.position());
		Assert.Equal(1.5f, bb.getFloat(4));
		Assert.Equal(7f, bb.asFloatBuffer().getFloat(8));

		tub.position(2).limit(4);
		// Growing to 10 keeps contents and position; shrinking to 4 keeps the first four bytes, so
		// offset 2 still reads 0x0102.
		tub.capacity(10);
		Assert.Equal(10, tub.capacity());
		Assert.Equal(2, tub.position());
		Assert.Equal(0x0304, tub.getShort(0));
		tub.capacity(4);
		Assert.Equal(0x0102, tub.getShort(2));
	}

	[Fact]
	public void BufferExCastsByType()
	{
		TUBufferEx us = new TUBufferEx(2, GL0.GL_UNSIGNED_SHORT);
		// 70000 wraps modulo 65536 to 4464.
		us.setCast(1, 70000f);
		Assert.Equal(4464f, us.toFloat(1));
		TUBufferEx ub = new TUBufferEx(2, GL0.GL_UNSIGNED_BYTE);
		// 200 reads back as 200 through toFloat, but getByte gives the signed value 200 - 256 =
		// -56.
		ub.setCast(1, 200f);
		Assert.Equal(200f, ub.toFloat(1));
		Assert.Equal(-56, ub.getByte(1));
		TUBufferEx f = new TUBufferEx(new float[] { 1, 2, 3, 4, 5, 6, 7 });
		f.GLSize = 3;
		// Seven floats in groups of three count as 2, and createArrayf(2, 2) returns the floats at
		// indices 2 and 3.
		Assert.Equal(2, f.count());
		Assert.Equal(new float[] { 3, 4 }, f.createArrayf(2, 2));
		TUBufferEx ui = new TUBufferEx(1, GL0.GL_UNSIGNED_INT);
		ui.setCast(0, 5f);
		Assert.Equal(0f, ui.toFloat(0));
	}

	[Fact]
	public void LibReadsAndConverts()
	{
		string path = Path.GetTempFileName();
		// The trailing tab leaves an empty third field on row 1.
		File.WriteAllText(path, "0x1F\t12\n-3\t0x7fff\t\n");
		Assert.Equal(3, TULib.readTSV(path)[1].Length);
		File.WriteAllText(path, "0x1F\t12\n-3\t0x7fff\n");
		Assert.Equal(new short[] { 31, 12, -3, 32767 }, TULib.readTSVArray<short>(path));
		Assert.Null(TULib.readTSV(path + ".none"));
		Assert.Equal(0xFFu, TULib.toNumber<uint>(" 0xff "));
		Assert.Equal(-12, TULib.toNumber<int>("-12"));
		Assert.Equal(2.5f, TULib.toFloat(" 2.5"));
		// Bytes are numbered from the low end: 0x56 is 0, 0x34 is 1 and 0xAB is 2.
		Assert.Equal(0xAB, TULib.toBytei(0x12AB3456, 2));
		Assert.Equal(1f, TULib.toFloat(0xFF000000, 3));
		Assert.Equal(0xFFFFFFFFu, TULib.toARGB8888b(0xFF));
		// Each nibble is doubled into a byte, so 1 becomes 0x11 and 4 becomes 0x44.
		Assert.Equal(0x11223344u, TULib.toARGB8888s(0x1234));
		// Angles fall into 16 steps: (0,1) is 4 and (0,-1) is 12, while a slightly negative second
		// value next to 1 still gives 0, not 16.
		Assert.Equal(0, TULib.getAngle16i(1, -0.01f));
		Assert.Equal(4, TULib.getAngle16i(0, 1));
		Assert.Equal(12, TULib.getAngle16i(0, -1));
		// 'a' counts 1 and the non-ASCII character counts 2.
		Assert.Equal(3, TULib.getSize("aあ".ToCharArray()));
		sbyte[] a = new sbyte[2];
		TULib.set(a, 0, 0x1234);
		TULib.add(a, 0, 1);
		Assert.Equal(0x1235, TULib.getShort(a, 0));
	}

	[Fact]
	public void PrimitiveCubeNormalsAndInterleave()
	{
		// Sizes 2, 4 and 6 centred on the origin put x at -1..1 and z up to 3; 36 vertices are 6
		// faces of two triangles.
		TUPrimitive cube = TUPrimitive.createCube(0f, 0f, 0f, 2f, 4f, 6f);
		Assert.Equal(36, cube.Vertex.count());
		float[] v = cube.Vertex.createArrayf(0, 36 * 3);
		Assert.Equal(-1f, v.Where((f, i) => i % 3 == 0).Min());
		Assert.Equal(3f, v.Where((f, i) => i % 3 == 2).Max());

		// The second triangle sits at z=5 with the opposite winding, so its byte normals have
		// z=-127 where the first has 127.
		TUPrimitive sq = new TUPrimitive(new short[] { 0, 0, 0, 10, 0, 0, 0, 10, 0, 0, 0, 5, 0, 10, 5, 10, 0, 5 }, 3);
		sq.createNormalPlane(GL0.GL_BYTE);
		Assert.Equal(127f, sq.Normal.toFloat(2));
		Assert.Equal(127f, sq.Normal.toFloat(8));
		Assert.Equal(-127f, sq.Normal.toFloat(11));
		sq.Color = new TUBufferEx(new byte[24], GL0.GL_UNSIGNED_BYTE);
		sq.Color.GLSize = 4;
		sq.TexCoord = new TUBufferEx(new short[12], GL0.GL_SHORT);
		sq.TexCoord.GLSize = 2;
		sq.Color.putByte(4 * 4, 77);
		TUBufferEx il = sq.createInterleave();
		// Position, normal, colour and texcoord make 17 bytes, spaced at a stride of 18. Vertex
		// 1's x is at 18, normal z at 12, and vertex 4's first colour byte at 18*4+13.
		Assert.Equal(18, il.GLStride);
		Assert.Equal(0, il.position());
		Assert.Equal(10, il.getShort(18));
		Assert.Equal(127, il.getByte(12));
		Assert.Equal(77, il.getByte(18 * 4 + 13));
	}

	static TUElements Quad()
	{
		// The two triangles share two corners, so six vertices hold four distinct ones.
		return Elements(new short[] { 0, 0, 0, 10, 0, 0, 0, 10, 0, 0, 10, 0, 10, 0, 0, 10, 10, 0 });
	}

	static TUElements Elements(short[] v)
	{
		TUPrimitive tup = new TUPrimitive(v, 3);
		tup.Color = new TUBufferEx(new byte[v.Length / 3 * 4], GL0.GL_UNSIGNED_BYTE);
		tup.Color.GLSize = 4;
		tup.TexCoord = new TUBufferEx(new short[v.Length / 3 * 2], GL0.GL_SHORT);
		tup.TexCoord.GLSize = 2;
		tup.createNormalPlane(GL0.GL_BYTE);
		return new TUElements(tup);
	}

	[Fact]
	public void ElementsEraseOverlapAndShortAdd()
	{
		TUElements q = Quad();
		q.eraseOverlap();
		// Six records merge to four, and indices 0,1,2,2,1,3 rebuild both triangles.
		Assert.Equal(4, q.Buf.capacityStride());
		Assert.Equal(new float[] { 0, 1, 2, 2, 1, 3 }, q.Ind.createArrayf(0, 6));

		TUElements all = new TUElements(200, 40, q);
		all.add(q, (short)0, (short)0, (short)0);
		all.add(q, (short)100, (short)5, (short)1);
		Assert.Equal(12, all.Ind.lengthIdx());
		// The second add shifts indices by 4 and positions by (100,5,1), so index 11 is 3+4=7 and
		// record 7 holds 110, 15, 1.
		Assert.Equal(7f, all.Ind.toFloat(11));
		Assert.Equal(110, all.Buf.getShort(7 * 18));
		Assert.Equal(15, all.Buf.getShort(7 * 18 + 2));
		Assert.Equal(1, all.Buf.getShort(7 * 18 + 4));
		// Indices rebased by add keep pointing at their own records.
		string[] before = Enumerable.Range(0, 12).Select(i => Record(all, i)).ToArray();
		all.eraseOverlap();
		Assert.Equal(before, Enumerable.Range(0, 12).Select(i => Record(all, i)).ToArray());

		// More vertices than a short index counts still build, their indices wrapping.
		System.Threading.Tasks.Task<TUElements> big = System.Threading.Tasks.Task.Run(() => Elements(new short[65538 * 3]));
		Assert.True(big.Wait(20000));
		// Index 65537 wraps to 1 in a short index.
		Assert.Equal(1f, big.Result.Ind.toFloat(65537));
	}

	static string Record(TUElements e, int i)
	{
		// Records are compared by their bytes, not by index values, so re-numbering alone does not
		// change the strings.
		int r = (int)e.Ind.toFloat(i) * e.Buf.GLStride;
		return string.Join(",", Enumerable.Range(r, e.Buf.GLStride).Select(e.Buf.getByte));
	}
}
