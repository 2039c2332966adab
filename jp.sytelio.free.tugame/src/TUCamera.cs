/*
 * Holds a camera's eye point, target point and up vector as public fields and passes all nine to
 * GL1.LookAt; the parameterless constructor leaves all nine at 0 until they are assigned.
 */
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
	/// <summary>
	/// OpenGL拡張・カメラ
	/// </summary>
	public class TUCamera
	{
		public float fEyeX;
		public float fEyeY;
		public float fEyeZ;
		public float fCenterX;
		public float fCenterY;
		public float fCenterZ;
		public float fUpX;
		public float fUpY;
		public float fUpZ;
		
		public TUCamera(
			float eyex,float eyey,float eyez
			,float centerx,float centery,float centerz
			,float upx,float upy,float upz)
		{
			fEyeX = eyex;fEyeY = eyey;fEyeZ = eyez;
			fCenterX = centerx;fCenterY = centery;fCenterZ = centerz;
			fUpX = upx;fUpY = upy;fUpZ = upz;
		}//TUCamera()
		
		public TUCamera()
		{
		}//TUCamera()
		

		
		/// <summary>
		/// GL1.LookAtを実行
		/// </summary>
		public void LookAt(){
			// Reads the fields at call time, so changes made between calls take effect on the next
			// call.
			GL1.LookAt(
				fEyeX,fEyeY,fEyeZ
				,fCenterX,fCenterY,fCenterZ
				,fUpX,fUpY,fUpZ);
		}//LookAt()

	}//public class TUCamera
}//namespace jp.sytelio.free.tugame
