/*
 * Declares a mouse-move callback taking an object and float coordinates, returning a bool.
 */
namespace jp.sytelio.free.tugame
{
	public interface ITUMouseMove
	{
		bool wmMouseMove(object obj, float x, float y);
	}
}
