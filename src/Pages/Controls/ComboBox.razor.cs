/*
 * Renders a select element from a list of strings, with an optional disabled placeholder option,
 * and binds its value both ways. A browser change event goes through the binder into the
 * SelectedValue setter. The setter stores the value, raises ValueChanged and requests a re-render.
 * BuildRenderTree then marks the matching option as selected and records its position in
 * SelectedIndex.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;

namespace Tormeria.Maps.Pages.Controls
{
    public class ComboBox : ComponentBase
    {
        [Parameter] public string Text { get; set; }
        [Parameter] public string CssClass{ get; set; }
        [Parameter] public string Style{ get; set; }
        [Parameter] public string Id { get; set; }
        [Parameter] public List<string> DataSource { get; set; }
        [Parameter] public bool Required { get; set; }
        [Parameter] public int SelectedIndex { get; set; }
        string vSel;
        /// <summary>
        /// Null and unchanged values are ignored, so ValueChanged fires only on a real change;
        /// setting "B" when "B" is already selected does nothing. Blazor also assigns parameters
        /// through this setter, so a value passed in by the parent raises ValueChanged too.
        /// </summary>
        [Parameter] public string SelectedValue { 
            get {
                return vSel;
            }
            set { 
                if(value == null)
                    return;
                if(vSel!=value)
                {
                    vSel = value;
                    ValueChanged?.Invoke(value);
                    StateHasChanged();
                }
            }
        }
        [Parameter] public Action<string> ValueChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "select");
            builder.AddAttribute(1, "class", CssClass);
            builder.AddAttribute(2, "id", Id);
            builder.AddAttribute(3, "style", Style);
            builder.AddAttribute(4, "value", BindConverter.FormatValue(SelectedValue));
            builder.AddAttribute(5, "onchange", EventCallback.Factory.CreateBinder(this, (string v) => SelectedValue = v, SelectedValue));
            // Tells the renderer that the onchange binder updates the value attribute, so the
            // value the browser changes is kept in step with the render tree.
            builder.SetUpdatesAttributeName("value");
            if (Text != null)
            {
                // The placeholder is rendered selected and disabled, so it shows until the user
                // picks a real item and cannot be picked itself.
                builder.OpenElement(8, "option");
                builder.AddAttribute(9, "selected", true);
                builder.AddAttribute(10, "disabled", true);
                builder.AddAttribute(11, "value", true);
                builder.AddContent(12, Text);
                builder.CloseElement();
            }
            if (DataSource != null)
            {
                for (int i = 0; i < DataSource.Count; i++)
                {
                    string item = DataSource[i];
                    // The selected and unselected options use different sequence numbers, so the
                    // diff treats them as different frames. If DataSource holds duplicates, each
                    // copy equal to SelectedValue is marked selected; with ["A","B","B"] and "B",
                    // SelectedIndex ends at 2.
                    if (SelectedValue != item)
                    {
                        builder.OpenElement(15, "option");
                        builder.AddAttribute(16, "value", item);
                        builder.AddContent(17, item);
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(20, "option");
                        builder.AddAttribute(21, "selected", true);
                        builder.AddAttribute(22, "value", item);
                        builder.AddContent(23, item);
                        builder.CloseElement();
                        // SelectedIndex is set only while rendering and only on a match; when no
                        // item matches, it keeps its earlier value.
                        SelectedIndex = i;
                    }
                }
            }
            builder.CloseElement();
        }
    }
}
