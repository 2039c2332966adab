using System;
using System.Windows.Forms;

using jp.sytelio.free.tuogl;
using jp.sytelio.free.tuogl.java.nio;

namespace jp.sytelio.free.tuogl {
/// <summary>
/// Byte buffer with cached short, int and float views. The views are dropped whenever capacity
/// changes, because they point into the old storage.
/// </summary>
public class TUBuffer {
	public jp.sytelio.free.tuogl.java.nio.ByteBuffer Buf;
	public jp.sytelio.free.tuogl.java.nio.ShortBuffer ShortView;
	public jp.sytelio.free.tuogl.java.nio.IntBuffer IntView;
	public jp.sytelio.free.tuogl.java.nio.FloatBuffer FloatView;
	/// <summary>
	/// Sized to the byte length of src; position is reset to 0 so the written data can be read back
	/// from the start.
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
	/// Appends tub's whole capacity after this buffer's old capacity, then restores the caller's
	/// position. For example, 16 bytes plus 8 gives 24, with tub copied to bytes 16 to 23.
	/// </summary>
	public TUBuffer add(TUBuffer tub) {
		int plim;
		int poff= position();
		plim= this.capacity();
		capacity(plim + tub.capacity());
		return this.put(plim, tub).position(poff);
	}

	public TUBuffer addShort(int adr, int val) {
		return putShort(adr, (short)(getShort(adr) + val));
	}
	
	public static ByteBuffer allocateDirect(int capacity) {
		ByteBuffer b= null;
		ByteBuffer result;
		b = jp.sytelio.free.tuogl.java.nio.ByteBuffer.allocateDirect(capacity);
		result = b;
		return result;
	}

	/// <summary>
	/// Reallocates and copies the old contents. The copy is cut to the new limit, so shrinking
	/// drops the tail, and the old position is restored afterwards.
	/// </summary>
	public TUBuffer capacity(int newCapacity) {
		ByteBuffer back= null;
		back= Buf;
		
		int pNavi= position();
		// Opens the whole old buffer as the copy source before it is cut to the new limit.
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
	
		ShortView= null;
		IntView= null;
		FloatView= null;
		
		return this;
	}
	
	public int capacity() {
		int result;
		result= Buf.capacity();
		return result;
	}
	
	public int length() {
		int length_result;
		length_result= Buf.limit() - Buf.position();
		return length_result;
		
	}
	public static ShortBuffer createBuffer(short[] src) {
		ShortBuffer sb = null;
		ShortBuffer result;
		sb = allocateDirect(src.Length * 2).asShortBuffer();
		sb.put(src);
		sb.position(0);
		result = sb;
		return result;
	}
	
	public static IntBuffer createBuffer(int[] src) {
		IntBuffer ib = null;
		IntBuffer result;
		ib = allocateDirect(src.Length * 4).asIntBuffer();
		ib.put(src);
		ib.position(0);
		result = ib;
		return result;
	}
	
	public static FloatBuffer createBuffer(float[] src) {
		FloatBuffer fb= null;
		FloatBuffer result;
		fb = allocateDirect( src.Length * 4 ).asFloatBuffer();
		fb.put(src);
		fb.position(0);
		result= fb;
		return result;
	}
	
	public static ByteBuffer createBuffer(sbyte[] src) {
		ByteBuffer bb= null;
		ByteBuffer result;
		bb= allocateDirect(src.Length);
		bb.put(src);
		bb.position(0);
		result= bb;
		return result;
	}
	
	public sbyte getByte(int adr) {
		sbyte result;
		result= Buf.get(adr);
		return result;

	}
	public sbyte getByte() {
		sbyte result;
		result= (sbyte)Buf.get();
		return result;

	}
	
	public double getDouble(int adr) {
		double result;
		result= Buf.getDouble(adr);
		return result;
	}
	
	public float getFloat(int adr) {
		float result;
		result= Buf.getFloat(adr);
		return result;
	}
	
