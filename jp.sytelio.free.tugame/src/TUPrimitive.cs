/*
 * Draws the held buffer shifted by x, y, z, pushing and popping the matrix so the shift does not
 * carry over to later drawing.
 */
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
	public class TUPrimitive
	{
		public TUBufferEx m_tube;

		public void draw( float x, float y, float z )
		{
			GL1.PushMatrix();
			GL1.Translatef( x, y, z );
			m_tube.draw();
			GL1.PopMatrix();
		}
	}
}
