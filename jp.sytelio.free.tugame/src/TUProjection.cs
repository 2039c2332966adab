/*
 * Holds the width, height and near and far values of a projection and applies them through GL1.
 * exec chooses GL1.Frustum, a perspective view, when bFrustum is true, and GL1.Ortho otherwise;
 * Frustum and Ortho can also be called directly.
 */
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
	/// <summary>
	/// OpenGL拡張投影
	/// 座標系を、
	/// width: 画面幅
	/// height: 画面高さ
	/// zNear: カメラ位置〜最奥
	/// zFar: カメラ位置〜手前
	/// </summary>
	public class TUProjection
	{
		public float fWidth;
		public float fHeight;
		public float fNear;
		public float fFar;
		public bool  bFrustum;
		
		public TUProjection(float width,float height,float zNear,float zFar,bool frustum)
		{
			fWidth = width;
			fHeight = height;
			fNear = zNear;
			fFar = zFar;
			bFrustum = frustum;
		}
		
		/// <summary>
		/// Leaves bFrustum false, so exec uses Ortho.
		/// </summary>
		public TUProjection(float width,float height,float zNear,float zFar)
		{
			fWidth = width;
			fHeight = height;
			fNear = zNear;
			fFar = zFar;
		}
		
		/// <summary>
		/// Leaves width, height, near and far at 0 until the fields are assigned.
		/// </summary>
		public TUProjection(bool frustum)
		{
			bFrustum = frustum;
		}//TUProjection()
		
		public TUProjection()
		{
		}//TUProjection()
		
		public void exec()
		{
			if( bFrustum ){
				Frustum();
			}else{
				Ortho();
			}
		}
		
		
		
		public void Frustum(){
			GL1.Frustum(
				fWidth
				,fHeight
				,fNear
				,fFar);
		}
		
		public void Ortho(){
			GL1.Ortho(
				fWidth
				,fHeight
				,fNear
				,fFar);
		}
		
	}//public class TUProjection
}//namespace jp.sytelio.free.tugame
