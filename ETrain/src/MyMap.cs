/*
 * Stores the tile map in static row-major arrays for type, direction and a per-tile parameter, and
 * supplies the geometry of track laid on it. Directions use 16 steps from 0 to 15, and XOR with 8
 * turns a direction half-round. createRail plans a track as packed (x, y, type, angle) entries,
 * setRail turns crossings into points and writes the entries through set, and set and del keep 2x2
 * objects whole. Each successful setType clears the mTUE render cache, which draw rebuilds on its
 * next call. init must run before any lookup, because the lookups index the arrays it allocates.
 */
using System;
using jp.sytelio.free.tuogl;
using jp.sytelio.free.tugame;

class MyMap{
	/// <summary>
	/// Type codes stored in Data, in the same order as MyModel.Name, which createTUE indexes with
	/// them. Filler cells of 2x2 objects hold -1 (right column) or -2 (lower row) instead of a
	/// code.
	/// </summary>
	public static readonly sbyte AKICHI    =  0;
	public static readonly sbyte BUILDING  =  1;
	public static readonly sbyte HATAKE    =  2;
	public static readonly sbyte HOUSE     =  3;
	public static readonly sbyte AZEMICHI  =  4;
	public static readonly sbyte JISYA     =  5;
	public static readonly sbyte PLATFORM  =  6;
	public static readonly sbyte EKISYA    =  7;
	public static readonly sbyte RAIL      =  8;
	public static readonly sbyte TRAIN     =  9;
	public static readonly sbyte HOUSE3    = 10;
	public static readonly sbyte HOUSE2    = 11;
	public static readonly sbyte HOUSE1    = 12;
	public static readonly sbyte HOUSE5    = 13;
	public static readonly sbyte POINT     = 14;
	public static readonly int PLATFORM_LENGTH=3;

	public static int Width;
	public static int Height;
	/// <summary>
	/// Each array has Width*Height cells, indexed my*Width+mx.
	/// </summary>
	public static sbyte[]   Data;
	public static sbyte[]  Angle;
	/// <summary>
	/// Starts at -1 everywhere. Station writes its list index here, and Train writes its Idx on
	/// each tile a wheel occupies.
	/// </summary>
	public static short[]    Prm;
	public static TUElements mTUE = new TUElements();

