/*
 * Renders a Share button, a line for its outcome and a QRview of QRUrl. The text handed out by
 * Share is Url, while the QR code encodes QRUrl, so the two can differ. A tap passes Url to
 * ShareClient.Share and stores "Shared" or "Not shared" in result. The component re-renders after
 * the handler, which shows that result.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Tormeria.Maps.Data;

namespace Tormeria.Maps.Pages.Controls
{
    /// <summary>
    /// A Share button that hands Url to the app shell, and the QR code of QRUrl.
    /// </summary>
    public class ShareDialog : ComponentBase
    {
        [Parameter] public string Url { get; set; }
        [Parameter] public string QRUrl { get; set; }
        /// <summary>
        /// Empty until the first tap, so the paragraph renders with no text before then.
        /// </summary>
        string result = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "center");
            builder.AddAttribute(1, "style", "margin-top:10px");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "type", "button");
            builder.AddAttribute(4, "class", "btn-box");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Share));
            builder.AddContent(6, "Share");
            builder.CloseElement();
            builder.OpenElement(7, "p");
            builder.AddContent(8, result);
            builder.CloseElement();
            builder.OpenComponent<QRview>(9);
            builder.AddAttribute(10, "Url", QRUrl);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private async Task Share()
        {
            // A false result from the share call shows as "Not shared". Nothing is retried.
            result = await ShareClient.Share(Url) ? "Shared" : "Not shared";
        }
    }
}
