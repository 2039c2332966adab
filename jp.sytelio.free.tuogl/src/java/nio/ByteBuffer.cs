/*
 * A signed-byte buffer whose typed views all wrap the same Data array, so values written through a
 * view land in these bytes; each view has its own position, starting at zero.
 */
using System;
using jp.sytelio.free.tuogl.java.nio;

namespace jp.sytelio.free.tuogl.java.nio
{
    public class ByteBuffer : GBuffer<SByte>
    {
        public ByteBuffer( int capacity ) : base( capacity ) { ; }

        public static ByteBuffer allocateDirect( int capacity ) { return new ByteBuffer( capacity ); }


        public DoubleBuffer asDoubleBuffer() { return new DoubleBuffer( Data ); }

        public FloatBuffer asFloatBuffer() { return new FloatBuffer( Data ); }

        public IntBuffer asIntBuffer() { return new IntBuffer( Data ); }

        public ShortBuffer asShortBuffer() { return new ShortBuffer( Data ); }
    }
}
