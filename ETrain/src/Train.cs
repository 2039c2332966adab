/*
 * Moves trains of wheel pairs along map rail. Each wheel keeps its tile, its remaining distance to
 * the tile exit and its travel end. Every elapse tick re-marks the occupied tiles with the train's
 * Idx, advances each wheel, reverses at track ends, and brakes to a stop at platforms. Idx equals
 * the list position, and remove keeps the entry, so the indices stay valid.
 */
using System;
using System.Collections.Generic;

class Train{
	public static readonly int VEHICLE_WHEEL = 31;
	public static readonly int VEHICLE_LENGTH = 200;
	public static readonly int MAX_LENGTH = 3;
	public static readonly float MAX_SPEED = 2.0f;
	public static List<Train> Obj = new List<Train>();
	public short Idx;
	public int Length;
	/** 現在の速度 */
	public float Speed = MAX_SPEED;
	/** 現在の加速度 */
	public float fAccel;
	/** プラットフォームで停車中であればtrueに */
	public bool bStop;
	/** 折り返していれば */
	public bool bBack;
	/** 各車輪のタイル座標 */
	public int[] X;
	public int[] Y;
	/** 各車輪の存在座標 */
	public float[] Position;
	/** 各車輪の反転情報 */
	public bool[] Reverse;

	public Train( int len ){
		Idx = (short)Obj.Count;
		Length = len;
		X = new int[len*2];
		Y = new int[len*2];
		Position = new float[len*2];
		Reverse = new bool[len*2];
	}

	/// <summary>
	/// Puts every wheel on one tile with Positions 0, 138, 200, 338, 400 and 538. Values beyond the
	/// tile length place the rear wheels behind it along the same line.
	/// </summary>
	public static bool deploy( int mx, int my ){
		if( !MyMap.isRail( mx, my ) ) return false;
		Train newTrain = new Train( MAX_LENGTH );
		Obj.Add( newTrain );
		for( int i=0, p=0; i<newTrain.Length; i++ ){
			newTrain.X[i*2] = mx;
			newTrain.Y[i*2] = my;
			newTrain.Position[i*2] = p;
			p += VEHICLE_LENGTH - VEHICLE_WHEEL*2;
			newTrain.X[i*2+1] = mx;
			newTrain.Y[i*2+1] = my;
			newTrain.Position[i*2+1] = p;
			p += VEHICLE_WHEEL*2;
		}
		return true;
	}

	public void draw(){
		if( X[0] < 0 ) return;
		for( int i=0; i<MAX_LENGTH; i++ ){
			MyModel.mTUE["Train"].draw( getX(i), getY(i), 4.0f, getAngle(i), 0.0f, 0.0f, 1.0f );
		}
	}

	public static void drawAll(){
		foreach( Train t in Obj ){
			t.draw();
		}
	}

	/// <summary>
	/// Wheels advance from the front, which depends on bBack.
	/// </summary>
	public void elapse(){
		if( X[0] < 0 ) return;
		erasePrm();
		for( int i=getStartIdx(); ; i+=Math.Sign( getEndIdx()-getStartIdx() ) ){
			elapse( i );
			MyMap.setPrm( X[i], Y[i], Idx );
			if( i == getEndIdx() ) break;
		}
		int sType = MyMap.getType( X[getStartIdx()], Y[getStartIdx()] );
		if( bStop && sType != MyMap.PLATFORM ){
			bStop = false;
		}
		// A train halted with no acceleration restarts at 0.001 per tick. bStop stays true until
		// the front wheel leaves the platform, so the stop is not re-triggered.
		if( fAccel == 0.0f && Speed == 0.0f ){
			fAccel = 0.001f;
		}else if( !bStop && sType == MyMap.PLATFORM ){
			bStop  = true;
			// Uses a = -v²/(2d), so braking stops the train after d units. With 3 vehicles, d =
			// (600+700)/2 - 31 = 619, and at speed 2 that gives a ≈ -0.00323.
			fAccel = - Speed * Speed / ( ( getFullLength() + MyMap.getPlatformLength() ) / 2.0f - VEHICLE_WHEEL ) / 2.0f;
		}
		if( Speed > MAX_SPEED ){
			Speed  = MAX_SPEED;
			fAccel = 0.0f;
		}
		Speed  += fAccel;
		if( Speed < 0.0f ){
			// Zeroing fAccel here is what lets the restart branch fire on the next tick.
			Speed  = 0.0f;
			fAccel = 0.0f;
		}
	}

