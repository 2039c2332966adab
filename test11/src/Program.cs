/*
 * An isometric game in which an arrow-key player dodges bouncing enemies, drawn over a tiled
 * ground and three grey blocks seen from a tilted camera. test11 drives the game: onTimer moves
 * the player and every enemy and requests a repaint until the game is over. onDraw renders the
 * scene, spawns a random enemy whenever the score is a multiple of 50, ends the game on the first
 * collision and then raises the score by one.
 */
using jp.sytelio.free.tugame;
using jp.sytelio.free.tuogl;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TUPrimitive = jp.sytelio.free.tugame.TUPrimitive;
using TUTexture = jp.sytelio.free.tuogl.TUTexture;

/**
 * 俯瞰(アイソメトリック)
 */

class Sprite : TUSprite {

	public Sprite(string fname) : base(fname) {
		// Sprites use the y-variant rectangle, like the blocks' side faces, while the ground uses
		// the z-variant.
		m_tup.m_tube = TUBufferEx.createRect3Dy(0, 0, 20, 16, 40);
		m_tup.m_tube.setTexCoordPointer(
		new TUBufferEx(new int[] { 0, 1, 1, 1, 0, 0, 1, 0 }) { GLSize = 2 });
	}
}

class Player : Sprite {

	public Player() : base("syobon.png") {
	}

	public override void onTimer() {
		// Velocity is cleared each tick, so the player moves only while a key is held; with Right
		// and Left both down, Left wins because it is checked later.
		m_dx = 0;
		m_dy = 0;
		m_dz = 0;
		if (TUMain.isKeyDown(Keys.Right )) m_dx = 2;
		if (TUMain.isKeyDown(Keys.Left  )) m_dx =-2;
		if (TUMain.isKeyDown(Keys.Up    )) m_dy = 2;
		if (TUMain.isKeyDown(Keys.Down  )) m_dy =-2;
		base.onTimer();
	}
}

class Enemy : Sprite {

	public Enemy(string fname) : base(fname) {
		// Enemies start at the top edge (y = 72) at a random x from -128 to 127, with a speed of 1
		// or 2 on each axis.
		m_x = test11.s_rnd.Next(test11.M_WIDTH) - test11.M_HW;
		m_y = test11.M_HH;
		m_dx = test11.s_rnd.Next(2) + 1;
		m_dy = test11.s_rnd.Next(2) + 1;
	}

	public override void onTimer() {
		if (m_x < -test11.M_HW || m_x > test11.M_HW) m_dx = -m_dx;
		// The lower bound reaches 44 past the edge, so vertical travel turns back only below -116.
		if (m_y < -test11.M_HH - 44 || m_y > test11.M_HH) m_dy = -m_dy;
		base.onTimer();
	}
}

class test11 : TUGame {

	public readonly static int M_WIDTH  = 256;
	public readonly static int M_HEIGHT = 144;
	public readonly static int M_HW = M_WIDTH  / 2;
	public readonly static int M_HH = M_HEIGHT / 2;

	private int m_iScore;
	private Player    m_player;
	private List<Enemy> m_enemy = new List<Enemy>();
	private bool         m_bGameOver;
	private TUTexture    m_texGround;
	private TUPrimitive  m_ground, m_block_y, m_block_z;
	public  static Random s_rnd = new Random();

	public override void onCreated() {

		// The window is twice the 256×144 logical field that the ortho maps.
		setClientSize(M_WIDTH * 2, M_HEIGHT * 2);

		TUGame.setTexture2D(true);
		TUGame.setAlphaTest(true);
		GL1.AlphaFunc(GL1._GREATER, 0.5f);

		m_player = new Player();
		setBackground(0);
		setFrameRate(60);

		// ground

		m_texGround = new TUTexture(TUMain.readAssetsBitmap("ground.png"), true);

		m_ground = new TUPrimitive();
		m_ground.m_tube = TUBufferEx.createRect3Dz(0, 0, 0 ,16, 16);
		m_ground.m_tube.setTexCoordPointer(
		new TUBufferEx(new int[] { 0, 1, 1, 1, 0, 0, 1, 0 }) { GLSize = 2 });

		m_block_y = new TUPrimitive();
		m_block_y.m_tube = TUBufferEx.createRect3Dy(0, 0, 10, 16, 20);

		m_block_z = new TUPrimitive();
		m_block_z.m_tube = TUBufferEx.createRect3Dz(0, 8, 20, 16, 16);
	}

	// TUGame.onChanged loads its own ortho on the first paint and after every resize, so the
	// view is set here, where it hands size changes on.
	public override void wmChanged(float width, float height) {
		TUGame.setOrtho((float)M_WIDTH, (float)M_HEIGHT);
		// The eye sits at (0, -1.732, 1) with z up, so it looks down at 30 degrees from the ground
		// plane.
		GL1.LookAt(0, -1.732, 1, 0 ,0, 0, 0, 0, 1);
	}

	public override void onTimer() {

		// After game over nothing moves and no repaint is requested, so the last frame stays on
		// screen.
		if (m_bGameOver) {
		} else {
			m_player.onTimer();
			foreach(Enemy e in m_enemy) {
				e.onTimer();
			}
			Invalidate();
		}
	}

	public override void onDraw() {

		base.onDraw();

		TUGame.setDepthTest(true);
		m_texGround.bind();
		// This lays a 15×15 grid of 16-unit tiles centred on the origin.
		for (int y = -7; y <= 7; y++) {
			for (int x = -7; x <= 7; x++) {
				m_ground.draw(x * 16, y * 16, 0);
			}
		}
		TUGame.setTexture2D(false);
		// The side faces are drawn darker and the tops lighter, with textures off so the colour
		// shows.
		GL1.Color4(0xff555555);
		m_block_y.draw( 0, 0, 0);
		GL1.Color4(0xffaaaaaa);
		m_block_z.draw( 0, 0, 0);
		GL1.Color4(0xff555555);
		m_block_y.draw(32, 0, 0);
		GL1.Color4(0xffaaaaaa);
		m_block_z.draw(32, 0, 0);
		GL1.Color4(0xff555555);
		m_block_y.draw(64, 0, 0);
		GL1.Color4(0xffaaaaaa);
		m_block_z.draw(64, 0, 0);
		// The colour is reset to white so later textures are not tinted.
		GL1.Color4(0xffffffff);
		TUGame.setTexture2D(true);

		m_player.draw();

		// The score is 0 on the first draw, so one enemy appears at once.
		if (m_iScore % 50 == 0) {
			m_enemy.Add(new Enemy(s_sNinja[s_rnd.Next(3)]));
		}
		foreach(Enemy e in m_enemy) {
			e.draw();
			if (e.isCollision(m_player, 12)) {
				m_bGameOver = true;
				TUGame.setDepthTest(false);
				TUMain.drawText("GAME OVER", -50, 0);
				// Enemies after the colliding one are not drawn in this frame.
				break;
			}
		}
		TUGame.setDepthTest(false);
		TUMain.drawText("SCORE " + m_iScore++, -M_HW, 90);
	}

	private static void Main() {
		new test11();
	}

	private static string[] s_sNinja = new string[] { "ninja_blue.png", "ninja_black.png", "ninja_red.png" };
}
