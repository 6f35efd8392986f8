/*
 * Draws three star images in a centred row and chooses each picture by comparing the Value
 * parameter with that image's own pair of thresholds.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Tormeria.Maps.Pages.Controls
{
    public class Stars : ComponentBase
    {
        [Parameter] public int Value { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "center");
            builder.OpenElement(1, "img");
            // Each image uses star1 above its upper bound, star2 above its lower bound and star3
            // otherwise, with bounds 3/2, 6/5 and 9/8. Value 6 gives star1, star2, star3; 10 gives
            // three star1; 2 or less gives three star3.
            builder.AddAttribute(2, "src", "img/" + (Value > 3 ? "star1" : Value > 2 ? "star2" : "star3") + ".png");
            builder.AddAttribute(3, "style", "width:auto;height:auto;max-width:100px;max-height:100px");
            builder.CloseElement();
            builder.OpenElement(4, "img");
            builder.AddAttribute(5, "src", "img/" + (Value > 6 ? "star1" : Value > 5 ? "star2" : "star3") + ".png");
            builder.AddAttribute(6, "style", "width:auto;height:auto;max-width: 100px; max-height: 100px");
            builder.CloseElement();
            builder.OpenElement(7, "img");
            builder.AddAttribute(8, "src", "img/" + (Value > 9 ? "star1" : Value > 8 ? "star2" : "star3") + ".png");
            builder.AddAttribute(9, "style", "width: auto; height: auto; max-width: 100px; max-height: 100px");
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
