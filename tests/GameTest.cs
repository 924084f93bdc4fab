using System;
using System.IO;
using Player;
using Xunit;

// Base of the game tests: the host's printing is captured, and the engine's caught exceptions
// (written to stderr as "[exception] ...") fail the test.
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter output = new StringWriter();
    readonly StringWriter errors = new StringWriter();
    readonly TextWriter oldError = Console.Error;

    protected GameTest()
    {
        Host.Out = output;
        Console.SetError(errors);
    }

    public void Dispose()
    {
        Console.SetError(oldError);
        Host.Out = Console.Out;
    }

    protected static gm G => Host.GM;
    protected static gmdata GD => Host.GM.gd;

    protected void NoExceptions() => Assert.DoesNotContain("[exception]", errors.ToString());

    // A base pack in gm.getpack_map's layout: the objects given as (MasterArray index, level,
    // corner x, y), the rest unplaced; addtion as addtion_Info.GetDB; the clan castle's troops.
    protected static byte[] Pack(int addtion, dbar_subjects[] castle, params (int index, int lev, int x, int y)[] objs)
    {
        int n = gmdata.allobjectNumber;
        byte[] pack = new byte[n * 4 + 5 + castle.Length * 4];
        for (int a = 0; a < n; a++) pack[a * 4] = 1;
        foreach (var o in objs)
        {
            pack[o.index * 4] = (byte)o.lev;
            pack[o.index * 4 + 1] = (byte)o.x;
            pack[o.index * 4 + 2] = (byte)o.y;
            pack[o.index * 4 + 3] = 1;
        }
        BitConverter.GetBytes(addtion).CopyTo(pack, n * 4);
        pack[n * 4 + 4] = (byte)castle.Length;
        for (int i = 0; i < castle.Length; i++) BitConverter.GetBytes(castle[i].GETDB()).CopyTo(pack, n * 4 + 5 + i * 4);
        return pack;
    }

    // Lays a pack in war base 1 through the game's own load path.
    protected static void LoadBase(byte[] pack)
    {
        GD.maps[0] = new Info_update[gmdata.allobjectNumber];
        GD.maps_addtion[0] = new addtion_Info();
        G.setpack_map(0, pack);
    }
}
