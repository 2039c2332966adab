using jp.sytelio.free.tuogl;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace jp.sytelio.free.tugame
{
    public class TU2DWindow : TU2DRect
    {
        public float BorderWidth;
        public uint BorderColor = (0xFFFFFFFF);
        public float Margin;
        /// <summary>
        /// Items drawn in order after the fill and the border, at the window's offset.
        /// </summary>
        public List<ITU2DDraw> Children = new List<ITU2DDraw>();
        /// <summary>
        /// The window setParent added this one to, or null.
        /// </summary>
        public TU2DWindow Parent;

        public TU2DWindow() : this(0, 0, 0, 0)
        {
        }

        public TU2DWindow(float x, float y, float width, float height)
            : base(x, y, width, height)
        {
            // The ARGB value has a nonzero alpha byte, so the fill color is always applied.
            ARGB = (uint)3707764736;
        }

        public override bool draw(float x, float y)
        {
            // The fill is drawn first, then the four border strips on top of it, both moved by the
            // x and y offset.
            if (!base.draw(x, y)) return false;
            if (BorderWidth != 0)
            {
                // The strips are inset by half the margin at their ends so the corners meet.
                float margin = Margin / 2;
                TUMain.setColor(BorderColor);
                TUMain.fillRect(getFMX() + x, getFMY() + margin + y,
                        getFMX() + BorderWidth + x, getTMY() - margin + y);
                TUMain.fillRect(getTMX() + x, getFMY() + margin + y,
                        getTMX() - BorderWidth + x, getTMY() - margin + y);
                TUMain.fillRect(getFMX() + margin + x, getFMY() + y,
                        getTMX() - margin + x, getFMY() + BorderWidth + y);
                TUMain.fillRect(getFMX() + margin + x, getTMY() + y,
                        getTMX() - margin + x, getTMY() - BorderWidth + y);
            }
            foreach (ITU2DDraw d in Children)
            {
                d.draw(x, y);
            }
            return true;
        }

        public void add(ITU2DDraw item)
        {
            Children.Add(item);
        }

        public void add(ITU2DDraw[] items)
        {
            Children.AddRange(items);
        }

        public void setParent(TU2DWindow parent)
        {
            Parent = parent;
            parent.add(this);
        }

        /// <summary>
        /// Shown only while this window and every parent above it are enabled.
        /// </summary>
        public bool isShown()
        {
            return Enable && (Parent == null || Parent.isShown());
        }

        /// <summary>
        /// One window a row of the tab-separated asset: name, x, y, width, height.
        /// </summary>
        public static Dictionary<string, TU2DWindow> readAssetsHash(string path)
        {
            Dictionary<string, TU2DWindow> hash = new Dictionary<string, TU2DWindow>();
            foreach (string[] r in TUAssets.readTSV(path))
            {
                hash[r[0]] = new TU2DWindow(TULib.toFloat(r[1]), TULib.toFloat(r[2]), TULib.toFloat(r[3]), TULib.toFloat(r[4]));
            }
            return hash;
        }

        public float getFBX()
        {
            return getFMX() + BorderWidth;
        }

        public float getFBY()
        {
            return getFMY() + BorderWidth;
        }

        public float getFMX()
        {
            return getFX() + Margin;
        }

        public float getFMY()
        {
            return getFY() + Margin;
        }

        public float getTBX()
        {
            return getTMX() - BorderWidth;
        }

        public float getTBY()
        {
            return getTMY() - BorderWidth;
        }

        public float getTMX()
        {
            return getTX() - Margin;
        }

        public float getTMY()
        {
            return getTY() - Margin;
        }

        [return: MarshalAs(UnmanagedType.U1)] 
        public bool isBorder(float x, float y)
        {
            // True only strictly inside the border's inner edge; points on the border itself are
            // excluded.
            return getFBX() < x && getTBX() > x && getFBY() < y && getTBY() > y;
        }
    }
}
