/*
 * Renders the home page, the test chooser, the error screen, the intro and two static pages
 * against the shared kore, then checks their markup, links and the events StubHost records. Most
 * assertions wait because the pages fill in after kore loads its stores asynchronously. Tests that
 * change kore.MapStoreBase or clear StubHost.Events do so before they render or tap, so each
 * result reflects only its own setup.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Tormeria.Maps.Data;
using Tormeria.Maps.Pages;
using Tormeria.Maps.Pages.Controls;
using Tormeria.Maps.Stubs;

namespace Tormeria.Maps.Tests;

/// <summary>Home, search, side menu, test chooser, error screen, intro and the static pages.</summary>
public class HomePagesTests : AppTest
{
    /// <summary>
    /// Takes each map link in document order and drops its 15-character prefix "/TakeATest/map/",
    /// so "/TakeATest/map/sl1" yields "sl1".
    /// </summary>
    static string[] Listed(IRenderedComponent<Pages.Index> cut) =>
        cut.FindAll("a.mapItem[href^='/TakeATest/map/']").Select(a => a.GetAttribute("href").Substring(15)).ToArray();

    [Fact]
    public void Home_lists_the_definitions_and_its_filters_narrow_them()
    {
        var cut = Render<Pages.Index>();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "sl1", "sl2", "world1", "sltest" }, Listed(cut)));
        Assert.Equal("World Cities", cut.Find("a[href='/TakeATest/map/world1'] .mapItem-name").TextContent.Trim());

        // O / L keeps sl1 and world1 and A / L keeps sl2; the second choice replaces the first,
        // since the two do not combine into a union or an intersection.
        cut.Tap("input[name='edulevel']", e => e.ParentElement.TextContent.Contains("O / L"));
        Assert.Equal(new[] { "sl1", "world1" }, Listed(cut));
        cut.Tap("input[name='edulevel']", e => e.ParentElement.TextContent.Contains("A / L"));
        Assert.Equal(new[] { "sl2" }, Listed(cut));
        // Tapping the first level input ends level filtering: the SL list below still includes
        // sltest, which neither level kept.
        cut.Tap("input[name='edulevel']");

        // pull-right steps the category forward, first to SL Maps and then to a category listing
        // only world1; three pull-left steps from there reach Europe Maps, which lists nothing.
        cut.Tap("h2.pull-right");
        Assert.Equal("SL Maps", cut.Find("td.text-center h2").TextContent);
        Assert.Equal(new[] { "sl1", "sl2", "sltest" }, Listed(cut));
        cut.Tap("h2.pull-right");
        Assert.Equal(new[] { "world1" }, Listed(cut));
        cut.Tap("h2.pull-left");
        cut.Tap("h2.pull-left");
        cut.Tap("h2.pull-left");
        Assert.Equal("Europe Maps", cut.Find("td.text-center h2").TextContent);
        Assert.Empty(Listed(cut));
        Assert.Equal("1", cut.FindAll(".badge.pull-right")[3].TextContent);
    }

    [Fact]
    public void Search_finds_places_and_names_in_any_case_and_clears()
    {
        var cut = Render<Pages.Index>();
        // Search runs only after all four definitions are cached, the same four that the home list
        // shows.
        Eventually(() => Assert.Equal(4, kore.CachedDMs.Count));
        void Search(string text)
        {
            cut.Type("input[placeholder='Search Maps, Places...']", text);
            cut.Tap("button.btn-box.pull-right");
        }
        // Matching ignores case and reaches marker names: "cOLOMBO" finds sl1 through its Colombo
        // place, while "world" matches the name of world1.
        Search("cOLOMBO");
        cut.WaitForAssertion(() => Assert.Contains("Showing Results For 'cOLOMBO'", cut.Markup));
        Assert.Equal(new[] { "sl1" }, Listed(cut));
        Search("world");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "world1" }, Listed(cut)));
        Search("nowhere");
        cut.WaitForAssertion(() => Assert.Contains("Opps!!! No Maps Found!...", cut.Markup));

        // The pull-right text in the results banner clears the search and brings back all four
        // maps.
        cut.Tap(".alert-info p.pull-right");
        Assert.Equal(4, Listed(cut).Length);
        Assert.DoesNotContain("Showing Results For", cut.Markup);
    }

    [Fact]
    public void Contact_and_About_ask_the_shell_to_open_the_link_and_the_menu_has_the_QR()
    {
        var cut = Render<Pages.Index>();
        cut.WaitForAssertion(() => cut.Find("#collapseser"));
        // Events are cleared only after the menu has rendered, so the count below covers just the
        // two button taps.
        StubHost.Events.Clear();
        cut.Tap("button", b => b.TextContent == "Contact Us");
        cut.Tap("button", b => b.TextContent == "About Us");
        // Both buttons open the same link, with one shell event per tap.
        Eventually(() => Assert.Equal(2, StubHost.Events.Count(e => e == "open https://team.example")));
        Assert.StartsWith("data:image/png;base64,", cut.Find("#collapseser img").GetAttribute("src"));
    }

    [Fact]
    public void Choose_a_test_links_every_eligible_definition_of_a_map_type()
    {
        // The chooser builds "/{test type}/{ids joined by '-'}" from the picked item: Sri Lanka
        // Rivers yields both sl1 and sl2, and no item reads Sri Lanka Test.
        var cut = Render<GetTest>(ps => ps.Add(p => p.ParaTstType, "Practice"));
        cut.WaitForAssertion(() => cut.Find(".list-group-item"));
        cut.Tap("a.list-group-item", a => a.TextContent == "Sri Lanka Rivers");
        Assert.Equal("/Practice/sl1-sl2", cut.Find("a.btn-course").GetAttribute("href"));
        Assert.DoesNotContain("Sri Lanka Test", cut.Markup);

        cut.Tap("a.list-group-item", a => a.TextContent == "Sri Lanka A/L");
        Assert.Equal("/Practice/sl1", cut.Find("a.btn-course").GetAttribute("href"));
    }

    [Fact]
    public void Choose_a_test_for_one_map_or_an_unknown_one()
    {
        // With Mapid set, the link goes straight to that one id under the given type; an unknown
        // id shows the not-found message instead.
        var one = Render<GetTest>(ps => ps.Add(p => p.Mapid, "world1").Add(p => p.ParaTstType, "Challenge"));
        one.WaitForAssertion(() => Assert.Equal("/Challenge/world1", one.Find("a.btn-course").GetAttribute("href")));
        var unknown = Render<GetTest>(ps => ps.Add(p => p.Mapid, "nope"));
        unknown.WaitForAssertion(() => Assert.Contains("Opps!!! Map ID Not Found...", unknown.Markup));
    }

    [Fact]
    public void Error_screen_without_a_store_offers_Reload()
    {
        // A base with no store makes the screen show the offline image; the base is restored
        // before Reload is tapped, so the retry finds the store.
        kore.MapStoreBase = "http://localhost:35648/nostore/";
        var cut = Render<ShowErr>();
        cut.WaitForAssertion(() => cut.Find("img[src='img/no_internet_Hi.png']"));
        Assert.Contains("No Internet", cut.Markup);
        kore.MapStoreBase = StubRunner.Store;
        cut.Tap("button");
        cut.WaitForAssertion(() => Assert.Contains("There is no Error", cut.Markup));
    }

    [Fact]
    public void Error_screen_for_another_store_version_clears_the_shell_cache()
    {
        // A second store whose version is 002, where the main store reports 001, makes the error
        // screen show UpdatingView and ask the shell to clear its cache.
        var v2 = Directory.CreateDirectory(Path.Combine(StubHost.WorkDir, "mapstore", "v2")).FullName;
        File.WriteAllText(Path.Combine(v2, "MapStore.json"), "{\"Version\":\"002\"}");
        kore.MapStoreBase = StubRunner.Store + "v2/";
        StubHost.Events.Clear();
        var cut = Render<ShowErr>();
        cut.WaitForAssertion(() => cut.FindComponent<UpdatingView>());
        Eventually(() => Assert.Contains("cache clear-reload", StubHost.Events));
        // After Events is cleared, the shell must receive exactly ten cache clear events alongside
        // the clear-reload.
        Assert.Equal(10, StubHost.Events.Count(e => e == "cache clear"));
    }

    [Fact]
    public void Intro_loads_after_25_taps()
    {
        var nav = Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>();
        nav.NavigateTo("/intro");
        var cut = Render<Intro>();
        // Starting at /intro lets the test see the later move: twenty-four taps keep the page, and
        // the twenty-fifth initialises kore and navigates to the root.
        for (int i = 0; i < 24; i++) cut.Tap("div#fh5co-about:last-of-type img");
        Assert.EndsWith("/intro", Uri);
        cut.Tap("div#fh5co-about:last-of-type img");
        Eventually(() => Assert.Equal("http://localhost/", Uri));
        Assert.True(kore.IsInit);
    }

    [Fact]
    public void Privacy_and_Terms_render_their_headings()
    {
        Assert.Equal("Privacy Policy", Render<Privacy>().Find("h2").TextContent);
        Assert.Equal("Terms & Conditions", Render<Terms>().Find("h2").TextContent);
    }
}
