/*
 * Drives the game through Host from boot to its home menu and checks what the player sees: the two
 * mode buttons and the ad start, camera panning and zoom, building info on tap, the screens the
 * menu opens, and the quit dialog. Each test boots its own game. The last test runs the player as
 * a separate process, since tapping quit_yes ends the program.
 */
using System.Diagnostics;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

// The start and the mode choice, the home base, quitting.
public class HomeTests : GameTest
{
    /// <summary>
    /// Taps "coc" and then "view", the path the first test checks, so the game is left on the home
    /// menu with the defense, offense and mission buttons.
    /// </summary>
    static void Home()
    {
        Host.Boot(new string[0]);
        Host.Tap("coc");
        Host.Tap("view");
    }

    [Fact]
    public void TheGameOpensOnTheModeChoiceAndCocStartsTheAds()
    {
        Host.Boot(new string[0]);
        gm g = Host.GM;
        Assert.Equal(DISPLAYMODE.READY, g.displayMode);
        Assert.True(g.view);
        Assert.Equal(new[] { "coc", "royal" }, Host.VisibleButtons());
        Assert.True(Host.Tap("coc"));
        Assert.Contains("[android] initadmob()", Engine.AndroidCalls);
        Assert.Equal(new[] { "Obutton" }, Host.VisibleButtons());
        Assert.True(Host.Tap("view"));
        Assert.False(g.view);
        Assert.Equal(new[] { "defense", "offense", "mission" }, Host.VisibleButtons());
        NoExceptions();
    }

    [Fact]
    public void TheMapPansWithinItsBoundsZoomsAndGlides()
    {
        Home();
        gm g = Host.GM;
        // Six 600-pixel drags to the right push the camera against its bound, where x rests at -3.
        for (int i = 0; i < 6; i++)
        {
            Host.Drag(640, 360, 1240, 360);
        }
        Assert.Equal(-3f, g.mainCamTr.position.x, 3);
        Vector3 before = g.mainCamTr.position;
        // A 200-pixel drag to the left moves the camera toward +x. The half second of frames after
        // the release must carry it further, which is the glide.
        Host.Drag(640, 360, 440, 360);
        Vector3 released = g.mainCamTr.position;
        Assert.True(released.x > before.x + 1f, "the map did not pan");
        Host.Wait(0.5f);
        Assert.True(g.mainCamTr.position.x > released.x, "the map did not glide after the fling");
        float size = g.mainCam.orthographicSize;
        // Five pinches zoom in until the orthographic size reaches currentMinSize, the lower
        // limit.
        for (int i = 0; i < 5; i++)
        {
            Host.Pinch();
        }
        Assert.True(g.mainCam.orthographicSize < size, "the map did not zoom in");
        Assert.Equal(g.currentMinSize, g.mainCam.orthographicSize);
        NoExceptions();
    }

