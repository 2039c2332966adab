/*
 * Cursor shared by the buffers: position is where relative reads and writes happen, limit is where
 * they stop, hasRemaining reports position below limit, and the setters return this for chaining.
 */
using System;

namespace jp.sytelio.free.tuogl.java.nio
{
    public abstract class Buffer {
        protected int m_iLimit = 0;
        protected int m_iPosition = 0;

        public abstract unsafe void* ptr();
        public abstract int capacity();

        public bool hasRemaining() { return ( position() < limit() )? true : false;  }

        public Buffer limit( int newLimit ) { m_iLimit = newLimit; return this; }
        public int limit() { return m_iLimit; }
        public Buffer position( int newPosition ) { m_iPosition = newPosition; return this; }
        public int position() { return m_iPosition; }



    }

}
