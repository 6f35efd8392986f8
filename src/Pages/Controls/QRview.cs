/*
 * Turns Url into a QR code at error-correction level Q on every render. The PNG goes inline as a
 * base64 data URI in an img that scales to at most 250 pixels wide.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using QRCoder;

namespace Tormeria.Maps.Pages.Controls
{
    /// <summary>
    /// The QR code of Url as a PNG image.
    /// </summary>
    public class QRview : ComponentBase
    {
        [Parameter] public string Url { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            using var generator = new QRCodeGenerator();
            using var data = generator.CreateQrCode(Url, QRCodeGenerator.ECCLevel.Q);
            // GetGraphic(10) draws each QR module as 10 by 10 pixels. The style on the img then
            // sets the displayed size.
            var png = new PngByteQRCode(data).GetGraphic(10);
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "class", "center-block");
            builder.AddAttribute(2, "src", "data:image/png;base64," + Convert.ToBase64String(png));
            builder.AddAttribute(3, "style", "width:100%;max-width:250px;height:auto");
            builder.CloseElement();
        }
    }
}
