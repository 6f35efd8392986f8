/*
 * Renders nothing: its render tree is empty, so the component adds no markup to the page.
 */
using Microsoft.AspNetCore.Components;

namespace Tormeria.Maps.Pages
{
    public class Footer : ComponentBase
    {

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        }
    }
}
