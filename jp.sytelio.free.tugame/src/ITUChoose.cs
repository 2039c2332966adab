/*
 * Lets a clicked button hand itself to its owner: TU2DButton.wmMouseClickL calls choose(this) and
 * returns its result.
 */
namespace jp.sytelio.free.tugame
{
	public interface ITUChoose
	{
		bool choose(object obj);
	}
}
