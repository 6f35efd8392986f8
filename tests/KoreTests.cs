/*
 * Drives Kore directly against the store and shell that StubRunner starts before each test. It
 * covers Init result codes, caching of definitions and maps, password checks, uploading and
 * deleting definitions, and the replies of each shell client. Calls that read the store run after
 * Init, and the upload test sets the static Kore.kore because GenID reads it.
 */
using Tormeria.Maps.Data;
using Tormeria.Maps.Stubs;

namespace Tormeria.Maps.Tests;

public class KoreTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test begins with the runner started.
    /// </summary>
    public KoreTests() => StubRunner.Start();

    static DefinedMap NewDefinition(string name)
    {
        // A single marker at (100, 100) on base map "world" is enough for Reload and GetDefinedMap
        // to see the uploaded definition.
        var dm = new DefinedMap { Name = name, MapID = "world", Tag = new() { "O/L" } };
        dm.AddMarker(100, 100, 50, "Lima");
        return dm;
    }

    [Fact]
    public async Task Init_loads_both_stores_or_says_why_not()
    {
        var kore = StubRunner.NewKore();
        // Init answers 0 on success and 0 again when repeated; SubVersionSuffix is "?v=" followed
        // by DStore.Update.
        Assert.Equal(0, await kore.Init());
        Assert.Equal("001", kore.MStore.Version);
        Assert.Contains("sl1", kore.DStore.Definitions.Keys);
        Assert.Equal("?v=" + kore.DStore.Update, kore.SubVersionSuffix);
        Assert.Equal(0, await kore.Init());

        var none = new Kore { MapStoreBase = "http://localhost:35648/nostore/" };
        // No store at the base gives 404 and leaves IsInit false; the v2 store reporting version
        // 002 gives 409, on a second call as well.
        Assert.Equal(404, await none.Init());
        Assert.False(none.IsInit);

        var v2 = Directory.CreateDirectory(Path.Combine(StubHost.WorkDir, "mapstore", "v2")).FullName;
        File.WriteAllText(Path.Combine(v2, "MapStore.json"), "{\"Version\":\"002\"}");
        var other = new Kore { MapStoreBase = StubRunner.Store + "v2/" };
        Assert.Equal(409, await other.Init());
        Assert.Equal(409, await other.Init());
    }

    [Fact]
    public async Task Init_is_refused_without_the_shell()
    {
        // With the shell stopped, Init returns 1 and HandShake returns int.MinValue; the finally
        // block restarts the shell so that later tests still find it.
        StubRunner.Stop();
        try
        {
            Assert.Equal(1, await StubRunner.NewKore().Init());
            Assert.Equal(int.MinValue, await HandShakeClient.HandShake(0));
        }
        finally { StubRunner.Start(); }
    }

    [Fact]
    public async Task GetDefinedMap_and_GetMap_load_once_and_cache()
    {
        var kore = StubRunner.NewKore();
        await kore.Init();
        var dm = await kore.GetDefinedMap("sl1");
        Assert.Equal("sl-rivers", dm.MapID);
        Assert.Equal("Colombo", dm.Markers["colombo"].Name);
        // Getting the same instance on the second call shows the definition is cached rather than
        // reloaded; an unknown id gives null.
        Assert.Same(dm, await kore.GetDefinedMap("sl1"));
        Assert.Null(await kore.GetDefinedMap("nope"));

        var map = await kore.GetMap("sl-rivers");
        Assert.Same(map, await kore.GetMap("sl-rivers"));
        // sl-rivers has three default river entities and string coordinates in its river points,
        // and GetRiverPointsFromMapID returns that same RvPoints object; world has no rivers at
        // all, and an unknown map id gives null.
        Assert.Equal(3, map.Rivers.DefaultEntities().Count);
        Assert.Equal("700", map.RvPoints.Points["rv-kelani"].Y);
        Assert.Same(map.RvPoints, await kore.GetRiverPointsFromMapID("sl-rivers"));
        Assert.Null(await kore.GetRiverPointsFromMapID("world"));
        Assert.Null((await kore.GetMap("world")).Rivers);
        Assert.Null(await kore.GetMap("nowhere"));
    }

    [Fact]
    public async Task Auth_takes_the_password_and_needs_the_server()
    {
        var kore = StubRunner.NewKore();
        // The accepted password gives 200 and sets IsAuthed, a wrong one gives 401 and clears it,
        // and an unreachable server gives 503.
        Assert.Equal(200, await kore.Auth("sithiyam-admin"));
        Assert.True(kore.IsAuthed);
        Assert.Equal(401, await kore.Auth("wrong"));
        Assert.False(kore.IsAuthed);
        Assert.Equal(503, await new Kore { ServerURL = "http://localhost:1/" }.Auth("sithiyam-admin"));
    }

    [Fact]
    public async Task UploadDM_then_DeleteDM_change_the_store_and_Reload_sees_it()
    {
        var kore = StubRunner.NewKore();
        Kore.kore = kore;
        // Reload is false before Init and right after it, and true only once the upload has
        // changed the store.
        Assert.False(await kore.Reload());
        await kore.Init();
        Assert.False(await kore.Reload());

        var dm = NewDefinition("Kore Upload");
        dm.GenID();
        Assert.Equal(401, (await kore.UploadDM("wrong", dm)).Code);
        Assert.Equal(200, (await kore.UploadDM("sithiyam-admin", dm)).Code);
        Assert.True(await kore.Reload());
        Assert.Equal("Lima", (await kore.GetDefinedMap(dm.ID)).Markers.Values.Single().Name);

        // DeleteDM removes the id from DStore at once, and deleting an unknown id with a wrong
        // password still answers 200.
        Assert.Equal(200, (await kore.DeleteDM("sithiyam-admin", dm.ID)).Code);
        Assert.DoesNotContain(dm.ID, kore.DStore.Definitions.Keys);
        Assert.Equal(200, (await kore.DeleteDM("wrong", "never-there")).Code);
        Assert.True(await kore.Reload());
        Assert.DoesNotContain(dm.ID, kore.DStore.Definitions.Keys);
    }

    [Fact]
    public async Task FileClient_writes_then_reads_and_a_missing_file_is_null()
    {
        Assert.True(await FileClient.WriteFile("kore-test.json", "{\"a\":1}"));
        Assert.Equal("{\"a\":1}", await FileClient.ReadFile("kore-test.json"));
        Assert.Null(await FileClient.ReadFile("never-written.json"));
    }

    [Fact]
    public async Task Shell_clients_map_the_replies()
    {
        // Each ad type maps to its own status, a link keeps its query and fragment intact, Share
        // refuses empty or null text, and HandShake echoes its argument.
        Assert.Equal(AdStatus.AdWatched, await AdClient.ShowAd(AdType.Reward));
        Assert.Equal(AdStatus.AdOpened, await AdClient.ShowAd(AdType.Interstitial));
        Assert.True(await CacheClient.ClearCache());
        Assert.Contains("cache clear", StubHost.Events);
        Assert.True(await OpenLinkClient.OpenLink("https://team.example"));
        Assert.Contains("open https://team.example", StubHost.Events);
        Assert.True(await OpenLinkClient.OpenLink("https://team.example/?a=1&b=2#top"));
        Assert.Contains("open https://team.example/?a=1&b=2#top", StubHost.Events);
        Assert.True(await ShareClient.Share("look"));
        Assert.False(await ShareClient.Share(""));
        Assert.False(await ShareClient.Share(null));
        Assert.Equal(3, await HandShakeClient.HandShake(3));
    }
}
