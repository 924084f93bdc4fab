using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Player;
using UnityEngine;
using Xunit;

// Issue 7, shared maps online: the upload board (J13), the mission board and its preview (J14).
// The map server stand-in runs in-process on a free port.
public class OnlineTests : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly StringWriter errors = new StringWriter();
    readonly TextWriter oldError = Console.Error;
    readonly string dir = Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N"));
    WebApplication app;

    public OnlineTests()
    {
        Host.Out = output;
        Console.SetError(errors);
    }

    public void Dispose()
    {
        app?.StopAsync().GetAwaiter().GetResult();
        Console.SetError(oldError);
        Host.Out = Console.Out;
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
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

    void NoExceptions() => Assert.DoesNotContain("[exception]", errors.ToString());

    // Replies come over real HTTP while the frames run as fast as they can: runs frames until the
    // condition holds (at most 20 s).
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

    // A base pack (gm.getpack_map's layout): the town hall at level hall at (20,20), then the
    // objects given as (MasterArray index, level, x, y); the rest unplaced. addtion as in addtion_Info.
    static byte[] Pack(int hall, int addtion, params (int inx, int lev, int x, int y)[] objs)
    {
        byte[] p = new byte[gmdata.allobjectNumber * 4 + 5];
        for (int a = 0; a < gmdata.allobjectNumber; a++) p[a * 4] = 1;
        foreach (var o in objs.Prepend((inx: 0, lev: hall, x: 20, y: 20)))
        {
            p[o.inx * 4] = (byte)o.lev; p[o.inx * 4 + 1] = (byte)o.x; p[o.inx * 4 + 2] = (byte)o.y; p[o.inx * 4 + 3] = 1;
        }
        BitConverter.GetBytes(addtion).CopyTo(p, gmdata.allobjectNumber * 4);
        return p;
    }

    // The town hall and `mines` gold mines (indices 93..99, which no condition tile's name shares).
    static byte[] Mines(int hall, int mines) =>
        Pack(hall, 0, Enumerable.Range(0, mines).Select(i => (93 + i, 3, 2 + i * 4, 5)).ToArray());

    // Lays the pack in war base 1 through the game's own load path.
    static void LoadBase(gm g, byte[] pack)
    {
        g.gd.maps[0] = new Info_update[gmdata.allobjectNumber];
        g.gd.maps_addtion[0] = new addtion_Info();
        g.setpack_map(0, pack);
    }

    // War bases, then "upload" (the war-base screen's own button).
    static void OpenUpload(gm g)
    {
        Host.Tap("defense");
        // TODO(defense): Host.Tap("upload") once the war-base screen takes touches.
        g.msup.gameObject.SetActive(true);
        g.msup.OnUse(true);
        Host.Frame();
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
        LoadBase(g, Mines(8, 9));
        OpenUpload(g);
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
        // TODO(defense): NoExceptions() once the war-base screen takes touches.
    }

    [Theory]
    [InlineData(0, 0, "Can't Upload. No Map!!")]
    [InlineData(6, 9, "Can't Upload. Townhall Lev 7 or more")]
    [InlineData(7, 8, "Can't Upload. Not enough number of building")]
    public void UploadIsRefusedForABaseThatCanNotBeShared(int hall, int mines, string refusal)
    {
        gm g = Boot();
        if (hall > 0) LoadBase(g, Mines(hall, mines));
        OpenUpload(g);
        Host.Click("Upload");
        Assert.Equal(new[] { refusal }, Host.Messages);
        Assert.False(g.gd.uploading);
        Host.Wait(1);
        Assert.False(Directory.Exists(Path.Combine(dir, "maps")));
    }
}
