/*
 * Renders a static page of four bordered sections, each pairing a text column with an image column
 * and alternating which side comes first. The first three are emitted as raw markup composed by
 * AboutSection. The fourth is built element by element so that its image can carry a click
 * handler. Clicks on that image raise a counter held in the component instance. When the counter
 * reaches its threshold, the page awaits an initialisation call on the injected Kore service and
 * navigates according to the result.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Tormeria.Maps.Pages
{
    [Route("/intro")]
    public class Intro : ComponentBase
    {
        private const string AboutText =
            "<div class=\"col-md-6 animate-box\">" +
            "<span>About Our University</span>" +
            "<h2>Welcome to Education Website</h2>" +
            "<p>Nam nec tellus a odio tincidunt auctor a ornare odio. Sed non mauris vitae erat cauctor eu in elit. Class aptent taciti sociosqu ad litora torquent per conubia nostra, per Mauris in erat justo.</p>" +
            "<p>Nullam ac urna eu felis dapibus condimentum sit amet a augue. Sed non neque elit. Sed ut imperdiet nisi. Proin condimentum fermentum nunc. Etiam pharetra, erat sed.</p>" +
            "<p>Nam nec tellus a odio tincidunt auctor a ornare odio. Sed non mauris vitae erat cauctor eu in elit. Class aptent taciti sociosqu ad litora torquent per conubia nostra, per Mauris in erat justo.</p>" +
            "</div>";

        private const string AboutImage =
            "<div class=\"col-md-6\">" +
            "<img class=\"img-responsive\" src=\"img/img_bg_2.jpg\" alt=\"Free HTML5 Bootstrap Template\">" +
            "</div>";

        /// <summary>
        /// Wraps two column blocks in the shared outer container; the argument order decides which
        /// column renders first, so swapping the arguments mirrors the layout.
        /// </summary>
        private static string AboutSection(string left, string right)
        {
            return "<div id=\"fh5co-about\"><div class=\"container\"><div class=\"Bordered-Box clearfix\" style=\"padding: 15px 0px;\">"
                + left + right
                + "</div></div></div>";
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, AboutSection(AboutText, AboutImage));
            builder.AddMarkupContent(1, AboutSection(AboutImage, AboutText));
            builder.AddMarkupContent(2, AboutSection(AboutText, AboutImage));

            // Markup content is inserted as raw HTML and cannot carry an event handler, so this
            // section rebuilds the same structure with OpenElement and AddAttribute in order to
            // attach onclick to the image; its sequence numbers continue after 2.
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "id", "fh5co-about");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "container");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "Bordered-Box clearfix");
            builder.AddAttribute(9, "style", "padding: 15px 0px;");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-md-6");
            builder.OpenElement(12, "img");
            builder.AddAttribute(13, "class", "img-responsive");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Click));
            builder.AddAttribute(15, "src", "img/img_bg_2.jpg");
            builder.AddAttribute(16, "alt", "Free HTML5 Bootstrap Template");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(17, AboutText);

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        [Inject]
        NavigationManager navman { get; set; }

        [Inject]
        Kore kore { get; set; }
        /// <summary>
        /// Counts clicks on the image for the lifetime of this component instance.
        /// </summary>
        int count = 0;

        private async void Click()
        {
            count++;
            // The 25th click enters the branch and resets the counter to 10, so each later run
            // needs 15 more clicks: clicks 26 to 40 raise the counter from 11 back to 25.
            if (count == 25)
            {
                count = 10;

                int init = await kore.Init();
                // An Init result of 0 sends the user to the root route; any other value goes to
                // /error.
                if (init == 0)
                {
                    navman.NavigateTo("/");
                }
                else
                {
                    navman.NavigateTo("/error");
                    return;
                }
            }
        }
    }
}
