/*
 * Result overlay built from its parameters alone. When ShowPic is on, it draws a full-screen
 * animated layer holding an optional heading, the Stars component fed StarValue, the ShareDialog
 * fed the share links, and the caller's Bottom fragment. An optional hidden audio element follows.
 * After the first render it asks the JavaScript function PlayTrack to play the element with id
 * audiodialog, which ties the id written in BuildRenderTree to that call.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Tormeria.Maps.Pages.Controls
{
    public class TestEnd : ComponentBase
    {
        /// <summary>
        /// With these defaults the picture, stars and share block stay on under a congratulation
        /// heading unless the caller turns them off.
        /// </summary>
        [Parameter] public bool ShowPic { get; set; } = true;
        [Parameter] public bool Bad { get; set; } = false;
        [Parameter] public string? Text { get; set; } = "Congratulations!";
        [Parameter] public bool ShowStars { get; set; } = true;
        [Parameter] public bool ShowBackgroundImage { get; set; }
        [Parameter] public bool ShowShare { get; set; } = true;
        [Parameter] public bool PlayAudio { get; set; }
        /// <summary>
        /// Has no default; a null or blank value leaves out the audio element even when PlayAudio
        /// is true.
        /// </summary>
        [Parameter] public string AudioSrc { get; set; }
        [Parameter] public RenderFragment? Bottom { get; set; }
        [Parameter] public int StarValue { get; set; }
        [Parameter] public string ShareLink { get; set; }
        [Parameter] public string ShareQRLink { get; set; }

        [Inject] IJSRuntime js { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ShowPic)
            {
                builder.OpenElement(0, "div");
                // The background image is added only when ShowBackgroundImage is set; the rest of
                // the style, including the bummer animation starting from scale(0,0) and the
                // vertical scrolling, is fixed.
                builder.AddAttribute(1, "style", "width: 100vw; height: auto; min-height:100vh; left: 0; top: 0; position: absolute; background-repeat: no-repeat; background-size: cover; "
                    + (ShowBackgroundImage ? "background-image: url('img/back2048.jpg');" : "")
                    + " min-height: 100vh; -webkit-animation: bummer 1s; animation: bummer 1s; -webkit-transform: scale(0,0); transform: scale(0,0); -webkit-animation-fill-mode: forwards; animation-fill-mode: forwards; overflow-y:scroll");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "fill");
                // A blank Text drops the heading and also changes the top margin below from 20px
                // to 50px.
                if (!string.IsNullOrWhiteSpace(Text))
                {
                    builder.OpenElement(4, "center");
                    builder.OpenElement(5, "h1");
                    builder.AddAttribute(6, "style", "margin:10px 0px;text-shadow: 0 0 20px #0f0f0f; ");
                    builder.AddContent(7, Text);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.OpenElement(8, "center");
                builder.AddAttribute(9, "class", "clearfix");
                builder.AddAttribute(10, "style", "width:100%;height:120px; left: 0; top: 0;");
                builder.OpenElement(11, "div");
                // Example: Text "Congratulations!" gives margin-top:20px, while Text "" or null
                // gives margin-top:50px.
                builder.AddAttribute(12, "style", "margin-top:" + (string.IsNullOrWhiteSpace(Text) ? "50px" : "20px"));
                if (ShowStars)
                {
                    builder.OpenComponent<Stars>(13);
                    builder.AddAttribute(14, "Value", StarValue);
                    builder.CloseComponent();
                }
                if (ShowShare)
                {
                    builder.OpenComponent<ShareDialog>(15);
                    builder.AddAttribute(16, "Url", ShareLink);
                    builder.AddAttribute(17, "QRUrl", ShareQRLink);
                    builder.CloseComponent();
                }
                builder.OpenElement(18, "center");
                builder.AddAttribute(19, "class", "clearfix");
                // Bottom may be null, and then no content is added.
                builder.AddContent(20, Bottom);
                builder.CloseElement();
                // These four closes end, in order, the inner div, the clearfix center, the fill
                // div and the outer full-screen div.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // The audio element is rendered whether or not ShowPic is on, and the hide class keeps
            // it out of view.
            if (PlayAudio && !string.IsNullOrWhiteSpace(AudioSrc))
            {
                builder.OpenElement(21, "audio");
                builder.AddAttribute(22, "id", "audiodialog");
                builder.AddAttribute(23, "class", "hide");
                builder.AddAttribute(24, "src", AudioSrc);
                builder.CloseElement();
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Only the first render calls PlayTrack, so later re-renders do not call it again; the
            // single & evaluates both operands but gives the same result as &&.
            if (PlayAudio & firstRender)
                await js.InvokeVoidAsync("PlayTrack", "audiodialog");
            await base.OnAfterRenderAsync(firstRender);
        }


    }
}