	/// <summary>
	/// Returns len+2 packed entries (x, y, type, angle), where len is the larger of |dx| and |dy|.
	/// The x slot after the last entry written is a marker: -1 means the track ran its full length,
	/// and -2 means it stopped early. set(int[]) stops at the first out-of-map x, so the marker
	/// ends placement.
	/// </summary>
	public static int[] createRail( int sx, int sy, int ex, int ey ){
		int dx = ex-sx;
		int dy = ey-sy;
		int adx = Math.Abs( dx );
		int ady = Math.Abs( dy );
		int len;
		if( adx<ady ){
			len = ady;
		}else{
			len = adx;
		}
		int[] xyta = new int[ ( len + 2 ) * 4 ];
		xyta[len*4+4] = -1;
		// 角度を決定
		int seedA = TULib.getAngle16i( dx, dy );

		// 始点鉄路があれば合わせる
		int seedT = getType( sx, sy );
		// Starting on rail, the new track takes the existing rail's direction or its reverse,
		// whichever is closer to the requested one.
		if( seedT == RAIL ){
			int rA   = getAngle( sx, sy );
			int sdiR = diffAngle16( seedA, rA     );
			int sdiA = diffAngle16( seedA, rA ^ 8 );

			bool rev = false;
			if( Math.Abs( sdiR ) < Math.Abs( sdiA ) ){
				seedA = rA;
			}else{
				seedA = rA ^ 8;
				sdiR = sdiA;
				rev = true;
			}
			// If the tile ahead is already rail, the direction turns one step back toward the
			// request, so the new track branches off instead of overlapping.
			if( isRail( sx + getNextRailX( seedA, rev ), sy + getNextRailY( seedA, rev ) ) ){
				seedA += sdiR < 0 ? 1 : -1;
				seedA &= 15;
			}
		}
		xyta[0] = sx;
		xyta[1] = sy;
		xyta[2] = RAIL;
		xyta[3] = seedA;
		// プラットフォームも合わせる
		if( seedT == PLATFORM ){
			seedA = xyta[3] = getAngle( sx, sy );
			xyta[2] = PLATFORM;
		}
		// The work switches to a half-tile grid. For tile 3, 2*3+1 = 7 is the centre, and adding
		// the sign of getRailDX(0) = 2 gives 8, the tile's right edge.
		sx *= 2;
		sy *= 2;
		dx *= 2;
		dy *= 2;
		sx += 1;
		sy += 1;
		sx += Math.Sign( getRailDX( seedA ) );
		sy += Math.Sign( getRailDY( seedA ) );
		dx -= Math.Sign( getRailDX( seedA ) );
		dy -= Math.Sign( getRailDY( seedA ) );
		if( ( seedA&3 ) == 3 ){
			xyta[3] ^= 8;
		}
		// 角線を構築
		for( int i=1; i<=len; i++ ){
			seedA = TULib.getAngle16i( dx, dy );
			int adeg = (int)TULib.getAngle360( dx, dy ) % 180;
			// 16番地x偶数=4or12 y偶数=0or8
			int sa = seedA&7;

			if( ( sx&1 ) == 0 && sa == 4 ) seedA += adeg > 90 ? 1 : -1;
			if( ( sy&1 ) == 0 && sa == 0 ) seedA += adeg <  90 ? 1 : -1;
			// 16番地奇数
			if( ( sx&1 ) == 1 ){
				if( sa <  3 ) seedA += 3 - sa;
				if( sa >  5 ) seedA -= sa - 5;
			}
			// 8番地奇数
			if( ( sy & 1 ) == 1 ){
				if( sa == 2 || sa == 3 ) seedA -= sa - 1;
				if( sa == 5 || sa == 6 ) seedA += 7 - sa;
			}
			seedA &= 15;
			int nx = getRailDX( seedA );
			int ny = getRailDY( seedA );
			sa = seedA&7;
			// For odd-slope directions on some parities, the stored angle is flipped by 8, giving
			// the same track line with the other end first.
			if( ( sa==1 && (sy&1)==0 ) || ( sa==3 && (sx&1)==1 ) || ( sa==5 && (sx&1)==0 ) || ( sa==7 && (sy&1)==1 ) ){
				seedA ^= 8;
			}
			// The tile comes from the segment midpoint. At sx = 8 with nx = 2, (8+1)/2 = 4.5
			// truncates to tile 4.
			xyta[i*4+0] = (int)( ( sx + nx/2.0f ) / 2.0f );
			xyta[i*4+1] = (int)( ( sy + ny/2.0f ) / 2.0f );
			xyta[i*4+2] = RAIL;
			xyta[i*4+3] = seedA;

			// 障害物があるか
			seedT = getType( xyta[i*4], xyta[i*4+1] );
			// Stations, platforms and points end the track, and the end marker is set to -2 as
			// well.
			if( seedT == EKISYA || seedT == PLATFORM || seedT == POINT ){
				xyta[i*4+4] = -2;
				xyta[len*4+4] = -2;
				return xyta;
			}
			// Running into rail ends the track. The end marker becomes -2 only when the two
			// directions are more than one step apart on the 8-step line scale.
			if( seedT == RAIL ){
				xyta[i*4+4] = -2;
				if( Math.Abs( diffAngle8( seedA, getAngle( xyta[4*i], xyta[4*i+1] ) ) ) > 1 ){
					xyta[len*4+4] = -2;
				}
				return xyta;
			}
			sx += nx;
			sy += ny;
			dx -= nx;
			dy -= ny;
		}
		return xyta;
	}

