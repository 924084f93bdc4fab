using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Player;
using UnityEngine;
using Xunit;

// Shared maps online: the upload board, the mission board and its preview, the results board.
// The map server stand-in runs in-process on a free port.
public class OnlineTests : GameTest, IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N"));
    WebApplication app;

    // Stops the map server and drops its folder, then GameTest's clean-up.
    void IDisposable.Dispose()
    {
        app?.StopAsync().GetAwaiter().GetResult();
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Dispose();
    }

    // Starts the map server (on what dir holds) and boots the game pointed at it, on the home menu.
    gm Boot()
    {
        app = MapServer.Start("http://127.0.0.1:0", dir);
        Host.Boot(new[] { "--host", "127.0.0.1", "--map-port", new Uri(app.Urls.First()).Port.ToString() });
        Host.Tap("coc");
        Host.Tap("view");
        return Host.GM;
    }

    // Replies come over real HTTP, the first ones slowly while the server warms up: runs frames
    // until the condition holds (at most 20 s).
    static void Until(Func<bool> done)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (!done() && sw.Elapsed.TotalSeconds < 20)
        {
            Host.Frame();
            Thread.Sleep(2);
        }
        Assert.True(done(), "no reply in time");
    }

    static bool Shows(string text) => Engine.GuiText.Contains(text);

    // The town hall at level hall at (20,20), then the objects given.
    static byte[] Pack(int hall, int addtion, params (int inx, int lev, int x, int y)[] objs) =>
        Pack(addtion, new dbar_subjects[0], objs.Prepend((0, hall, 20, 20)).ToArray());

    // The town hall and `mines` gold mines (indices 93..99, which no condition tile's name shares).
    static byte[] Mines(int hall, int mines) =>
        Pack(hall, 0, Enumerable.Range(0, mines).Select(i => (93 + i, 3, 2 + i * 4, 5)).ToArray());

    // War bases, then "upload" (the war-base screen's own button).
    static void OpenUpload()
    {
        Assert.True(Host.Tap("defense"));
        Assert.True(Host.Tap("upload"));
    }

    // Clicks an IMGUI repeat button n times, 0.2 s apart (the board lets one through every 0.15 s).
    static void Press(string label, int index, int n)
    {
        for (int i = 0; i < n; i++)
        {
            Host.Click(label, index);
            Host.Wait(0.2f);
        }
    }

    [Fact]
    public void UploadSendsTheSavedBaseWithItsLimits()
    {
        gm g = Boot();
        LoadBase(Mines(8, 9));
        OpenUpload();
        Assert.True(Shows("Offense Conditions"));
        Host.Type("My base");
        Assert.True(Host.Tap("1"));      // Archer: down to 0, forbidden
        Press("-", 0, 10);
        Assert.True(Host.Tap("2"));      // Giant: two levels down
        Assert.True(Shows("Giant | Lev  8"));
        Press("-", 0, 2);
        Press("-", 1, 1);                // troops 235
        Press("-", 2, 2);                // spells 9
        Press("-", 3, 1);                // castle level 6
        Assert.True(Shows("Troop | 235") && Shows("Spell | 9") && Shows("Lev 6"));
        Host.Click("Upload");
        Host.Frame();
        Assert.False(Shows("Offense Conditions"));
        Until(() => Host.Messages.Any(m => m.StartsWith("Uploaded No.1")));
        Assert.False(g.gd.uploading);

        Assert.Equal(g.getpack_map(0), File.ReadAllBytes(Path.Combine(dir, "maps", "8", "1")));
        byte[] cd = File.ReadAllBytes(Path.Combine(dir, "maps", "8", "1CD"));
        Assert.Equal(new byte[] { 0, 235, 9, 6, 31 }, cd.Take(5));
        var limits = Enumerable.Range(0, 31).Select(i => (cd[5 + 2 * i], cd[6 + 2 * i])).ToList();
        Assert.DoesNotContain(limits, l => l.Item1 == 1);
        Assert.Contains(((byte)2, (byte)6), limits);
        Assert.Contains(((byte)23, (byte)g.unitmamager.unit_max_level[19]), limits); // Lightning
        Assert.Contains("\"My base\"", File.ReadAllText(Path.Combine(dir, "index.json")));
        NoExceptions();
    }

    [Theory]
    [InlineData(0, 0, "Can't Upload. No Map!!")]
    [InlineData(6, 9, "Can't Upload. Townhall Lev 7 or more")]
    [InlineData(7, 8, "Can't Upload. Not enough number of building")]
    public void UploadIsRefusedForABaseThatCanNotBeShared(int hall, int mines, string refusal)
    {
        gm g = Boot();
        if (hall > 0) LoadBase(Mines(hall, mines));
        OpenUpload();
        Host.Click("Upload");
        Assert.Equal(new[] { refusal }, Host.Messages);
        Assert.False(g.gd.uploading);
        Host.Wait(1);
        Assert.False(Directory.Exists(Path.Combine(dir, "maps")));
    }

    [Fact]
    public void ASecondUploadWaitsForTheFirstReply()
    {
        // A map server that takes the upload and never answers.
        System.Net.Sockets.TcpListener silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        silent.Start();
        Host.Boot(new[] { "--map-port", ((System.Net.IPEndPoint)silent.LocalEndpoint).Port.ToString() });
        Host.Tap("coc");
        Host.Tap("view");
        gm g = Host.GM;
        LoadBase(Mines(8, 9));
        OpenUpload();
        Host.Click("Upload");
        Host.Frame();
        Assert.True(g.gd.uploading);
        Assert.True(Host.Tap("upload"));
        Assert.False(Shows("Offense Conditions"));
        Assert.Equal(1, g.defensemode_event_state);
        silent.Stop();
        NoExceptions();
    }

    // Troops 235, spells 9, castle tier 6, one unit allowed: archers up to level 3.
    static readonly byte[] Limits = { 0, 235, 9, 6, 1, 1, 3 };

    // A town hall 9 with a cannon, an archer tower, an air defence, a mortar, an x-bow in ground
    // mode (addtion bit 22), one for air and ground, and a gold mine.
    static readonly byte[] Defences = Pack(9, 1 << 22, (10, 5, 5, 5), (17, 5, 10, 5), (25, 5, 15, 5),
        (1, 5, 25, 5), (76, 2, 30, 5), (77, 2, 35, 5), (93, 3, 5, 30));

    // Shares maps straight into the server's store, numbered from 1, before it starts.
    void Share(params byte[][] maps)
    {
        MapStore store = new MapStore(dir);
        for (int i = 0; i < maps.Length; i++) store.Add("Map " + (i + 1), maps[i], Limits);
    }

    // The home menu's "mission": the board, once its list has come.
    static void OpenBoard(string firstRow)
    {
        Assert.True(Host.Tap("mission"));
        Assert.Equal(DISPLAYMODE.MISSION, Host.GM.displayMode);
        Until(() => Shows(firstRow));
    }

    [Fact]
    public void BoardListsPagesFindsAndChallenges()
    {
        Share(Enumerable.Repeat(Defences, 12).ToArray());
        gm g = Boot();
        OpenBoard("12 | Map 12 | [9] | - | - | - | [Challenge]");
        Assert.True(Shows("3 | Map 3 |") && !Shows("Map 2 |"));
        Host.Click(">");
        Until(() => Shows("2 | Map 2 |"));
        Assert.True(Shows("1 | Map 1 |") && !Shows("Map 3 |"));
        Host.Click(">");
        Assert.Contains("End Of List", Host.Messages);
        Host.Click("<");
        Until(() => Shows("12 | Map 12 |"));
        Host.Type("5");
        Host.Click("Find");
        Until(() => Shows("State\n5 | Map 5 |"));
        Assert.True(Shows("1 | Map 1 |") && !Shows("Map 6 |"));
        Host.Type("five");
        Host.Click("Find");
        Assert.Contains("Not Map Number", Host.Messages);

        Host.Click("Challenge");
        Until(() => g.displayMode == DISPLAYMODE.CHALLENGE_OFFENSE);
        Assert.Equal(9, g.gd.MasterArray[0].lev);
        Assert.Equal(8, g.gd.list_building.Count);
        Assert.Equal("Troops 0/235  Spells 0/9", g.tx_troop_info.text);
        Assert.Equal("Castle Troops 0/35  Spells 0/1", g.tx_castle_info.text);
        Host.Tap("u1");                  // barbarians: not allowed
        Assert.Equal("Troops 0/235  Spells 0/9", g.tx_troop_info.text);
        Host.Tap("u2");
        Assert.Equal("Troops 1/235  Spells 0/9", g.tx_troop_info.text);
        NoExceptions();
    }

    [Fact]
    public void PreviewPansAndShowsReachRingsAndLevels()
    {
        Share(Defences, Pack(9, 0, (10, 5, 5, 5)));
        gm g = Boot();
        OpenBoard("1 | Map 1 |");
        Host.Click("9", 1);
        Until(() => Shows("[Ground]"));
        Assert.Equal("No.1", g.number_text.text);
        Assert.Equal("Troop :235  Spell :9  Castle Lev :6", g.ms.mb.text.text);
        Vector3 cam = g.mainCamTr.position;
        Host.Drag(640, 360, 440, 360);
        Assert.True(g.mainCamTr.position.x > cam.x + 1f, "the map did not pan");

        // Ground: cannon 9, archer tower 10, mortar 11, x-bows 14 (ground mode) and 11; rings are
        // twice the reach across, on the defence.
        Host.Click("Ground");
        Assert.True(g.Option_ground.gameObject.activeInHierarchy);
        Assert.Equal(new[] { 18f, 20f, 22f, 22f, 28f }, Rings(g.Option_ground));
        foreach (Transform ring in Children(g.Option_ground))
            Assert.Contains(g.gd.list_building, b => b.tr.position.x == ring.position.x && b.tr.position.z == ring.position.z);
        // Sky: archer tower 10, air defence 10, the air-and-ground x-bow 11.
        Host.Click("Sky");
        Assert.Equal(new[] { 20f, 20f, 22f }, Rings(g.Option_sky));
        Assert.False(g.Option_ground.gameObject.activeInHierarchy);

        Host.Click("Level");
        levmark[] marks = Marks();
        Assert.Equal(8, marks.Length);
        Assert.Equal("9", marks.Single(m => m.transform.parent == g.gd.MasterArray[0].tr).text.text);
        Host.Click("Level");
        Assert.Empty(Marks());

        // "back " to the board; the next map builds its own rings.
        Host.Click("back ");
        Host.Frame();
        Assert.True(Shows("Stratege Board"));
        Assert.False(g.Option_sky.gameObject.activeInHierarchy);
        Host.Click("9", 0);
        Until(() => Shows("[Ground]"));
        Host.Click("Ground");
        Assert.Equal(new[] { 18f }, Rings(g.Option_ground));
        NoExceptions();
    }

    static Transform[] Children(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild).ToArray();

    static float[] Rings(Transform parent) => Children(parent).Select(t => t.localScale.x).OrderBy(x => x).ToArray();

    static levmark[] Marks() =>
        Engine.Objects.Select(o => o.GetComponent<levmark>()).Where(m => m != null && m.gameObject.activeInHierarchy).ToArray();

    [Fact]
    public void AServerThatStoppedShowsCantConnectAfterTheWait()
    {
        Share(Defences);
        gm g = Boot();
        OpenBoard("1 | Map 1 |");
        app.StopAsync().GetAwaiter().GetResult();
        app = null;
        Host.Click("9");
        Host.Wait(1);
        Assert.True(Shows("Loading..."));
        Host.Wait(13.5f);
        Assert.Empty(Host.Messages);
        Host.Wait(1);
        Assert.Equal(new[] { "Can't Connect to server" }, Host.Messages);
        Assert.Equal(DISPLAYMODE.READY, g.displayMode);
        NoExceptions();
    }

    [Theory]
    [InlineData("", false)]
    [InlineData("<!DOCTYPE html><html><body>404 Not Found</body></html>", false)]
    [InlineData("\n <HTML><title>Error</title></HTML>", false)]
    [InlineData("[]", true)]
    [InlineData("Uploaded No.1\n", true)]
    public void OnlyARealReplyIsAGoodPage(string body, bool good)
    {
        Host.Boot(new string[0]);
        Assert.Equal(good, Host.GM.isGoodPage(System.Text.Encoding.UTF8.GetBytes(body)));
    }

    [Fact]
    public void AChallengeEndsOnTheResultsBoardWhichRefusesNoBetterScoreRetriesAndQuits()
    {
        Share(Mines(7, 9));
        gm g = Boot();
        OpenBoard("1 | Map 1 |");
        Host.Click("Challenge");
        Until(() => g.displayMode == DISPLAYMODE.CHALLENGE_OFFENSE);
        Assert.True(Host.Tap("challenge"));
        Assert.Equal(DISPLAYMODE.ATTACK, g.displayMode);
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        Assert.True(Shows("Best : 0%\nResult\n0%\n{Guest} | [register]"));
        Host.Click("register");
        Assert.Equal(new[] { "Not Best Score" }, Host.Messages);

        Host.Click("retry");
        Host.Frame();
        Assert.Equal(DISPLAYMODE.ATTACK, g.displayMode);
        Assert.Equal(10, g.gd.list_building.Count);
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        Host.Click("Quit");
        Host.Frame();
        Assert.Equal(DISPLAYMODE.READY, g.displayMode);
        Assert.False(g.during_challenge);
        Assert.Equal(new[] { "defense", "offense", "mission" }, Host.VisibleButtons());
        Assert.False(Directory.Exists(Path.Combine(dir, "clips")));
        NoExceptions();
    }

    [Fact]
    public void RegisterKeepsABetterScoreWhichTheBoardListsAndReplays()
    {
        Share(Mines(7, 9));
        gm g = Boot();
        OpenBoard("1 | Map 1 |");
        Host.Click("Challenge");
        Until(() => g.displayMode == DISPLAYMODE.CHALLENGE_OFFENSE);
        Assert.True(Host.Tap("u2"));
        Assert.True(Host.Hold("num_up", 3));
        Assert.True(Host.Tap("challenge"));
        Host.Touch(71, 65);              // the archers' slot, then three drops
        foreach (float x in new[] { 300f, 500f, 700f }) Host.Touch(x, 180);
        Host.Wait(60);
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        int percent = g.percent;
        Assert.InRange(percent, 1, 99);
        Host.Type("Tester");
        Host.Click("register");
        Until(() => Host.Messages.Any(m => m.StartsWith("Saved: Tester " + percent + "%")));
        Assert.Equal(DISPLAYMODE.READY, g.displayMode);
        byte[] clip = g.rep.clip.getPack();
        Assert.Equal(clip, File.ReadAllBytes(Path.Combine(dir, "clips", "1.clip")));

        OpenBoard("1 | Map 1 | [7] | " + percent + "% | Tester | [>] | [Challenge]");
        Host.Click(">");
        Until(() => g.displayMode == DISPLAYMODE.REPLAY);
        Assert.Equal(percent, g.rep.clip.percent);
        Assert.Contains("[android] admobhide()", Engine.AndroidCalls);
        Assert.True(Host.Tap("back"));
        Assert.True(Host.Tap("yes"));
        Assert.Equal(DISPLAYMODE.MISSION, g.displayMode);
        NoExceptions();
    }

    // A challenge on a row whose map came for its preview lays that map, though another row was
    // previewed after it.
    [Fact]
    public void AChallengeOnAPreviewedRowLaysItsOwnMap()
    {
        Share(Defences, Pack(8, 0, (10, 5, 5, 5)));
        gm g = Boot();
        OpenBoard("2 | Map 2 |");
        foreach (string hall in new[] { "9", "8" })
        {
            Host.Click(hall);
            Until(() => Shows("[Ground]"));
            Host.Click("back ");
            Host.Frame();
        }
        Host.Click("Challenge", 1);
        Until(() => g.displayMode == DISPLAYMODE.CHALLENGE_OFFENSE);
        Assert.Equal(("No.1", 9), (g.number_text.text, g.gd.MasterArray[0].lev));
        NoExceptions();
    }
}
