namespace jp.sytelio.free.tugame
{
	/// <summary>
	/// Drawn at an offset x, y.
	/// </summary>
	public interface ITU2DDraw
	{
		void draw(float x, float y);
	}
}