	/// <summary>
	/// Wraps a difference into -4..3. Because diffAngle8(a, b) wraps a 16-step difference, opposite
	/// directions count as the same line: diffAngle16(0, 9) = -7, which wraps to 1.
	/// </summary>
	public static int diffAngle8( int a ){
		if( !( a < 4 ) ) a -= 8;
		if( a < -4 ) a += 8;
		return a;
	}

	public static int diffAngle8( int a, int b ){
		return diffAngle8( diffAngle16( a, b ) );
	}

	/// <summary>
	/// Returns b-a wrapped into -8..7. For a = 15 and b = 1, d = -14 becomes 2.
	/// </summary>
	public static int diffAngle16( int a, int b ){
		int d = b-a;
		if( !( d < 8 ) ) d -= 16;
		if( d < -8 ) d += 16;
		return d;
	}

	/// <summary>
	/// Fills the cache for the (2*size+1)-square of tiles around (cx, cy), placing each tile at 100
	/// world units per tile. Cells outside the map get the sea model.
	/// </summary>
	private static void createTUE( int cx, int cy, int size ){
		for( int y=cy-size; y<=cy+size; y++ ){
			for( int x=cx-size; x<=cx+size; x++ ){
				int mx = x * 100;
				int my = y * 100;
				if( !isRegion( x, y ) ){
					mTUE.add( MyModel.mTUE["Sea"], mx, my, 0.0f );
					continue;
				}
				int a = getAngle( x, y );
				int t = getType( x, y );
				// Filler cells of 2x2 objects draw nothing, because their origin cell draws the
				// whole object.
				if( t < 0 ) continue;
				if( t == RAIL ){
					mTUE.add( MyModel.mTUE["Jisya"], mx, my, 0.0f );
					// Rail_0..3 model the four directions within a quarter turn, and (a>>2)*90
					// rotates them into place.
					mTUE.add( MyModel.mTUE["Rail_"+( a&3 )], mx, my, 0.0f, 0, 0, (a>>2)*90 );
					continue;
				}
				// A point draws two rails, direction a and direction a+1, which matches what
				// getPointAngle stores.
				if( t == POINT ){
					mTUE.add( MyModel.mTUE["Jisya"], mx, my, 0.0f );
					mTUE.add( MyModel.mTUE["Rail_"+( a&3 )], mx, my, 0.0f, 0, 0, (a>>2)*90 );
					a++;
					mTUE.add( MyModel.mTUE["Rail_"+( a&3 )], mx, my, 0.0f, 0, 0, (a>>2)*90 );
					continue;
				}
				if( t == PLATFORM ){
					mTUE.add( MyModel.mTUE["Platform"], mx, my, 0.0f, 0, 0, a*22.5f );
					mTUE.add( MyModel.mTUE["Rail_"+( a&3 )], mx, my, 0.0f, 0, 0, (a>>2)*90 );
					continue;
				}
				// 2x2 objects shift by half a tile so they sit centred on their four cells.
				if( isTwice( t ) ){
					mTUE.add( MyModel.mTUE[MyModel.Name[t]], mx + 50, my + 50, 0.0f, 0, 0, a*22.5f );
					continue;
				}
				mTUE.add( MyModel.mTUE[MyModel.Name[t]], mx, my, 0.0f, 0, 0, a*22.5f );
			}
		}
	}

	/// <summary>
	/// cx, cy and size take effect only when the cache is empty, that is, after a map change or on
	/// the first draw.
	/// </summary>
	public static void draw( int cx, int cy, int size ){
		if( mTUE.isEmpty() ){
			createTUE( cx, cy, size );
		}
		mTUE.draw();
	}

	/// <summary>
	/// Gives the x step to the neighbouring tile the track leads to. rev selects the other end, and
	/// the pl overloads use direction a+1, the second branch of a point.
	/// </summary>
	public static int getNextRailX( int a, bool rev ){
		if( rev ){
			if( a >= 6 && a <= 11 ) return 1;
			if( a >= 4 && a <= 13 ) return 0;
			return -1;
		}else{
			if( a >= 5 && a <= 10 ) return -1;
			if( a >= 3 && a <= 12 ) return 0;
			return 1;
		}
	}

