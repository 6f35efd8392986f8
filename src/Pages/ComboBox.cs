/*
 * Renders a select element whose options come from DataSource, optionally preceded by a disabled,
 * preselected placeholder option that shows Text. The selection is two-way. The select's value
 * comes from SelectedValue, and the change event writes the chosen string back through the
 * SelectedValue setter. That setter stores it in vSel, invokes ValueChanged and asks for a
 * re-render. While the options are built, the one equal to SelectedValue is marked selected and
 * its position is copied into SelectedIndex.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tormeria.Maps.Pages
{
    public class ComboBox : ComponentBase
    {
        /// <summary>
        /// Backing store for SelectedValue, kept separately so the setter can skip null and
        /// unchanged values.
        /// </summary>
        private string vSel;



        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "select");
            __builder.AddAttribute(1, "class", this.CssClass);
            __builder.AddAttribute(2, "id", this.Id);
            __builder.AddAttribute(3, "style", this.Style);
            __builder.AddAttribute(4, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this.SelectedValue));
            __builder.AddAttribute<ChangeEventArgs>(5, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => SelectedValue = __value, this.SelectedValue));
            __builder.SetUpdatesAttributeName("value");
            __builder.AddMarkupContent(6, "\r\n");
            // The placeholder appears only when Text is not null, and it is both selected and
            // disabled, so it shows until the user picks a real option.
            if (this.Text != null) {
                __builder.AddContent(7, "        ");
                __builder.OpenElement(8, "option");
                __builder.AddAttribute(9, "selected", true);
                __builder.AddAttribute(10, "disabled", true);
                __builder.AddAttribute(11, "value", true);
                __builder.AddContent(12, this.Text);
                __builder.CloseElement();
                __builder.AddMarkupContent(13, "\r\n");
            }
            if (this.DataSource != null)
            {
                // Options keep list order. With duplicate entries, each equal one is marked
                // selected and SelectedIndex ends on the last. For example, ["A","B","A"] with
                // SelectedValue "A" leaves SelectedIndex at 2.
                for (int Idx = 0; Idx < this.DataSource.Count(); Idx++)
                {
                    string Opt = this.DataSource[Idx];
                    // Plain string equality, so case matters. When SelectedValue is null, nothing
                    // matches and no option gets the selected attribute.
                    if (this.SelectedValue != Opt)
                    {
                        __builder.AddContent(14, "                ");
                        __builder.OpenElement(15, "option");
                        __builder.AddAttribute(16, "value", Opt);
                        __builder.AddContent(17, Opt);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(18, "\r\n");
                    }
                    else
                    {
                        __builder.AddContent(19, "                ");
                        __builder.OpenElement(20, "option");
                        __builder.AddAttribute(21, "selected", true);
                        __builder.AddAttribute(22, "value", Opt);
                        __builder.AddContent(23, Opt);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(24, "\r\n");
                        // SelectedIndex is only written here during rendering, and only on a
                        // match. If no option matches, it keeps whatever value it had before.
                        this.SelectedIndex = Idx;
                    }
                }
            }
            __builder.CloseElement();
        }

        [Parameter] public string Text { get; set; }
        [Parameter] public string CssClass { get; set; }
        [Parameter] public string Style { get; set; }
        [Parameter] public string Id { get; set; }
        [Parameter] public List<string> DataSource { get; set; }
        [Parameter] public bool Required { get; set; }
        [Parameter] public int SelectedIndex { get; set; }
        [Parameter]
        public string SelectedValue
        {
            get { return this.vSel; }
            set
            {
                // A null value is ignored, so a parent cannot clear the selection by passing null,
                // and the previous value stays in place.
                if (value == null) { return; }
                // Setting the value it already holds does nothing: no callback and no re-render. A
                // parent that passes back the value it just got from ValueChanged therefore causes
                // no further call.
                if (this.vSel != value)
                {
                    this.vSel = value;
                    if (ValueChanged != null)
                    {
                        // This also runs when a parent sets the parameter to a new value, not only
                        // when the user changes the select.
                        ValueChanged(value);
                    }
                    this.StateHasChanged();
                }
            }
        }
        /// <summary>
        /// A plain Action rather than an EventCallback, so invoking it does not re-render the
        /// parent by itself.
        /// </summary>
        [Parameter] public Action<string> ValueChanged { get; set; }



    }
}
