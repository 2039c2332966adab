/*
 * Loads per-vertex positions and colors from two TSV files in a directory, then draws them as
 * triangles. Each draw overload binds both arrays, saves the matrix, applies its own transforms
 * and restores it, so calls are independent of each other.
 */
using jp.sytelio.free.tuogl;

class MyPrimitive {
	/// <summary>
	/// Three shorts per vertex. The draw count is va.Length / 3, so 9 values give 3 vertices, which
	/// is one triangle.
	/// </summary>
	public short[] va;
	/// <summary>
	/// One uint per vertex, read as four unsigned bytes.
	/// </summary>
	public uint[] ca;
	public MyPrimitive(string path)
	{
		va = TUAssets.readTSVArray<short>( path + "/vertex.tsv");
		ca = TUAssets.readTSVArray<uint>(path + "/color.tsv");
	}
	
	public void draw(float x, float y, float z, float a)
	{
		GL1.VertexPointer<short>(3, va);
		GL1.ColorPointer<uint>(4, GL0._UNSIGNED_BYTE, 0, ca);
		GL1.PushMatrix();
		GL1.Translatef(x, y, z);
		// Angle a turns about the z axis.
		GL1.Rotatef(a, 0, 0, 1);
		GL1.DrawArrays(GL0._TRIANGLES, 0, va.Length / 3);
		GL1.PopMatrix();
	}

	public void draw(float x, float y, float z, float a, float s)
	{
		GL1.VertexPointer<short>(3, va);
		GL1.ColorPointer<uint>(4, GL0._UNSIGNED_BYTE, 0, ca);
		GL1.PushMatrix();
		GL1.Translatef(x, y, z);
		GL1.Rotatef(a, 0, 0, 1);
		GL1.Scale(s);
		GL1.DrawArrays(GL0._TRIANGLES, 0, va.Length / 3);
		GL1.PopMatrix();
	}

	public void draw(float x, float y, float z, float a, float s, float v, float w)
	{
		GL1.VertexPointer<short>(3, va);
		GL1.ColorPointer<uint>(4, GL0._UNSIGNED_BYTE, 0, ca);
		GL1.PushMatrix();
		GL1.Translatef(x, y, z);
		GL1.Rotatef(a, 0, 0, 1);
		GL1.Scalef(s, 1, 1);
		// This applies after the x-only scale, so the offset v is also multiplied by s.
		GL1.Translatef(v, w, 0);
		GL1.DrawArrays(GL0._TRIANGLES, 0, va.Length / 3);
		GL1.PopMatrix();
	}
}
