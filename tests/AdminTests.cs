using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Tormeria.Maps.Data;
using Tormeria.Maps.Pages;

namespace Tormeria.Maps.Tests;

/// <summary>The hidden ad taps and the two admin screens they open.</summary>
public class AdminTests : AppTest
{
    const string Password = "sithiyam-admin";

    [Fact]
    public async Task Twenty_taps_on_the_ads_open_the_admin_screens_and_set_the_ad_file()
    {
        var cut = Render<GetTest>();
        cut.WaitForAssertion(() => Assert.Contains("Get Tests", cut.Markup));
        // Nineteen taps must leave the switch off, and the twentieth must turn it on. Together
        // they pin the threshold at exactly twenty.
        for (int i = 0; i < 19; i++) cut.Tap("#Advi img");
        Assert.False(kore.AdminEnabled);
        cut.Tap("#Advi img");
        Eventually(() => Assert.True(kore.AdminEnabled));
        Assert.Equal("http://localhost/Define", Uri);

        // The second ad image has its own counter, so twenty more taps open the admin panel.
        for (int i = 0; i < 20; i++) cut.Tap("#Advi img:nth-child(2)");
        Eventually(() => Assert.True(kore.AdminPanel));
        Assert.Equal("http://localhost/AdminPanel", Uri);

        // The file is preset to "false" so the final check can only pass if the taps on the third
        // image rewrote it.
        Assert.True(await FileClient.WriteFile(Kore.AdDisableFile, "false"));
        for (int i = 0; i < 20; i++) cut.Tap("#Advi img:nth-child(3)");
        Eventually(() => Assert.Equal("true", FileClient.ReadFile(Kore.AdDisableFile).Result));
    }

    [Fact]
    public void Admin_screens_need_their_switch()
    {
        Render<Define>();
        Eventually(() => Assert.Equal("http://localhost/", Uri));
        // Moves away from the root first. Otherwise the second redirect home could not be told
        // apart from staying where the first left the test.
        Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().NavigateTo("/x");
        Render<AdminPanel>();
        Eventually(() => Assert.Equal("http://localhost/", Uri));
    }

    [Fact]
    public async Task Define_adds_places_and_river_names_and_uploads()
    {
        kore.AdminEnabled = true;
        // Every GetPosition call from the page's JavaScript answers "100,100".
        JSInterop.Setup<string>("GetPosition").SetResult("100,100");
        var cut = Render<Define>();
        cut.WaitForAssertion(() => cut.Find("a.list-group-item"));
        cut.Tap("a.list-group-item", a => a.TextContent == "Sri Lanka Rivers");
        cut.WaitForAssertion(() => cut.Find("#FSPnl"));
        // This tap comes before any name is typed, so it must add nothing.
        cut.Tap("#FSPnl");
        Assert.Empty(cut.Instance.DM.Markers);

        cut.Type("input[placeholder^='Name of the next']", "Ella");
        cut.Tap("#FSPnl");
        cut.Tap("#FSPnl");
        Eventually(() => Assert.Equal(2, cut.Instance.DM.Markers.Count));
        var keys = cut.Instance.DM.Markers.Keys.ToList();
        Assert.EndsWith("#", keys[0]);
        // Two taps with the same name give two markers. These asserts pin the key pattern
        // AddMarker uses for the repeat.
        Assert.Equal("#" + keys[0] + "0", keys[1]);
        Assert.Equal(("250", "250"), (cut.Instance.DM.Markers[keys[0]].X, cut.Instance.DM.Markers[keys[0]].Y));

        cut.Type("input[placeholder^='Name of the next']", "Kalu");
        // The first btn-box in the editor is the mode toggle. Pressing it switches taps to the
        // river sensors.
        cut.Tap("button.btn-box");
        var kelani = kore.CachedLayers["sl-rivers-ly"].DefaultEntities()[0].Data;
        // Picks the 300-wide sensor path whose data matches the first default river of the cached
        // layer.
        cut.Tap($"path[stroke-width='300'][d='{kelani}']");
        Eventually(() => Assert.True(cut.Instance.DM.Rivers.ContainsKey("rv-kelani")));
        var label = cut.Instance.DM.Rivers["rv-kelani"];
        // The label takes the saved river point's X, Y and Rot together with the typed name.
        Assert.Equal(("Kalu", "280", "700", "80"), (label.Name, label.X, label.Y, label.Rot));

        cut.Type("input[placeholder='Name']", "Define Test");
        cut.Type("input[placeholder^='Tags']", "O/L, hills");
        cut.Type("input[type='password']", Password);
        cut.Tap("button", b => b.TextContent == "Upload");
        cut.WaitForAssertion(() => Assert.StartsWith("200", cut.Find("h5").TextContent));

        var id = cut.Instance.DM.ID;
        // Reload must report a change because the upload rewrote the store's definition list.
        Assert.True(await kore.Reload());
        var served = await kore.GetDefinedMap(id);
        Assert.Equal(new[] { "O/L", "hills" }, served.Tag);
        Assert.Equal(2, served.Markers.Count);
        // Deleting afterwards keeps the shared store as the other tests expect it.
        Assert.Equal(200, (await kore.DeleteDM(Password, id)).Code);
    }

    [Fact]
    public async Task AdminPanel_signs_in_deletes_and_reloads()
    {
        // A second Kore uploads the definition, so the page's own kore learns of it only through
        // the panel. Kore.kore points at the second Kore while GenID runs and is restored before
        // rendering.
        var other = StubRunner.NewKore();
        Kore.kore = other;
        await other.Init();
        var dm = new DefinedMap { Name = "To Delete", MapID = "world", Tag = new() };
        dm.GenID();
        Assert.Equal(200, (await other.UploadDM(Password, dm)).Code);
        Kore.kore = kore;

        kore.AdminPanel = true;
        var cut = Render<AdminPanel>();
        cut.WaitForAssertion(() => cut.Find("input[type='password']"));
        cut.Type("input[type='password']", "wrong");
        cut.Tap("button");
        cut.WaitForAssertion(() => Assert.Contains("401", cut.Find("h5").TextContent));
        // A refused sign-in must not reveal the definition list.
        Assert.Empty(cut.FindAll(".list-group-item"));

        cut.Type("input[type='password']", Password);
        cut.Tap("button");
        cut.WaitForAssertion(() => Assert.Contains("To Delete (" + dm.ID + ")", cut.Markup));
        // Five entries after sign-in, the new one included. After the delete below, one fewer
        // remains.
        Assert.Equal(5, cut.FindAll(".list-group-item").Count);

        cut.Tap(".list-group-item button", b => b.ParentElement.TextContent.Contains("To Delete"));
        cut.WaitForAssertion(() => Assert.StartsWith("200", cut.Find("h5").TextContent));
        Assert.Equal(4, cut.FindAll(".list-group-item").Count);
        cut.Tap("button", b => b.TextContent == "Reload");
        // The delete changed the store, so Reload reports an update and the ID is gone from kore's
        // definitions.
        cut.WaitForAssertion(() => Assert.Equal("App has been updated", cut.Find("h5").TextContent));
        Assert.DoesNotContain(dm.ID, kore.DStore.Definitions.Keys);
    }
}
