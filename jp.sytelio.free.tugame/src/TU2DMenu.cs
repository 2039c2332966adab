/*
 * Keeps a fixed grid of buttons in a flat array and draws each non-null one with the caller's
 * offset. A menu-wide ITUChoose goes to each button that has none when it is added, and setChoose
 * overwrites it on every present button.
 */
namespace jp.sytelio.free.tugame
{
	public class TU2DMenu : TU2DWindow
	{
		public ITUChoose mChoose;
		public TU2DButton[] mTU2DB;
		
		public TU2DMenu(int clm,int row)
		{
			// The array length is clm*row, so an index given to set must stay below that.
			mTU2DB = new TU2DButton[clm*row];
		}
		
		public override bool draw(float x,float y){
			if(!Enable){
				return false;
		    }
			for(int i=0;i < mTU2DB.Length;i++)
			{
				if(mTU2DB[i] != null)mTU2DB[i].draw(x,y);
			}
			return true;
		}
		
		public void set(int idx,TU2DButton tu2db){
			tu2db.setParent(this);
			mTU2DB[idx] = tu2db;
			if(mTU2DB[idx].Choose == null)
			{
				mTU2DB[idx].Choose = mChoose;
			}
		}
		
		public void set(TU2DButton[] tu2db){
			for(int i=0;i < tu2db.Length;i++)
			{
				set(i,tu2db[i]);
			}
		}
		
		public void setChoose(ITUChoose ituc){
			mChoose = ituc;
			for(int i=mTU2DB.Length-1;i >= 0;i--)
			{
				if(mTU2DB[i] != null)mTU2DB[i].Choose = ituc;
			}
		}
		
	}//public class TU2DMenu
}//namespace jp.sytelio.free.tugame
