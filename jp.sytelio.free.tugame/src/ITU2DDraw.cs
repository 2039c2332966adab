namespace jp.sytelio.free.tugame
{
	/// <summary>
	/// Drawn at an offset x, y; returns whether the item was drawn.
	/// </summary>
	public interface ITU2DDraw
	{
		bool draw(float x, float y);
	}
}
