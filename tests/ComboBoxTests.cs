/*
 * Renders ComboBox with three string items, picks "b" in its select element and checks that the
 * callback, SelectedValue, SelectedIndex and the option marked selected all agree.
 */
using Bunit;
using Tormeria.Maps.Pages.Controls;

namespace Tormeria.Maps.Tests;

public class ComboBoxTests : BunitContext
{
    [Fact]
    public void Choosing_an_option_raises_ValueChanged()
    {
        string chosen = null;
        var cut = Render<ComboBox>(ps => ps
            .Add(c => c.Text, "Pick")
            .Add(c => c.DataSource, new List<string> { "a", "b", "c" })
            .Add(c => c.ValueChanged, v => chosen = v));
        cut.Type("select", "b");
        Assert.Equal("b", chosen);
        Assert.Equal("b", cut.Instance.SelectedValue);
        Assert.Equal(1, cut.Instance.SelectedIndex);
        // Option index 2 against SelectedIndex 1 means one option comes before the data items in
        // the rendered list.
        Assert.True(cut.FindAll("option")[2].HasAttribute("selected"));
    }
}
