/*
 * Renders a fixed row of four identical advertisement cards, each showing a price placeholder,
 * inside a div with id "Advi". After the first render it calls the JavaScript function
 * "animatethis" on that div, passing 15000 unchanged as a second argument.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Threading.Tasks;

namespace Tormeria.Maps.Pages
{
    public class AdView : ComponentBase
    {


        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // All of the markup is static text with no parameters, so every instance renders the
            // same four cards and re-renders never change the output.
            __builder.AddMarkupContent(0, "<div id=\"Advi\" class=\"row Bordered-Box-no-padding scrolling-wrapper\" style=\"margin-bottom:10px;margin-left:0px;\">\r\n    <div class=\"AdContent col-md-3 scrolling-card\" style=\"padding:0;background-color:cornsilk\">\r\n        <center>\r\n            <h3 style=\"width:100%;margin-top:10px; margin-bottom:5px;\">Advertisement</h3>\r\n            <label style=\"margin:0px 5px\">Rs.xxxx.xx Per Month</label>\r\n        </center>\r\n    </div>\r\n    <div class=\"AdContent col-md-3 scrolling-card\" style=\"padding:0;background-color:cornsilk\">\r\n        <center>\r\n            <h3 style=\"width:100%;margin-top:10px; margin-bottom:5px;\">Advertisement</h3>\r\n            <label style=\"margin:0px 5px\">Rs.xxxx.xx Per Month</label>\r\n        </center>\r\n    </div>\r\n    <div class=\"AdContent col-md-3 scrolling-card\" style=\"padding:0;background-color:cornsilk\">\r\n        <center>\r\n            <h3 style=\"width:100%;margin-top:10px; margin-bottom:5px;\">Advertisement</h3>\r\n            <label style=\"margin:0px 5px\">Rs.xxxx.xx Per Month</label>\r\n        </center>\r\n    </div>\r\n    <div class=\"AdContent col-md-3 scrolling-card\" style=\"padding:0;background-color:cornsilk\">\r\n        <center>\r\n            <h3 style=\"width:100%;margin-top:10px; margin-bottom:5px;\">Advertisement</h3>\r\n            <label style=\"margin:0px 5px\">Rs.xxxx.xx Per Month</label>\r\n        </center>\r\n    </div>\r\n</div>");
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Limited to firstRender, so "animatethis" runs once per component instance and later
            // re-renders do not start it again.
            if (firstRender)
            {
                // The selector "#Advi" must match the id in the markup above, or the script gets a
                // selector that finds nothing.
                await Js.InvokeVoidAsync("animatethis", new object[] { "#Advi", 15000 });
            }
        }
        /// <summary>
        /// Filled in by dependency injection before any lifecycle method runs, so it is already set
        /// when OnAfterRenderAsync uses it.
        /// </summary>
        [Inject] private IJSRuntime Js { get; set; }
    }
}
