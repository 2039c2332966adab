/*
 * A textured sprite moved by a per-tick velocity. onTimer adds m_dx, m_dy and m_dz to the
 * position, draw binds the texture and draws the primitive there, and isCollision compares
 * positions. The no-argument constructor leaves m_tex null, so m_tex must be set before draw.
 */
using System.Runtime.InteropServices;
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
    public class TUSprite
    {
        public int m_x, m_y, m_z;
        public int m_dx, m_dy, m_dz;

        public TUTexture m_tex;
        public TUPrimitive m_tup = new TUPrimitive();

        public TUSprite(string fname)
        {
            // The texture is bound once at creation; draw binds it again and draws m_tup at the
            // sprite's position.
            m_tex = new TUTexture(TUMain.readAssetsBitmap(fname), true);
            m_tex.bind();
        }

        public TUSprite()
        {
        }

        public void draw()
        {
            m_tex.bind();
            m_tup.draw(m_x, m_y, m_z);
        }

        public virtual void onTimer()
        {
            m_x += m_dx;
            m_y += m_dy;
            m_z += m_dz;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isCollision(TUSprite tus, float d)
        {
            // Uses the sum of the distances along each axis: sprites at (0,0,0) and (3,4,0) are 7
            // apart, which counts as a hit only when d exceeds 7.
            return (((m_x - tus.m_x < 0) ? (tus.m_x - m_x) : (m_x - tus.m_x))
                   + ((m_y - tus.m_y < 0) ? (tus.m_y - m_y) : (m_y - tus.m_y))
                   + ((m_z - tus.m_z < 0) ? (tus.m_z - m_z) : (m_z - tus.m_z))) < d;
        }
    }
}
