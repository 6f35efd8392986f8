// Stand-in, not the real thing: one small program in place of the three outside services the app
// talks to. On http://localhost:35647 the phone app shell's local service (HandShake, ShowAD, Cache,
// File, OpenURL, Share); on http://localhost:35648 the JSON map store (/mapstore/, the sample store
// in stubs/mapstore) and the management server (POST /auth, /uploaddm, /deletedm). Every reply is
// computed from its request; uploads and files go to a working copy in a temporary folder.
using System.Collections.Concurrent;
using System.Text.Json;

namespace Tormeria.Maps.Stubs;

public static class StubHost
{
    /// <summary>The working copy of the store and the shell's files.</summary>
    public static string WorkDir { get; private set; } = "";
    /// <summary>What the shell was asked to do (cache clears, links opened, texts shared).</summary>
    public static ConcurrentQueue<string> Events { get; } = new();

    static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);
    static readonly JsonSerializerOptions Plain = new() { WriteIndented = true };
    static readonly object StoreLock = new();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(builder.Configuration["Urls"] ?? "http://localhost:35647;http://localhost:35648");
        builder.Services.AddCors();
        var app = builder.Build();
        app.UseCors(p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod());
        var password = app.Configuration["AdminPassword"] ?? "sithiyam-admin";

        WorkDir = Directory.CreateTempSubdirectory("sithiyam-stubs-").FullName;
        var store = Path.Combine(WorkDir, "mapstore");
        var files = Directory.CreateDirectory(Path.Combine(WorkDir, "files")).FullName;
        Directory.CreateDirectory(store);
        foreach (var f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "mapstore")))
            File.Copy(f, Path.Combine(store, Path.GetFileName(f)));

        void Log(string e) { Events.Enqueue(e); Console.WriteLine("shell: " + e); }

        // The app shell's local service.
        app.MapGet("/HandShake", (string? val) => int.TryParse(val, out var n) ? (n * 156).ToString() : "$NF");
        app.MapGet("/ShowAD", (string? type) => type switch { "Reward" => "2", "Interstitial" => "1", _ => "-1" });
        app.MapGet("/Cache", (string? action) =>
        {
            if (action is not ("clear" or "clear-reload")) return "0";
            Log("cache " + action);
            return "1";
        });
        app.MapGet("/File", (string? action, string? file) =>
        {
            var path = Path.Combine(files, Path.GetFileName(file ?? ""));
            return action == "get" && File.Exists(path) ? File.ReadAllText(path) : "$NF";
        });
        app.MapPost("/File", async (string? action, string? file, HttpRequest req) =>
        {
            if (action != "set" || string.IsNullOrEmpty(file)) return "$ER";
            using var reader = new StreamReader(req.Body);
            await File.WriteAllTextAsync(Path.Combine(files, Path.GetFileName(file)), await reader.ReadToEndAsync());
            return "$OK";
        });
        app.MapGet("/OpenURL", (string? link) =>
        {
            if (string.IsNullOrEmpty(link)) return "$NF";
            Log("open " + link);
            return "$OK";
        });
        app.MapPost("/Share", async (HttpRequest req) =>
        {
            using var reader = new StreamReader(req.Body);
            var text = await reader.ReadToEndAsync();
            if (string.IsNullOrEmpty(text)) return "$ER";
            Log("share " + text);
            return "$OK";
        });

        // The map store: its files whatever ?v= is asked.
        app.MapGet("/mapstore/{**file}", (string file) =>
        {
            var path = Path.GetFullPath(Path.Combine(store, file));
            return path.StartsWith(store) && File.Exists(path) ? Results.File(path, "application/json") : Results.NotFound();
        });

        // The management server: Kore's Transmit {Key, Cmd, Data}, answered with {Code, Msg}.
        app.MapPost("/{cmd}", async (string cmd, HttpRequest req) =>
        {
            var tr = await JsonSerializer.DeserializeAsync<Transmit>(req.Body, Web);
            if (tr == null || tr.Key != password) return Reply(401, "Wrong password");
            lock (StoreLock)
            {
                var dsPath = Path.Combine(store, "DStore.json");
                var ds = JsonSerializer.Deserialize<DStore>(File.ReadAllText(dsPath))!;
                switch (cmd)
                {
                    case "auth":
                        return Reply(200, tr.Data.ToString());
                    case "uploaddm":
                        var dm = tr.Data.Deserialize<DefinedMap>(Web)!;
                        File.WriteAllText(Path.Combine(store, Path.GetFileName(dm.ID + ".dm.json")), JsonSerializer.Serialize(dm, Plain));
                        ds.Definitions[dm.ID] = new Definition { ID = dm.ID, MapID = dm.MapID, Name = dm.Name, Tag = dm.Tag };
                        break;
                    case "deletedm":
                        var id = tr.Data.ToString();
                        if (!ds.Definitions.Remove(id)) return Reply(404, "No definition " + id);
                        File.Delete(Path.Combine(store, Path.GetFileName(id + ".dm.json")));
                        break;
                    default:
                        return Reply(404, "No command " + cmd);
                }
                ds.Update++;
                File.WriteAllText(dsPath, JsonSerializer.Serialize(ds, Plain));
                return Reply(200, cmd + " done, Update " + ds.Update);
            }
        });
        return app;
    }

    static IResult Reply(int code, string msg) => Results.Text(JsonSerializer.Serialize(new { Code = code, Msg = msg }), "application/json");

    class Transmit
    {
        public string? Key { get; set; }
        public string? Cmd { get; set; }
        public JsonElement Data { get; set; }
    }

    class DStore
    {
        public uint Update { get; set; }
        public Dictionary<string, Definition> Definitions { get; set; } = new();
    }

    class Definition
    {
        public string ID { get; set; } = "";
        public string MapID { get; set; } = "";
        public string Name { get; set; } = "";
        public List<string> Tag { get; set; } = new();
    }

    class DefinedMap : Definition
    {
        public string? Description { get; set; }
        public Dictionary<string, Marker> Markers { get; set; } = new();
        public Dictionary<string, RiverMarker> Rivers { get; set; } = new();
    }

    class Marker
    {
        public string? ID { get; set; }
        public string? Name { get; set; }
        public string? X { get; set; }
        public string? Y { get; set; }
        public string? R { get; set; }
    }

    class RiverMarker
    {
        public string? ID { get; set; }
        public string? Name { get; set; }
        public string? Rot { get; set; }
        public string? X { get; set; }
        public string? Y { get; set; }
    }
}
