// The stand-in for the game's map server: its store. The list of shared maps is kept in
// {data}/index.json (rewritten on each change); the packs in {data}/maps/{hall}/{n} and
// {data}/maps/{hall}/{n}CD, the replay clips in {data}/clips/{n}.clip. One lock guards it all.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

/// <summary>One shared map, as the map list shows it.</summary>
public sealed class MapRow
{
    public int NameIndex { get; set; }
    public string Title { get; set; } = "";
    public int Hall { get; set; }
    /// <summary>Best percent posted so far, null while nobody has posted a result.</summary>
    public int? Best { get; set; }
    public string Challenger { get; set; } = "-";
    /// <summary>1 when a replay clip of the best result is stored, else 0.</summary>
    public int Replay { get; set; }
}

public enum ResultOutcome { Saved, NotBest, UnknownMap }

public sealed class MapStore
{
    public const int TitleMax = 17;
    public const int NameMax = 8;
    public const int PageRows = 10;

    static readonly JsonSerializerOptions IndexJson = new JsonSerializerOptions { WriteIndented = true };

    readonly object gate = new object();
    readonly string dir;
    readonly string indexPath;
    readonly List<MapRow> rows;

    public MapStore(string dataDir)
    {
        dir = Path.GetFullPath(dataDir);
        Directory.CreateDirectory(dir);
        indexPath = Path.Combine(dir, "index.json");
        rows = File.Exists(indexPath)
            ? JsonSerializer.Deserialize<List<MapRow>>(File.ReadAllText(indexPath)) ?? new List<MapRow>()
            : new List<MapRow>();
    }

    public string DataDir => dir;

    /// <summary>
    /// Rows [nameindex, title, hall, best, challenger, replay], newest first, at most 10, from
    /// nameindex <paramref name="from"/> downwards (-1: from the newest).
    /// </summary>
    public List<object[]> Page(int from)
    {
        lock (gate)
        {
            if (from < -1) return new List<object[]>();
            return rows.Where(r => from == -1 || r.NameIndex <= from)
                .OrderByDescending(r => r.NameIndex)
                .Take(PageRows)
                .Select(r => new object[] { r.NameIndex, r.Title, r.Hall, r.Best, r.Challenger, r.Replay })
                .ToList();
        }
    }

    /// <summary>Stores a shared map under the next nameindex and returns that number.</summary>
    public int Add(string title, byte[] map, byte[] condition)
    {
        int hall = map[0]; // the town hall is object 0, its level the pack's first byte
        lock (gate)
        {
            int n = rows.Count == 0 ? 1 : rows.Max(r => r.NameIndex) + 1;
            string hallDir = Path.Combine(dir, "maps", hall.ToString());
            Directory.CreateDirectory(hallDir);
            File.WriteAllBytes(Path.Combine(hallDir, n.ToString()), map);
            File.WriteAllBytes(Path.Combine(hallDir, n + "CD"), condition);
            rows.Add(new MapRow { NameIndex = n, Title = Cut(title, TitleMax), Hall = hall });
            Save();
            return n;
        }
    }

    /// <summary>
    /// Posts a challenge result: kept only when it beats the stored best. The clip (if any bytes
    /// came) replaces the stored one; without bytes the old clip is dropped and replay is 0.
    /// </summary>
    public ResultOutcome PostResult(int n, string cname, int percent, byte[] clip)
    {
        lock (gate)
        {
            MapRow row = rows.FirstOrDefault(r => r.NameIndex == n);
            if (row == null) return ResultOutcome.UnknownMap;
            if (row.Best.HasValue && percent <= row.Best.Value) return ResultOutcome.NotBest;
            string clipDir = Path.Combine(dir, "clips");
            Directory.CreateDirectory(clipDir);
            string clipPath = Path.Combine(clipDir, n + ".clip");
            if (clip != null && clip.Length > 0) File.WriteAllBytes(clipPath, clip);
            else File.Delete(clipPath);
            row.Best = percent;
            row.Challenger = Cut(cname, NameMax);
            row.Replay = clip != null && clip.Length > 0 ? 1 : 0;
            Save();
            return ResultOutcome.Saved;
        }
    }

    /// <summary>The bytes of a stored file (a path relative to the data dir), or null.</summary>
    public byte[] Read(string relative)
    {
        lock (gate)
        {
            string path = Path.Combine(dir, relative);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }

    void Save()
    {
        string tmp = indexPath + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(rows, IndexJson));
        File.Move(tmp, indexPath, true);
    }

    public static string Cut(string s, int max)
    {
        s ??= "";
        if (s.Length <= max) return s;
        s = s.Substring(0, max);
        return char.IsHighSurrogate(s[max - 1]) ? s.Substring(0, max - 1) : s;
    }
}