    [Fact]
    public void ATapOnABuildingShowsItsInfo()
    {
        Home();
        gm g = Host.GM;
        // Every entry gets its own index and level 1 but stays off the map, with onInMap left at
        // 0. Only the entries that Place touches are laid.
        Info_update[] map = new Info_update[gmdata.allobjectNumber];
        for (int i = 0; i < map.Length; i++)
        {
            map[i].index = i;
            map[i].lev = 1;
        }
        Place(map, 0, 11, 20, 22);
        Place(map, g.gd.xbow_ginx_start, 3, 10, 18);
        Place(map, g.gd.inf_ginx_start, 2, 14, 18);
        Place(map, g.gd.st_ginx_start, 2, 17, 18);
        Place(map, g.gd.cc_binx, 5, 26, 20);
        g.gd.maps[0] = map;
        g.gd.maps_addtion[0] = new addtion_Info();
        // With these two flags, the x-bow and the st object show "Ground" as their mode label. The
        // inf object has no flag and shows "Multi".
        g.gd.maps_addtion[0].xbow1_ground = true;
        g.gd.maps_addtion[0].st1_ground = true;
        // setStage builds the scene from maps[0], so the map and its addtion must be set before
        // this call.
        g.setStage();

        Assert.True(Host.Tap(g.gd.xbow_ginx_start.ToString()));
        Assert.Equal(g.gd.xbow_ginx_start.ToString(), g.selectedName);
        BUILDING_OBJ xbow = (BUILDING_OBJ)g.gd.MasterArray[g.gd.xbow_ginx_start];
        Assert.Equal("Ground", xbow.danimation.addtion.text);
        Assert.True(xbow.danimation.name.GetComponent<Renderer>().enabled);
        Assert.True(Host.Tap(g.gd.inf_ginx_start.ToString()));
        // Selecting another building hides the first one's renderer, so only the current selection
        // shows.
        Assert.False(xbow.danimation.name.GetComponent<Renderer>().enabled);
        Assert.Equal("Multi", ((BUILDING_OBJ)g.gd.MasterArray[g.gd.inf_ginx_start]).danimation.addtion.text);
        Assert.True(Host.Tap(g.gd.st_ginx_start.ToString()));
        Assert.Equal("Ground", ((BUILDING_OBJ)g.gd.MasterArray[g.gd.st_ginx_start]).danimation.addtion.text);
        Assert.True(Host.Tap(g.gd.cc_binx.ToString()));
        Assert.True(g.unitboard.unit_parent_info.gameObject.activeInHierarchy);
        // A touch at (640, 600), away from the placed buildings, clears the selection and closes
        // the clan castle's unit board.
        Host.Touch(640, 600);
        Assert.Null(g.selectedName);
        Assert.False(g.unitboard.unit_parent_info.gameObject.activeInHierarchy);
        NoExceptions();
    }

    /// <summary>
    /// Level and corner cell are stored as bytes, so values above 255 would wrap. onInMap 1 marks
    /// the entry as placed.
    /// </summary>
    static void Place(Info_update[] map, int inx, int lev, int x, int y)
    {
        map[inx].lev = (byte)lev;
        map[inx].x = (byte)x;
        map[inx].y = (byte)y;
        map[inx].onInMap = 1;
    }

    [Theory]
    [InlineData("defense", DISPLAYMODE.DEFFENSE)]
    [InlineData("offense", DISPLAYMODE.OFFENSE)]
    public void TheHomeMenuOpensEachScreen(string button, DISPLAYMODE mode)
    {
        Home();
        Assert.True(Host.Tap(button));
        Assert.Equal(mode, Host.GM.displayMode);
    }

    [Fact]
    public void EscapeOpensTheQuitDialogAndNoClosesIt()
    {
        Home();
        Assert.True(Host.Key("Escape"));
        Assert.Equal(new[] { "quit_yes", "quit_no" }, Host.VisibleButtons());
        Assert.True(Host.Tap("quit_no"));
        Assert.False(Host.GM.confirming_quit);
        Assert.Equal(new[] { "Obutton" }, Host.VisibleButtons());
        NoExceptions();
    }

    [Fact]
    public void QuitYesDestroysTheAdAndEndsTheProgram()
    {
        // Quitting ends the process, so this test starts the built player.dll under dotnet and
        // drives it through its standard input instead of through Host.
        string player = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "player.dll");
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + player + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        using (Process p = Process.Start(start))
        {
            // The player reads one command per line: Escape opens the dialog, quit_yes quits, and
            // the wait gives the program time to end.
            p.StandardInput.WriteLine("key Escape");
            p.StandardInput.WriteLine("tap quit_yes");
            p.StandardInput.WriteLine("wait 60");
            // ReadToEnd returns only once the player closes its output, so the ad call printed on
            // quit is captured; the exit code must then be nonzero.
            string printed = p.StandardOutput.ReadToEnd();
            Assert.True(p.WaitForExit(60000));
            Assert.Contains("[android] admobdestroy()", printed);
            Assert.NotEqual(0, p.ExitCode);
        }
    }
}
