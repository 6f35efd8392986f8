/*
 * Error and start-up page that, after its first render, gets an integer code from the injected
 * Kore service and turns it into what the page shows. Ref does the work: it calls the GoForward
 * script, calls kore.Init(true) when err holds no integer, resets the view state, sets msg, descr,
 * step and ShowHomeButt according to the code, then asks for a re-render. BuildRenderTree reads
 * only that state: it draws a message box when msg or descr has text, and a block for step 1, 409
 * or 404. The Reload button re-enters Ref and repeats the whole sequence.
 */
using System;
using System.Threading.Tasks;
using Tormeria.Maps.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Tormeria.Maps.Pages.Controls
{
    [Route("/error")]
    [Route("/error/{err}")]
    public class ShowErr : ComponentBase
    {
        [Inject] NavigationManager navman { get; set; }
        [Inject] Kore kore { get; set; }
        [Inject] IJSRuntime Js { get; set; }

        public string descr { get; set; }
        public bool ShowHomeButt { get; set; }

        public bool ShowReloadButt { get; set; }

        /// <summary>
        /// Selects the block drawn under the message box; only 1, 409 and 404 draw anything, and
        /// any other value adds nothing.
        /// </summary>
        public int step { get; set; }


        /// <summary>
        /// Comes from the /error/{err} route; Ref writes the code it ends up with back into it as
        /// text.
        /// </summary>
        [Parameter] public string? err { get; set; }
        public string? msg { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "clearfix");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container");
            // The box is skipped only when both strings are null or whitespace, which is how code
            // 1 hides it by blanking them.
            if (!string.IsNullOrWhiteSpace(msg) || !string.IsNullOrWhiteSpace(descr))
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "Bordered-Box");
                builder.OpenElement(6, "center");
                builder.OpenElement(7, "h3");
                builder.AddContent(8, msg);
                builder.CloseElement();
                builder.OpenElement(9, "p");
                builder.AddContent(10, descr);
                builder.CloseElement();
                if (ShowHomeButt)
                {
                    // Blazor's diffing matches frames by these sequence numbers, so each call
                    // keeps a fixed literal tied to its place in the source rather than a number
                    // computed at render time.
                    builder.OpenElement(21, "button");
                    builder.AddAttribute(22, "class", "btn-box");
                    builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => navman.NavigateTo("/")));
                    builder.AddContent(24, "Home");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            switch (step)
            {
                case 1:
                    builder.OpenComponent<Intro>(11);
                    builder.CloseComponent();
                    break;
                case 409:
                    builder.OpenComponent<UpdatingView>(12);
                    builder.CloseComponent();
                    break;
                case 404:
                    builder.AddMarkupContent(13, "<img src=\"img/no_internet_Hi.png\" width=\"100%\" style=\"height:auto;margin-top:25px\">");
                    builder.OpenElement(14, "center");
                    builder.AddAttribute(15, "style", "margin-top:15px");
                    builder.OpenElement(16, "button");
                    builder.AddAttribute(17, "style", "font-size:2rem");
                    builder.AddAttribute(18, "class", "btn-box");
                    // Wrapping Reload as a Func<Task> lets the event callback await the whole Ref
                    // run and then re-render the component.
                    builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Reload)));
                    builder.AddContent(20, "Reload");
                    builder.CloseElement();
                    builder.CloseElement();
                    break;
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Ref runs only on the first render; the StateHasChanged calls inside Ref cause further
        /// renders, and the firstRender check keeps those renders from starting Ref again.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                await Ref();
            }
        }

        private async Task Ref()
        {
            // GoForward runs before the code is worked out, on every Ref call, including retries
            // from Reload.
            await Js.InvokeVoidAsync("GoForward");

            err = ""; //for debub
            int ierr;
            // When err holds no integer, the code comes from kore.Init(true) and is written back
            // into err; otherwise TryParse has already filled ierr.
            if (string.IsNullOrEmpty(err) || !int.TryParse(err, out ierr))
            {
                try
                {
                    kore.IsInit = false;
                    ierr = await kore.Init(true);
                    err = ierr.ToString();
                }
                catch (Exception ex)
                {
                    // Any exception from Init is reported as code 306, and descr receives the
                    // exception, its inner exception, both stack traces and Kore.Version so the
                    // user can send them on.
                    err = "306";
                    ierr = 306;
                    msg = "Sithiyam App has malfunctioned... and it's very bad. Try updating sithiyam app. \n \n "+
                        "Please send the following text to support@helpdesk.example It will be very helpful to fix this problem.";
                    descr = string.Format("Sithiyam Kore Initializing failed \n {0} : {1} \n Inner :  {2} {3} \n Trace : {4} \n Inner Trace : {5} \n Version :{6}", 
                        ex, ex.Message, ex.InnerException,ex.InnerException?.Message, ex.StackTrace,ex.InnerException?.StackTrace,Kore.Version);
                }
            }
            ShowHomeButt = false;
            ShowReloadButt = false;
            step = 0;
            // Home and Reload flags and the step are reset here, and only the 0 and 409 branches
            // turn Home back on.
            switch (ierr)
            {
                case 0:
                    msg = "There is no Error. How did you sea this?";
                    await Js.InvokeVoidAsync("GoBack");
                    ShowHomeButt = true;
                    break;
                // Code 1 blanks both strings so the message box disappears and only Intro is
                // drawn.
                case 1:
                    msg = "";
                    descr = "";
                    step = 1;
                    break;
                case 409:
                    msg = "Sithiyam just got better! \n Update available";
                    step = 409;
                    // Rendering first and then waiting 200 ms lets UpdatingView appear before the
                    // cache loop starts, and that loop takes over five seconds.
                    StateHasChanged();
                    await Task.Delay(200);
                    await UpdateWebApp();
                    ShowHomeButt = true;
                    break;
                // Code 404 leaves Home off and relies on the Reload button drawn for step 404 to
                // retry.
                case 404:
                    msg = "No Internet";
                    step = 404;
                    break;
                case 500:
                    msg = "Sithiyam App has malfunctioned... It's very bad... Worse, we are not sure what is wrong";
                    descr = "Try updating sithiyam app. \n Please email support@helpdesk.example for assistance \n Version :001 \n ";
                    break;
                // For 306, msg and descr were already filled in the catch above, so nothing here
                // overwrites them.
                case 306:
                    break;
                // Any other code from Init gets a generic message and no step block.
                default:
                    msg = "Unknown error occured. Please contact Developers on support@helpdesk.example";
                    break;
            }

            // This final call re-renders so the state set by the switch shows, because Ref is not
            // run as a UI event handler when it is called from OnAfterRenderAsync.
            StateHasChanged();
        }

        private async Task UpdateWebApp()
        {
            // Ten plain clears run 500 ms apart, then one clear with reload runs last; every
            // result is discarded, so a failed request does not stop the sequence.
            for (int i = 0; i < 10; i++)
            {
                _ = await CacheClient.ClearCache();
                await Task.Delay(500);
            }
            _ = await CacheClient.ClearCache(true);
        }

        private async Task ClearCache()
        {
            _ = await CacheClient.ClearCache(true);
            StateHasChanged();
        }

        /// <summary>
        /// Handles the Reload button on the 404 view and reruns the full Ref sequence, including
        /// GoForward and a new Init.
        /// </summary>
        private async Task Reload()
        {
            await Ref();
        }
    }
}
