/*
 * Renders the learning, practice and challenge pages, MapViewer, RiverPointer and TestEnd against
 * the shared kore and answers them with taps. Places are answered by tapping a circle or the
 * full-size panel. Rivers are answered by tapping the path with stroke width 300 whose d equals
 * that river's data in the sl-rivers-ly layer. Seeds fix which places a round asks, and JSInterop
 * setups give GetPosition a fixed reply wherever a free tap needs coordinates.
 */
using System.Globalization;
using Bunit;
using Tormeria.Maps.Pages;
using Tormeria.Maps.Pages.Controls;
using Tormeria.Maps.Stubs;

namespace Tormeria.Maps.Tests;

/// <summary>Learn, Practice, Challenge, the river label editor and the result panel.</summary>
public class TestPagesTests : AppTest
{
    /// <summary>
    /// Finds the river among the layer's default entities; Single throws if the id is missing or
    /// repeated.
    /// </summary>
    string RiverData(string id) => kore.CachedLayers["sl-rivers-ly"].DefaultEntities().Single(e => e.ID == id).Data;

    [Fact]
    public void Learn_lays_every_place_once_over_its_pages()
    {
        var cut = Render<Learn>(ps => ps.Add(p => p.DMPara, "sl1-sl2"));
        cut.WaitForAssertion(() => Assert.Equal(2, cut.Instance.step));
        // Every marker key of sl1 and sl2 must appear exactly once across all pages; sorting both
        // lists ignores page order but still catches duplicates.
        var placed = cut.Instance.DMPages.SelectMany(pg => pg.Values.SelectMany(d => d.Markers.Keys)).ToList();
        var all = new[] { "sl1", "sl2" }.SelectMany(id => kore.CachedDMs[id].Markers.Keys);
        Assert.Equal(all.OrderBy(k => k), placed.OrderBy(k => k));
        Assert.Contains("Colombo", cut.Find("svg").TextContent);
        var labels = cut.FindAll("svg text").Select(t => t.TextContent.Trim()).ToList();
        // Kandy appears twice and no label contains "#", so linked markers are labelled with their
        // parent's name rather than the parent key stored in their Name.
        Assert.Equal(2, labels.Count(l => l == "Kandy"));
        Assert.DoesNotContain(labels, l => l.Contains('#'));

        // Two taps on the right cell go to page 1 and then back to 0, so the pages wrap.
        cut.Tap("td[style='text-align:right']");
        Assert.Equal(1, cut.Instance.CurDMPage);
        cut.Tap("td[style='text-align:right']");
        Assert.Equal(0, cut.Instance.CurDMPage);
    }

    [Fact]
    public void Learn_refuses_definitions_of_different_base_maps()
    {
        // sl1 and world1 sit on different base maps, and an id that loads nothing gives its own
        // error.
        var cut = Render<Learn>(ps => ps.Add(p => p.DMPara, "sl1-world1"));
        cut.WaitForAssertion(() => Assert.Contains("must be in the same Base Map", cut.Find(".alert-danger").TextContent));
        var none = Render<Learn>(ps => ps.Add(p => p.DMPara, "nothing"));
        none.WaitForAssertion(() => Assert.Contains("cannot load DefinedMaps", none.Find(".alert-danger").TextContent));
    }

    [Fact]
    public void Practice_scores_taps_and_ends_with_the_summary()
    {
        var cut = Render<Practice>(ps => ps.Add(p => p.DMPara, "sl1").Add(p => p.seed, "7"));
        cut.WaitForAssertion(() => Assert.Equal(3, cut.Instance.step));
        // Each marker answer adds 10, except the second, which first takes a wrong tap on the back
        // panel and so earns 5; each river answer adds 10.
        int expected = 0, markerQuestions = 0;
        bool river = false;
        for (int q = 0; q < cut.Instance.MaxPlaces; q++)
        {
            // Every question must be back at step 3 before it is answered, and the wait allows
            // five seconds for the page to move on from the previous result.
            cut.WaitForAssertion(() => Assert.Equal(3, cut.Instance.step), TimeSpan.FromSeconds(5));
            if (cut.Instance.SelectMode == 1)
            {
                if (markerQuestions++ == 1)
                {
                    cut.Tap("#BackPnl");
                    Assert.Equal(5, cut.Instance.ResultScore);
                    expected += 5;
                }
                else expected += 10;
                // The score check below shows that the first circle is the asked place.
                cut.Tap("circle");
                if (markerQuestions == 1) cut.Tap("circle[r='50']"); // during the result: ignored
            }
            else
            {
                river = true;
                var id = cut.Instance.SelectRiver.ID;
                cut.Tap($"path[stroke-width='300'][d='{RiverData(id)}']");
                expected += 10;
            }
            Assert.Equal(expected, cut.Instance.TotalScore);
        }
        Assert.True(river);
        // The summary shows the earned total out of 50, and the share link ends with the
        // definition id and the seed.
        cut.WaitForAssertion(() => Assert.Contains(expected + " / 50", cut.Markup), TimeSpan.FromSeconds(5));
        Assert.EndsWith("practice/sl1/7", cut.FindComponent<ShareDialog>().Instance.Url);
    }

