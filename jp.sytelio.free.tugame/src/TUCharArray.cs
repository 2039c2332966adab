/*
 * Holds a character buffer with a cached Size and a font, draws it through that font, and writes
 * numbers into the buffer in place. The numeric set overloads fill digits right to left, ending
 * just before a position, and pad to a fixed count with a fill character and a leading minus sign.
 * setd writes an integer part, a point and a fraction the same way. Each set path refreshes Size
 * through checkSize.
 */
using System;
using System.Runtime.InteropServices;
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
    public class TUCharArray
    {

        public char[] CharArray;
        public int Size;
        public TUFont Font = null;

        public TUCharArray(string s)
        {
            set(s);
        }
        public TUCharArray(char[] ca)
        {
            set(ca);
        }
        public TUCharArray(int length)
        {
            CharArray = new char[length];
        }
        public TUCharArray()
        {
            CharArray = new char[0];
        }

        public int checkSize() {
    	    int n = TULib.getSize(CharArray);
            Size = n;
            return n;
        }

        public void draw(float x, float y, float width, float height) {
            getFont().draw(CharArray, x, y, width, height);
        }

        public void draw(float x, float y) {
            getFont().draw(CharArray, x, y);
        }

        /// <summary>
        /// The font is taken from TUMain the first time it is needed and then kept for later draws.
        /// </summary>
        public TUFont getFont() {
            if (Font == null) {
                Font = TUMain.getFont();
            }
            return Font;
        }

        public int length()
        {
            return CharArray.Length;
        }

        /// <summary>
        /// Writes keta characters ending just before pos, lowest digit first; digits beyond keta
        /// are dropped. Once the value runs out, the remaining places take '-' first when m is set,
        /// then wc. Example: val 42, keta 5, wc ' ', m true, pos 5 gives "  -42".
        /// </summary>
        public void set(ulong val, int keta, [MarshalAs(UnmanagedType.U2)] char wc, int pos, [MarshalAs(UnmanagedType.U1)] bool m) {
	        while (keta-- > 0) {
		        pos--;
                CharArray[pos] = (char)(val % 10 + '0');
		        val /= 10;
		        if (val == 0) {
		            while (keta-- > 0) {
			            if (m) {
			                m = false;
			                CharArray[--pos] = '-';
			            } else {
			                CharArray[--pos] = wc;
			            }
		            }
                }
	        }
            checkSize();
        }

        /// <summary>
        /// The sign is split off here, so a negative number's minus uses one of the keta places.
        /// </summary>
        public void set(long val, int keta, [MarshalAs(UnmanagedType.U2)] char wc, int pos) {
            set(val < 0 ? (ulong)(-val) : (ulong)val, keta, wc, pos, val < 0);
        }

        /// <summary>
        /// The field ends at the buffer's last character, so the number is right-aligned in the
        /// whole buffer.
        /// </summary>
        public void set(long val, int keta, [MarshalAs(UnmanagedType.U2)] char wc)
        {
	        set(val, keta, wc, length());
        }

        public void set(long val, int keta)
        {
	        set(val, keta, ' ');
        }

        /// <summary>
        /// The field spans the whole buffer and is padded with spaces.
        /// </summary>
        public void set(long val)
        {
	        set(val, length());
        }

        public void set(string s)
        {
	        set(s.ToCharArray());
        }

        public void set(char[] wca)
        {
	        CharArray = wca;
	        checkSize();
        }

        /// <summary>
        /// The integer field ends before the point at pos - syou - 1, and the fraction fills the
        /// syou places up to pos. Example: -3.25 with sei 3, syou 2 and pos 7 writes " -3" at 1..3,
        /// '.' at 4 and "25" at 5..6.
        /// </summary>
        public void setd(double val, int sei, int syou, [MarshalAs(UnmanagedType.U2)] char wc, int pos) {
    	    set(val < 0 ? (ulong)(-val) : (ulong)val, sei, wc, pos - syou - 1, val < 0);
    	    CharArray[pos - syou - 1] = '.';
    	    int ju = (int)Math.Pow(10, syou);
            // Taken as decimal, so a fraction such as .29 keeps its digits before it is truncated.
            set((long)((decimal)((val < 0) ? -val : val) * ju) % ju, syou, '0', pos);
        }

        public string toString() {
    	    return new string(CharArray);
        }
    }
}
