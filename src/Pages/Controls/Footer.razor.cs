/*
 * Renders one centered block with a 20-pixel margin and no content, written as raw markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Tormeria.Maps.Pages.Controls
{
    public class Footer : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<center style=\"margin:20px;\">\r\n\r\n</center>");
        }
    }
}
