/*
 * Fills a rectangle: draw lets the base shape apply its color, then passes the two opposite
 * corners from the four corner getters, shifted by the offset, to TUMain.fillRect. The corners use
 * X and Y directly, so the CX, CY, AX and AY anchoring in getX and getY does not move it.
 */
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
    public class TU2DRect : TU2DShape, ITU2DDraw
    {

        public float Width;
        public float Height;

        public TU2DRect(float x, float y, float width, float height)
            : base(x, y)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Width and Height stay 0 here, so the filled area is empty until they are set.
        /// </summary>
        public TU2DRect(float x, float y)
            : base(x, y)
        {
        }

        public TU2DRect()
        {
        }

        /// <summary>
        /// X and Y are the center of the rectangle; the corners are X ± Width/2 and Y ± Height/2.
        /// </summary>
        public virtual bool draw(float x, float y) {
            if (!Enable) return false;
    	    base.draw();
            // Example: X 10 and Width 4 give corners 8 and 12 before the offset.
            TUMain.fillRect(getFX() + x, getFY() + y, getTX() + x, getTY() + y);
            return true;
        }

        public override bool draw()
        {
            return draw(0, 0);
        }

        public float getFX()
        {
            return X - Width / 2;
        }

        public float getFY()
        {
            return Y - Height / 2;
        }

        public float getTX()
        {
            return X + Width / 2;
        }

        public float getTY()
        {
            return Y + Height / 2;
        }
    }

}