	public static int getNextRailX( int a, bool rev, bool pl ){
		if( pl ){
			a += 1;
			a &= 15;
		}
		return getNextRailX( a, rev );
	}

	public static int getNextRailY( int a, bool rev ){
		if( rev ){
			if( a >= 2 && a <=  7 ) return -1;
			if( a >= 10         ) return 1;
			return 0;
		}else{
			if( a >=  1 && a <=  6 ) return 1;
			if( a >=  9 && a <= 14 ) return -1;
			return 0;
		}
	}

	public static int getNextRailY( int a, bool rev, bool pl ){
		if( pl ){
			a += 1;
			a &= 15;
		}
		return getNextRailY( a, rev );
	}

	public static bool getPointLeft( int mx, int my, int di ){
		if( getType( mx, my ) != POINT ) return false;
		return false;
	}

	/// <summary>
	/// Half-grid step along direction a: 0 is (2,0), 1 is (2,1), 2 is (2,2), 4 is (0,2), and 8 is
	/// (-2,0). getRailDY covers the y part.
	/// </summary>
	public static int getRailDX( int a ){
		if( a <= 2 || a >= 14 ) return 2;
		if( a == 3 || a == 13 ) return 1;
		if( a == 4 || a == 12 ) return 0;
		if( a == 5 || a == 11 ) return -1;
		return -2;
	}

	public static int getRailDX( int a, bool rev ){
		if( rev ){
			a ^= 8;
		}
		return getRailDX( a );
	}

	public static int getRailDX( int a, bool rev, bool pl ){
		if( pl ){
			a += 1;
			a &= 15;
		}
		return getRailDX( a, rev );
	}

	public static int getRailDY( int a ){
		if( a == 9 || a == 15 ) return -1;
		if( a == 0 || a ==  8 ) return 0;
		if( a == 1 || a ==  7 ) return 1;
		if( a <=  6 ) return 2;
		return -2;
	}

	public static int getRailDY( int a, bool rev ){
		if( rev ){
			a ^= 8;
		}
		return getRailDY( a );
	}

	public static int getRailDY( int a, bool rev, bool pl ){
		if( pl ){
			a += 1;
			a &= 15;
		}
		return getRailDY( a, rev );
	}

	/// <summary>
	/// Unlike getType, this has no region check, so callers must pass in-map tiles.
	/// </summary>
	public static int getAngle( int mx, int my ){
		return Angle[my*Width+mx];
	}

	/// <summary>
	/// Picks the lower of two adjacent directions as a point's angle. For a = 0 and b = 9 (not
	/// adjacent), even a flips to 8, diffAngle16(8, 9) is 1, and 8 is returned.
	/// </summary>
	public static int getPointAngle( int a, int b ){
		if( Math.Abs( diffAngle16( a, b ) ) != 1 ){
			if( ( a & 1 ) == 0 ){
				a ^= 8;
			}else{
				b ^= 8;
			}
		}
		return ( diffAngle16( a, b ) == 1 ? a : b );
	}

	/// <summary>
	/// Returns -1 outside the map. Inside the map, -1 or -2 can also come back from filler cells.
	/// </summary>
	public static int getType( int mx, int my ){
		if( !isRegion( mx, my ) ) return -1;
		return Data[my*Width+mx];
	}

	public static short getPrm( int mx, int my ){
		if( !isRegion( mx, my ) ) return -1;
		return Prm[my*Width+mx];
	}

