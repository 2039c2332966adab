/*
 * Tests ETrain in two ways: through its real window, and by calling its map, station, train and
 * model code directly. For a window test, Run puts back the ETrain statics that earlier tests
 * changed and stores the steps in the static Steps. It then constructs a Play, stops its frame
 * timer with Gui.Done and calls Steps.Check. Each timer tick passes the count of drawn frames to
 * the Stepper, so every step sees at least one new frame. Clicks go to window pixels derived from
 * logical coordinates, and the cell under the mouse is read from the game's last frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using jp.sytelio.free.tuogl;
using jp.sytelio.free.tugame;
using Xunit;
using TUPrimitive = jp.sytelio.free.tuogl.TUPrimitive;

/// <summary>
/// ETrain played in its window: each step runs on a timer tick once a frame has been drawn since
/// the step before.
/// </summary>
class Play : ETrain
{
	/// <summary>
	/// Run has to assign this before constructing a Play, because the field initializer below
	/// copies it when the instance is created.
	/// </summary>
	public static Stepper<Play> Steps;
	/// <summary>
	/// Counts completed 3D draws; the Stepper runs a step only when this value has changed.
	/// </summary>
	public int Frames;
	Stepper<Play> m_steps = Steps;

	/// <summary>
	/// Window pixel positions passed to Move. The tests do not compute the cells under them; they
	/// read those cells back with Cell.
	/// </summary>
	public static readonly int P1X = 150, P1Y = 380, P2X = 850, P2Y = 400;
	/// <summary>
	/// Where RUN TRAIN lies while the menu is open, and where the title's Start was shown.
	/// </summary>
	public static readonly int RunX = 384, RunY = 289, TitleX = 512, TitleY = 392;

	public static void Run(params Action<Play>[] steps)
	{
		Gui.Reset();
		// These fields are reset by reflection to the values a fresh game starts with, since a
		// previous test in the same process may have changed them.
		Set("Command", 0);
		Set("StartX", -1);
		Set("Plan", null);
		Set("Stop", false);
		Set("Speed", 0);
		Set("Mag", 1f);
		Set("Perspective", true);
		Set("Angle", (sbyte)-96);
		Set("CenterX", 1600f);
		Set("CenterY", 1600f);
		Set("MoveMouse", false);
		// Without this, a button still held from another test would turn the first mouse movement
		// into a drag.
		TUMain.MouseL = false;
		// The date's text was built with the font of an earlier window.
		Get<TU2DDate>("mDT").mTUS = null;
		// Trains and stations live in static lists, so those left by an earlier test would
		// otherwise appear in this game.
		Train.Obj.Clear();
		Station.mObj.Clear();
		Steps = new Stepper<Play>(steps);
		Gui.Done(new Play());
		// Rethrows the first failed step and asserts that every step ran.
		Steps.Check();
	}

	public static void Set(string name, object value)
	{
		// Writes a non-public static field of ETrain. A misspelled name makes GetField return
		// null, and SetValue on it then throws.
		typeof(ETrain).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	public static T Get<T>(string name)
	{
		// Gui.Get also searches public static fields.
		return (T)Gui.Get(typeof(ETrain), name);
	}

	/// <summary>
	/// The game's windows by name. Tests read their Enable flags to see which are shown.
	/// </summary>
	public static Dictionary<string, TU2DWindow> Wnd { get { return Get<Dictionary<string, TU2DWindow>>("mWnd"); } }

	public override void wmLoad()
	{
		base.wmLoad();
		// Placing the window at the top left keeps all of its client area on screen for
		// Gui.Capture.
		Gui.Home(this);
	}

	public override void wmDraw3D()
	{
		base.wmDraw3D();
		Frames++;
	}

	public override void wmTimer()
	{
		base.wmTimer();
		// The game's own tick runs first, so each step sees the state that tick left behind.
		m_steps.Tick(this, Frames);
	}

	/// <summary>
	/// A left click on a button of a menu, where the player would click it.
	/// </summary>
	public void Button(string menu, int idx)
	{
		TU2DButton b = Get<Dictionary<string, TU2DMenu>>("mMenu")[menu].mTU2DB[idx];
		// Maps logical coordinates (origin at the centre, y up) to window pixels. The extra -1
		// reverses toYf, which maps pixel row 0 of a 600-high viewport to 299. For example, a
		// 1024-by-576 window at OrthoMag 8 with a button at (-16, 13) gets clicked at pixel (384,
		// 183).
		onMouseClickL((int)(getWidth() / 2 + b.X * OrthoMag), (int)(getHeight() / 2 - b.Y * OrthoMag - 1));
	}

	public void Move(int x, int y)
	{
		// Only moves the stored position; no event fires. The game notices the new position on its
		// next frame, which is why tests put the move and the click in separate steps.
		MouseX = x;
		MouseY = y;
	}

	public void Click()
	{
		onMouseClickL(MouseX, MouseY);
	}

	/// <summary>
	/// The map cell under the mouse, as the last frame found it.
	/// </summary>
	public static Point Cell()
	{
		// Calls ETrain's non-public static getCursorX and getCursorY.
		Func<string, int> cursor = n => (int)typeof(ETrain).GetMethod(n, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		return new Point(cursor("getCursorX"), cursor("getCursorY"));
	}

	/// <summary>
	/// Clicks the title's first button. Most window tests begin with this step.
	/// </summary>
	public static Action<Play> Start = p => p.Button("Title", 0);
}

public class ETrainTests
{
	/// <summary>
	/// A map of empty lots, without trains or stations.
	/// </summary>
	static void NewMap(int w, int h)
	{
		MyMap.Width = w;
		MyMap.Height = h;
		MyMap.Data = new sbyte[w * h];
		MyMap.Angle = new sbyte[w * h];
		// A value of -1 in Prm is what the train tests expect for a cell with nothing on it.
		MyMap.Prm = Enumerable.Repeat((short)-1, w * h).ToArray();
		Train.Obj.Clear();
		Station.mObj.Clear();
	}

	static void Rail(int sx, int sy, int ex, int ey)
	{
		// Plans the track with createRail and then lays it with setRail.
		MyMap.setRail(MyMap.createRail(sx, sy, ex, ey));
	}

	[Fact]
	public void StartShowsMapDateAndClock()
	{
		Bitmap shot = null;
		int count = 0;
		// The empty step lets another frame pass, so the date and clock have advanced before the
		// screenshot and the final count check.
		Play.Run(
			p => Assert.True(Play.Wnd["Title"].Enable),
			Play.Start,
			p => count = Play.Get<int>("Count"),
			p => { },
			p => shot = Gui.Capture(p),
			p => Assert.True(Play.Get<int>("Count") > count));
		Assert.False(Play.Wnd["Title"].Enable);
		Assert.True(Play.Wnd["Function"].Enable);
		Assert.NotEqual(0xFF000000u, Gui.At(shot, 0, 0));
		// Pixels counts rows from the bottom, so starting at Height - 60 covers the band from 20
		// to 59 rows below the top edge.
		Assert.Contains(Gui.Pixels(shot, 8, shot.Height - 60, 160, 40), c => c == 0xFFFFFFFF);
	}

	[Fact]
	public void RightClickOpensAndClosesMenu()
	{
		// The same right click opens the menu and then closes it.
		Play.Run(Play.Start,
			p => p.onMouseClickR(600, 300),
			p => Assert.True(Play.Wnd["Menu"].Enable),
			p => p.onMouseClickR(600, 300),
			p => Assert.False(Play.Wnd["Menu"].Enable));
	}

	[Fact]
	public void LayTrackPlansThenBuilds()
	{
		Point a = Point.Empty, b = Point.Empty;
		// Menu button 0 starts laying track. The first click fixes the start cell, and the empty
		// step gives a frame time to compute Plan for the new mouse position. The second click
		// then builds the track.
		Play.Run(Play.Start,
			p => p.onMouseClickR(600, 300),
			p => p.Button("Menu", 0),
			p => p.Move(Play.P1X, Play.P1Y),
			p => { a = Play.Cell(); p.Click(); },
			p => p.Move(Play.P2X, Play.P2Y),
			p => { },
			p => { b = Play.Cell(); Assert.NotNull(Play.Get<int[]>("Plan")); p.Click(); });
		Assert.True(MyMap.isRail(a.X, a.Y));
		Assert.True(MyMap.isRail(b.X, b.Y));
	}

	[Fact]
	public void DeployTrainRunsAndClickRemovesIt()
	{
		Point c = Point.Empty;
		float pos = 0;
		// A 13-cell track is laid across the cell under RUN TRAIN, and menu button 2 deploys a
		// train with a click there. Once the train has moved, the menu is opened and closed and a
		// click on the train removes it.
		Play.Run(Play.Start,
			p => p.Move(Play.RunX, Play.RunY),
			p => { c = Play.Cell(); Rail(c.X - 6, c.Y, c.X + 6, c.Y); },
			p => p.onMouseClickR(600, 300),
			p => p.Button("Menu", 2),
			p => p.Click(),
			p => { Assert.Single(Train.Obj); Assert.Equal(ETrain.CMD_TRAIN_DEPLOY, Play.Get<int>("Command")); pos = Train.Obj[0].Position[0]; },
			p => Assert.NotEqual(pos, Train.Obj[0].Position[0]),
			p => p.onMouseClickR(600, 300),
			p => p.onMouseClickR(600, 300),
			p => p.Click());
		// A first car's X of -1 marks a train that has been removed.
		Assert.Equal(-1, Train.Obj[0].X[0]);
	}

	[Fact]
	public void BuildStationThenClickAddsPlatform()
	{
		Point c = Point.Empty;
		// Track is laid one row below the cursor cell and menu button 3 builds the station there.
		// A later click on the station adds one more platform row.
		Play.Run(Play.Start,
			p => p.Move(Play.TitleX, Play.TitleY),
			p => { c = Play.Cell(); Rail(c.X - 6, c.Y + 1, c.X + 6, c.Y + 1); },
			p => p.onMouseClickR(600, 300),
			p => p.Button("Menu", 3),
			p => p.Click(),
			p => Assert.Equal(MyMap.EKISYA, MyMap.getType(c.X, c.Y)),
			p => p.onMouseClickR(600, 300),
			p => p.onMouseClickR(600, 300),
			p => p.Click());
		// The first platform replaces the track row, and the added platform lies one row further
		// down.
		Assert.Equal(MyMap.PLATFORM, MyMap.getType(c.X, c.Y + 1));
		Assert.Equal(MyMap.PLATFORM, MyMap.getType(c.X, c.Y + 2));
	}

	[Fact]
	public void RemoveTrackClearsTheDraggedRectangle()
	{
		Point a = Point.Empty, b = Point.Empty;
		// The track runs along row a.Y from a to b. Menu button 1 then drags a removal rectangle
		// over it, from P1 to a point at the same height.
		Play.Run(Play.Start,
			p => p.Move(Play.P1X, Play.P1Y),
			p => { a = Play.Cell(); p.Move(Play.P2X, Play.P1Y); },
			p => { b = Play.Cell(); Rail(a.X, a.Y, b.X, a.Y); Assert.True(MyMap.isRail(a.X + 1, a.Y)); },
			p => p.onMouseClickR(600, 300),
			p => p.Button("Menu", 1),
			p => p.Move(Play.P1X, Play.P1Y),
			p => p.Click(),
			p => p.Move(Play.P2X, Play.P1Y),
			p => { },
			p => p.Click());
		for (int x = Math.Min(a.X, b.X); x <= Math.Max(a.X, b.X); x++)
		{
			Assert.False(MyMap.isRail(x, a.Y));
		}
	}

	[Fact]
	public void FunctionBarChangesClockViewAndTurns()
	{
		int count = 0;
		// Function 1 freezes Count until it is pressed again. Function 3 sets Speed to 1, and
		// function 2 pressed twice takes it to -1. Function 4 zooms Mag from 1 to 1.25, and
		// function 5 with a wheel step of -2 brings it to 0.75. Function 6 turns perspective off,
		// and dragging with the left button held raises Angle above its reset value of -96.
		Play.Run(Play.Start,
			p => p.Button("Function", 1),
			p => count = Play.Get<int>("Count"),
			p => Assert.Equal(count, Play.Get<int>("Count")),
			p => p.Button("Function", 1),
			p => p.Button("Function", 3),
			p => Assert.Equal(1, Play.Get<int>("Speed")),
			p => p.Button("Function", 2),
			p => p.Button("Function", 2),
			p => Assert.Equal(-1, Play.Get<int>("Speed")),
			p => p.Button("Function", 4),
			p => Assert.Equal(1.25f, Play.Get<float>("Mag")),
			p => p.Button("Function", 5),
			p => p.onMouseWheel(-2),
			p => Assert.Equal(0.75f, Play.Get<float>("Mag")),
			p => p.Button("Function", 6),
			p => Assert.False(Play.Get<bool>("Perspective")),
			p => { TUMain.MouseL = true; TUGame.MouseXf = 42; TUGame.MouseYf = -30; },
			p => { },
			p => { TUMain.MouseL = false; Assert.True(Play.Get<sbyte>("Angle") > -96); });
	}

	[Fact]
	public void DraggingPansTheMap()
	{
		float cx = 0;
		Play.Run(Play.Start,
			p => p.Move(Play.P1X, Play.P1Y),
			p => { cx = Play.Get<float>("CenterX"); TUMain.MouseL = true; },
			p => p.Move(Play.P1X + 100, Play.P1Y),
			p => { },
			p => { TUMain.MouseL = false; p.Click(); });
		Assert.NotEqual(cx, Play.Get<float>("CenterX"));
		// StartX still holds its reset value of -1, so the click that ends the drag has not
		// started a track or removal.
		Assert.Equal(-1, Play.Get<int>("StartX"));
	}

	[Fact]
	public void CreateRailPlansStraightBlockedAndJunction()
	{
		// A plan is a run of groups of four ints, one group per cell as x, y, type and angle,
		// followed by a closing group. From x 2 to 8 there are seven cells, so the plan has 8
		// groups and 32 ints.
		NewMap(32, 32);
		int[] plan = MyMap.createRail(2, 5, 8, 5);
		Assert.Equal(32, plan.Length);
		// A closing group that starts with -1 means the plan can be built; -2 means it is blocked.
		Assert.Equal(-1, plan[plan.Length - 4]);
		for (int i = 0; i <= 6; i++)
		{
			Assert.Equal(new[] { 2 + i, 5, MyMap.RAIL, 0 }, plan.Skip(i * 4).Take(4));
		}
		// setRail returns the number of cells it laid, here 7.
		Assert.Equal(7, MyMap.setRail(plan));
		Assert.True(Enumerable.Range(2, 7).All(x => MyMap.isRail(x, 5)));

		MyMap.set(5, 9, MyMap.EKISYA, 0);
		// A station building in the path blocks the plan. Index 28 is the closing group, since
		// this plan also has 32 ints.
		Assert.Equal(-2, MyMap.createRail(2, 9, 8, 9)[28]);

		// Existing track at angle 1 turns into a POINT with angle 0, whereas existing track at
		// angle 4 blocks the plan.
		MyMap.set(8, 12, MyMap.RAIL, 1);
		plan = MyMap.createRail(2, 12, 10, 12);
		Assert.Equal(-1, plan[plan.Length - 4]);
		MyMap.setRail(plan);
		Assert.Equal(MyMap.POINT, MyMap.getType(8, 12));
		Assert.Equal(0, MyMap.getAngle(8, 12));

		MyMap.set(8, 15, MyMap.RAIL, 4);
		Assert.Equal(-2, MyMap.createRail(2, 15, 10, 15)[MyMap.createRail(2, 15, 10, 15).Length - 4]);
	}

	[Fact]
	public void AngleHelpers()
	{
		// The difference wraps around 16 steps: from 15 to 1 is +2 rather than -14, and a half
		// turn from 0 to 8 comes out as -8.
		Assert.Equal(2, MyMap.diffAngle16(15, 1));
		Assert.Equal(-2, MyMap.diffAngle16(1, 15));
		Assert.Equal(-8, MyMap.diffAngle16(0, 8));
		Assert.Equal(1, MyMap.diffAngle8(0, 9));
		Assert.Equal(-4, MyMap.diffAngle8(0, 4));
		Assert.Equal(3, MyMap.getPointAngle(3, 4));
		Assert.Equal(3, MyMap.getPointAngle(4, 3));
		Assert.Equal(8, MyMap.getPointAngle(0, 9));
		Assert.Equal(1, MyMap.getNextRailX(0, false));
		Assert.Equal(-1, MyMap.getNextRailX(0, true));
		Assert.Equal(1, MyMap.getNextRailY(4, false));
		Assert.Equal(0, MyMap.getNextRailY(4, false, true) - 1);
		// The expected length for type 2 is 100 times 1.414214.
		Assert.Equal(100 * 1.414214f, MyMap.getRailLength(2));
	}

	[Fact]
	public void StationBesideRailBuildsPlatforms()
	{
		// Without a neighbouring track the station is not created. findRail returns 0 for the cell
		// above the track row and 8 for the cell below it.
		NewMap(32, 32);
		Station.add(10, 4);
		Assert.Empty(Station.mObj);
		Rail(0, 5, 20, 5);
		Assert.Equal(0, MyMap.findRail(10, 4));
		Assert.Equal(8, MyMap.findRail(10, 6));
		Station.add(10, 4);
		Assert.Equal(MyMap.EKISYA, MyMap.getType(10, 4));
		Assert.Equal(0, MyMap.getPrm(10, 4));
		// The platform covers the 7 cells from x 7 to 13 on the track row, and x 14 stays plain
		// track.
		Assert.True(Enumerable.Range(7, 7).All(x => MyMap.getType(x, 5) == MyMap.PLATFORM));
		Assert.Equal(MyMap.RAIL, MyMap.getType(14, 5));
		Station.mObj[0].addPlatform();
		// addPlatform adds a row on the far side of the track, with angle 8.
		Assert.Equal(MyMap.PLATFORM, MyMap.getType(10, 6));
		Assert.Equal(8, MyMap.getAngle(10, 6));
	}

	[Fact]
	public void TrainDeploysTurnsAtEndsBrakesAtPlatformsAndIsRemoved()
	{
		NewMap(40, 12);
		// deploy fails on a map without track.
		Assert.False(Train.deploy(3, 5));
		Rail(0, 5, 12, 5);
		Assert.True(Train.deploy(3, 5));
		Train t = Train.Obj[0];
		bool turned = false;
		// The loop is capped at 3000 steps. It checks that all 6 cars stay on track while the
		// train runs to the end of the line and turns back.
		for (int i = 0; i < 3000 && !turned; i++)
		{
			t.elapse();
			turned = t.bBack;
			Assert.True(Enumerable.Range(0, 6).All(w => MyMap.isRail(t.X[w], t.Y[w])));
		}
		Assert.True(turned);

		NewMap(40, 12);
		Rail(0, 5, 30, 5);
		Station.add(20, 4);
		Train.deploy(3, 5);
		t = Train.Obj[0];
		// The train stops at the station with negative acceleration, comes to a speed of exactly
		// 0, and has started moving again two steps later.
		for (int i = 0; i < 3000 && !t.bStop; i++) t.elapse();
		Assert.True(t.bStop);
		Assert.True(t.fAccel < 0);
		for (int i = 0; i < 3000 && t.Speed > 0; i++) t.elapse();
		Assert.Equal(0f, t.Speed);
		t.elapse();
		t.elapse();
		Assert.True(t.Speed > 0);

		// The front car's cell holds the train's index, 0, and remove takes that index.
		short prm = MyMap.getPrm(t.X[0], t.Y[0]);
		Assert.Equal(0, prm);
		Train.remove(prm);
		Assert.Equal(-1, t.X[0]);
		Assert.Equal(-1, MyMap.getPrm(t.X[5], t.Y[5]));
	}

	static TUElements Model(string name)
	{
		// Makes sure the asset path ends in a separator before the model is read.
		Gui.Assets();
		return new TUElements(TUPrimitive.readAssets(name));
	}

	[Fact]
	public void ReadAssetsLoadsModelFile()
	{
		Gui.Assets();
		TUPrimitive tup = TUPrimitive.readAssets("Rail");
		Assert.Equal(6, tup.Vertex.count());
		Assert.Equal(-50f, tup.Vertex.toFloat(0));
		// The colour is read as four float components of 0 to 255.
		Assert.Equal(new float[] { 0x50, 0x38, 0x28, 0xFF }, tup.Color.createArrayf(0, 4));
		Assert.Equal(127f, tup.Normal.toFloat(2));
		Assert.Same(typeof(TUPrimitive), TUAssets.readTUPrimitive("Rail").GetType());
	}

	[Fact]
	public void ElementsAddWithTransformAndClear()
	{
		TUElements rail = Model("Rail");
		TUElements e = new TUElements();
		Assert.True(e.isEmpty());
		e.add(rail, 0f, 11f, 0f);
		e.add(rail, 100f, 0f, 0f, 90f, 0f, 90f, 2f, 1f, 1f);
		// The second copy's indices are shifted by its 6 vertices, which is why index 11 is 11.
		// The first copy was moved 11 along y, so its first vertex's y of -2 becomes 9.
		Assert.Equal(12, e.Ind.lengthIdx());
		Assert.Equal(11f, e.Ind.toFloat(11));
		// The second copy's first vertex (-50, -2, 2): scaled to (-100, -2, 2), turned 90 degrees
		// about x to (-100, -2, -2), then about z to (2, -100, -2), then moved.
		int r = 6 * e.Buf.GLStride;
		// r is the byte offset of the second copy's first vertex. Its x of 2 plus the move of 100
		// gives 102.
		Assert.Equal(new short[] { 102, -100, -2 }, new[] { e.Buf.getShort(r), e.Buf.getShort(r + 2), e.Buf.getShort(r + 4) });
		Assert.Equal(-50, e.Buf.getShort(0));
		Assert.Equal(9, e.Buf.getShort(2));
		// The normal (0, 0, 127) turns to (0, -127, 0), then to (127, 0, 0).
		Assert.Equal(127, e.Buf.getByte(r + 10));
		Assert.Equal(0, e.Buf.getByte(r + 12));

		// load builds the Rail_0 model from the Rail primitive.
		MyModel.load();
		Assert.Equal(12, MyModel.mTUE["Rail_0"].Ind.lengthIdx());
		Assert.Equal(-13, MyModel.mTUE["Rail_0"].Buf.getShort(2));
		// clear also resets the index offset, so a copy added afterwards starts again at 0.
		e.clear();
		Assert.True(e.isEmpty());
		e.add(rail, 0f, 0f, 0f);
		Assert.Equal(6, e.Ind.lengthIdx());
		Assert.Equal(0f, e.Ind.toFloat(0));
	}
}
