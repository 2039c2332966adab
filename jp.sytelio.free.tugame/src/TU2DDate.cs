/*
 * Draws a TUDate as text at the shape's X,Y plus a caller offset, writing the date's current
 * string into one reused TUString on each draw; set and setFormat pass straight to the held date.
 */
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
	public class TU2DDate : TU2DShape,ITU2DDraw
	{
		public TUDate mDT;
		public TUString mTUS;
		
		public TU2DDate(float x,float y,TUDate dt)
		{
			X = x;
			Y = y;
			mDT = dt;
		}
		
		public virtual bool draw(float x,float y){
			if(!Enable)return false;
			base.draw();
			
			if(mTUS == null)mTUS = new TUString(mDT.toString());
			else mTUS.set(mDT.toString());
			
			mTUS.draw(X + x,Y + y);
			return true;
		}
		
		public override bool draw(){
			return draw(0,0);
		}
		
		public void set(long t){
			mDT.set(t);
		}
		public void setFormat(string s){
			mDT.setFormat(s);
		}

	}
}
