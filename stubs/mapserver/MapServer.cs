// The stand-in for the game's map server (s_data.host1): players share their bases, download
// them to challenge, and post their best result with a replay clip, through the requests that the
// client code sends and reads (mission.cs, confirm_challenge.cs, WWWHelper.cs).
//   dotnet run --project stubs/mapserver -- [--port 8480] [--data DIR]
using System;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class MapServer
{
    /// <summary>The game's s_data.key, sent with every list, upload and result request.</summary>
    public const string Key = "update3";
    /// <summary>Shortest map pack: 422 objects of 4 bytes, a 4-byte info value, a count byte.</summary>
    public const int MinMapPack = 422 * 4 + 5;
    /// <summary>Shortest condition pack: troops (2 bytes), spells, castle level, unit count.</summary>
    public const int MinConditionPack = 5;

    public static int Main(string[] args)
    {
        int port = 8480;
        string data = "mapserver-data";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length
                && int.TryParse(args[i + 1], out port) && port >= 0 && port <= 65535) i++;
            else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else
            {
                Console.Error.WriteLine("usage: mapserver [--port 8480] [--data DIR]");
                return 2;
            }
        }
        WebApplication app = Start("http://127.0.0.1:" + port, data);
        Console.WriteLine("map server stand-in on " + string.Join(" ", app.Urls)
            + ", data in " + Path.GetFullPath(data) + " (Ctrl+C stops)");
        app.WaitForShutdown();
        return 0;
    }

    /// <summary>Starts the server on <paramref name="url"/> (e.g. http://127.0.0.1:0) and returns it running.</summary>
    public static WebApplication Start(string url, string dataDir)
    {
        MapStore store = new MapStore(dataDir);
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
        {
            Args = Array.Empty<string>(),
            ContentRootPath = store.DataDir,
        });
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        WebApplication app = builder.Build();

        // GET /ncoc_maplist.php?&nameindex=N&key=K: up to 10 rows from N downwards, newest first.
        app.MapGet("/ncoc_maplist.php", async (HttpRequest req) =>
        {
            if (!await KeyOk(req)) return Forbidden();
            int from = -1;
            string n = req.Query["nameindex"];
            if (!string.IsNullOrEmpty(n) && !int.TryParse(n, NumberStyles.Integer, CultureInfo.InvariantCulture, out from))
                return Results.Text("Bad nameindex\n", statusCode: 400);
            return Results.Text(JsonSerializer.Serialize(store.Page(from)), "application/json");
        });

        // POST /ncoc_upload.php (key, title, map, condition): shares a base under the next number.
        app.MapPost("/ncoc_upload.php", async (HttpRequest req) =>
        {
            IFormCollection form = await ReadForm(req);
            if (!await KeyOk(req, form)) return Forbidden();
            byte[] map = await Bytes(form, "map");
            byte[] cond = await Bytes(form, "condition");
            if (map == null || map.Length == 0) return Results.Text("No map\n", statusCode: 400);
            if (cond == null || cond.Length == 0) return Results.Text("No condition\n", statusCode: 400);
            if (map.Length < MinMapPack || map.Length < MinMapPack + 4 * map[MinMapPack - 1])
                return Results.Text("Map pack too short\n", statusCode: 400);
            if (cond.Length < MinConditionPack) return Results.Text("Condition pack too short\n", statusCode: 400);
            int n = store.Add(form["title"].ToString(), map, cond);
            return Results.Text("Uploaded No." + n + "\n");
        });

        // POST /ncoc_result.php (key, fileUpload, action, cname, percent, nameindex): a new best.
        app.MapPost("/ncoc_result.php", async (HttpRequest req) =>
        {
            IFormCollection form = await ReadForm(req);
            if (!await KeyOk(req, form)) return Forbidden();
            if (!int.TryParse(form["nameindex"].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n))
                return Results.Text("Bad nameindex\n", statusCode: 400);
            if (!int.TryParse(form["percent"].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int percent)
                || percent < 1 || percent > 100)
                return Results.Text("Bad percent\n", statusCode: 400);
            string cname = form["cname"].ToString();
            byte[] clip = await Bytes(form, "fileUpload");
            switch (store.PostResult(n, cname, percent, clip))
            {
                case ResultOutcome.UnknownMap: return Results.Text("No map No." + n + "\n", statusCode: 404);
                case ResultOutcome.NotBest: return Results.Text("Not best\n");
                default: return Results.Text("Saved: " + MapStore.Cut(cname, MapStore.NameMax) + " " + percent + "%\n");
            }
        });

        // GET /maps/{hall}/{n} and /maps/{hall}/{n}CD: the stored packs, open like static files
        // (the client sends no key with these).
        app.MapGet("/maps/{hall}/{name}", (string hall, string name) =>
        {
            if (!Regex.IsMatch(hall, "^[0-9]{1,3}$") || !Regex.IsMatch(name, "^[0-9]{1,9}(CD)?$")) return NotFound();
            return Stored(store.Read(Path.Combine("maps", hall, name)));
        });

        // GET /clips/{n}.clip: the stored replay clip.
        app.MapGet("/clips/{name}", (string name) =>
        {
            if (!Regex.IsMatch(name, "^[0-9]{1,9}\\.clip$")) return NotFound();
            return Stored(store.Read(Path.Combine("clips", name)));
        });

        // Anything else, including a known path with another method, is 404.
        app.Use(async (HttpContext ctx, Func<Task> next) =>
        {
            await next();
            if (ctx.Response.StatusCode == 405 && !ctx.Response.HasStarted)
            {
                ctx.Response.StatusCode = 404;
                await ctx.Response.WriteAsync("Not found\n");
            }
        });
        app.MapFallback("{*path}", () => NotFound());

        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    static IResult Forbidden() => Results.Text("Wrong key\n", statusCode: 403);

    static IResult NotFound() => Results.Text("Not found\n", statusCode: 404);

    static IResult Stored(byte[] bytes) =>
        bytes == null ? NotFound() : Results.Bytes(bytes, "application/octet-stream");

    static async Task<IFormCollection> ReadForm(HttpRequest req)
    {
        if (!req.HasFormContentType) return FormCollection.Empty;
        try { return await req.ReadFormAsync(); }
        catch (InvalidDataException) { return FormCollection.Empty; }
        catch (IOException) { return FormCollection.Empty; }
    }

    static async Task<bool> KeyOk(HttpRequest req, IFormCollection form = null)
    {
        if (req.Query["key"] == Key) return true;
        form ??= await ReadForm(req);
        return form["key"] == Key;
    }

    /// <summary>A binary field's bytes (a file part, as WWWForm.AddBinaryData sends it), or null.</summary>
    static async Task<byte[]> Bytes(IFormCollection form, string name)
    {
        IFormFile file = form.Files.GetFile(name);
        if (file == null) return null;
        using MemoryStream ms = new MemoryStream();
        await file.CopyToAsync(ms);
        return ms.ToArray();
    }
}
