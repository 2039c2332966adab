/*
 * Runs an interactive 3D rail map game: wmCreated builds the menus and windows, wmTimer advances
 * the simulation clock and redraws, and wmDraw3D renders the map, trains and the cursor or build
 * preview. Mouse clicks act on the cell under the cursor according to the active Command, which
 * the menu buttons set through choose. Shared static state ties these together: draw3D updates the
 * world mouse position, the pan centre and the pending rail plan, and wmMouseClickL then reads
 * them. A build command needs two clicks, a start point and then an end point, and each end point
 * becomes the start of the next segment.
 */
using jp.sytelio.free.tugame;
using jp.sytelio.free.tuogl;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TUPrimitive = jp.sytelio.free.tuogl.TUPrimitive;
/// <summary>
/// Every field is static, so all the view, cursor and command state is shared by every instance of
/// the game.
/// </summary>
internal class ETrain : TURetroGame3D, ITUChoose
{
    public static readonly int CMD_LINE_LAYING = 1;
    public static readonly int CMD_LINE_REMOVAL = 2;
    public static readonly int CMD_TRAIN_DEPLOY = 3;
    public static readonly int CMD_STATION_CONSTR = 4;
    private static float WorldX;
    private static float WorldY;
    private static float CenterX = 1600f;
    private static float CenterY = 1600f;
    /// <summary>
    /// Simulation tick counter; draw3D maps it onto a 0–360 day scale with (Count % 5184000) /
    /// 14400, so the initial 1944000 gives 135.
    /// </summary>
    private static int Count = 1944000;
    private static float Mag = 1f;
    private static bool MoveCenter;
    /// <summary>
    /// Set when a left-drag has panned the view, so the click that ends the drag is swallowed
    /// instead of acting on a cell.
    /// </summary>
    private static bool MoveMouse;
    /// <summary>
    /// A value of -1 means no start point is pending; a value of 0 or more is the cell where the
    /// current two-click operation began.
    /// </summary>
    private static int StartX = -1;
    private static int StartY;
    private static int EndX;
    private static int EndY;
    /// <summary>
    /// Rail route from MyMap.createRail, read in groups of four ints, with x at index 4k and y at
    /// 4k+1.
    /// </summary>
    private static int[] Plan;
    private static int Speed;
    private static bool Stop;
    private static bool Perspective = true;
    /// <summary>
    /// Kept by wmTimer between -96 and -64, which renewCamera turns into angles from -3π/4 to -π/2.
    /// </summary>
    private static sbyte Angle = -96;
    private static bool bRotate;
    /// <summary>
    /// Zero means no command; otherwise it holds one of the CMD_ values.
    /// </summary>
    private static int Command;
    private static Dictionary<string, TU2DMenu> mMenu = new Dictionary<string, TU2DMenu>();
    private static Dictionary<string, TU2DWindow> mWnd = new Dictionary<string, TU2DWindow>();
    private static TU2DDate mDT = new TU2DDate(-63f, 35f, new TUDate(60, 1970, 1, 1, 0, 0, 0));
    private static TUProjection mTUP;
    private static TUCamera mTUC = new TUCamera(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 1f);
    private static TUProjection mTUPE = new TUProjection(0f, 0f, 270f, 14000f, true);
    private static TUProjection mTUPA = new TUProjection(0f, 0f, 0f, 13000f, false);
    public override void wmCreated()
    {
        base.SetStyle(ControlStyles.StandardDoubleClick, false);
        TUGame.Title = "E電に乗ろう";
        MyMap.init(2048, 2048);
        MyModel.load();
        // Must run before the menus are built, because each menu is parented to a window looked up
        // by key from this table.
        mWnd = TU2DWindow.readAssetsHash("Window.tsv");
        mMenu["Title"] = new TU2DMenu(1, 2);
        mMenu["Title"].setChoose(this);
        mMenu["Title"].set(TU2DButton.readAssets("Button/Title.tsv"));
        mMenu["Title"].setParent(mWnd["Title"]);
        mMenu["Menu"] = new TU2DMenu(2, 3);
        mMenu["Menu"].setChoose(this);
        mMenu["Menu"].set(TU2DButton.readAssets("Button/Menu.tsv"));
        mMenu["Menu"].setParent(mWnd["Menu"]);
        mMenu["Function"] = new TU2DMenu(9, 1);
        mMenu["Function"].setChoose(this);
        mMenu["Function"].set(TU2DButton.readAssets("Button/Function.tsv"));
        mMenu["Function"].setParent(mWnd["Function"]);
        // The date display and the Function bar stay hidden until the title button is chosen, and
        // the Menu window until back toggles it; the Title window is not added here and is drawn
        // directly by wmDraw3D.
        mDT.Enable = false;
        mWnd["Function"].Enable = false;
        mWnd["Title"].add(TU2DString.readAssets("Title.tsv"));
        mWnd["Menu"].Margin = 1f;
        mWnd["Menu"].BorderWidth = 1f;
        mWnd["Menu"].Enable = false;
        mDT.setFormat("yyyy/MM/dd HH:mm:ss.ff");
        base.add(mWnd["Function"]);
        base.add(mWnd["Menu"]);
        base.add(mDT);
        base.setFrameRate(60f);
    }

