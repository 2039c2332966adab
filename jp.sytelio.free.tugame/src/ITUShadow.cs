/*
 * Declares one void draw call that takes a single boolean tex flag.
 */
namespace jp.sytelio.free.tugame
{
	public interface ITUShadow
	{
		void draw(bool tex);
	}
}