	protected void elapse( int i ){
		Position[i] -= Speed;
		if( Position[i] >= 0.0f ) return; // 境界を超えていなければ矯正終了
		int a = MyMap.getAngle( X[i], Y[i] );
		bool pl = getPointLeft(i);
		int nx = MyMap.getNextRailX( a, Reverse[i], pl );
		int ny = MyMap.getNextRailY( a, Reverse[i], pl );
		// A dead end reverses the whole train: each wheel flips its end and measures Position from
		// the other side.
		if( !MyMap.isRail( X[i] + nx, Y[i] + ny ) ){ // go back!
			bBack = !bBack;
			Position[i] += Speed;
			for( int n = Length*2-1; n>=0; n-- ){
				Reverse[n] = !Reverse[n];
				Position[n] = getRailLength( n ) - Position[n];
			}
			return;
		}
		int a2 = MyMap.getAngle( X[i]+nx, Y[i]+ny );
		// The wheel travels the new tile reversed unless it entered from that tile's reverse-side
		// neighbour.
		Reverse[i] = !( nx == -MyMap.getNextRailX( a2, true ) && ny == -MyMap.getNextRailY( a2, true ) );
		X[i] += nx;
		Y[i] += ny;
		// The negative remainder carries over: -0.5 on entering a straight tile becomes 99.5.
		Position[i] += getRailLength( i );
	}

	public float getRailLength( int wi ){
		return MyMap.getRailLength( MyMap.getAngle( X[wi], Y[wi] ), getPointLeft(wi) );
	}

	public static void elapseAll(){
		foreach( Train t in Obj ){
			t.elapse();
		}
	}

	public void erasePrm(){
		for( int i = Length*2-1; i>=0; i-- ){
			MyMap.setPrm( X[i], Y[i], -1 );
		}
	}

	public float getAngle( int idx ){
		// In float division, wheels with the same x give an infinite slope, so Atan yields ±90
		// degrees.
		return (float)( Math.Atan( ( getYw(idx*2+1)-getYw(idx*2) ) / ( getXw(idx*2+1)-getXw(idx*2) ) ) * 180 / Math.PI );
	}
	
	public int getEndIdx(){
		if( bBack ) return 0;
		return Length*2-1;
	}

	public int getStartIdx(){
		if( bBack ) return Length*2-1;
		return 0;
	}
	public float getFullLength(){
		return VEHICLE_LENGTH * Length;
	}
	public bool getPointLeft( int wi ){
		return MyMap.getPointLeft( X[wi], Y[wi], 0 );
	}

	public float getX( int idx ){
		return ( getXw(idx*2) + getXw(idx*2+1) ) / 2.0f;
	}

	public float getXw( int wi ){
		return MyMap.getRailX( X[wi], Y[wi], Reverse[wi], getPointLeft(wi), Position[wi] );
	}

	public float getY( int idx ){
		return ( getYw(idx*2) + getYw(idx*2+1) ) / 2.0f;
	}

	public float getYw( int wi ){
		return MyMap.getRailY( X[wi], Y[wi], Reverse[wi], getPointLeft(wi), Position[wi] );
	}

	public static void remove( int idx ){
		Obj[idx].erasePrm();
		// The list entry stays in place, and X[0] = -1 makes draw and elapse skip the train.
		Obj[idx].X[0] = -1;
	}
}
