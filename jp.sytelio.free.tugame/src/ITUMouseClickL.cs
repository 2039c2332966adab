/*
 * Left-click handler; TU2DButton adds itself to TUGame.MouseClickL when constructed and returns
 * false when hidden or missed.
 */
namespace jp.sytelio.free.tugame
{
	public interface ITUMouseClickL
	{
		bool wmMouseClickL(object obj, float x, float y);
	}
}
