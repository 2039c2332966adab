/*
 * Tests test11 in a real window with the same Stepper scheme as the ETrain tests. The private
 * player, enemy list, score and game-over flag are read by reflection on test11's instance fields,
 * and keys are fed directly into the form's key handlers. onDraw counts frames, and onTimer ticks
 * the Stepper after the game's own tick. The last test checks TUSprite collision without opening a
 * window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using jp.sytelio.free.tugame;
using Xunit;

/// <summary>
/// test11 played in its window, a step a timer tick once a frame has been drawn.
/// </summary>
class Arcade : test11
{
	public static Stepper<Arcade> Steps;
	int m_frames;
	/// <summary>
	/// Copies the static Steps when the instance is constructed, so Run assigns Steps first.
	/// </summary>
	Stepper<Arcade> m_steps = Steps;

	public static Arcade Run(params Action<Arcade>[] steps)
	{
		Gui.Reset();
		Steps = new Stepper<Arcade>(steps);
		Arcade a = Gui.Done(new Arcade());
		Steps.Check();
		return a;
	}

	/// <summary>
	/// Gui.Get looks up fields on the base type of the object's type, here test11, so these
	/// properties work only on an Arcade.
	/// </summary>
	public Player Player { get { return (Player)Gui.Get(this, "m_player"); } }
	public List<Enemy> Enemies { get { return (List<Enemy>)Gui.Get(this, "m_enemy"); } }
	public int Score { get { return (int)Gui.Get(this, "m_iScore"); } }
	public bool Over { get { return (bool)Gui.Get(this, "m_bGameOver"); } }

	public void Key(Keys k, bool down)
	{
		// Calls the form's key handlers with a KeyEventArgs, so no real keyboard input is needed.
		if (down) OnKeyDown(new KeyEventArgs(k)); else OnKeyUp(new KeyEventArgs(k));
	}

	public override void wmLoad()
	{
		// Only places the window; the base wmLoad is not called.
		Gui.Home(this);
	}

	public override void onDraw()
	{
		base.onDraw();
		m_frames++;
	}

	public override void onTimer()
	{
		base.onTimer();
		m_steps.Tick(this, m_frames);
	}
}

public class Test11Tests
{
	[Fact]
	public void StartShowsFieldBlocksPlayerAndNinjas()
	{
		Bitmap shot = null;
		int score = 0;
		Arcade a = Arcade.Run(
			p => score = p.Score,
			p => Assert.Equal(512, p.ClientSize.Width),
			p => shot = Gui.Capture(p));
		Assert.True(a.Score > score);
		Assert.Single(a.Enemies);
		// Ground, the grey blocks at x 0, 32 and 64, and the player standing at the centre.
		Assert.Equal(0xFF3C8C3Cu, Gui.Pixel(shot, 40, 40));
		Assert.Contains(Gui.Pixels(shot, 300, 120, 60, 60), c => c == 0xFF555555);
		Assert.Contains(Gui.Pixels(shot, 240, 130, 30, 60), c => c == 0xFFF0D040);
	}

	[Fact]
	public void NinjasComeEveryFiftyFramesAndBounce()
	{
		// After 55 empty steps there are 2 ninjas. A ninja past M_HW has its dx flipped from 2 to
		// -2 while dy stays the same. Moving down, a ninja 45 below -M_HH bounces up, but at 44
		// below it keeps going down.
		Arcade a = Arcade.Run(Enumerable.Repeat<Action<Arcade>>(p => { }, 55).Concat(new Action<Arcade>[] {
			p => Assert.Equal(2, p.Enemies.Count),
			p => { Enemy e = p.Enemies[0]; e.m_x = test11.M_HW + 1; e.m_dx = 2; e.m_y = 0; e.m_dy = 1; e.onTimer(); Assert.Equal(-2, e.m_dx); Assert.Equal(1, e.m_dy); },
			p => { Enemy e = p.Enemies[0]; e.m_x = 0; e.m_y = -test11.M_HH - 45; e.m_dy = -1; e.onTimer(); Assert.Equal(1, e.m_dy); Assert.Equal(-2, e.m_dx); },
			p => { Enemy e = p.Enemies[0]; e.m_y = -test11.M_HH - 44; e.m_dy = -1; e.onTimer(); Assert.Equal(-1, e.m_dy); } }).ToArray());
	}

	[Fact]
	public void ArrowKeysMovePlayer()
	{
		int x = 0, y = 0;
		// Holding Right sets dx to 2. Adding Left and Down gives dx -2 and dy -2, so Left wins
		// over Right. Once every key is released, dx is 0 and x stays put.
		Arcade.Run(
			p => { x = p.Player.m_x; y = p.Player.m_y; p.Key(Keys.Right, true); },
			p => { Assert.True(p.Player.m_x > x); Assert.Equal(2, p.Player.m_dx); p.Key(Keys.Left, true); p.Key(Keys.Down, true); },
			p => { Assert.Equal(-2, p.Player.m_dx); Assert.Equal(-2, p.Player.m_dy); Assert.True(p.Player.m_y < y); },
			p => { p.Key(Keys.Right, false); p.Key(Keys.Left, false); p.Key(Keys.Down, false); },
			p => { x = p.Player.m_x; },
			p => { Assert.Equal(x, p.Player.m_x); Assert.Equal(0, p.Player.m_dx); });
	}

	[Fact]
	public void TouchingNinjaEndsGame()
	{
		int x = 0;
		Bitmap shot = null;
		// A ninja placed 5 units from the player ends the game by the next step. After that
		// neither the ninja nor the player moves, even with Right held.
		Arcade a = Arcade.Run(
			p => { Enemy e = p.Enemies[0]; e.m_x = p.Player.m_x + 5; e.m_y = p.Player.m_y + 5; e.m_dx = 1; },
			p => { Assert.True(p.Over); x = p.Enemies[0].m_x; p.Key(Keys.Right, true); },
			p => { },
			p => shot = Gui.Capture(p));
		Assert.Equal(x, a.Enemies[0].m_x);
		Assert.Equal(0, a.Player.m_dx);
		Assert.Contains(Gui.Pixels(shot, 200, 100, 120, 100), c => c == 0xFFFFFFFF);
	}

	[Fact]
	public void SpriteCollisionIsManhattanDistance()
	{
		// The distance to b is 3 + 4 + 4 = 11, which does not collide at a radius of 11 but does
		// at 11.5. After one tick with dx -3, b is at x 0 and its distance of 8 is within 8.5.
		TUSprite a = new TUSprite(), b = new TUSprite { m_x = 3, m_y = -4, m_z = 4 };
		Assert.False(a.isCollision(b, 11));
		Assert.True(a.isCollision(b, 11.5f));
		b.m_dx = -3;
		b.onTimer();
		Assert.True(a.isCollision(b, 8.5f));
	}
}
