/*
 * Loads a Shift_JIS text file as lines and splits them on a chosen separator, either all at once
 * into a jagged array or line by line to find a row by the value in one column.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
    public class TUText
    {

        public string[] Lines;
        
        public TUText(string fname)
        {
            Lines = File.ReadAllLines(fname, Encoding.GetEncoding("Shift_JIS"));
        }

        public string[][] getJag([MarshalAs(UnmanagedType.U2)] char wc) {
            string[][] jag = null;
            jag = new string[Lines.Length][];
	        for (int y = 0; y < jag.Length; y++) {
		        char[] c = new char[1];
                c[0] = wc;
                jag[y] = Lines[y].Split(c);
            }
            return jag;
        }

        public int search(string s, int clm, [MarshalAs(UnmanagedType.U2)] char wc) {
	        for (int i = 0; i < Lines.Length; i++) {
                char[] c = new char[1];
                c[0] = wc;
                // Returns the first matching row index, or -1; a line with fewer than clm + 1
                // fields throws IndexOutOfRangeException.
                if (String.Compare(s, Lines[i].Split(c)[clm]) == 0) return i;
	        }
	        return -1;
        }

    }
}
