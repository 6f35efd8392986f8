/*
 * Renders a horizontally scrolling row of four identical ad images and asks a JavaScript function
 * to animate that row once, after the first render. While the Click parameter is true, each of the
 * first three images counts its own taps. Twenty taps either set a flag on the injected Kore
 * service and navigate, or write a file. The counters live as long as the component instance.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;
using Tormeria.Maps.Data;
using Microsoft.JSInterop;

namespace Tormeria.Maps.Pages.Controls
{
    public class AdView : ComponentBase
    {
        [Inject] Kore kore { get; set; }
        [Inject] NavigationManager NavMan { get; set; }
        [Inject] IJSRuntime Js { get; set; }
        [Parameter] public bool Click { get; set; }
        string Id;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "Advi");
            builder.AddAttribute(2, "class", "row Bordered-Box-no-padding scrolling-wrapper");
            builder.AddAttribute(3, "style", "margin-bottom:10px;margin-left:0px;");
            // Ads start at 5, 11, 17 and 23, and each uses five sequence numbers (seq to seq+4).
            // The ranges therefore never overlap and stay the same on every render, which the
            // render-tree diff relies on.
            AddAd(builder, 5, Click1);
            AddAd(builder, 11, Click2);
            AddAd(builder, 17, Click3);
            AddAd(builder, 23, Click4);
            builder.CloseElement();
        }

        private void AddAd(RenderTreeBuilder builder, int seq, Action onClick)
        {
            builder.OpenElement(seq, "img");
            builder.AddAttribute(seq + 1, "class", "AdContent col-md-3 scrolling-card");
            builder.AddAttribute(seq + 2, "src", "/img/alex.png");
            builder.AddAttribute(seq + 3, "style", "padding:0;");
            // Wrapping the Action in an EventCallback tied to this component makes Blazor
            // re-render the component after each click.
            builder.AddAttribute(seq + 4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                Id = DateTime.Now.Ticks.ToString();
                // Runs only on the first render, once the div with id Advi exists in the DOM. The
                // selector must match the id set in BuildRenderTree.
                await Js.InvokeVoidAsync("animatethis", "#Advi",5000);
            }
        }
        /// <summary>
        /// The counters are never reset, so every tap from the twentieth onward repeats the action.
        /// </summary>
        int Taps1 = 0, Taps2 = 0,Taps3=0;
        private void Click1()
        {
            // While Click is false, taps are not counted at all.
            if (!Click) return;
            Taps1++;
            if (Taps1 < 20)
                return;
            kore.AdminEnabled=true;
            NavMan.NavigateTo("/Define",false);
        }        
        private void Click2()
        {
            if (!Click) return;
            Taps2++;
            if (Taps2 < 20)
                return;
            kore.AdminPanel=true;
            NavMan.NavigateTo("/AdminPanel",false);
        }        
       
        /// <summary>
        /// Declared async void so it fits the Action parameter of AddAd. The click handler
        /// therefore cannot await the file write.
        /// </summary>
        private async void Click3()
        {
            if (!Click) return;
            Taps3++;
            if (Taps3 < 20)
                return;
            await FileClient.WriteFile(Kore.AdDisableFile,"true");
        }
        private void Click4()
        {
        }
    }
}
