/*
 * Stores primitive values in a byte array, Data, using the position and limit inherited from
 * Buffer. T only names a subclass's element type, and all storage, indexes and offsets are in
 * bytes. Multi-byte values go through BitConverter in the machine's byte order. Relative
 * single-value get and put use position and advance it, while indexed ones leave it alone, and the
 * array-copy puts write at position without moving it. ptr pins Data and gives native code an
 * address at the current position.
 */
using System;
using System.Text;

namespace jp.sytelio.free.tuogl.java.nio
{
    public partial class GBuffer<T> : Buffer
    {
        public byte[] Data;
        /// <summary>
        /// Keeps data without copying it, so views built on one array share its bytes; position
        /// starts at zero and limit at the array length.
        /// </summary>
        public GBuffer( byte[] data ) {
            this.Data = data;
            limit( capacity() );
        }
        public GBuffer( int capacity ) : this( new byte[capacity] ) { ; }

        public override int capacity() { return Data.Length; }

        /// <summary>
        /// Data is pinned on first use and stays pinned while this buffer lives, so the address
        /// stays valid for GL until it draws.
        /// </summary>
        private System.Runtime.InteropServices.GCHandle m_hData;
        /// <summary>
        /// The address is offset by position in bytes, so set position first to choose where native
        /// code starts reading.
        /// </summary>
        public override unsafe void* ptr() {
            if ( !m_hData.IsAllocated ) {
                m_hData = System.Runtime.InteropServices.GCHandle.Alloc( Data, System.Runtime.InteropServices.GCHandleType.Pinned );
            }
            return ( byte* )m_hData.AddrOfPinnedObject() + position();
        }
        ~GBuffer() {
            if ( m_hData.IsAllocated ) m_hData.Free();
        }
        // get------------

        public byte get() {
            int idx = position();
            position( ( idx + 1 ) );
            return Data[idx];
        }
        /// <summary>
        /// Indexed reads take a byte address and leave position alone: here 0xFF comes back as -1,
        /// and the wider reads below, such as getInt(4), read Data[4..7].
        /// </summary>
        public SByte get( int adr ) { return ( SByte )Data[adr]; }
        public double getDouble( int adr ) { return BitConverter.ToDouble( Data, adr ); }
        public float getFloat( int adr ) { return BitConverter.ToSingle( Data, adr ); }
        public Int16 getShort( int adr ) { return BitConverter.ToInt16( Data, adr ); }
        public Int32 getInt( int adr ) { return BitConverter.ToInt32( Data, adr ); }
        public Int64 getLong( int adr ) { return BitConverter.ToInt64( Data, adr ); }
        public UInt16 getChar( int adr ) { return BitConverter.ToUInt16( Data, adr ); }
        public UInt32 getUInt( int adr ) { return BitConverter.ToUInt32( Data, adr ); }
        public UInt64 getULong( int adr ) { return BitConverter.ToUInt64( Data, adr ); }
        public Byte getUByte( int adr ) { return Data[adr]; }

        // put ----------------
        // 相対指定　
        public GBuffer<T> put<U>(GBuffer<U> src) {
            int n;
            // Copies as many bytes as both buffers have left before their limits: with 6 free here
            // and 8 remaining in src, 6 are copied and both positions advance by 6.
            int a = limit() - position();
            n = src.limit() - src.position();
            if ( a < n ) n = a;
            put<byte>( src.Data, src.position(), n );
            position( ( position() + n ) );
            src.position( src.position() + n );
            return this;
        }

        public GBuffer<T> put<U>(U[] src) {
            return put(src, 0, src.Length);
        }

        // idx則値指定
        public GBuffer<T> put<U>( int idx, U[] src ) {
            return put(idx, src, 0, src.Length);
        }

        ///
        /// offset : 転送位置
        /// length : data length to put. start position is offset.
        public GBuffer<T> put<U>(U[] src, int offset, int length) {
            // Writes at position but leaves it where it is; only the single-value relative puts
            // advance it.
            return put<U>(m_iPosition, src, offset, length);
        }