	/// <summary>
	/// Scatters random objects, and each later pass overwrites earlier ones through set. It then
	/// lays a north-south AZEMICHI column at x = 16 with direction 4.
	/// </summary>
	public static void init( int width, int height ){
		Width  = width;
		Height = height;
		Data   = new sbyte[Width*Height];
		Angle  = new sbyte[Width*Height];
		Prm    = new short[Width*Height];
		for( int i = Prm.Length-1; i >= 0; i-- ){
			Prm[i] = -1;
		}
		for( int i=0; i<10000; i++ ){
			set( TUGame.rnd(Width), TUGame.rnd(Height), BUILDING, 0);
		}
		for( int i=0; i<1000000; i++ ){
			set( TUGame.rnd(Width), TUGame.rnd(Height), HATAKE, 0);
		}
		for( int i=0; i<100000; i++ ){
			set( TUGame.rnd(Width), TUGame.rnd(Height), HOUSE5, 0);
		}
		for( int i=0; i<100000; i++ ){
			set( TUGame.rnd(Width), TUGame.rnd(Height), HOUSE, 0);
		}
		for( int i=0; i<100000; i++ ){
			set( TUGame.rnd(Width), TUGame.rnd(Height), HOUSE3, 0);
		}
		for( int i=0; i<100000; i++ ){
			set( TUGame.rnd(Width), TUGame.rnd(Height), HOUSE2, 0);
		}
		for( int i=0; i<100000; i++ ){
			set( TUGame.rnd(Width), TUGame.rnd(Height), HOUSE1, 0);
		}
		for( int i=0; i<Height; i++ ){
			set( 16, i, AZEMICHI, 4);
		}
	}

	/// <summary>
	/// Walks from a filler cell back to its 2x2 origin and turns the whole block into HATAKE. From
	/// (x+1, y+1), -2 moves up to (x+1, y), and -1 then moves left to (x, y). A single-cell type is
	/// left for the caller to overwrite.
	/// </summary>
	public static void del( int mx, int my ){
		int tmp = getType( mx, my );
		if( tmp == -1 ){
			del( mx-1, my );
			return;
		}
		if( tmp == -2 ){
			del( mx, my-1 );
			return;
		}
		if( !isTwice( tmp ) ) return;
		setType( mx  , my  , HATAKE );
		setType( mx+1, my  , HATAKE );
		setType( mx  , my+1, HATAKE );
		setType( mx+1, my+1, HATAKE );
		return;
	}

	/// <summary>
	/// Length in world units: 100 along an axis, 100*1.414214 diagonally, and 100*1.118034 for odd
	/// directions, whose half-grid step of (2,1) is one tile by half a tile.
	/// </summary>
	public static float getRailLength( int a ){
			if( ( a & 3 ) == 0 ) return 100;
			if( ( a & 1 ) == 0 ) return 100 * 1.414214f;
			return 100 * 1.118034f;
	}

	public static float getRailLength( int a, bool pl ){
		if( pl ){
			a++;
			a &= 15;
		}
		return getRailLength( a );
	}

	public static int getRailGX( int mx, int my, bool rev, bool pl ){
		return mx * 2 + getNextRailX( getAngle( mx, my ), rev, pl );
	}

	public static int getRailGY( int mx, int my, bool rev, bool pl ){
		return my * 2 + getNextRailY( getAngle( mx, my ), rev, pl );
	}

	/// <summary>
	/// Position is the distance still left to the tile's exit point, GX*50. Position 0 gives the
	/// exit, Position equal to the length gives the entry, and larger values extrapolate further
	/// back along the same line.
	/// </summary>
	public static float getRailX( int mx, int my, bool rev, bool pl, float pos ){
		int a = getAngle( mx, my );
		return getRailGX( mx, my, rev, pl ) * 50 - getRailDX( a, rev, pl ) * 50 * pos / getRailLength( a, pl );
	}

	public static float getRailY( int mx, int my, bool rev, bool pl, float pos ){
		int a = getAngle( mx, my );
		return getRailGY( mx, my, rev, pl ) * 50 - getRailDY( a, rev, pl ) * 50 * pos / getRailLength( a, pl );
	}

	public static bool isRail( int t ){
		return t == RAIL || t == POINT || t == PLATFORM;
	}

	public static bool isRail( int mx, int my ){
		return isRail( getType( mx, my ) );
	}

