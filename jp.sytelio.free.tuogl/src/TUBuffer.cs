/*
 * Wraps a byte buffer that can be resized, with short, int and float views cached on it, keeping
 * positions and limits in bytes. Reads and writes use either absolute byte addresses or Buf's
 * cursor. The typed views are built lazily and re-synced to Buf's byte position and limit each
 * time they are fetched. capacity(int) replaces Buf with a new buffer, so any view or ByteBuffer a
 * caller took earlier no longer refers to the current storage.
 */
using System;
using System.Windows.Forms;

using jp.sytelio.free.tuogl;
using jp.sytelio.free.tuogl.java.nio;

namespace jp.sytelio.free.tuogl {
public class TUBuffer {
	public jp.sytelio.free.tuogl.java.nio.ByteBuffer Buf;
	public jp.sytelio.free.tuogl.java.nio.ShortBuffer ShortView;
	public jp.sytelio.free.tuogl.java.nio.IntBuffer IntView;
	public jp.sytelio.free.tuogl.java.nio.FloatBuffer FloatView;
	/// <summary>
	/// Sizes the buffer to src's byte length, copies src in by element type, then rewinds so reads
	/// start at the first byte.
	/// </summary>
	public TUBuffer(Array src) {
		Buf= allocateDirect(TULib.getByteLength(src));
		put(src);
		position(0);
	}
	public TUBuffer(int capacity) {
		Buf= allocateDirect(capacity);
	}

	/// <summary>
	/// Appends tub after the current capacity: an 8-byte buffer plus a 4-byte tub becomes 12 bytes
	/// with tub's data at 8 to 11, and the old position is restored.
	/// </summary>
	public TUBuffer add(TUBuffer tub) {
		int poff= position();
		int plim= this.capacity();
		capacity(plim + tub.capacity());
		return this.put(plim, tub).position(poff);
	}

	/// <summary>
	/// Read-modify-write of the 16-bit value at byte address adr; the short cast wraps, so 32767
	/// plus 1 stores -32768.
	/// </summary>
	public TUBuffer addShort(int adr, int val) {
		return putShort(adr, (short)(getShort(adr) + val));
	}
	
	public static ByteBuffer allocateDirect(int capacity) {
		return jp.sytelio.free.tuogl.java.nio.ByteBuffer.allocateDirect(capacity);
	}

	/// <summary>
	/// back is rewound and opened to its full capacity, then cut to the new limit so the copy fits;
	/// shrinking 16 bytes to 8 keeps only bytes 0 to 7.
	/// </summary>
	public TUBuffer capacity(int newCapacity) {
		ByteBuffer back= Buf;
		
		int pNavi= position();
		back.position(0);
		back.limit(back.capacity());
		
		Buf = allocateDirect(newCapacity);
		
		if (limit() > newCapacity) {
			this.limit(newCapacity);
		}
		if (back.limit() > this.limit()) {
			back.limit(this.limit());
		}
		
		this.put(back);
		this.position(pNavi);
	
		// The cached views still refer to the old buffer, so they are cleared here and rebuilt on
		// the new one by the next getXView call.
		ShortView= null;
		IntView= null;
		FloatView= null;
		
		return this;
	}
	
	public int capacity() {
		return Buf.capacity();
	}
	
	/// <summary>
	/// Bytes left between position and limit; putLimit uses this to size what it appends.
	/// </summary>
	public int length() {
		return Buf.limit() - Buf.position();
	}
	/// <summary>
	/// Each createBuffer allocates element count times element size in bytes, copies src and
	/// rewinds, so the result can be read from its start.
	/// </summary>
	public static ShortBuffer createBuffer(short[] src) {
		ShortBuffer sb = allocateDirect(src.Length * 2).asShortBuffer();
		sb.put(src);
		sb.position(0);
		return sb;
	}
	
	public static IntBuffer createBuffer(int[] src) {
		IntBuffer ib = allocateDirect(src.Length * 4).asIntBuffer();
		ib.put(src);
		ib.position(0);
		return ib;
	}
	
	public static FloatBuffer createBuffer(float[] src) {
		FloatBuffer fb = allocateDirect( src.Length * 4 ).asFloatBuffer();
		fb.put(src);
		fb.position(0);
		return fb;
	}
	
	public static ByteBuffer createBuffer(sbyte[] src) {
		ByteBuffer bb = allocateDirect(src.Length);
		bb.put(src);
		bb.position(0);
		return bb;
	}
	
	public sbyte getByte(int adr) {
		return Buf.get(adr);
	}
	public sbyte getByte() {
		return (sbyte)Buf.get();
	}
	
	public double getDouble(int adr) {
		return Buf.getDouble(adr);
	}
	
	public float getFloat(int adr) {
		return Buf.getFloat(adr);
	}
	
	public int getInt(int adr) {
		return Buf.getInt(adr);
	}
	
	public short getShort(int adr) {
		return Buf.getShort(adr);
	}
	
	public ushort getUShort(int adr) {
		return Buf.getChar(adr);
	}
	public byte getUByte(int adr) {
		return Buf.getUByte(adr);
	}
	
	public uint getUInt(int adr) {
		return Buf.getUInt(adr);
	}
	
	public FloatBuffer getFloatView() {
		if (FloatView == null) {
			FloatView = Buf.asFloatBuffer();
		}
		// Byte position and limit are divided by 4 to get float indexes, dropping any partial
		// element: byte position 10 and limit 30 give float position 2 and limit 7.
		FloatView.position(Buf.position() / 1 / 4);
		FloatView.limit(Buf.limit() / 1 / 4);
		return FloatView;
	}
	
