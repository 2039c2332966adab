/*
 * Sets projections from stored depth limits and a size factor m_dSize. Frustum, Ortho and
 * Perspective apply to the current matrix without resetting it. The set*View calls switch to the
 * projection matrix, reset it and apply, then return to a reset model-view matrix; they do not
 * apply m_dSize. Each call returns this, so calls can be chained.
 */
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
    public class TUView
    {
        public double m_dSize = 1;
        public double m_dFOVY = 0;
        public double m_dNear;
        public double m_dFar;

        public TUView Frustum(double width, double height)
        {
            GL1.Frustum(width * m_dSize, height * m_dSize, m_dNear, m_dFar);
            return this;
        }

        public TUView Ortho(double width, double height)
        {
            GL1.Ortho(width * m_dSize, height * m_dSize, m_dNear, m_dFar);
            return this;
        }

        public TUView Ortho(jp.sytelio.free.tuogl.TUTexture tut)
        {
            return Ortho(tut.Width, tut.Height);
        }

        public TUView Perspective(double width, double height)
        {
            // An m_dFOVY of 0 selects the size-scaled frustum; otherwise a field-of-view
            // perspective is used, with width over height as the aspect ratio.
            if (m_dFOVY == 0) Frustum(width, height); else GL1.Perspective(m_dFOVY, width / height, m_dNear, m_dFar);
            return this;
        }

        public TUView Perspective(jp.sytelio.free.tuogl.TUTexture tut)
        {
            return Perspective(tut.Width, tut.Height);
        }

        public TUView setParallelView(double width, double height)
        {
            GL1.MatrixMode(GL0._PROJECTION);
            GL1.LoadIdentity();
            GL1.Ortho(width, height, m_dNear, m_dFar);
            GL1.MatrixMode(GL0._MODELVIEW);
            GL1.LoadIdentity();
            return this;
        }

        public TUView setPerspectiveView(double angle, double width, double height) {
	        if (angle == 0) return setPerspectiveView(width, height);
	        // The angle is scaled by the near distance: angle 0.5, near 4 and width 3 give a
	        // frustum width of 6.
	        angle *= m_dNear;
	        return setPerspectiveView(width * angle, height * angle);
        }

        public TUView setPerspectiveView(double width, double height)
        {
            GL1.MatrixMode(GL0._PROJECTION);
            GL1.LoadIdentity();
            GL1.Frustum(width, height, m_dNear, m_dFar);
            GL1.MatrixMode(GL0._MODELVIEW);
            GL1.LoadIdentity();
            return this;
        }
    }
}
