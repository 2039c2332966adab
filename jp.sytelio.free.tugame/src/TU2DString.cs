/*
 * Wraps a TUString as a positioned 2D shape that draws at its own X,Y plus a caller offset and
 * reports the text's size as its own. Static factories build instances from rows of strings, such
 * as rows read from a TSV asset, taking x, y and the text from each row's first three fields.
 */
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
	/// <summary>
	/// OpenGL拡張クラス・文字列拡張
	/// </summary>
	public class TU2DString : TU2DShape,ITU2DDraw
	{
		public TUString TUS;
		
		public TU2DString(float x,float y,string s)
		{
			X = x;Y = y;TUS = new TUString(s,x,y);
		}
		public TU2DString(float x,float y)
		{
			X = x;Y = y;TUS = new TUString();
		}
		public TU2DString()
		{
			TUS = new TUString();
		}

		public virtual bool draw(float x,float y){
			if(!Enable){
				return false;
		    }
		    base.draw();
		    if(TUS != null)TUS.draw(getX()+x,getY()+y);
		    return true;
		}//draw()
		
		public override bool draw(){
			return this.draw(0,0);
		}//draw()
		
		public override float getHeight(){
			float ret = TUS.getHeight();
			return ret;
		}//getHeight()

		public override float getWidth(){
			float ret = TUS.getWidth();
			return ret;
		}//getWidth()

		
		public static TU2DString[] create(string[][] sj){
			TU2DString[] tus = null;

			tus = new TU2DString[sj.Length];
			for(int i=0;i < sj.Length;i++)
			{
		    	tus[i] = create(sj[i]);
			}

			return tus;
		}//create()

		
		/// <summary>
		/// Each row needs at least three fields; for example {"10","20","Start"} gives the text
		/// Start at (10,20).
		/// </summary>
		public static TU2DString create(string[] args)
		{
			TU2DString tus = new TU2DString(
				TULib.toFloat(args[0])
				,TULib.toFloat(args[1])
				,args[2]);
			return tus;
        }//create()
        
		
		public static TU2DString[] readAssets(string path)
		{
			TU2DString[] tus = create(TUAssets.readTSV(path));
			return tus;
		}//readAssets()

	}//public class TU2DString
}//namespace jp.sytelio.free.tugame