    [Fact]
    public void Practice_takes_hints_then_asks_the_shell_for_an_ad()
    {
        var cut = Render<Practice>(ps => ps.Add(p => p.DMPara, "world1").Add(p => p.seed, "3"));
        cut.WaitForAssertion(() => Assert.Equal(3, cut.Instance.step));
        // Three hints use up HintCount and lower ResultScore to 5, and the circle is drawn with
        // the fill checked here.
        for (int i = 0; i < 3; i++) cut.Tap("input[value='Use Hint']");
        Assert.Equal(0, cut.Instance.HintCount);
        Assert.Equal(5, cut.Instance.ResultScore);
        Assert.Equal("#ff000066", cut.Find("circle").GetAttribute("fill"));
        // The modal's success button asks the shell for an ad, and HintCount comes back as 5
        // asynchronously, so the test waits for it.
        cut.Tap("button.btn-success[data-dismiss='modal']");
        cut.WaitForAssertion(() => Assert.Equal(5, cut.Instance.HintCount));
        // Four wrong taps on the back panel then end the round at step 4 with the message Too many
        // tries.
        for (int i = 0; i < 4; i++) cut.Tap("#BackPnl");
        Assert.Equal(4, cut.Instance.step);
        Assert.Equal("Too many tries", cut.Instance.msg);
    }

    [Fact]
    public void Challenge_counts_a_sensor_tap_and_places_a_free_tap_wrong()
    {
        JSInterop.Setup<string>("GetPosition").SetResult("10,10");
        var cut = Render<Challenge>(ps => ps.Add(p => p.DMPara, "sl1").Add(p => p.seed, "5").Add(p => p.mkrcount, "2").Add(p => p.rivercount, "1"));
        // mkrcount 2 and rivercount 1 produce three task rows, and the counter starts at 0 / 3.
        cut.WaitForAssertion(() => Assert.Contains("0 / 3", cut.Markup));
        Assert.Equal(3, cut.FindAll("tbody tr").Count);

        cut.Tap("tbody tr");
        cut.Tap("circle[r='50']");
        Assert.Contains("1 / 3", cut.Markup);

        cut.Tap("tbody tr:nth-child(2)");
        // The counter counts answered rows, so the free tap on the full-size panel also raises it,
        // to 2 / 3.
        cut.Tap("#FSPnl");
        Assert.Contains("2 / 3", cut.Markup);

        cut.Tap("tbody tr:nth-child(3)");
        // Which river row 3 asks depends on the seed, so it is read from the row's text.
        var riverId = cut.FindAll("tbody tr")[2].TextContent.Contains("Kelani") ? "rv-kelani" : "rv-mahaweli";
        cut.Tap($"path[stroke-width='300'][d='{RiverData(riverId)}']");
        cut.Tap("input.btn-box");

        // Submitting scores 2 / 3, and changing only the river answer to rv-walawe drops that to 1
        // / 3, so the first river answer counted; the share link carries sl1, the seed and both
        // counts.
        cut.WaitForAssertion(() => Assert.Contains("2 / 3", cut.Find("h1.floating-ani, .floating-ani h1").TextContent));
        var link = cut.FindComponent<ShareDialog>().Instance.Url;
        Assert.EndsWith("challenge/sl1/5/2/1", link);
        cut.Tap("button.btn-box", b => b.TextContent == "උත්තර වෙනස් කරන්න");
        cut.Tap("tbody tr:nth-child(3)");
        cut.Tap($"path[stroke-width='300'][d='{RiverData("rv-walawe")}']");
        cut.Tap("input.btn-box");
        cut.WaitForAssertion(() => Assert.Contains("1 / 3", cut.Find(".floating-ani h1").TextContent));
        // The second result button shows the correct answers, drawn in a second MapViewer.
        cut.Tap("button.btn-box", b => b.TextContent == "හ‍රි වැරදි");
        Assert.Contains("Correct Answers", cut.Markup);
        Assert.Equal(2, cut.FindComponents<MapViewer>().Count);
    }

