/*
 * Renders a search text box bound both ways to txt, plus a Search button. On click, it scans
 * kore.CachedDMs for entries whose Name contains the text and for marker names that contain it. It
 * then passes the text and both result sets to the SearchResult callback. Blank text passes nulls
 * instead.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tormeria.Maps.Pages.Controls
{
    public class FindMap : ComponentBase
    {
        [Inject] Kore kore { get; set; }
        [Parameter] public Action<string, List<string>,Dictionary<string,List<string>>> SearchResult { get; set; }
        [Parameter] public string txt { get; set; }
        [Parameter] public EventCallback<string> txtChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "clearfix");
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "text");
            builder.AddAttribute(5, "class", "Bordered-Box pull-left");
            builder.AddAttribute(6, "placeholder", "Search Maps, Places...");
            builder.AddAttribute(7, "style", "margin-bottom:10px;border-color:#000;    background-color: rgba(255,255,255,0.24);");
            builder.AddAttribute(8, "value", BindConverter.FormatValue(txt));
            // The browser fires change when the box loses focus, which happens before the button's
            // click, so Search sees the typed text. txtChanged lets the parent keep its bound copy
            // in step.
            builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, async (string v) => { txt = v; await txtChanged.InvokeAsync(v); }, txt));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.OpenElement(11, "button");
            builder.AddAttribute(12, "class", "btn-box pull-right");
            builder.AddAttribute(13, "style", "border-color: #000;");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Search));
            builder.AddContent(15, "Search");
            builder.CloseElement();
            builder.CloseElement();
        }

        private void Search()
        {
            // Null, empty or whitespace-only text skips the scan, and SearchResult receives null
            // for both lists.
            if (!String.IsNullOrWhiteSpace(txt))
            {
                var dList = new List<string>();
                foreach (var d in kore.CachedDMs)
                {
                    // Case-insensitive substring match; "tow" matches "Old Town". dList collects
                    // dictionary keys, whereas mList below is keyed by each value's ID.
                    if (d.Value.Name.Contains(txt, StringComparison.OrdinalIgnoreCase))
                        dList.Add(d.Key);
                }
                var mList = new Dictionary<string,List<string>>();
                foreach (var d in kore.CachedDMs)
                {
                    // Each matching marker name is appended, so duplicate names appear more than
                    // once. Entries that share an ID have their markers merged into one list.
                    foreach (var m in d.Value.Markers.Values.Select(s=>s.Name))
                    {
                        if (m.Contains(txt, StringComparison.OrdinalIgnoreCase))
                        {
                            // A list is created only on the first match, so entries with no
                            // matching marker are absent from mList.
                            if (mList.ContainsKey(d.Value.ID))
                                mList[d.Value.ID].Add(m);
                            else
                            {
                                mList.Add(d.Value.ID, new List<string>());
                                mList[d.Value.ID].Add(m);
                            }
                        }
                    }
                }
                SearchResult?.Invoke(txt,dList,mList);
                // Writes the two counts to the console.
                Console.WriteLine(dList.Count);
                Console.WriteLine(mList.Count);
            }
               
            else SearchResult?.Invoke(txt,null,null);
        }
    }
}
