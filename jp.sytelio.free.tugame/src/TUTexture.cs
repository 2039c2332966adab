/*
 * Wraps a 2D texture: the constructor binds first, so the bitmap upload and filter setting apply
 * to this texture's own id.
 */
using System;
using System.Runtime.InteropServices;

using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
	public class TUTexture
	{
		private int m_id;

		public TUTexture(System.Drawing.Bitmap bmp,[MarshalAs(UnmanagedType.U1)] Boolean filter)
		{
      bind();
      GL1.TexImage2D(bmp);
      GL1.TexParameterFilter(filter);
		}

		public void bind()
		{
			// Zero means no id has been made yet, so the first bind creates one and later binds
			// reuse it.
			if( m_id == 0 )
				m_id = GL1.GenTexture();

			GL1.BindTexture(GL1._TEXTURE_2D,m_id);
		}
	}
}