    public override void wmMouseClickL(float x, float y)
    {
        if (ETrain.MoveMouse)
        {
            ETrain.MoveMouse = false;
            return;
        }
        int cursorX = ETrain.getCursorX();
        int cursorY = ETrain.getCursorY();
        short prm = MyMap.getPrm(cursorX, cursorY);
        // With no command, a station cell gains a platform, and a rail cell whose parameter is 0
        // or more removes the train with that index.
        if (Command == 0)
        {
            int type = MyMap.getType(cursorX, cursorY);
            if (type == MyMap.EKISYA)
            {
                Station.mObj[prm].addPlatform();
                return;
            }
            if (MyMap.isRail(type) && prm >= 0)
            {
                Train.remove(prm);
                return;
            }
        }
        else
        {
            if (Command == CMD_TRAIN_DEPLOY)
            {
                Train.deploy(cursorX, cursorY);
                return;
            }
            if (Command == CMD_STATION_CONSTR)
            {
                Station.add(cursorX, cursorY);
                return;
            }
            // The first click of a line command only records the start cell, and the next click
            // performs the action.
            if (ETrain.StartX < 0)
            {
                EndX = StartX = getCursorX();
                EndY = (StartY = getCursorY());
                return;
            }
            if (Command == CMD_LINE_LAYING)
            {
                if (ETrain.Plan == null)
                {
                    return;
                }
                // A value below -1 at this position marks a route that cannot be built, and draw3D
                // shows it in a different colour; a click on such a route does nothing.
                if (ETrain.Plan[ETrain.Plan.Length - 4] < -1)
                {
                    return;
                }
                int laid = MyMap.setRail(ETrain.Plan);
                // setRail returns how many points were laid, so the last laid point becomes the
                // new end; for example, 3 laid points give indexes 8 and 9.
                EndX = ETrain.Plan[laid * 4 - 4];
                EndY = ETrain.Plan[laid * 4 - 3];
            }
            else
            {
                // Walks the rectangle from start to end inclusive, stepping by the sign of each
                // span, and turns every rail cell back into JISYA; the equality checks stop the
                // loops before a zero step could repeat forever.
                int i = ETrain.StartY;
                while (true)
                {
                    int j = ETrain.StartX;
                    while (true)
                    {
                        if (MyMap.isRail(j, i))
                        {
                            MyMap.set(j, i, MyMap.JISYA, 0);
                        }
                        if (j == EndX)
                        {
                            break;
                        }
                        j += Math.Sign(ETrain.EndX - ETrain.StartX);
                    }
                    if (i == EndY)
                    {
                        break;
                    }
                    i += Math.Sign(ETrain.EndY - ETrain.StartY);
                }
            }
            // Shifts the view by the segment length, at 100 world units per cell, and then makes
            // the end the next start so that segments chain.
            ETrain.CenterX += (ETrain.EndX - ETrain.StartX) * 100f;
            ETrain.CenterY += (ETrain.EndY - ETrain.StartY) * 100f;
            ETrain.StartX = EndX;
            ETrain.StartY = EndY;
        }
    }

