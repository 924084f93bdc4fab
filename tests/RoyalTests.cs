/*
 * Exercises the royal match mode in four ways. One test starts two separate game processes and
 * steers them with text commands on standard input, and another taps the in-process Host while the
 * match server is missing, started and then stopped. A third speaks the server's framed byte
 * protocol over raw sockets, and a fourth takes unit ids from connect_server on two threads at
 * once. Each server test starts RoyalServer inside try and, in finally, stops it and points
 * RoyalServer.Log back to Console.Out, so a failed assertion leaves no server running for the next
 * test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Player;
using Xunit;

// The royal match: two copies of the game (two host processes) against the match server
// stand-in, started in-process on port 19090 (the game's connect.kPort).
public class RoyalTests : GameTest
{
    [Fact]
    public void TwoPlayersArePairedPlayAMatchToItsEndAndSeeTheOtherLeave()
    {
        StringWriter log = new StringWriter();
        // Synchronized serializes writes to the StringWriter, so log.ToString() can be read for
        // the pairing and result checks while the games are running.
        RoyalServer.Log = TextWriter.Synchronized(log);
        RoyalServer.Start();
        try
        {
            using (Game a = new Game())
            using (Game b = new Game())
            {
                a.Send("tap royal");
                b.Send("tap royal");
                // \d takes a single digit, and a false result after the default 20 s puts
                // everything the game printed into the failure message.
                Assert.True(a.WaitFor(@"usercount: \d users"), a.Output);
                Assert.True(b.WaitFor(@"usercount: \d users"), b.Output);
                a.Send("tap name", "type Alice", "tap find");
                // The one-second wait puts Alice's find ahead of Bob's, and the log check below
                // expects Alice as room master.
                b.Send("tap name", "type Bob", "wait 1", "tap find");
                Assert.True(a.WaitFor("p2name: Bob"), a.Output);
                Assert.True(b.WaitFor("p2name: Alice"), b.Output);
                Assert.Contains("Alice and Bob play, Alice is the room master", log.ToString());

                // Alice, the room master, puts down eight barbarians; then Bob one (his touch on
                // Alice's half is refused), which the master makes for him.
                a.Send("touch 450 280", "touch 470 280", "touch 490 280", "touch 630 280",
                    "touch 650 280", "touch 790 280", "touch 810 280", "touch 830 280");
                // The literal [units] must precede the groups and a newline must follow them, so
                // this matches a line with exactly eight units.
                Assert.True(a.WaitFor(@"\[units\]( \d+ \([^)]*\)){8}\n"), a.Output);
                b.Send("touch 640 500", "touch 640 250");
                Assert.True(a.WaitFor(@"\[units\]( \d+ \([^)]*\)){9}\n"), a.Output);
                Assert.True(b.WaitFor(@"\[units\]( \d+ \([^)]*\)){9}\n"), b.Output);
                // A second wait on Alice refreshes her Last after Bob's, so the two Units()
                // snapshots below are taken close together.
                Assert.True(a.WaitFor(@"\[units\]( \d+ \([^)]*\)){9}\n"), a.Output);
                Dictionary<int, float[]> onA = a.Units(), onB = b.Units();
                // The same units with the same ids on both screens, each seen from its own side:
                // the other's positions are mirrored (44 - x, 44 - z), up to the walk between the
                // two shows.
                Assert.Equal(Enumerable.Range(7, 9), onA.Keys.OrderBy(k => k));
                Assert.Equal(Enumerable.Range(7, 9), onB.Keys.OrderBy(k => k));
                foreach (int id in onA.Keys)
                {
                    // A mirrored pair sums to 44, and the walk between the two shows is allowed
                    // ±6: x = 10 on Alice's screen and 35 on Bob's gives 45, which passes.
                    Assert.InRange(onA[id][0] + onB[id][0], 38f, 50f);
                    Assert.InRange(onA[id][1] + onB[id][1], 38f, 50f);
                }
                // Bob's barbarian (the last) stands on his half of his screen.
                Assert.True(onB[15][1] < 22f && onA[15][1] > 22f);

                // The whole match must finish in 90 s rather than the default 20 s.
                Assert.True(a.WaitFor("result: WIN", 90), a.Output);
                Assert.True(b.WaitFor("result: LOST"), b.Output);
                // Last holds only the output of the final round, so the score and the result must
                // appear in that same show; (.|\n)* lets the match cross lines.
                Assert.Matches(@"score: 3 : [0-2]\n(.|\n)*result: WIN", a.Last);
                Assert.Matches(@"score: [0-2] : 3\n(.|\n)*result: LOST", b.Last);
                Assert.Contains("Alice and Bob ended, Alice won", log.ToString());

                // A second match, which Bob leaves.
                a.Send("tap ok", "tap find");
                // As in the first match, Bob's find goes out a second after Alice's.
                b.Send("tap ok", "wait 1", "tap find");
                Assert.True(b.WaitFor("p2name: Alice"), b.Output);
                b.Send("tap leave");
                Assert.True(a.WaitFor("Bob went out of the game"), a.Output);
                Assert.True(a.WaitFor(@"\[buttons\] name find exit"), a.Output);
                b.Send("tap exit");
                Assert.True(b.WaitFor(@"\[buttons\] coc royal"), b.Output);
                // Quit takes each game out of the running list before it ends, so later waits send
                // nothing to a closed process.
                a.Quit();
                b.Quit();
                // Any [exception] line in either game's output fails the test.
                Assert.DoesNotContain("[exception]", a.Output + b.Output);
            }
        }
        finally
        {
            RoyalServer.Stop();
            RoyalServer.Log = Console.Out;
        }
    }

    [Fact]
    public void TheReconnectPanelShowsWhenTheServerIsMissingOrGoneAndReconnectTriesAgain()
    {
        // No server is running yet, so tapping royal must end in a failed connection.
        Host.Boot(new string[0]);
        Assert.True(Host.Tap("royal"));
        Assert.True(Until(() => Host.Messages.Contains("Failed to connect to server")), output + Host.Show());
        Assert.Equal(new[] { "reconnect", "quit" }, Host.VisibleButtons());
        RoyalServer.Log = null;
        RoyalServer.Start();
        try
        {
            Host.Tap("reconnect");
            // Only this in-process game is connected, hence one user.
            Assert.True(Until(() => Host.Show().Contains("usercount: 1 users")), output + Host.Show());
            Assert.Equal(new[] { "name", "find", "exit" }, Host.VisibleButtons());
        }
        finally
        {
            RoyalServer.Stop();
            RoyalServer.Log = Console.Out;
        }
        // Once the server stops, the game shows a different message but the same reconnect and
        // quit buttons as after a failed connect.
        Assert.True(Until(() => Host.Messages.Contains("Server Too Busy")), output + Host.Show());
        Assert.Equal(new[] { "reconnect", "quit" }, Host.VisibleButtons());
        Host.Tap("quit");
        Assert.Equal(DISPLAYMODE.READY, Host.GM.displayMode);
        Assert.Equal(new[] { "coc", "royal" }, Host.VisibleButtons());
        NoExceptions();
    }

    [Fact]
    public void TheServerPairsRelaysOnlyInARoomJudgesBothSidesAndTellsWhoLeft()
    {
        RoyalServer.Log = null;
        RoyalServer.Start();
        try
        {
            using (Client a = new Client("Alice"))
            {
                // The third byte follows the number of connected clients: 1 with Alice alone, 2
                // once Bob joins.
                Assert.Equal(new byte[] { 0, 0, 1, 0 }, a.Next());
                using Client b = new Client("Bob");
                Assert.Equal(new byte[] { 0, 0, 2, 0 }, b.Next());
                // Each one's packets are handled in order: the user count answers after its LOBBY.
                a.Send(10, 22);
                a.Send(10, 25);
                Assert.Equal(new byte[] { 0, 1, 2, 0 }, a.Next());
                b.Send(10, 22);
                // [4] name length, the other's name, then 1 for the room master.
                Assert.Equal(Concat(new byte[] { 1, 0, 3 }, "Bob", new byte[] { 1 }), a.Next());
                Assert.Equal(Concat(new byte[] { 1, 0, 5 }, "Alice", new byte[] { 0 }), b.Next());
                // Only the room master gets this packet after the pairing.
                Assert.Equal(new byte[] { 20, 20 }, a.Next());
                // Inside a room, packets are passed to the other player byte for byte, in both
                // directions.
                a.Send(30, 2, 7, 0, 1, 5, 9);
                Assert.Equal(new byte[] { 30, 2, 7, 0, 1, 5, 9 }, b.Next());
                b.Send(20, 2, 7, 0);
                Assert.Equal(new byte[] { 20, 2, 7, 0 }, a.Next());
                // Alice reports the end; each side gets 2, 1 and then a byte that differs per
                // player, 1 for Alice and 2 for Bob.
                a.Send(10, 24, 1);
                Assert.Equal(new byte[] { 2, 1, 1 }, a.Next());
                Assert.Equal(new byte[] { 2, 1, 2 }, b.Next());
                // The room is over: nothing is relayed any more.
                a.Send(30, 4, 7, 0);
                a.Send(10, 25);
                Assert.Equal(new byte[] { 0, 1, 2, 0 }, a.Next());
                // Bob's next packet is the answer to his own count request, not the packet Alice
                // sent at 148, which shows that nothing was relayed.
                b.Send(10, 25);
                Assert.Equal(new byte[] { 0, 1, 2, 0 }, b.Next());
                b.Send(10, 22);
                b.Send(10, 25);
                // Bob asked alone, so no pairing packet comes before the count.
                Assert.Equal(new byte[] { 0, 1, 2, 0 }, b.Next());
                // This time Bob asked first, so Bob is sent Alice's name with 1 and becomes the
                // room master.
                a.Send(10, 22);
                Assert.Equal(Concat(new byte[] { 1, 0, 5 }, "Alice", new byte[] { 1 }), b.Next());
                Assert.Equal(Concat(new byte[] { 1, 0, 3 }, "Bob", new byte[] { 0 }), a.Next());
                Assert.Equal(new byte[] { 20, 20 }, b.Next());
                a.Dispose();
                // Closing Alice's socket is enough for the server to tell Bob.
                Assert.Equal(new byte[] { 2, 0 }, b.Next());
            }
        }
        finally
        {
            RoyalServer.Stop();
            RoyalServer.Log = Console.Out;
        }
    }

    [Fact]
    public void UnitIdsTakenFromTwoThreadsAtOnceAreAllDifferent()
    {
        // The room master's ids (connect_server.getuid), taken by two threads at the same time.
        connect_server server = new UnityEngine.GameObject("master_server").AddComponent<connect_server>();
        for (int round = 0; round < 10; round++)
        {
            // Reinitialized each round, so each round's 30000 ids are checked on their own.
            server.init_master_servesr();
            List<short>[] ids = { new List<short>(), new List<short>() };
            Barrier together = new Barrier(2);
            Thread[] threads = ids.Select(l => new Thread(() =>
            {
                // The barrier releases both threads together so their calls overlap.
                together.SignalAndWait();
                for (int i = 0; i < 15000; i++) { l.Add(server.getuid()); Thread.SpinWait(20); }
            })).ToArray();
            foreach (Thread t in threads) t.Start();
            foreach (Thread t in threads) t.Join();
            // 2 × 15000 ids with no duplicate gives 30000 distinct values, which still fits in a
            // short.
            Assert.Equal(30000, ids[0].Concat(ids[1]).Distinct().Count());
        }
    }

    // Runs the in-process game, half a second at a time, until done (at most 5 s).
    static bool Until(Func<bool> done)
    {
        // Done is checked before each of at most 10 half-second waits and once more after them, 5
        // s in all.
        for (int i = 0; i < 10 && !done(); i++) Host.Wait(0.5f);
        return done();
    }

    static byte[] Concat(byte[] a, string s, byte[] b) => a.Concat(Encoding.UTF8.GetBytes(s)).Concat(b).ToArray();

    // A raw client of the match server: packets as connect.cs frames them.
    sealed class Client : IDisposable
    {
        readonly Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        public Client(string name)
        {
            // The 5 s receive timeout makes a missing packet throw a SocketException instead of
            // blocking forever.
            s.Connect(IPAddress.Loopback, 19090);
            s.ReceiveTimeout = 5000;
            byte[] n = Encoding.UTF8.GetBytes(name);
            // The first packet carries 10, 0, the name's byte length, the UTF-8 name and then 3.
            Send(new byte[] { 10, 0, (byte)n.Length }.Concat(n).Concat(new byte[] { 3 }).ToArray());
        }

        public void Send(params byte[] body)
        {
            // The length counts its own two bytes and the trailer, little-endian: Send(10, 25)
            // writes 5, 0, 10, 25, 255.
            byte[] p = new byte[body.Length + 3];
            p[0] = (byte)p.Length;
            p[1] = (byte)(p.Length >> 8);
            Array.Copy(body, 0, p, 2, body.Length);
            p[p.Length - 1] = 255;
            s.Send(p);
        }

        // The next packet without its length and trailer.
        public byte[] Next()
        {
            byte[] len = Read(2);
            // The length includes the two bytes already read; for 5, 0 the remaining three bytes
            // are 10, 25, 255.
            byte[] rest = Read(len[0] + (len[1] << 8) - 2);
            // The last byte, the trailer, is dropped.
            return rest.Take(rest.Length - 1).ToArray();
        }

        byte[] Read(int n)
        {
            byte[] b = new byte[n];
            for (int got = 0; got < n;)
            {
                // Receive may return fewer bytes than asked, so the loop continues until n bytes
                // are in; 0 means the peer closed.
                int r = s.Receive(b, got, n - got, SocketFlags.None);
                if (r <= 0) throw new EndOfStreamException();
                got += r;
            }
            return b;
        }

        public void Dispose() => s.Close();
    }

    // A host process (dotnet player.dll) fed through its standard input. A host runs the game only
    // while a command runs, so waiting on one game lets the others run too.
    sealed class Game : IDisposable
    {
        /// <summary>
        /// Shared by all games, so that WaitFor on one can keep the others running.
        /// </summary>
        static readonly List<Game> running = new List<Game>();
        readonly Process p;
        readonly StringBuilder output = new StringBuilder();

        public Game()
        {
            // player.dll is looked for next to the assembly that holds Host.
            string player = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "player.dll");
            p = Process.Start(new ProcessStartInfo("dotnet", "\"" + player + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            });
            // Both handlers append to the same buffer under a lock because the process raises
            // these events on other threads.
            p.OutputDataReceived += (o, e) => { lock (output) output.Append(e.Data).Append('\n'); };
            p.ErrorDataReceived += (o, e) => { lock (output) output.Append(e.Data).Append('\n'); };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            running.Add(this);
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        /// <summary>What the last show printed.</summary>
        public string Last { get; private set; } = "";

        public void Send(params string[] lines)
        {
            foreach (string line in lines) p.StandardInput.WriteLine(line);
            p.StandardInput.Flush();
        }

        // Lets the game run and shows the screen, every half second, until what it prints matches.
        public bool WaitFor(string pattern, float seconds = 20f)
        {
            Stopwatch w = Stopwatch.StartNew();
            while (w.Elapsed.TotalSeconds < seconds)
            {
                // Marks where this round's output starts, so that Last holds only the lines
                // printed from here on.
                int from = Output.Length;
                foreach (Game g in running) if (g != this) g.Send("wait 0.3");
                Send("wait 0.3", "show");
                // The half-second sleep gives the output time to arrive; elapsed time is checked
                // only between rounds, so a wait can run a little past its limit.
                Thread.Sleep(500);
                Last = Output.Substring(from);
                if (Regex.IsMatch(Last, pattern)) return true;
            }
            return false;
        }

        // The units of the last show: id -> (x, z).
        public Dictionary<int, float[]> Units()
        {
            Dictionary<int, float[]> units = new Dictionary<int, float[]>();
            // Last throws InvalidOperationException if the show printed no [units] line.
            string line = Last.Split('\n').Last(l => l.StartsWith("[units]"));
            // The invariant culture reads '.' as the decimal point whatever the machine's locale
            // is.
            foreach (Match m in Regex.Matches(line, @"(\d+) \((-?[\d.]+), (-?[\d.]+)\)"))
                units[int.Parse(m.Groups[1].Value)] = new[]
                {
                    float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture),
                    float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture),
                };
            return units;
        }

        public void Quit()
        {
            running.Remove(this);
            Send("quit");
            // The game has 20 s to exit after quit; otherwise the assertion fails.
            Assert.True(p.WaitForExit(20000), "the game did not end");
        }

        public void Dispose()
        {
            running.Remove(this);
            // Kill is used only when the process is still running, for instance after a failed
            // assertion skipped Quit.
            if (!p.HasExited) p.Kill();
            p.Dispose();
        }
    }
}
