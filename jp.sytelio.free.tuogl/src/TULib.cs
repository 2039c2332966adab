/*
 * Static helpers that turn files and bitmaps into numeric arrays and GL-ready data. Shift_JIS
 * tab-separated text is read by readAllLines, split on tabs, and each cell is converted by
 * toNumber; toArray can then flatten the rows. Other helpers pack and unpack little-endian 16-bit
 * values in byte arrays and expand 8-bit and 16-bit packed colours to 32 bits. A glyph is rendered
 * by getFontBitmap and locked by getFontImage, then reduced by getFontData to one gray byte per
 * pixel.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using jp.sytelio.free.tuogl.java.nio;

namespace jp.sytelio.free.tuogl
{
    public partial class TULib
    {
        /// <summary>
        /// Reads the little-endian 16-bit value at idx and idx+1, adds val and writes it back; the
        /// Int16 cast wraps, so 0x7FFF + 1 stores -32768.
        /// </summary>
        public static void add(SByte[] a, int idx, Int16 val) { set(a, idx, (Int16)(getShort(a, idx) + val)); }
        /// <summary>
        /// Total element count over all rows, used to size the flattened arrays below; rows of 2
        /// and 3 give 5.
        /// </summary>
        public static int count<T>(T[][] src)
        {
            int len = 0;
            for (int i = 0; i < src.Length; i++)
            {
                len += src[i].Length;
            }
            return len;
        }
        /// <summary>
        /// Treats a[0..2] and a[3..5] as two vectors and stores their cross product, scaled to
        /// length nl, in a[0..2]; all three components come from the old values before normalize
        /// overwrites them, and a[3..5] stay unchanged.
        /// </summary>
        public static void cross(float[] a, float nl)
        {
            normalize(
                a,
                a[1]*a[5]-a[2]*a[4], // cross
                a[2]*a[3]-a[0]*a[5], // cross
                a[0]*a[4]-a[1]*a[3], // cross
                nl
            );
        }

        // 16分割した角度を返す
        // コサインテーブル用の値
        public static int getAngle16i(float dx, float dy) {
            // Rounds to the nearest step and masks to 0..15, so angles near a full turn wrap to 0:
            // 350 degrees gives 15.56, plus 0.5 is 16.06, truncated to 16, masked to 0.
            return ((int)(getAngle16(dx, dy) + 0.5) & 0x0f);
        }

        // 16分割した角度を返す
        // 実際の値に近い角度表現
        public static float getAngle16(float dx, float dy)
        {
            return (float)(getAngle360(dx, dy) * 16 / 360.0);
        }

        // 角度を返す
        public static float getAngle360(float dx, float dy)
        {
            float a;
            // Atan2 yields -180..180 degrees from the positive x axis toward positive y; negatives
            // are shifted up into 0 up to 360, e.g. dx=0, dy=-1 gives -90, then 270.
            a = (float)(Math.Atan2(dy,dx) * 180 / Math.PI);
            if (a < 0) {
                a += 360;
            }
            return a;
        }

        /// <summary>
        /// Low byte at idx, high byte at idx+1, both read as unsigned; bytes (0, -1) give 0 +
        /// 255*256 = 65280, which the Int16 cast turns into -256.
        /// </summary>
        public static Int16 getShort(SByte[] a, int idx) { return (Int16)(toUnsigned(a[idx]) + toUnsigned(a[idx + 1]) * 256); }

        // 文字コードの配列をもとにその文字列のピクセル数を計算
        public static int getSize( char[] wca ) {
            // Counts half-width characters as 1 and every other character as 2, so an ASCII letter
            // followed by one kanji gives 3.
            int size = 0;
            for ( int i = wca.Length - 1; i >= 0; --i ) {
                if ( !isHankaku( wca[i] ) ) ++size;
                ++size;
            }
            return size;
        }

        public static int getByteLength(Array src) { return System.Buffer.ByteLength(src);}

        // 半角文字かどうか
        public static bool isHankaku( [MarshalAs( UnmanagedType.U2 )] char c ) { return ( c < 0x100 || 0xff61 <= c ) ? true : false; }

        // 指定された座標を正規化する
        public static void normalize(float[] a, float x, float y, float z, float nl)
        {
            // A zero vector makes n zero, so every component becomes NaN; any other input gives a
            // vector along (x, y, z) with length nl.
            float n = (float)Math.Sqrt(x * x + y * y + z * z);
            a[0] = x/n*nl;
            a[1] = y/n*nl;
            a[2] = z/n*nl;
        }

        // パターンファイル読み込み (文字列の配列を返す)
        public static string[] readAllLines( string path ) {
            try {
                // Any failure, such as a missing file, returns null, and split then returns null
                // as well.
                return File.ReadAllLines( path, Encoding.GetEncoding( "shift_jis" ) );
            }
            catch ( Exception ) {
                return null;
            }
        }

        // バイナリファイル読み込み (Byteの配列を返す)
        public static byte[] readBin( string path ) {
            long length;
            byte[] data = null;
            FileStream fs = null;
            int offset;

            // Read may return fewer bytes than requested, so the loop keeps reading at the next
            // offset until nothing is left.
            fs = new FileStream( path, FileMode.Open, FileAccess.Read );
            length = fs.Length;
            data = new byte[length];

            offset = 0;
            while ( length > 0 ) {
                int n;
                n = fs.Read( data, offset, (int)length );
                offset += n;
                length -= n;
            }
            fs.Close();
            return data;
        }

        // Bitmap読み込み  (Bitmapのインスタンスを返す)
        public static Bitmap readBitmap( string path ) { return new Bitmap( path ); }

        // 数値データ読み込み (ジェネリックの2重配列を返す)
        // 文字列として読み込んだ後数値に変換する
        public static T[][] readTSV<T>(string path) { return toNumber<T>(readTSV(path)); }

        // 文字列データ読み込み (文字列の2次限配列を返す)
        public static string[][] readTSV(string path) {return split(readAllLines(path), '\t');}

        // 数値データ読み込み (ジェネリックの1重配列を返す)
        public static T[] readTSVArray<T>(string path) { return toArray<T>(readTSV<T>(path)); }

        // 2次限配列の各行を結合して1次限に変換する
        public static T[] toArray<T>(T[][] src) {
            int i, j, n;
            T[] dst = null;

            // Copies rows in order, row 0 first: {{1,2},{3}} becomes {1,2,3}.
            dst = new T[count<T>(src)];
            n = 0;
            for (i = 0; i < src.Length; ++i) {
                for (j = 0; j < src[i].Length; ++j) {
                    T wfa = src[i][j];
                    dst[n] = wfa;
                    ++n;
                }
            }
            return dst;
        }

        // 2次配列を数値型に変換
        public static T[][] toNumber<T>(string[][] src) {
            int i;
            T[][] dst = null;
            dst = new T[src.Length][];
            for (i = 0; i < src.Length; ++i)
                dst[i] = toNumber<T>(src[i]);
            return dst;
        }

        // 1次配列を数値型に変換
        public static T[] toNumber<T>(string[] src) {
            int i;
            T[] dst = null;
            dst = new T[src.Length];
            for (i = 0; i < src.Length; ++i)
                dst[i] = toNumber<T>(src[i]);
            return dst;
        }

        public static T toNumber<T>(string s) {
            T t;
            int radix = 10;
            s = s.Trim();
            // Only a lowercase 0x prefix switches Convert to base 16.
            if(s.StartsWith("0x")){
                s = s.Substring(2);
                radix = 16;
            }

            if ( typeof( T ) == typeof( SByte ) ) {
                // In base 16, Convert reads the digits as a two's-complement pattern, so 0xFF
                // becomes -1 as SByte; in base 10 a sign is required instead, as in -1.
                t = ( T )( object )Convert.ToSByte( s.Trim(), radix );
            }
            else if ( typeof( T ) == typeof( Byte ) ) {
                t = ( T )( object )Convert.ToByte( s.Trim(), radix );
            }
            else if ( typeof( T ) == typeof( Int16 ) ) {
                t = ( T )( object )Convert.ToInt16( s.Trim(), radix );
            }
            else if ( typeof( T ) == typeof( Int32 ) ) {
                t = ( T )( object )Convert.ToInt32( s.Trim(), radix );
            }
            else if ( typeof( T ) == typeof( UInt16 ) ) {
                t = ( T )( object )Convert.ToUInt16( s.Trim(), radix );
            }
            else if ( typeof( T ) == typeof( UInt32 ) ) {
                t = ( T )( object )Convert.ToUInt32( s.Trim(), radix );
            }
            else return default( T );
            return t;
        }

        public static void set(SByte[] a, int idx, Int16 val) {
            // Little-endian: 0x1234 puts 0x34 at idx and 0x12 at idx+1.
            a[idx] = (SByte)(val & 0xff);
            ++idx;
            a[idx] = (SByte)((val >> 8) & 0xff);
        }

        //--------------------
        // String.split()
        public static string[][] split(string[] src, [MarshalAs( UnmanagedType.U2 )] char d) {
            int i;
            char[] delimiter = new char[1];
            string[][] dst = null;

            if (src == null) return null;

            dst = new string[src.Length][];

            for (i = 0; i < src.Length; ++i) {
                delimiter[0] = d;
                // String.Split keeps empty fields, so two adjacent tabs yield an empty cell
                // between them.
                dst[i] = src[i].Split(delimiter);
            }
            return dst;
        }
        public static byte toByte(uint src, int pos)
        {
            return (byte)toBytei(src, pos);
        }

        public static SByte[] toByteArray( SByte[][] src ) {
            int i, j;
            int n;
            SByte[] dst = null;

            dst = new SByte[count( src )];
            n = 0;
            for ( i = 0; i < src.Length; ++i ) {
                for ( j = 0; j < src[i].Length; ++j ) {
                    dst[n] = src[i][j];
                    ++n;
                }
            }
            return dst;
        }


        /// <summary>
        /// Shifts byte pos down and masks it; pos 0 is the lowest byte, and src=0x80FF0000 with
        /// pos=2 gives 0xFF.
        /// </summary>
        public static int toBytei( uint src, int pos ) { return ( Int32 )( ( src >> ( pos * 8 ) ) & 0xff ); }

        /// <summary>
        /// Parses a number the same way on every culture.
        /// </summary>
        public static float toFloat(string s)
        {
            return float.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture);
        }

        public static float toFloat(uint src, int pos)
        {
            // Maps one byte of a packed colour to 0..1: 0xFF gives 1.0 and 0x80 about 0.502.
            return (float)(toBytei(src, pos) / 255.0);
        }

        public static Int16[] toShortArray( Int16[][] src ) {
            int i, j;
            int n;
            Int16[] dst = null;

            dst = new Int16[count( src )];
            n = 0;
            for ( i = 0; i < src.Length; ++i ) {
                for ( j = 0; j < src[i].Length; ++j ) {
                    dst[n] = src[i][j];
                    ++n;
                }
            }
            return dst;
        }

        public static ushort toUShort(byte[] src, int idx)
        {
            return (ushort)(src[idx + 0] + src[idx + 1] * 0x100);
        }

        public static ushort toUShort(SByte[] src, int idx)
        {
            return (ushort)(toUnsigned(src[idx + 0]) + toUnsigned(src[idx + 1]) * 0x100);
        }

        public static ushort[] toUShort(byte[] src)
        {
            int i;
            ushort[] dst = null;

            // Pairs bytes little-endian and ignores an odd final byte, so 5 bytes give 2 values.
            int n = src.Length / 2;
            dst = new ushort[n];

            for (i = 0; i < n; ++i)
            {
                dst[i] = (ushort)(src[i * 2 + 0] + src[i * 2 + 1] * 0x100);
            }
            return dst;
        }

        public static void setUShort(byte[] src, int idx, ushort val)
        {
            src[idx + 0] = (byte)(val & 0xff); // 下位バイト
            ++idx;
            val >>= 8;                          // 上位バイト
            src[idx] = (byte)(val & 0xff);
        }

        public static void setUShort(SByte[] src, int idx, ushort val) {
            src[idx + 0] = ( SByte )( val & 0xff ); // 下位バイト
            ++idx;
            val >>= 8;                              // 上位バイト
            src[idx] = ( SByte )( val & 0xff );
        }

        /// <summary>
        /// Reads a signed byte as unsigned: -1 gives 255, -128 gives 128, and values of zero or
        /// more are unchanged.
        /// </summary>
        public static ushort toUnsigned(SByte s) { return ( s >= 0 ) ? ( UInt16 )s : ( UInt16 )( s + 256 ); }

        public static uint toARGB8888b(byte argb2222)	// byte to ARGB8888
        {
            uint argb8888 = 0;
            // The 2-bit field i, already at bit 2i, becomes byte i of the result. Each multiplier
            // both expands 0..3 to 0, 0x55, 0xAA, 0xFF and moves the result to bit 8i. For
            // example, 0x0E has fields 2 and 3 and yields 0x0000FFAA.
            argb8888 += (uint)(argb2222 & 0x03) * 0x55;
            argb8888 += (uint)(argb2222 & 0x0c) * 0x1540;
            argb8888 += (uint)(argb2222 & 0x30) * 0x55000;
            argb8888 += (uint)(argb2222 & 0xc0) * 0x1540000;

            return argb8888;
        }

        public static uint toARGB8888s(ushort argb4444)	// short to ARGB8888 if short is RGBA
        {

            uint argb8888 = 0;

            // Nibble i becomes byte i: multiplying by 0x11 repeats the nibble, and the further
            // multiplier shifts it by another 4*i bits, so 0x1234 gives 0x11223344.
            argb8888 += (uint)((argb4444 & 0x000F) * 0x11);
            argb8888 += (uint)((argb4444 & 0x00F0) * 0x11) * 0x10;
            argb8888 += (uint)((argb4444 & 0x0F00) * 0x11) * 0x100;
            argb8888 += (uint)((argb4444 & 0xF000) * 0x11) * 0x1000;

            return argb8888;
        }

        //********************
        // Graphics.DrawString() 同様の機能が実装できない
        public static void drawText(Bitmap bmp, string text, Font font, int x, int y, Color clr) { using ( Graphics g = Graphics.FromImage( bmp ) ) drawText( g, text, font, x, y, clr ); }
        public static void drawText(IDeviceContext dc, string text, Font font, int x, int y, Color clr) {
            Point pt = new Point( x, y );
            drawText( dc, text, font, pt, clr );
        }
        public static void drawText(IDeviceContext dc, string text, Font font, Point pt, Color clr) {
            // NoPrefix draws & literally rather than as a mnemonic marker, and NoPadding removes
            // the side padding so the glyph begins at pt.
            TextRenderer.DrawText(dc, text, font, pt, clr, TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        }

        //********************
        // UnsafeMemory.java
        public static IntPtr getBitmapDataAddress(Bitmap bmp, ImageLockMode ilm) { return LockBits( bmp, ilm ).Scan0; }

        // Bitmap.LockBits()の1,2引数指定バージョン用
        public static BitmapData LockBits(Bitmap bmp, ImageLockMode ilm, PixelFormat pf)
        {
            // Locks the whole bitmap, converting to pf where it differs; the caller must pass the
            // result to UnlockBits, as getPixels does.
            BitmapData bmpData;
            Rectangle r = new Rectangle(0, 0, bmp.Width, bmp.Height);

            // Bitmapメモリのロック
            bmpData = bmp.LockBits(r, ilm, pf);

            return bmpData;
        }

        /// <summary>
        /// Keeps the bitmap's own pixel format, so the memory layout depends on how the bitmap was
        /// created.
        /// </summary>
        public static BitmapData LockBits(Bitmap bmp, ImageLockMode ilm)
        {
            BitmapData bmpData;
            Rectangle r = new Rectangle(0, 0, bmp.Width, bmp.Height);
            
            // Bitmapメモリのロック
            bmpData = bmp.LockBits(r, ilm, bmp.PixelFormat);

            return bmpData;
        }

        // FontDataTexture用
		public static unsafe Byte[] getFontData( [MarshalAs( UnmanagedType.U2 )] char wc, Font font ) {
            int i;
            uint argb;
            byte[] dst = null;
            // The size is truncated here as it is in getFontBitmap, so 12.5 gives a 12 by 12
            // bitmap and a 144-byte result, and the loop stays inside the pixels.
            int FONT_SIZE = ( int )( font.Size );
            uint* addr;

            Color c = Color.White;
            IntPtr fontImage = getFontImage(wc, font, c);
            // Each 32bpp row is exactly width*4 bytes, so index i walks every row in turn with no
            // gaps.
            addr = (uint*)fontImage.ToPointer();

            dst = new byte[FONT_SIZE * FONT_SIZE];

		    // 先頭から順に値を引き抜く
		    for (i = 0; i < FONT_SIZE * FONT_SIZE; ++i)
		    {
			    argb = (uint)*(int*)(addr + i);
			    // 透過レイヤはフォントサイズ分のサイズしか無いので、
			    // 色は単純平均で計算 ... makefonttex.pyより
                dst[i] = (byte)((toByte( argb, 0 ) + toByte( argb, 1 ) + toByte( argb, 2 )) / 3.0);
		    }
		    return dst;
	    }

        public static IntPtr getFontImage([MarshalAs( UnmanagedType.U2 )] char wc, Font font, Color col){
            return readBitmapDataAddress(getFontBitmap(wc, font,PixelFormat.Format32bppArgb, col));
        }

        /// <summary>
        /// A font.Size-square bitmap with the glyph drawn in col on black.
        /// </summary>
        public static Bitmap getFontBitmap([MarshalAs( UnmanagedType.U2 )] char wc, Font font, PixelFormat pf, Color col) {
            int size = ( int )( font.Size );
            Bitmap bmp = new Bitmap( size, size, pf );
            using ( Graphics g = Graphics.FromImage( bmp ) ) {
                // Clearing to black makes every pixel the text does not touch read as zero.
                g.Clear( Color.Black );
                drawText( g, wc.ToString(), font, 0, 0, col );
            }
            return bmp;
        }

        // IntDataTexture用
        public static int getGLType<T>(T[] ary)
        {
            // Maps the element type to an OpenGL type constant; the array is used only to infer T.
            int GL_BYTE = 0x1400, GL_SHORT = 0x1402, GL_INT = 0x1404, GL_FLOAT = 0x1406, GL_DOUBLE = 0x140A, GL_UNSIGNED_BYTE = 0x1401, GL_UNSIGNED_SHORT = 0x1403, GL_UNSIGNED_INT = 0x1405;

            if (typeof(T) == typeof(sbyte))
            {
                return GL_BYTE;
            }
            else if (typeof(T) == typeof(short))
            {
                return GL_SHORT;
            }
            else if (typeof(T) == typeof(int))
            {
                return GL_INT;
            }
            else if (typeof(T) == typeof(float))
            {
                return GL_FLOAT;
            }
            else if (typeof(T) == typeof(double))
            {
                return GL_DOUBLE;
            }
            else if (typeof(T) == typeof(byte))
            {
                return GL_UNSIGNED_BYTE;
            }
            else if (typeof(T) == typeof(ushort))
            {
                return GL_UNSIGNED_SHORT;
            }
            else if (typeof(T) == typeof(uint))
            {
                return GL_UNSIGNED_INT;
            }
            // Any other element type, such as long or char, gives 0.
            return 0; // GL_ZERO;
        }

        public static Byte[] getPixels(Bitmap bmp)
        {
            Byte[] dst =null;
            BitmapData bmpdata = null;
            
            dst = null;
            // The lock converts to 32bpp ARGB, so pixels are laid out blue, green, red, alpha and
            // rows are width*4 bytes apart; the length below therefore covers the image exactly.
            bmpdata = LockBits(bmp, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            int length = bmp.Width * bmp.Height * 4;
            dst = new Byte[length];
            Marshal.Copy(bmpdata.Scan0, dst, 0, length);
            bmp.UnlockBits(bmpdata);
            return dst;
        }

        public static IntPtr readBitmapDataAddress( Bitmap bmp ) { return getBitmapDataAddress( bmp, ImageLockMode.ReadOnly ); }

    }
}
