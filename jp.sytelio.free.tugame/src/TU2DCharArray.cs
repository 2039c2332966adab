/*
 * Draws a character array as a 2D shape: draw(x, y) first fills any zero font size from the
 * array's font. It then sets the base shape colour and draws the characters at the shape's
 * anchored position plus the offset. The reported width counts each character as half the font
 * width.
 */
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
    public class TU2DCharArray : TU2DShape, ITU2DDraw
    {
        public TUCharArray CA;
        public float FontHeight;
        public float FontWidth;

        public TU2DCharArray(float x, float y, string s)
        {
            X = x;
            Y = y;
            CA = new TUCharArray(s);
        }

        public TU2DCharArray(float x, float y)
        {
            X = x;
            Y = y;
            CA = new TUCharArray();
        }

        public TU2DCharArray()
        {
            CA = new TUCharArray();
        }

        public virtual bool draw(float x, float y)
        {
            if (!Enable) return false;
            // The sizes are filled before getX and getY are called, because the anchor offset they
            // apply uses getWidth and getHeight.
            if (FontHeight == 0) FontHeight = CA.getFont().fSize;
	        if (FontWidth == 0) FontWidth = CA.getFont().fSize;
	        base.draw();
	        if (CA != null) CA.draw(getX() + x, getY() + y, FontWidth, FontHeight);
            return true;
        }

        public override bool draw() {
    	    return draw(0,0);
        }

        public override float getHeight() {
            return FontHeight;
        }

        public override float getWidth()
        {
            // With Size 10 and FontWidth 16 this gives 80; until the first draw FontWidth is 0, so
            // the width is 0.
            return CA.Size * FontWidth / 2;
        }

    }
}
