/*
 * Loads one model per tile-type name and builds four composite rail models from two copies of
 * "Rail" each. load must run before MyMap.draw, Train.draw or drawRail, because they look up these
 * dictionary keys. Name is indexed by MyMap type codes, and "Sea" is requested by name.
 */
using System.Collections.Generic;
using jp.sytelio.free.tuogl;

class MyModel{
	public static Dictionary<string, TUElements> mTUE = new Dictionary<string, TUElements>();
	public static string[] Name = {
		"Akichi",
		"Building",
		"Hatake",
		"House",
		"Azemichi",
		"Jisya",
		"Platform",
		"Ekisya",
		"Rail",
		"Train",
		"House3",
		"House2",
		"House1",
		"House5",
		"Cursor",
		"Sea"
	};

	public static void load(){
		foreach( string s in Name ){
			mTUE[s] = new TUElements( TUPrimitive.readAssets( s ) );
		}
		// Each Rail_n covers direction n within a quarter turn. Callers rotate it by (a>>2)*90 for
		// the other quarters.
		mTUE["Rail_0"] = new TUElements();
		mTUE["Rail_1"] = new TUElements();
		mTUE["Rail_2"] = new TUElements();
		mTUE["Rail_3"] = new TUElements();
		mTUE["Rail_0"].add( mTUE["Rail"], 0.0f,   -11.0f, 0.0f );
		mTUE["Rail_0"].add( mTUE["Rail"], 0.0f,   +11.0f, 0.0f );
		mTUE["Rail_1"].add( mTUE["Rail"], +4.0f,  +16.0f, 0.0f, 0.0f, 0.0f, 26.5f, 1.25f, 1.0f, 1.0f );
		mTUE["Rail_1"].add( mTUE["Rail"], -4.0f,  +35.0f, 0.0f, 0.0f, 0.0f, 26.5f, 1.08f, 1.0f, 1.0f );
		mTUE["Rail_2"].add( mTUE["Rail"], +8.0f,   -8.0f, 0.0f, 0.0f, 0.0f, 45.0f, 1.43f, 1.0f, 1.0f );
		mTUE["Rail_2"].add( mTUE["Rail"], -8.0f,   +8.0f, 0.0f, 0.0f, 0.0f, 45.0f, 1.43f, 1.0f, 1.0f );
		mTUE["Rail_3"].add( mTUE["Rail"], -16.0f,  -4.0f, 0.0f, 0.0f, 0.0f, 63.5f, 1.25f, 1.0f, 1.0f );
		mTUE["Rail_3"].add( mTUE["Rail"], -35.0f,  +4.0f, 0.0f, 0.0f, 0.0f, 63.5f, 1.08f, 1.0f, 1.0f );
	}

	public static void drawRail( int x, int y, int a ){
		mTUE["Rail_"+(a&3)].draw( x, y, 0.0f, (a>>2)*90, 0.0f, 0.0f, 1.0f );
	}

	/// <summary>
	/// Draws a packed createRail result at 100 world units per tile, which is useful for previewing
	/// before setRail. A null array draws nothing.
	/// </summary>
	public static void drawRail( int[] xyta ){
		if( xyta == null ) return;
		for( int i=0; i<xyta.Length; i+=4 ){
			drawRail( xyta[i]*100, xyta[i+1]*100, xyta[i+3] );
		}
	}
}
