/*
 * Adds a 3D pass to TURetroGame. Each wmDraw saves both the projection and modelview matrices,
 * loads the shared static projection and camera when they are set, and lets subclasses draw
 * through wmDraw3D. It then restores both matrices before the base draw runs.
 */
using jp.sytelio.free.tuogl;

namespace jp.sytelio.free.tugame
{
	/// <summary>
	/// OpenGL拡張・レトロゲーム
	/// </summary>
	public class TURetroGame3D : TURetroGame
	{
		public static TUCamera mCamera = null;
		public static TUProjection mProjection = null;
		
		public override void wmLoad()
		{
			setClear(0);
			base.wmLoad();
		}//wmLoad()
		
		/// <summary>
		/// ・GL1.Enable(GL0._CULL_FACE);
		/// ・GL1.CullFace(GL0._BACK);
		/// </summary>
		public override void wmCreated(){
			GL1.Enable( GL0._CULL_FACE );
			GL1.CullFace( GL0._BACK );
		}
		
		public override void wmDraw()
		{
			//Projection
			GL1.MatrixMode( GL0._PROJECTION );
			GL1.PushMatrix();
			// When mProjection is null, the projection matrix that was already in force stays,
			// since nothing is loaded over the pushed copy.
			if(mProjection != null){
				GL1.LoadIdentity();
				mProjection.exec();
			}
			//3D
			GL1.MatrixMode( GL0._MODELVIEW );
			GL1.PushMatrix();
			if(mCamera != null){
				GL1.LoadIdentity();
				mCamera.LookAt();
			}
			wmDraw3D();
			
			//Projection
			GL1.MatrixMode(GL0._PROJECTION);
			GL1.PopMatrix();
			//3D
			GL1.MatrixMode(GL0._MODELVIEW);
			GL1.PopMatrix();
			base.wmDraw();
		}
		
		public virtual void wmDraw3D()
		{
		}//wmDraw3D()
		
	}//public class TURetroGame3D : TURetroGame
}//namespace jp.sytelio.free.tugame