    public override void onMouseClickR(int x, int y)
    {
        back();
    }
    public override void onMouseWheel(int d)
    {
        // Each wheel step changes the zoom by 0.25, clamped to 0.75–2; MoveCenter makes the next
        // draw re-anchor the pan so that the point under the mouse stays put.
        ETrain.Mag += d / 4f;
        if (ETrain.Mag < 0.75f)
        {
            ETrain.Mag = 0.75f;
        }
        if (ETrain.Mag > 2f)
        {
            ETrain.Mag = 2f;
        }
        ETrain.MoveCenter = true;
    }
    public override void wmTimer()
    {
        if (mMenu["Function"].mTU2DB[7].isDown())
        {
            Angle += 1;
            ETrain.bRotate = true;
        }
        if (mMenu["Function"].mTU2DB[8].isDown())
        {
            Angle += -1;
            ETrain.bRotate = true;
        }
        if (ETrain.Angle < -96)
        {
            Angle = -96;
        }
        if (ETrain.Angle > -64)
        {
            Angle = -64;
        }
        if (ETrain.Stop)
        {
            return;
        }
        // Each timer tick runs 2^Speed simulation steps, so Speed 3 gives 8; a negative Speed
        // gives a fraction that truncates to 0, which halts time while redrawing continues.
        int ticks = (int)Math.Pow(2.0, ETrain.Speed);
        while (ticks > 0)
        {
            elapse();
            ticks--;
        }
        base.Invalidate();
    }
    public override void wmDraw3D()
    {
        GL1.Clear(GL0._DEPTH_BUFFER_BIT | GL0._COLOR_BUFFER_BIT);
        // While the title window draws, returning true, the 3D scene is skipped completely.
        if (mWnd["Title"].draw())
        {
            return;
        }
        GL1.MatrixMode(GL0._PROJECTION);
        // The projection matrix is pushed and popped around the scene so that later 2D drawing
        // starts from an unchanged projection.
        GL1.PushMatrix();
        GL1.LoadIdentity();
        renewCamera();
        mTUP.exec();
        GL1.MatrixMode(GL0._MODELVIEW);
        GL1.LoadIdentity();
        mTUC.LookAt();
        draw3D();
        GL1.MatrixMode(GL0._PROJECTION);
        GL1.PopMatrix();
        GL1.MatrixMode(GL0._MODELVIEW);
        GL1.LoadIdentity();
    }
    private void renewCamera()
    {
        // Dividing the eye distance and the orthographic extent by scale zooms both views with Mag.
        float scale = 0.0453f * ETrain.Mag;
        // The eye orbits the origin at a radius of 200/scale; at Angle -96 and Mag 1 that is a
        // radius of about 4415 along -135°.
        mTUC.fEyeX = (float)Math.Cos(Angle * Math.PI / 128.0) * 200f / scale;
        mTUC.fEyeY = (float)Math.Sin(Angle * Math.PI / 128.0) * 200f / scale;
        mTUC.fEyeZ = 115.6f / scale;
        mTUPE.fWidth = TURetroGame.getWidthf();
        mTUPE.fHeight = TURetroGame.getHeightf();
        mTUPA.fWidth = TURetroGame.getWidthf() / scale;
        mTUPA.fHeight = TURetroGame.getHeightf() / scale;
        if (Perspective)
        {
            mTUP = mTUPE;
            return;
        }
        mTUP = mTUPA;
    }
    private void draw3D()
    {
        if (Perspective)
        {
            GL1.Enable(GL0._LIGHTING);
            GL1.Enable(GL0._LIGHT0);
            GL1.Enable(GL0._COLOR_MATERIAL);
            GL1.EnableClientState(GL0._NORMAL_ARRAY);
            TUPrimitive.bNormal = true;
            float red = 0.5f;
            float green = 0.5f;
            float blue = 0.5f;
            // On this 0–360 scale, ambient red and green fade before 90 by (90-hour)/60, so hour
            // 60 gives red and green 0 with blue 0.5; after 240 green fades, and after 255 red
            // fades as well.
            float hour = (Count % 5184000) / 14400f;
            if (hour < 90f)
            {
                red -= (90f - hour) / 60f;
                green -= (90f - hour) / 60f;
            }
            if (hour > 255f)
            {
                red -= (hour - 255f) / 60f;
            }
            if (hour > 240f)
            {
                green -= (hour - 240f) / 60f;
            }
            if (red < 0f)
            {
                red = 0f;
            }
            if (green < 0f)
            {
                green = 0f;
            }
            float[] ambient = new float[]
            {
                red,
                green,
                blue,
                1f
            };
            GL1.Lightfv(GL0._LIGHT0, GL0._AMBIENT, ambient);
            float sun = 0f;
            // The light position moves only between hours 90 and 270, sweeping a half circle, and
            // outside that range the diffuse light is zero because sun stays 0.
            if (hour > 90f && hour < 270f)
            {
                double sunAngle = (hour - 90f) / 180.0 * Math.PI;
                sun = (float)Math.Sin(sunAngle);
                float[] position = new float[]
                {
                    (float)Math.Cos(sunAngle) * 2f,
                    -1f,
                    sun * 2f,
                    0f
                };
                GL1.Lightfv(GL0._LIGHT0, GL0._POSITION, position);
            }
            float[] diffuse = new float[]
            {
                sun * red,
                sun * green,
                sun * blue,
                1f
            };
            GL1.Lightfv(GL0._LIGHT0, GL0._DIFFUSE, diffuse);
        }
        GL1.Enable(GL0._DEPTH_TEST);
        GL1.EnableClientState(GL0._COLOR_ARRAY);
        // Moves the world so that CenterX and CenterY sit at the origin; UnProjectMouse then gives
        // the mouse position in world units in MouseW.
        GL1.Translatef(-CenterX, -CenterY, 0f);
        TUMain.UnProjectMouse(0f);
        // While dragging or zooming, the gap between the stored anchor and the current mouse world
        // point moves the centre so that the grabbed point follows the mouse; otherwise the anchor
        // is refreshed, and a rotation frame also ends here so that it never counts as a drag.
        if ((TUMain.MouseL || MoveCenter) && !bRotate)
        {
            float dx = WorldX - TUMain.MouseW[0];
            float dy = WorldY - TUMain.MouseW[1];
            if (dx != 0f || dy != 0f)
            {
                if (!MoveCenter)
                {
                    MoveMouse = true;
                }
                CenterX += dx;
                CenterY += dy;
                GL1.Translatef(-dx, -dy, 0f);
                // The map's cached drawing is cleared whenever the centre moves.
                MyMap.mTUE.clear();
            }
            MoveCenter = false;
        }
        else
        {
            bRotate = false;
            WorldX = TUMain.MouseW[0];
            WorldY = TUMain.MouseW[1];
        }
        // Converts the centre to a cell and draws a radius that shrinks with zoom: (int)(24/Mag)
        // gives 32 at Mag 0.75 and 12 at Mag 2.
        MyMap.draw((int)(CenterX / 100f), (int)(CenterY / 100f), (int)(24f / Mag));
        Train.drawAll();
        GL1.Disable(GL0._LIGHTING);
        GL1.Disable(GL0._COLOR_MATERIAL);
        GL1.DisableClientState(GL0._NORMAL_ARRAY);
        TUPrimitive.bNormal = false;
        if (Command != 0)
        {
            MyModel.mTUE["Cursor"].draw(getCursorX() * 100, getCursorY() * 100, 0f);
        }
        GL1.DisableClientState(GL0._COLOR_ARRAY);
        GL1.Disable(GL0._DEPTH_TEST);
        if (ETrain.StartX >= 0)
        {
            if (Command == CMD_LINE_LAYING)
            {
                if (EndX != getCursorX() || EndY != getCursorY())
                {
                    EndX = getCursorX();
                    EndY = getCursorY();
                    // A new route is planned only when the cursor changes cell, not on every
                    // frame.
                    Plan = MyMap.createRail(StartX, StartY, EndX, EndY);
                }
                if (Plan != null)
                {
                    if (Plan[Plan.Length - 4] < -1)
                    {
                        GL1.Color4(4294901760u);
                    }
                    else
                    {
                        GL1.Color4(4294967040u);
                    }
                    TUPrimitive.bColor = false;
                    MyModel.drawRail(Plan);
                    TUPrimitive.bColor = true;
                    return;
                }
            }
            else
            {
                // Removal preview highlights every cell in the start-to-end rectangle, with one
                // colour for rail cells and another for the rest, walking cells in the same order
                // as the removal in wmMouseClickL.
                EndX = getCursorX();
                EndY = getCursorY();
                int i = ETrain.StartY;
                while (true)
                {
                    int j = ETrain.StartX;
                    while (true)
                    {
                        if (MyMap.getType(j, i) == MyMap.RAIL)
                        {
                            GL1.Color4ABGR(1426063615u);
                        }
                        else
                        {
                            GL1.Color4ABGR(570490879u);
                        }
                        TUPrimitive.bColor = false;
                        MyModel.mTUE["Cursor"].draw(j * 100, i * 100, 0f);
                        TUPrimitive.bColor = true;
                        if (j == EndX)
                        {
                            break;
                        }
                        j += Math.Sign(EndX - StartX);
                    }
                    if (i == EndY)
                    {
                        break;
                    }
                    i += Math.Sign(EndY - StartY);
                }
            }
        }
    }
    public void back()
    {
        // A right click first cancels a pending start point and its plan; only when nothing is
        // pending does it clear the command and toggle the Menu window.
        if (ETrain.StartX >= 0)
        {
            StartX = -1;
            Plan = null;
            return;
        }
        Command = 0;
        TU2DWindow menu = mWnd["Menu"];
        menu.Enable = !menu.Enable;
    }
    public bool choose(object obj)
    {
        // Buttons are identified by comparing references against each menu's button array; the
        // result is always true.
        if (obj == mMenu["Function"].mTU2DB[0])
        {
            back();
        }
        if (obj == mMenu["Function"].mTU2DB[1])
        {
            ETrain.Stop = !ETrain.Stop;
        }
        if (obj == mMenu["Function"].mTU2DB[2])
        {
            Speed--;
        }
        if (obj == mMenu["Function"].mTU2DB[3])
        {
            Speed++;
        }
        if (obj == mMenu["Function"].mTU2DB[4])
        {
            onMouseWheel(1);
        }
        if (obj == mMenu["Function"].mTU2DB[5])
        {
            onMouseWheel(-1);
        }
        if (obj == mMenu["Function"].mTU2DB[6])
        {
            ETrain.Perspective = !ETrain.Perspective;
        }
        if (obj == mMenu["Menu"].mTU2DB[0])
        {
            Command = CMD_LINE_LAYING;
            mWnd["Menu"].Enable = false;
        }
        if (obj == mMenu["Menu"].mTU2DB[1])
        {
            Command = CMD_LINE_REMOVAL;
            mWnd["Menu"].Enable = false;
        }
        if (obj == mMenu["Menu"].mTU2DB[2])
        {
            Command = CMD_TRAIN_DEPLOY;
            mWnd["Menu"].Enable = false;
        }
        if (obj == mMenu["Menu"].mTU2DB[3])
        {
            Command = CMD_STATION_CONSTR;
            mWnd["Menu"].Enable = false;
        }
        if (obj == mMenu["Title"].mTU2DB[0])
        {
            mWnd["Title"].Enable = false;
            mWnd["Function"].Enable = true;
            mDT.Enable = true;
        }
        return true;
    }
    private static void elapse()
    {
        ETrain.Count++;
        mDT.set(Count);
        Train.elapseAll();
    }
    private static int getCursorX()
    {
        // Rounds a world coordinate to the nearest 100-unit cell: 149 gives 1 and 150 gives 2,
        // while integer division truncates toward zero for negative values.
        return ((int)ETrain.WorldX + 50) / 100;
    }
    private static int getCursorY()
    {
        return ((int)ETrain.WorldY + 50) / 100;
    }
    private static void Main()
    {
        new ETrain();
    }
}
