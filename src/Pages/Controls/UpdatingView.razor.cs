/*
 * Static full-screen update screen with no parameters or state: one block of fixed HTML shows a
 * background image, a logo area, five spinner-grow elements and an Updating label. ShowErr draws
 * it while step is 409, during the cache-clearing run before the final reload.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Tormeria.Maps.Pages.Controls
{
    public class UpdatingView : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // AddMarkupContent inserts the string as raw markup in a single frame, so it is not
            // HTML-encoded and its inner elements are not diffed one by one; the quotes are
            // doubled because this is a verbatim string. Each sr-only span gives screen readers
            // text for its spinner.
            builder.AddMarkupContent(0, @"<div style=""width: 100vw; height: auto; min-height:100vh; left: 0; top: 0; position: absolute; background-repeat: no-repeat; background-size: cover; background-image: url('img/back2048.jpg'); min-height: 100vh; overflow-y:scroll"">
    <div style=""width: 100%;padding-top: 14vh;height: 100vh"">
        <center style=""width:100%"">
            <div class=""loadImg"" style=""background-image: url('img/sithiyam.png');background-repeat:no-repeat;background-position:center;background-size:contain""></div>
        </center>
        <center class=""floating-ani"" style=""width:100%"">
            <div class=""spinner-grow"" role=""status"" style=""width: 8vh; height: 8vh;color:#6E4C00""><span class=""sr-only"">Updating...</span></div>
            <div class=""spinner-grow"" role=""status"" style=""width: 8vh; height: 8vh;color:#6E4C00""><span class=""sr-only"">Updating...</span></div>
            <div class=""spinner-grow"" role=""status"" style=""width: 8vh; height: 8vh;color:#6E4C00""><span class=""sr-only"">Updating...</span></div>
            <div class=""spinner-grow"" role=""status"" style=""width: 8vh; height: 8vh;color:#6E4C00""><span class=""sr-only"">Updating...</span></div>
            <div class=""spinner-grow"" role=""status"" style=""width: 8vh; height: 8vh;color:#6E4C00""><span class=""sr-only"">Updating...</span></div>
        </center>
        <center style=""width:100%"">
            <strong style=""font-size:2rem"">...Updating...</strong>
        </center>
    </div>
</div>");
        }
    }
}
