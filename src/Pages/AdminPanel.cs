/*
 * Gives an admin screen that only opens when kore.AdminPanel is on and, after that, only once
 * kore.Init(true) returns 0. Until then it shows just the heading and msg. Once Init succeeds,
 * IsInit reveals a password box and a Sign in button. When kore reports IsAuthed, it also lists
 * every definition in kore.DStore with a Delete button, plus a Reload button. Each handler puts
 * its outcome in msg, which the h5 shows on the re-render that follows the handler. The password
 * typed for sign-in is the same one Delete sends.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Tormeria.Maps.Pages
{
    /// <summary>
    /// Admin screen: sign in to the management server, delete definitions, reload the stores.
    /// Opened by the ad strip once kore.AdminPanel is on.
    /// </summary>
    [Route("/AdminPanel")]
    public class AdminPanel : ComponentBase
    {
        [Inject] Kore kore { get; set; }
        [Inject] NavigationManager navman { get; set; }

        /// <summary>
        /// Stays false until the first-render checks and Init have passed, which hides the form
        /// while loading or being redirected.
        /// </summary>
        public bool IsInit = false;
        public string msg { get; set; } = "";
        public string Password { get; set; } = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            builder.AddMarkupContent(2, "<h3>Admin Panel</h3>");
            builder.OpenElement(3, "h5");
            builder.AddContent(4, msg);
            builder.CloseElement();
            if (IsInit)
            {
                builder.OpenElement(5, "input");
                builder.AddAttribute(6, "type", "password");
                builder.AddAttribute(7, "placeholder", "Management password");
                builder.AddAttribute(8, "value", BindConverter.FormatValue(Password));
                // The binder writes Password on the change event, when the box loses focus, not on
                // each keystroke.
                builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, v => Password = v, Password));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.OpenElement(10, "button");
                builder.AddAttribute(11, "class", "btn-box");
                builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SignIn));
                builder.AddContent(13, "Sign in");
                builder.CloseElement();
                // The definition list and Reload appear only after kore reports a successful Auth.
                // SignIn's re-render is what first shows them.
                if (kore.IsAuthed)
                {
                    builder.OpenElement(14, "div");
                    builder.AddAttribute(15, "class", "list-group");
                    foreach (DefinedMapCreator d in kore.DStore.Definitions.Values)
                    {
                        // The ID is read into a local when the page renders, so each Delete button
                        // sends the ID printed beside it.
                        string id = d.ID;
                        builder.OpenElement(16, "div");
                        builder.AddAttribute(17, "class", "list-group-item clearfix");
                        builder.AddContent(18, d.Name + " (" + id + ")");
                        builder.OpenElement(19, "button");
                        builder.AddAttribute(20, "class", "btn-sm btn-danger pull-right");
                        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Delete(id)));
                        builder.AddContent(22, "Delete");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.OpenElement(23, "button");
                    builder.AddAttribute(24, "class", "btn-box");
                    builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reload));
                    builder.AddContent(26, "Reload");
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // Redirects home unless the admin switch is already on. Nothing else loads in that
                // case.
                if (!kore.AdminPanel)
                {
                    navman.NavigateTo("/");
                    return;
                }
                // Init(true) must return 0 before anything is shown; any other result sends the
                // user to the error page.
                if (await kore.Init(true) != 0)
                {
                    navman.NavigateTo("/error");
                    return;
                }
                IsInit = true;
                // A render in OnAfterRenderAsync does not trigger another render, so the form only
                // appears after this explicit call.
                StateHasChanged();
            }
        }

        private async Task SignIn()
        {
            // Whatever Auth returns is shown after the label. For example, the tests expect a
            // wrong password to put 401 here.
            msg = "Sign in : " + await kore.Auth(Password);
        }

        private async Task Delete(string id)
        {
            // Sends the password as it stands in the box, whether or not sign-in succeeded with
            // it.
            TransmitRes res = await kore.DeleteDM(Password, id);
            msg = res.Code + " " + res.Msg;
        }

        private async Task Reload()
        {
            // Reload's boolean picks the message: true means the stores changed.
            msg = await kore.Reload() ? "App has been updated" : "Nothing has changed";
        }
    }
}