	public IntBuffer getIntView() {
		if (IntView == null) {
			IntView = Buf.asIntBuffer();
		}
		IntView.position(Buf.position() / 1 / 4);
		IntView.limit(Buf.limit() / 1 / 4);
		return IntView;
	}
	
	public  ShortBuffer getShortView() {
		if (ShortView == null) {
			ShortView = Buf.asShortBuffer();
		}
		// Same conversion as the float view, with 2-byte elements.
		ShortView.position(Buf.position() / 1 / 2);
		ShortView.limit(Buf.limit() / 1 / 2);
		return ShortView;
	}
	
	public bool hasRemaining() {
		return Buf.hasRemaining();
	}
	
	public TUBuffer limit(int newLimit) {
		Buf.limit(newLimit);
		return this;
	}
	
	public int limit() {
		return Buf.limit();
	}
	
	public TUBuffer position(int adr) {
		Buf.position(adr);
		return this;
	}
	
	public int position() {
		return Buf.position();
	}
	
	public TUBuffer put(int adr, TUBuffer src, int off, int len) {
		return this.position(adr).put(src, off, len);
	}
	public TUBuffer put(int adr, TUBuffer src) {
		return this.position(adr).put(src);
	}
	
	public TUBuffer put(TUBuffer src, int off, int len) {
		return put(src.Buf, off, len);
	}
	
	public TUBuffer put(TUBuffer src, int len) {
		return put(src.Buf, len);
	}
	
	public TUBuffer put(TUBuffer src) {
		return put(src.Buf);
	}

	/// <summary>
	/// Leaves src's position and limit changed; bytes off to off+len-1 of src are copied at this
	/// buffer's cursor.
	/// </summary>
	public TUBuffer put(ByteBuffer src, int off, int len) {
		src.position(off);
		src.limit(off + len);
		return put(src);
	}
	public TUBuffer put(ByteBuffer src, int len) {
		src.limit(src.position() + len);
		return put(src);
	}

	public TUBuffer put(ByteBuffer src) {
		Buf.put(src);
		return this;
	}
	
	/// <summary>
	/// Only byte, unsigned byte, short, unsigned short, int and float arrays are written, each
	/// through the matching view; uint[] and double[] fail every test and write nothing. byte[] and
	/// ushort[] are cast to sbyte[] and short[], which the runtime allows for same-size integer
	/// arrays.
	/// </summary>
	public TUBuffer put(Array src) {
		if (GL0.getType(src) == GL0._BYTE) {
			Buf.put((sbyte[])src);
		}
		if (GL0.getType(src) == GL0._FLOAT) {
	        getFloatView().put((float[])src);
		}
		if (GL0.getType(src) == GL0._INT) {
	        getIntView().put((int[])src);
		}
		if (GL0.getType(src) == GL0._SHORT) {
			getShortView().put((short[])src);
		}
		if (GL0.getType(src) == GL0._UNSIGNED_BYTE) {
			Buf.put((sbyte[])src);
		}
		if (GL0.getType(src) == GL0._UNSIGNED_SHORT) {
			getShortView().put((short[])src);
		}
		return this;
	}
	
	
	public TUBuffer putByte(int adr, sbyte val) {
		Buf.put(adr, val);
		return this;
	}
	public TUBuffer putByte(sbyte val) {
		Buf.put(val);
		return this;
	}
	
	public TUBuffer putDouble(int adr, double val) {
		Buf.putDouble(adr, val);
		return this;
	}
	public TUBuffer putDouble(double val) {
		Buf.putDouble(val);
		return this;
	}
	
	public TUBuffer putFloat(int adr, float val) {
		Buf.putFloat(adr, val);
		return this;
	}
	public TUBuffer putFloat(float val) {
		Buf.putFloat(val);
		return this;
	}
	
	public TUBuffer putInt(int adr, int val) {
		Buf.putInt(adr, val);
		return this;
	}
	public TUBuffer putInt(int val) {
		Buf.putInt(val);
		return this;
	}
	
	public TUBuffer putShort(int adr, short val) {
		Buf.putShort(adr, val);
		return this;
	}
	public TUBuffer putShort(short val) {
		Buf.putShort(val);
		return this;
	}

	public TUBuffer putUShort(int adr, ushort val) {
		Buf.putChar(adr, val);
		return this;
	}
	public TUBuffer putUShort(ushort val) {
		Buf.putChar(val);
		return this;
	}
	
	/// <summary>
	/// Grows the limit by one and writes val into that new last byte, so the limit must be below
	/// capacity.
	/// </summary>
	public TUBuffer putByteLimit(sbyte val) {
		limit(limit() + 1);
		return putByte(limit() - 1, val);
	}
	
	/// <summary>
	/// Writes src's remaining bytes just past the current limit and widens the limit to cover them,
	/// keeping the cursor where it was: limit 6 plus a 4-byte src gives limit 10 with the new bytes
	/// at 6 to 9.
	/// </summary>
	public TUBuffer putLimit(TUBuffer src) {
		int pnavi= position();
		int _limitBase = limit();
		limit(_limitBase + src.length());
		position(_limitBase);
	
		put(src);
		position(pnavi);
	
		return this;
	
	}
}

}//namespace