        /// offset and length count elements of src; idx is a byte index; position is unchanged.
        public GBuffer<T> put<U>( int idx, U[] src, int offset, int length ) {
            // The element size comes from the whole array, 4 for float[]; Math.Max covers an empty
            // array, whose byte length of 0 gives size 0 and a zero-length copy.
            int size = System.Buffer.ByteLength( src ) / Math.Max( src.Length, 1 );
            // For float[] with offset 2 and length 3, source bytes 8..19 go to Data starting at
            // idx.
            System.Buffer.BlockCopy( src, offset * size, Data, idx, length * size );
            return this;
        }

        public GBuffer<T> put( SByte val )  {
            put(m_iPosition, val);
            // Each relative put advances position by the bytes written: 1 here, 2 for char and
            // short, 4 for int and float, 8 for double.
            m_iPosition = m_iPosition + 1;
            return this;
        }

        ///
        ///   * Writes a byte at the given index of this buffer. The position is
        /// *
        ///    * not modified.
        public GBuffer<T> put( int idx, SByte val ) {
            this.Data[idx] = (byte)val;
            return this;
        }

        public GBuffer<T> putChar( UInt16 val ) {
            putChar( m_iPosition, val );
            m_iPosition = m_iPosition + 2;
            return this;
        }

        public GBuffer<T> putChar( int idx, UInt16 val ) {
            // GetBytes yields the value in the machine's byte order, and put<byte> copies those
            // bytes from idx.
            this.put<byte>( idx, BitConverter.GetBytes(val) );
            return this;
        }

        public GBuffer<T> putDouble( double val ) {
            putDouble( m_iPosition, val );
            m_iPosition = m_iPosition + 8;
            return this;
        }

        public GBuffer<T> putDouble( int idx, double val ) {
            this.put<byte>( idx, BitConverter.GetBytes(val) );
            return this;
        }

        public GBuffer<T> putFloat( float val ) {
            putFloat( m_iPosition, val );
            m_iPosition = m_iPosition + 4;
            return this;
        }

        public GBuffer<T> putFloat( int idx, float val ) {
            this.put<byte>( idx, BitConverter.GetBytes(val) );
            return this;
        }

        public GBuffer<T> putInt( int val ) {
            putInt( m_iPosition, val );
            m_iPosition = m_iPosition + 4;
            return this;
        }

        public GBuffer<T> putInt( int idx, int val ) {
            this.put<byte>( idx, BitConverter.GetBytes(val) );
            return this;
        }


        ///
        /// Writes a short at the current position:
        /// *
        /// *  putShort(nextPutIndex(), value)
        public GBuffer<T> putShort( short val ) {
            putShort( m_iPosition, val );
            m_iPosition = m_iPosition + 2;
            return this;
        }

        ///
        /// Writes a short at the given index of this buffer:
        /// * <p/>
        /// * Writes two bytes containing the given value, in the current byte order, into this buffer at the
        /// * given index. The position is not modified.

        public GBuffer<T> putShort( int idx, short val ) {
            this.put<byte>( idx, BitConverter.GetBytes(val) );
            return this;
        }

    }

    // glBufferDataにはbyte配列しか渡せないらしい
    //--------
    // ShortBuffer
    public class ShortBuffer : GBuffer<Int16> {
        /// <summary>
        /// Like each typed subclass below, this only fixes T; Data is the array passed in, shared
        /// with its creator.
        /// </summary>
        public ShortBuffer( byte[] ary )
            : base( ary ) {
        }
    }
    // IntBuffer
    public class IntBuffer : GBuffer<Int32> {
        public IntBuffer( byte[] ary )
            : base( ary ) {
        }
    }
    // FloatBuffer
    public class FloatBuffer : GBuffer<float> {
        public FloatBuffer( byte[] ary )
            : base( ary ) {
        }
    }
    // DoubleBuffer
    public class DoubleBuffer : GBuffer<Double> {
        public DoubleBuffer( byte[] ary )
            : base( ary ) {
        }
    }
    // UByteBuffer
    public class UByteBuffer : GBuffer<Byte> {
        public UByteBuffer( byte[] ary )
            : base( ary ) {
        }
    }
    // UShortBuffer
    public class UShortBuffer : GBuffer<UInt16> {
        public UShortBuffer( byte[] ary )
            : base( ary ) {
        }
    }
    // UIntBuffer
    public class UIntBuffer : GBuffer<UInt32> {
        public UIntBuffer( byte[] ary )
            : base( ary ) {
        }
    }

}
