// The stand-in for the game's match server (s_data.host1ip, port 19090), the server of the royal
// mode: it answers a login, pairs two players who ask for a match, relays their GAME and SYN
// packets to each other, judges the match when the room master reports its end and tells a player
// when the other leaves, in the packets that the client (connect.cs) sends and expects.
//   dotnet run --project stubs/royalserver -- [--port 19090]
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class RoyalServer
{
    // Packet byte 2 (src/byte_main_type.cs) and byte 3 of the requests (src/byte_type.cs).
    const byte BEGIN = 5, REQ = 10, GAME = 20, SYN = 30;
    const byte LOGIN = 0, INFO = 21, LOBBY = 22, ROOM = 23, GAMEOVER = 24, USER_COUNT = 25, SYNC2 = 20;

    static readonly object locker = new object();
    static readonly List<Player> players = new List<Player>();
    static TcpListener listener;
    static Player waiting;

    /// <summary>Where the server tells what happens (set to null for silence).</summary>
    public static System.IO.TextWriter Log = Console.Out;

    sealed class Player
    {
        public Socket socket;
        public string name = "User";
        public bool logged;
        public Player other;
        public readonly object sendLock = new object();
    }

    public static int Main(string[] args)
    {
        int port = 19090;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length
                && int.TryParse(args[i + 1], out port) && port > 0 && port <= 65535) i++;
            else
            {
                Console.Error.WriteLine("usage: royalserver [--port 19090]");
                return 2;
            }
        }
        Start(port);
        Console.WriteLine("match server stand-in on 127.0.0.1:" + port + " (Ctrl+C stops)");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    /// <summary>Starts listening on 127.0.0.1:port; the players are served on threads of their own.</summary>
    public static void Start(int port = 19090)
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, port);
        l.Start();
        listener = l;
        new Thread(() => Accept(l)) { IsBackground = true }.Start();
    }

    /// <summary>Stops listening and drops every player.</summary>
    public static void Stop()
    {
        lock (locker)
        {
            if (listener != null) listener.Stop();
            listener = null;
            foreach (Player p in players)
            {
                // Shut down first, so each player reads the end of the stream (not a reset).
                try { p.socket.Shutdown(SocketShutdown.Both); }
                catch (SocketException) { }
                p.socket.Close();
            }
            players.Clear();
            waiting = null;
        }
    }

    static void Accept(TcpListener l)
    {
        while (true)
        {
            Socket s;
            try { s = l.AcceptSocket(); }
            catch (Exception) { return; }
            Player p = new Player { socket = s };
            lock (locker) players.Add(p);
            new Thread(() => Read(p)) { IsBackground = true }.Start();
        }
    }

    // Splits the stream into packets: [length lo, hi][main][sub][payload...], length counting all.
    static void Read(Player p)
    {
        byte[] buf = new byte[4096];
        int have = 0;
        try
        {
            while (true)
            {
                int n = p.socket.Receive(buf, have, buf.Length - have, SocketFlags.None);
                if (n <= 0) break;
                have += n;
                while (have >= 4)
                {
                    int len = buf[0] | (buf[1] << 8);
                    if (len < 4 || len > 2048) throw new InvalidOperationException("bad packet length " + len);
                    if (have < len) break;
                    byte[] packet = new byte[len];
                    Array.Copy(buf, packet, len);
                    Array.Copy(buf, len, buf, 0, have - len);
                    have -= len;
                    lock (locker) Handle(p, packet);
                }
            }
        }
        catch (Exception) { }
        lock (locker)
        {
            if (!players.Remove(p)) return;
            Say(p.name + " left");
            Leave(p);
        }
        p.socket.Close();
    }

    static void Handle(Player p, byte[] packet)
    {
        byte main = packet[2], sub = packet[3];
        if (main == GAME || main == SYN)
        {
            if (p.other != null) Send(p.other, packet);
            return;
        }
        if (main == 0 && sub == BEGIN)
        {
            Leave(p);
            return;
        }
        if (main != REQ) return;
        switch (sub)
        {
            case LOGIN:
            case INFO:
                p.name = Encoding.UTF8.GetString(packet, 5, packet[4]);
                if (sub == LOGIN)
                {
                    p.logged = true;
                    Say(p.name + " logged in");
                    Send(p, 0, 0, Short(UserCount()));
                }
                break;
            case USER_COUNT:
                Send(p, 0, 1, Short(UserCount()));
                break;
            case LOBBY:
                if (p.other != null || waiting == p) break;
                if (waiting == null)
                {
                    waiting = p;
                    break;
                }
                // The one who waited is the room master: it runs the match, the other mirrors it.
                Player master = waiting;
                waiting = null;
                master.other = p;
                p.other = master;
                Send(master, 1, 0, Found(p.name, 1));
                Send(p, 1, 0, Found(master.name, 0));
                Send(master, GAME, SYNC2);
                Say(master.name + " and " + p.name + " play, " + master.name + " is the room master");
                break;
            case ROOM:
                Leave(p);
                break;
            case GAMEOVER:
                if (p.other == null) break;
                // [4] is the sender's result: 0 draw, 1 win, 2 lost; the other gets the reverse.
                byte state = packet[4];
                byte reverse = state == 1 ? (byte)2 : state == 2 ? (byte)1 : (byte)0;
                Send(p, 2, 1, new[] { state });
                Send(p.other, 2, 1, new[] { reverse });
                Say(p.name + " and " + p.other.name + " ended, " + p.name + (state == 0 ? " drew" : state == 1 ? " won" : " lost"));
                p.other.other = null;
                p.other = null;
                break;
        }
    }

    // Out of the lobby or the room; the other player of the room is told (2/0).
    static void Leave(Player p)
    {
        if (waiting == p) waiting = null;
        if (p.other == null) return;
        Send(p.other, 2, 0);
        p.other.other = null;
        p.other = null;
    }

    static int UserCount()
    {
        int n = 0;
        foreach (Player p in players) if (p.logged) n++;
        return n;
    }

    static byte[] Short(int v) => new[] { (byte)v, (byte)(v >> 8) };

    // 1/0 payload: [n][the other's name, n bytes][1 when the receiver is the room master].
    static byte[] Found(string otherName, byte master)
    {
        byte[] name = Encoding.UTF8.GetBytes(otherName);
        byte[] b = new byte[name.Length + 2];
        b[0] = (byte)name.Length;
        Array.Copy(name, 0, b, 1, name.Length);
        b[b.Length - 1] = master;
        return b;
    }

    static void Send(Player p, byte main, byte sub, byte[] payload = null)
    {
        int n = payload == null ? 0 : payload.Length;
        byte[] packet = new byte[5 + n];
        packet[0] = (byte)packet.Length;
        packet[1] = (byte)(packet.Length >> 8);
        packet[2] = main;
        packet[3] = sub;
        if (n > 0) Array.Copy(payload, 0, packet, 4, n);
        packet[packet.Length - 1] = 255;
        Send(p, packet);
    }

    static void Send(Player p, byte[] packet)
    {
        try
        {
            lock (p.sendLock) p.socket.Send(packet);
        }
        catch (Exception) { }
    }

    static void Say(string text)
    {
        System.IO.TextWriter log = Log;
        if (log != null) log.WriteLine("[royalserver] " + text);
    }
}
