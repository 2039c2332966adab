/*
 * Reads and writes a fixed-width binary table. Each record is as long as the sum of its column
 * widths. A column of width 1 holds a byte; wider columns are read as an unsigned short through
 * TULib, or as a Shift_JIS string padded with trailing zero bytes. setClm must run before any
 * access, because it builds the column offsets and the record length. Strings read as char arrays
 * are cached per cell.
 */
using System.Text;
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
    public class TUDB
    {
        public byte[] Bin;
        public int[] Clm;
        public int[] Idx;
        public char[][] CA = null;

        protected int Len;

        public TUDB(int[] clm, string fname)
        {
            setClm(clm);
            read(fname);
        }

        public TUDB(int[] clm)
        {
            setClm(clm);
        }

        /// <summary>
        /// The sum is stored in the column's width, so it wraps modulo 256 or 65536.
        /// </summary>
        public void add(int clm, int row, int val) {
    	    set(clm, row, (ushort)(get(clm, row) + val));
        }

        public int count() {
    	    // Trailing bytes that fall short of a full record are not counted as a row.
    	    return Bin.Length / Len;
        }

        public int getAdr(int clm, int row) {
    	    // Example: with offsets {0, 1, 3} and a record length of 11, column 2 of row 3 starts
    	    // at byte 36.
    	    return row * Len + Idx[clm];
        }

        public int getIdx(int clm, int row) {
    	    return row * Clm.Length + clm;
        }

        public int get(int clm, int row) {
    	    int adr = getAdr(clm, row);
            return (Clm[clm] == 1) ? Bin[adr] : TULib.toUShort(Bin, adr);
        }

        public char[] getca(int clm, int row) {
	        int idx = getIdx(clm, row);
	        if (CA == null) {
		        // The cache is sized from the row count at its first use and holds one slot per
		        // cell.
		        CA = new char[count() * Clm.Length][];
	        }
	        if (CA[idx] == null) {
		        CA[idx] = gets(clm, row).ToCharArray();
	        }
	        return CA[idx];
        }

        public string gets(int clm, int row) {
    	    int adr = getAdr(clm, row);
    	    return  Encoding.GetEncoding("shift_jis").GetString(Bin, adr, getStrLen(clm, row));
        }

        public int getStrLen(int clm, int row) {
	        int len = Clm[clm];
	        int adr = getAdr(clm, row);
	        // Trailing zero bytes are padding; a cell of all zeros has length 0 and reads as an
	        // empty string.
	        while (len > 0 && Bin[adr + len - 1] == 0) {
		        len--;
	        }
	        return len;
        }

        public void read(string fname) {
    	    Bin = TULib.readBin(fname);
        }

        public void set(int clm, int row, ushort val) {
    	    // One-byte columns take the low byte alone, as get reads them.
    	    if (Clm[clm] == 1) Bin[getAdr(clm, row)] = (byte)val;
    	    else TULib.setUShort(Bin, getAdr(clm, row), val);
        }

        public void setClm(int[] clm) {
            Clm = clm;
            int len = clm.Length;
            Idx = new int[len];
            Len = 0;
            // Example: widths {1, 2, 8} give offsets {0, 1, 3} and a record length of 11.
            for (int i = 0; i < len; Len += clm[i++])
    	    {
                Idx[i] = Len;
            }
        }
    }
}
