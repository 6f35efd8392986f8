/*
 * Checks the rules for DefinedMap marker keys, id generation, MarkerMachine's weighted picking and
 * the seeded PIRandom, all without a store. Same-name markers become a parent keyed by the name
 * hash plus "#" and linked markers keyed "#hash#n". MarkerMachine keeps running totals of places
 * per definition and maps a draw into one definition, with rivers before markers.
 */
namespace Tormeria.Maps.Tests;

public class MapRulesTests
{
    [Fact]
    public void AddMarker_same_name_links_markers_to_a_parent()
    {
        // h is HashSHA1 of the name plus the definition ID: the first Kandy is keyed h, the second
        // renames it to h + "#" and is stored as "#h#0" with that parent key as its Name, and the
        // third becomes "#h#1".
        var dm = new DefinedMap { ID = "d" };
        var h = Kore.HashSHA1("Kandy" + "d");
        Assert.Equal(h, dm.AddMarker(1, 2, 50, "Kandy"));
        Assert.Equal("#" + h + "#0", dm.AddMarker(3, 4, 50, "Kandy"));
        Assert.Equal(new[] { h + "#", "#" + h + "#0" }, dm.Markers.Keys);
        Assert.Equal("Kandy", dm.Markers[h + "#"].Name);
        Assert.Equal(h + "#", dm.Markers["#" + h + "#0"].Name);
        Assert.Equal("#" + h + "#1", dm.AddMarker(5, 6, 50, "Kandy"));
        Assert.Equal(dm.Markers[h + "#"], dm.ResolveMarkerID(dm.Markers["#" + h + "#1"]));
    }

    [Fact]
    public void AddMarker_text_that_is_no_number_adds_nothing()
    {
        var dm = new DefinedMap { ID = "d" };
        // The text overloads parse their numbers; a value that does not parse returns "" and
        // leaves both Markers and Rivers empty.
        Assert.Equal("", dm.AddMarker("1", "y", "50", "A"));
        Assert.Equal("", dm.AddRiverMarker("r", "1", "2", "x", "R"));
        Assert.Empty(dm.Markers);
        Assert.Empty(dm.Rivers);
    }

    [Fact]
    public void ResolveMarkerID_keeps_a_linked_marker_whose_parent_is_missing()
    {
        var dm = new DefinedMap();
        // A linked key whose parent "gone#" is absent resolves to the marker itself.
        var orphan = new Marker { ID = "#gone#0", Name = "gone#" };
        Assert.Same(orphan, dm.ResolveMarkerID(orphan));
    }

    [Fact]
    public void GenID_adds_a_number_while_the_id_is_taken()
    {
        var oid = Kore.IDFromName("Hills");
        var kore = new Kore { DStore = new DefinitionStore() };
        // With the base id and base id + "1" both taken, GenID moves on to base id + "2"; it looks
        // the ids up through the static Kore.kore.
        kore.DStore.Definitions[oid] = new DefinedMapCreator();
        kore.DStore.Definitions[oid + "1"] = new DefinedMapCreator();
        Kore.kore = kore;
        var dm = new DefinedMap { Name = "Hills" };
        dm.GenID();
        Assert.Equal(oid + "2", dm.ID);
    }

    static DefinedMap Map(string id, int markers, int rivers)
    {
        // Each marker gets a distinct name id + i so that none of them link, and x steps by 100
        // per marker.
        var dm = new DefinedMap { ID = id };
        for (int i = 0; i < markers; i++) dm.AddMarker(i * 100, 0, 50, id + i);
        for (int i = 0; i < rivers; i++) dm.AddRiverMarker(id + "r" + i, 0, 0, 0, "R" + i);
        return dm;
    }

    [Fact]
    public void MarkerMachine_weights_are_running_totals_and_rivers_come_first()
    {
        var a = Map("a", 3, 0);
        var b = Map("b", 0, 0);
        var c = Map("c", 3, 2);
        var mm = new MarkerMachine(new() { ["a"] = a, ["b"] = b, ["c"] = c }, 1);
        // Places per map are a = 3, b = 0 and c = 3 markers + 2 rivers = 5, so the running totals
        // are 3, 3, 8.
        Assert.Equal(new[] { 3, 3, 8 }, mm.Weights.Select(w => w.Item1));
        Assert.Equal(8, mm.MaxWeight);
        // Out of range falls back to the last map that has places, not to an empty one.
        Assert.Same(a, new MarkerMachine(new() { ["a"] = a, ["b"] = b }, 1).Next(5).dm);

        // r keeps its overall value: 6 falls in c, and 6 % 5 = 1 is c's second river.
        var river = mm.Next(6);
        Assert.Same(c, river.dm);
        Assert.Equal(MarkerMachineResult.SingleRiver, river.Type);
        Assert.Equal("cr1", river.River.ID);
        // 4 lies in c, and 4 % 5 = 4; after c's two rivers that is marker index 2.
        var marker = mm.Next(4);
        Assert.Equal(MarkerMachineResult.SingleMarker, marker.Type);
        Assert.Same(c.Markers.Values.ElementAt(2), marker.Marker);

        // With trailing arguments false, true the machine still yields rivers and counts both of
        // c's, while false, false throws ArgumentException.
        var onlyRivers = new MarkerMachine(new() { ["c"] = c }, 1, false, true);
        Assert.Equal(MarkerMachineResult.SingleRiver, onlyRivers.Next(1).Type);
        Assert.Equal(2, onlyRivers.TotRvs);
        Assert.Throws<ArgumentException>(() => new MarkerMachine(new() { ["c"] = c }, 1, false, false));
    }

    [Fact]
    public void MarkerMachine_gives_the_parent_and_its_linked_markers()
    {
        var dm = new DefinedMap { ID = "d" };
        var parent = dm.AddMarker(1, 1, 50, "Kandy");
        dm.AddMarker(2, 2, 50, "Kandy");
        dm.AddMarker(3, 3, 50, "Kandy");
        parent += "#";
        var mm = new MarkerMachine(new() { ["d"] = dm }, 1);
        // Three same-name markers weigh as one place, so every random draw is 0 and Next(0)
        // returns the parent with its two linked markers in order.
        Assert.Equal(1, mm.MaxWeight);
        Assert.Equal(3, mm.TotAll);
        Assert.All(Enumerable.Range(0, 20), _ => Assert.Equal(0, mm.GetRandom()));
        var res = mm.Next(0);
        Assert.Equal(MarkerMachineResult.MarkerList, res.Type);
        Assert.Equal(parent, res.Marker.ID);
        Assert.Equal(new[] { "#" + parent + "0", "#" + parent + "1" }, res.Markers.Select(m => m.ID));
    }

    [Fact]
    public void PIRandom_one_seed_gives_one_sequence_within_bounds()
    {
        // The same seed gives the same sequence, Next(0, 7) stays within 0 to 6, and Next(5, 5)
        // returns 5.
        var a = new PIRandom(42);
        var b = new PIRandom(42);
        var c = new PIRandom(43);
        var seqA = Enumerable.Range(0, 50).Select(_ => a.Next(0, 7)).ToList();
        Assert.Equal(seqA, Enumerable.Range(0, 50).Select(_ => b.Next(0, 7)));
        Assert.NotEqual(seqA, Enumerable.Range(0, 50).Select(_ => c.Next(0, 7)));
        Assert.All(seqA, v => Assert.InRange(v, 0, 6));
        Assert.True(a.Next() >= 0);
        Assert.Equal(5, a.Next(5, 5));
    }
}