	public int getInt(int adr) {
		int result;
		result= Buf.getInt(adr);
		return result;
	}
	
	public short getShort(int adr) {
		short result;
		result= Buf.getShort(adr);
		return result;
	}
	
	public ushort getUShort(int adr) {
		ushort result;
		result= Buf.getChar(adr);
		return result;
	}
	public byte getUByte(int adr) {
		byte result;
		result= Buf.getUByte(adr);
		return result;
	}
	
	public uint getUInt(int adr) {
		uint result;
		result= Buf.getUInt(adr);
		return result;
	}
	
	public FloatBuffer getFloatView() {
		FloatBuffer result;
		if (FloatView == null) {
			FloatView = Buf.asFloatBuffer();
		}
		// View indices count elements, so byte positions are divided by 4 and any partial trailing
		// element is dropped, e.g. a byte limit of 10 gives a view limit of 2.
		FloatView.position(Buf.position() / 1 / 4);
		FloatView.limit(Buf.limit() / 1 / 4);
		result= FloatView;
		return result;

	}
	
	public IntBuffer getIntView() {
		IntBuffer result;
		if (IntView == null) {
			IntView = Buf.asIntBuffer();
		}
		IntView.position(Buf.position() / 1 / 4);
		IntView.limit(Buf.limit() / 1 / 4);
		result= IntView;
		return result;

	}
	
	public  ShortBuffer getShortView() {
		ShortBuffer result;
		if (ShortView == null) {
			ShortView = Buf.asShortBuffer();
		}
		// Short elements are 2 bytes, so a byte position of 6 becomes a view position of 3.
		ShortView.position(Buf.position() / 1 / 2);
		ShortView.limit(Buf.limit() / 1 / 2);
		result= ShortView;
		return result;
	}
	
	public bool hasRemaining() {
		bool result;
		result= Buf.hasRemaining();
		return result;

	}
	
	public TUBuffer limit(int newLimit) {
		Buf.limit(newLimit);
		return this;
	}
	
	public int limit() {
		int result;
		result= Buf.limit();
		return result;

	}
	
	public TUBuffer position(int adr) {
		Buf.position(adr);
		return this;
	}
	
	public int position() {
		int result;
		result= Buf.position();
		return result;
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
	/// Changes src's position and limit; the caller's src state is not restored.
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
	/// The view puts go through the views, so Buf's own position does not advance for float, int
	/// and short data. byte[] and ushort[] are cast to sbyte[] and short[], which the runtime
	/// allows for same-size element types.
	/// </summary>
	public TUBuffer put(Array src) {
		if (GL0.getType((Array)src) == GL0._BYTE) {
			Buf.put((sbyte[])src);
		}
		if (GL0.getType((Array)src) == GL0._FLOAT) {
	        getFloatView().put((float[])src);
		}
		if (GL0.getType((Array)src) == GL0._INT) {
	        getIntView().put((int[])src);
		}
		if (GL0.getType((Array)src) == GL0._SHORT) {
			getShortView().put((short[])src);
		}
		if (GL0.getType((Array)src) == GL0._UNSIGNED_BYTE) {
			Buf.put((sbyte[])src);
		}
		if (GL0.getType((Array)src) == GL0._UNSIGNED_SHORT) {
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
	/// Grows the limit by one and writes at the new last index; the write fails if the limit is
	/// already at capacity.
	/// </summary>
	public TUBuffer putByteLimit(sbyte val) {
		limit(limit() + 1);
		return putByte(limit() - 1, val);
	}
	
	/// <summary>
	/// Appends src's remaining bytes after the current limit, growing the limit to fit, then
	/// restores the position. Capacity is not grown.
	/// </summary>
	public TUBuffer putLimit(TUBuffer src) {
		int pnavi;
		int _limitBase;
		pnavi= position();
		_limitBase = limit();
		limit(_limitBase + src.length());
		position(_limitBase);
	
		put(src);
		position(pnavi);
	
		return this;
	
	}
}

}//namespace
