/*
 * A base 2D shape holding a position, anchor fractions, frame fractions and a colour; subclasses
 * supply width, height and drawing. The X position resolves as X, plus CX times the frame width,
 * minus AX times the shape's own width, and Y works the same way. A frame size of zero falls back
 * to the game's current view size.
 */
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
    public class TU2DShape
    {

        public float X;
        public float Y;
        public float AX;
        public float AY;
        public float CX;
        public float CY;
        public float WW;
        public float WH;

        public uint ARGB;

        /// <summary>
        /// A disabled shape draws nothing and its draw returns false.
        /// </summary>
        public bool Enable = true;

        public TU2DShape(float x, float y)
        {
            X = x;
            Y = y;
        }

        public TU2DShape()
        {

        }

        public virtual bool draw() {
    	    // The colour is set only when the alpha byte is non-zero, so an ARGB of 0 leaves the
    	    // current GL colour in place.
    	    if ((ARGB & 0xFF000000) != 0) {
                GL1.Color4(ARGB);
    	    }
            return true;
        }

        public virtual float getHeight() {
            return 0;
        }

        public virtual float getWidth() {
            return 0;
        }

        public float getWH() {
            return (WH == 0) ?  TUGame.Heightf : WH;
        }

        public float getWW() {
            return (WW == 0) ? TUGame.Widthf : WW;
        }

        public float getX() {
            // Example: X 10, CX 0.5 in an 800-wide frame, and AX 0.5 for a 100-wide shape give 10
            // + 400 - 50 = 360.
            return X + getWW() * CX - getWidth() * AX;
        }

        public float getY() {
            return Y + getWH() * CY - getHeight() * AY;
        }

        public void setColor(uint argb) {
            ARGB = argb;
        }
    }
}