    [Fact]
    public void Challenge_counts_a_river_task_by_its_last_answer()
    {
        var cut = Render<Challenge>(ps => ps.Add(p => p.DMPara, "sl1").Add(p => p.seed, "5").Add(p => p.mkrcount, "0").Add(p => p.rivercount, "2"));
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count));
        string Id(int row) => cut.FindAll("tbody tr")[row].TextContent.Contains("Kelani") ? "rv-kelani" : "rv-mahaweli";
        // Row order depends on the seed, so each row's river is read from its text before any
        // answer is given.
        var (first, second) = (Id(0), Id(1));
        cut.Tap("tbody tr:nth-child(1)");
        cut.Tap($"path[stroke-width='300'][d='{RiverData("rv-walawe")}']");
        cut.Tap("tbody tr:nth-child(2)");
        cut.Tap($"path[stroke-width='300'][d='{RiverData(second)}']");
        cut.Tap("input.btn-box");
        // Row 1 answered with rv-walawe is wrong and row 2 is right, giving 1 / 2; giving row 2
        // row 1's river then gives 0 / 2, so only a row's last answer counts.
        cut.WaitForAssertion(() => Assert.Contains("1 / 2", cut.Find(".floating-ani h1").TextContent));

        // The right answer is changed to the other picked river.
        cut.Tap("button.btn-box", b => b.TextContent == "උත්තර වෙනස් කරන්න");
        cut.Tap("tbody tr:nth-child(2)");
        cut.Tap($"path[stroke-width='300'][d='{RiverData(first)}']");
        cut.Tap("input.btn-box");
        cut.WaitForAssertion(() => Assert.Contains("0 / 2", cut.Find(".floating-ani h1").TextContent));
    }

    [Fact]
    public async Task Learn_and_Practice_open_definitions_whose_rivers_are_missing_or_not_drawn()
    {
        // One definition on sl-rivers has Rivers set to null, and the other asks for rv-other,
        // which the layer does not draw; both must still open.
        var noRivers = new DefinedMap { ID = "norivers", Name = "No Rivers", MapID = "sl-rivers", Tag = new(), Rivers = null };
        noRivers.AddMarker(500, 500, 50, "Ella");
        var undrawn = new DefinedMap { ID = "undrawn", Name = "Undrawn River", MapID = "sl-rivers", Tag = new() };
        undrawn.AddRiverMarker("rv-other", 100, 100, 0, "Other");
        Assert.Equal(200, (await kore.UploadDM("sithiyam-admin", noRivers)).Code);
        Assert.Equal(200, (await kore.UploadDM("sithiyam-admin", undrawn)).Code);
        try
        {
            var learn = Render<Learn>(ps => ps.Add(p => p.DMPara, noRivers.ID));
            learn.WaitForAssertion(() => Assert.Equal(2, learn.Instance.step));
            learn.WaitForAssertion(() => Assert.Contains("Ella", learn.Find("svg").TextContent));

            // A river the base map does not draw: four wrong rivers, then Go to Next ends the round.
            var practice = Render<Practice>(ps => ps.Add(p => p.DMPara, undrawn.ID).Add(p => p.seed, "1"));
            practice.WaitForAssertion(() => Assert.Equal(2, practice.Instance.SelectMode));
            for (int i = 0; i < 4; i++) practice.Tap($"path[stroke-width='300'][d='{RiverData("rv-kelani")}']");
            practice.Tap("input[value='Go to Next']");
            practice.WaitForAssertion(() => Assert.Equal(5, practice.Instance.step), TimeSpan.FromSeconds(5));
        }
        finally
        {
            // Cleanup runs even when an assertion fails, so the home tests still see only their
            // four definitions.
            await kore.Init();
            await kore.DeleteDM("sithiyam-admin", noRivers.ID);
            await kore.DeleteDM("sithiyam-admin", undrawn.ID);
        }
    }

    [Fact]
    public async Task MapViewer_shows_a_missing_map_keeps_a_size_and_reads_taps_in_any_culture()
    {
        var none = Render<MapViewer>(ps => ps.Add(p => p.VS, new ViewerSettings()));
        // Default ViewerSettings carry no map id, and the viewer reports that as an error.
        none.WaitForAssertion(() => Assert.Contains("Map not selected", none.Find(".alert-danger").TextContent));

        // Init loads the stores so that the viewer can fetch sl-rivers.
        await kore.Init();
        JSInterop.Setup<string>("GetPosition").SetResult("100.5,50.5");
        (string x, string y) tapped = default;
        var cut = Render<MapViewer>(ps => ps.Add(p => p.VS, new ViewerSettings { MapID = "sl-rivers", Width = 600, Height = 800, ShowFSP = true })
            .Add(p => p.Clicked, (x, y, type) => tapped = (x, y)));
        // Under de-DE, where the decimal separator is a comma, the reply "100.5,50.5" must still
        // be read as 100.5 and 50.5; the callback then gets ("201", "101"), twice each value.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { cut.Tap("#FSPnl"); }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal(("201", "101"), tapped);

        // Repeated zoom-outs must not shrink the drawn width to zero or below.
        for (int i = 0; i < 4; i++) cut.Tap("#zoomOut");
        Assert.True(int.Parse(cut.Find("svg").GetAttribute("width")) > 0);
    }

    [Fact]
    public void RiverPointer_places_a_label_where_tapped()
    {
        JSInterop.Setup<string>("GetPosition").SetResult("54,72");
        var cut = Render<RiverPointer>();
        // An item that is not active shows that the map list has loaded.
        cut.WaitForAssertion(() => cut.Find(".list-group-item-action:not(.active)"));
        cut.Tap("a.list-group-item-action", a => a.TextContent.Contains("Sri Lanka Rivers"));
        cut.WaitForAssertion(() => cut.Find("#mapSvg"));
        // The river is picked first, and the tap at "54,72" on the full-size panel then places its
        // label.
        cut.Tap($"path[stroke-width='300'][d='{RiverData("rv-walawe")}']");
        cut.Tap("#FSPnl");
        cut.Tap("input[name='btnout']");
        cut.WaitForAssertion(() => Assert.Contains("sl-rivers-ly.rv.json", cut.Find("input[name='btnout']").GetAttribute("value")));
        var points = System.Text.Json.JsonSerializer.Deserialize<RiverPoints>(cut.Find("textarea").TextContent);
        // The label lands at x 120, y 160 with rotation 0, while rv-kelani keeps its stored y of
        // 700.
        Assert.Equal(("120", "160", "0"), (points.Points["rv-walawe"].X, points.Points["rv-walawe"].Y, points.Points["rv-walawe"].Rot));
        Assert.Equal("700", points.Points["rv-kelani"].Y);
    }

    [Fact]
    public void TestEnd_shows_stars_and_shares_through_the_shell()
    {
        var cut = Render<TestEnd>(ps => ps.Add(p => p.StarValue, 7).Add(p => p.ShareLink, "http://app/practice/sl1/9").Add(p => p.ShareQRLink, "http://app/practice/sl1/9"));
        // A StarValue of 7 gives the images star1, star1 and star3.
        Assert.Equal(new[] { "img/star1.png", "img/star1.png", "img/star3.png" }, cut.FindAll("img[src^='img/star']").Select(i => i.GetAttribute("src")));
        Assert.StartsWith("data:image/png;base64,", cut.Find("img[src^='data:']").GetAttribute("src"));
        // Sharing shows Shared on the page and sends the share link to the shell.
        cut.Tap("button");
        cut.WaitForAssertion(() => Assert.Contains("Shared", cut.Markup));
        Assert.Contains("share http://app/practice/sl1/9", StubHost.Events);
    }
}
