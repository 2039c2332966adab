using System;

namespace jp.sytelio.free.tugame
{
	public interface ITUTouchDown
	{
		/// <summary>
		/// Receives the touch source and position of a touch-down.
		/// </summary>
		bool wmTouchDown(Object obj,float x,float y);
	}//public interface ITUTouchDown
}//namespace jp.sytelio.free.tugame