	public static bool isRegion( int mx, int my ){
		return mx >= 0 && mx < Width && my >= 0 && my < Height;
	}

	public static bool isTwice( int t ){
		return t == HOUSE || t == HOUSE1 || t == HOUSE2 || t == HOUSE3 || t == HOUSE5 || t == BUILDING;
	}

	/// <summary>
	/// Deleting first means that writing into any cell of an existing 2x2 object clears the whole
	/// object. Filler cells that would fall outside the map are skipped.
	/// </summary>
	public static bool set( int mx, int my, sbyte t, sbyte a ){
		if( !isRegion( mx, my ) ) return false;
		del( mx, my );
		setType( mx, my, t );
		Angle[my*Width+mx] = a;
		if( isTwice( t ) ){
			set( mx+1, my  , -1, 0 );
			set( mx  , my+1, -2, 0 );
			set( mx+1, my+1, -2, 0 );
		}
		return true;
	}

	/// <summary>
	/// Returns how many entries were placed before the first one that falls outside the map.
	/// </summary>
	public static int set( int[] xyta ){
		for( int i=0; i<xyta.Length; i+=4 ){
			if( !set( xyta[i+0], xyta[i+1], (sbyte)xyta[i+2], (sbyte)xyta[i+3] ) ){
				return i / 4;
			}
		}
		return xyta.Length/4;
	}

	/// <summary>
	/// Converts entries that cross an existing rail exactly one line-step apart into POINT tiles.
	/// It mutates the caller's array, then writes it with set.
	/// </summary>
	public static int setRail( int[] xyta ){
		for( int i=0; i<xyta.Length; i+=4 ){
			if( !isRegion( xyta[i+0], xyta[i+1] ) ) break;
			if( getType( xyta[i], xyta[i+1] ) != RAIL ) continue;
			int a = getAngle( xyta[i], xyta[i+1] );
			if( Math.Abs( diffAngle8( a, xyta[i+3] ) ) == 1 ){
				xyta[i+2] = POINT;
				xyta[i+3] = getPointAngle( a, xyta[i+3] );
			}
		}
		setPrm( xyta[0], xyta[1], -1 );
		return set( xyta );
	}

	public static bool setPrm( int mx, int my, short p ){
		if( !isRegion( mx, my ) ) return false;
		Prm[my*Width+mx] = p;
		return true;
	}

	public static bool setType( int mx, int my, sbyte t ){
		if( !isRegion( mx, my ) ) return false;
		Data[my*Width+mx] = t;
		// Any type change invalidates the render cache.
		mTUE.clear();
		return true;
	}

	/// <summary>
	/// Offsets the platform n+1 tiles toward the rail and flips its direction for odd n. With rail
	/// below, a = 0 and b = 4; for n = 0, the platform goes one row down and spans x-3..x+3.
	/// </summary>
	public static void constructPlatform( int mx, int my, int n ){
		int a = findRail( mx, my );
		int b = a + 4 & 15;
		mx += getNextRailX( b, false ) * ( n + 1 );
		my += getNextRailY( b, false ) * ( n + 1 );
		a ^= ( n & 1 ) << 3;
		int x = getNextRailX( a, false );
		int y = getNextRailY( a, false );
		for( int i = -PLATFORM_LENGTH; i <= PLATFORM_LENGTH; i++ ){
			set( mx+x*i, my+y*i, PLATFORM, (sbyte)a );
		}
	}

	/// <summary>
	/// Returns the first adjacent rail side, checking below, left, above and right in that order,
	/// as 0, 4, 8 or 12. It returns -1 if there is none.
	/// </summary>
	public static sbyte findRail( int mx, int my ){
		if( isRail( mx  , my+1 ) ) return  0;
		if( isRail( mx-1, my   ) ) return  4;
		if( isRail( mx  , my-1 ) ) return  8;
		if( isRail( mx+1, my   ) ) return 12;
		return -1;
	}

	public static float getPlatformLength(){
		return ( PLATFORM_LENGTH*2 + 1 ) * 100;
	}
}
