/*
 * Places a station building on a tile next to rail and builds platforms beside that rail. The
 * station's index in mObj goes into the map parameter before the station is added, so the two
 * match.
 */
using System;
using System.Collections.Generic;

class Station{
	public static List<Station> mObj = new List<Station>();
	private int mMX;
	private int mMY;
	private sbyte mAngle;
	private ushort mLine;

	public Station( int mx, int my, sbyte a ){
		mMX = mx;
		mMY = my;
		mAngle = a;
		MyMap.set( mMX, mMY, MyMap.EKISYA, mAngle );
		MyMap.setPrm( mMX, mMY, (short)mObj.Count );
		mObj.Add( this );
	}

	public static void add( int mx, int my ){
		sbyte a = MyMap.findRail( mx, my );
		if( a < 0 ) return;
		new Station( mx, my, a ).addPlatform();
	}

	/// <summary>
	/// Each call builds the next platform one tile further out than the last, with alternating
	/// direction.
	/// </summary>
	public void addPlatform(){
		MyMap.constructPlatform( mMX, mMY, mLine++ );
	}
}
