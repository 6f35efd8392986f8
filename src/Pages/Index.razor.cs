/*
 * Builds the root page as a Blazor component: a collapsible side menu with search, map-type
 * shortcuts and share links, three test-mode links, education-level radio buttons, a map-type
 * switcher heading and a list of map cards that each link to a test. Map data comes from the
 * injected Kore service. Its Init call runs after the first render, and again from Reload. A zero
 * result sets IsInit so the main UI renders; any other result navigates to /error. Event handlers
 * change the filter fields Selmapt, EduLevel, searching and SearchList, and BuildRenderTree reads
 * them on the next render to filter kore.DStore.Definitions. The FindMap child reports search hits
 * through onSearch, which stores the matching IDs and closes the menu through a JavaScript call.
 */
using System;
using System.Threading.Tasks;
using Tormeria.Maps;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Collections.Generic;
using System.Linq;
using Tormeria.Maps.Data;

namespace Tormeria.Maps.Pages
{
    /// <summary>
    /// Serves this component at the site root, so it is the page shown when the app opens at "/".
    /// </summary>
    [Route("/")]
    public class Index : ComponentBase
    {
        /// <summary>
        /// Used only to leave the page for /error when Kore initialisation returns a non-zero code.
        /// </summary>
        [Inject]
        private NavigationManager navman { get; set; }
        /// <summary>
        /// Shared service holding DStore, whose Definitions dictionary supplies every map card and
        /// badge count here; DStore may be null before Init, so every render-time read is
        /// null-guarded.
        /// </summary>
        [Inject]
        private Kore kore { get; set; }
        /// <summary>
        /// Used by onSearch to call the page-level JavaScript function HideCollapse.
        /// </summary>
        [Inject]
        private IJSRuntime Js { get; set; }

        /// <summary>
        /// Gates the whole main UI in BuildRenderTree; until Ref sets it after a zero Init result,
        /// only the message area, ad view and footer render.
        /// </summary>
        public bool IsInit = false;
        /// <summary>
        /// Drives the message area. The value "noin" shows the no-internet image and a Reload
        /// button; any other non-blank text shows a red alert containing the text; blank or
        /// whitespace shows nothing. Ref clears it on every after-render pass.
        /// </summary>
        public string msg = "";

        /// <summary>
        /// Filled in Ref with one false entry per map definition, so its length matches
        /// Definitions.Count at the time of the first successful Init.
        /// </summary>
        private List<bool> Togle;
        //SearchResult
        private bool searching;
        /// <summary>
        /// Two-way bound to FindMap's txt parameter and echoed in the "Showing Results For" banner;
        /// ClearSearch resets it to an empty string.
        /// </summary>
        private string searchtxt;

        /// <summary>
        /// IDs of maps that matched the last non-blank search; read only while searching is true,
        /// and created empty in Ref before Init so it is non-null before any search.
        /// </summary>
        private List<string> SearchList;

        /// <summary>
        /// Chooses which of three sections is visible: 0 the map list, 1 the "Pass Papers" block, 2
        /// the "Model Papers" block; the others get the hide class.
        /// </summary>
        public int SelIndex = 0;
        /// <summary>
        /// Index into AllMapTypes for the selected map type, kept in the range 0 to
        /// AllMapTypes.Count - 1 by the select and wrap-around handlers.
        /// </summary>
        private int Selmapt = 0;
        /// <summary>
        /// Education-level filter: 0 keeps every map, 1 keeps maps whose Tag list contains "O/L", 2
        /// keeps those containing "A/L".
        /// </summary>
        private int EduLevel = 0;
        /// <summary>
        /// Rebuilt on every render from Definitions, EduLevel and the search list, so it always
        /// reflects the current filters rather than a cached result.
        /// </summary>
        private List<DefinedMapCreator> maps;

        /// <summary>
        /// Order matters: Selmapt indexes this list, the Select handlers hard-code positions 1, 2
        /// and 3, and the badge counts read AllMapTypes[1], [2] and [3]. Reordering or inserting
        /// entries changes which type each menu item selects and counts.
        /// </summary>
        private List<string> AllMapTypes = new List<string>() { "all", "sl-rivers", "world", "europe" };


        /// <summary>
        /// Emits the page markup into Blazor's render tree. The first argument of each builder call
        /// is a sequence number that Blazor's diffing uses to match nodes between renders, so each
        /// must stay a fixed literal tied to its position; inside loops the same numbers repeat for
        /// every item. Each OpenElement or OpenComponent must be matched by a CloseElement or
        /// CloseComponent in the same order.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "clearfix");
            __builder.AddMarkupContent(2, "\n    ");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "container");
            __builder.AddMarkupContent(5, "\n        ");
            // AdView takes no parameters here and renders before any message or main content, so
            // it shows even when initialisation fails.
            __builder.OpenComponent<Tormeria.Maps.Pages.Controls.AdView>(6);
            __builder.CloseComponent();
            __builder.AddMarkupContent(7, "\n        ");
            __builder.OpenElement(8, "img");
            // The no-internet image is always emitted and only hidden through the class, so it
            // keeps its place in the tree whatever msg holds.
            __builder.AddAttribute(9, "class", msg == "noin" ? "" : "hide");
            __builder.AddAttribute(10, "src", "img/no_internet_Hi.png");
            __builder.AddAttribute(11, "width", "100%");
            __builder.AddAttribute(12, "style", "height:auto");
            __builder.CloseElement();
            __builder.AddMarkupContent(13, "\n");
            // Any non-blank msg picks exactly one of the two branches below: the red text alert,
            // or the Reload button when msg is "noin".
            if (!(string.IsNullOrWhiteSpace(msg)))
            {
                if (!(msg == "noin"))
                {
                    __builder.AddContent(14, "                ");
                    __builder.OpenElement(15, "div");
                    __builder.AddAttribute(16, "class", "alert alert-danger text-center");
                    __builder.AddContent(17, msg);
                    __builder.CloseElement();
                    __builder.AddContent(18, " ");
                }
                if (!(msg != "noin"))
                {
                    __builder.AddContent(19, "                ");
                    __builder.OpenElement(20, "center");
                    __builder.AddAttribute(21, "style", "margin-top:15px");
                    __builder.AddMarkupContent(22, "\n                    ");
                    __builder.OpenElement(23, "button");
                    __builder.AddAttribute(24, "style", "font-size:2rem");
                    __builder.AddAttribute(25, "class", "btn-box");
                    // Reload runs Ref with firstRender true, repeating the whole Init sequence,
                    // and EventCallback re-renders the page once it completes.
                    __builder.AddAttribute(26, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Reload));
                    __builder.AddContent(27, "Reload");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(28, "\n                ");
                    __builder.CloseElement();
                }
            }
            // Everything up to the floating menu button is skipped until Ref marks the data as
            // loaded, so the null-guarded reads of kore.DStore inside are also guarding against
            // DStore itself being null.
            if (IsInit)
            {
                __builder.AddContent(29, "            ");
                __builder.OpenElement(30, "div");
                __builder.AddAttribute(31, "class", "row");
                __builder.AddAttribute(32, "style", "margin:0px");
                __builder.AddMarkupContent(33, "\n\n                ");
                __builder.OpenElement(34, "div");
                __builder.AddAttribute(35, "class", "navbar-fixed-top container");
                __builder.AddMarkupContent(36, "\n                    ");
                __builder.OpenElement(37, "div");
                // Bootstrap collapse panel with id collapseser; the close button, each map-type
                // row, the floating menu button and onSearch's HideCollapse call all target this
                // id to open or close it.
                __builder.AddAttribute(38, "class", "collapse menu-bg");
                __builder.AddAttribute(39, "id", "collapseser");
                __builder.AddMarkupContent(40, "\n                        ");
                __builder.OpenElement(41, "div");
                __builder.AddAttribute(42, "class", "Bordered-Box");
                __builder.AddAttribute(43, "style", "margin-bottom: 10px; max-height: 100vh; overflow-y: scroll; background-image: url(\'img/sithiyam.png\'); background-repeat: no-repeat; background-size: contain; background-position: center;");
                __builder.AddMarkupContent(44, "\n                            ");
                __builder.AddMarkupContent(45, "<div>\n                                <button type=\"button\" class=\"close\" data-toggle=\"collapse\" data-target=\"#collapseser\" aria-expanded=\"true\" aria-controls=\"collapseser\">\n                                    <span aria-hidden=\"true\">&times;</span>\n                                </button>\n                                <label>Sithiyam</label>\n                            </div>\n                            <div class=\"Bordered-Box-Section\"></div>\n                            ");
                __builder.AddMarkupContent(46, "<label class=\"text-center\" style=\"width:100%\">Search</label>\n                            ");
                __builder.OpenComponent<Tormeria.Maps.Pages.Controls.FindMap>(47);
                // FindMap reports results through a plain Action rather than an EventCallback, so
                // Blazor does not re-render this page for it; onSearch therefore calls
                // StateHasChanged itself.
                __builder.AddAttribute(48, "SearchResult", new Action<System.String, List<System.String>, Dictionary<System.String, System.Collections.Generic.List<System.String>>>(onSearch));
                __builder.AddAttribute(49, "txt", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(searchtxt));
                // Completes the two-way binding with txt: FindMap raises txtChanged with its new
                // text and this callback writes it into searchtxt.
                __builder.AddAttribute<System.String>(50, "txtChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<System.String>(this, __value => searchtxt = __value, searchtxt))));
                __builder.CloseComponent();
                __builder.AddMarkupContent(51, "\n                            <div class=\"Bordered-Box-Section\"></div>\n                            ");
                __builder.OpenElement(52, "div");
                __builder.AddAttribute(53, "style", "margin-top:10px;-webkit-text-stroke: medium;");
                // The data-toggle attributes on this wrapper make a click on the row also close
                // the menu panel, while the inner div's onclick changes the selected type.
                __builder.AddAttribute(54, "data-toggle", "collapse");
                __builder.AddAttribute(55, "data-target", "#collapseser");
                __builder.AddAttribute(56, "aria-expanded", "true");
                __builder.AddAttribute(57, "aria-controls", "collapseser");
                __builder.AddMarkupContent(58, "\n                                ");
                __builder.OpenElement(59, "div");
                __builder.AddAttribute(60, "style", "width:100%");
                // Picks index 0, "all", which removes the map-type check in the card loop.
                __builder.AddAttribute(61, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SelectAllMaps));
                __builder.AddContent(62, "All Maps");
                __builder.OpenElement(63, "div");
                __builder.AddAttribute(64, "class", "badge pull-right");
                // Total number of definitions, 0 when DStore or its Definitions is null; unlike
                // the list below, this count ignores the education level and any search.
                __builder.AddContent(65, (kore.DStore?.Definitions!=null?kore.DStore.Definitions.Count:0));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(66, "\n                                <hr style=\"margin:0;\">\n                            ");
                __builder.CloseElement();
                __builder.AddMarkupContent(67, "\n                            ");
                __builder.OpenElement(68, "div");
                __builder.AddAttribute(69, "style", "margin-top:10px;-webkit-text-stroke: medium;");
                __builder.AddAttribute(70, "data-toggle", "collapse");
                __builder.AddAttribute(71, "data-target", "#collapseser");
                __builder.AddAttribute(72, "aria-expanded", "true");
                __builder.AddAttribute(73, "aria-controls", "collapseser");
                __builder.AddMarkupContent(74, "\n                                ");
                __builder.OpenElement(75, "div");
                __builder.AddAttribute(76, "style", "width:100%");
                // Picks index 1, "sl-rivers"; the badge beside it counts definitions whose MapID
                // equals that string.
                __builder.AddAttribute(77, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SelectSlMaps));
                __builder.AddContent(78, "SL Maps");
                __builder.OpenElement(79, "div");
                __builder.AddAttribute(80, "class", "badge pull-right");
                // Counts only on MapID matching AllMapTypes[1]; for example, three definitions
                // with MapID "sl-rivers" and two with "world" give a badge of 3.
                __builder.AddContent(81, (kore.DStore?.Definitions!=null?kore.DStore.Definitions.Where(s=>s.Value.MapID==AllMapTypes[1]).Count():0));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(82, "\n                                <hr style=\"margin:0;\">\n                            ");
                __builder.CloseElement();
                __builder.AddMarkupContent(83, "\n                            ");
                __builder.OpenElement(84, "div");
                __builder.AddAttribute(85, "style", "margin-top:10px;-webkit-text-stroke: medium;");
                __builder.AddAttribute(86, "data-toggle", "collapse");
                __builder.AddAttribute(87, "data-target", "#collapseser");
                __builder.AddAttribute(88, "aria-expanded", "true");
                __builder.AddAttribute(89, "aria-controls", "collapseser");
                __builder.AddMarkupContent(90, "\n                                ");
                __builder.OpenElement(91, "div");
                __builder.AddAttribute(92, "style", "width:100%");
                // Picks index 3 because "europe" is the fourth entry of AllMapTypes, not the third
                // row in this menu.
                __builder.AddAttribute(93, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SelectEuropeMaps));
                __builder.AddContent(94, "Europe Maps");
                __builder.OpenElement(95, "div");
                __builder.AddAttribute(96, "class", "badge pull-right");
                // Counts definitions whose MapID equals AllMapTypes[3], the "europe" entry.
                __builder.AddContent(97, (kore.DStore?.Definitions!=null?kore.DStore.Definitions.Where(s=>s.Value.MapID==AllMapTypes[3]).Count():0));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(98, "\n                                <hr style=\"margin:0;\">\n                            ");
                __builder.CloseElement();
                __builder.AddMarkupContent(99, "\n                            ");
                __builder.OpenElement(100, "div");
                __builder.AddAttribute(101, "style", "margin-top:10px;margin-bottom:10px;-webkit-text-stroke: medium;");
                __builder.AddAttribute(102, "data-toggle", "collapse");
                __builder.AddAttribute(103, "data-target", "#collapseser");
                __builder.AddAttribute(104, "aria-expanded", "true");
                __builder.AddAttribute(105, "aria-controls", "collapseser");
                __builder.AddMarkupContent(106, "\n                                ");
                __builder.OpenElement(107, "div");
                __builder.AddAttribute(108, "style", "width:100%");
                // Picks index 2, the "world" entry of AllMapTypes.
                __builder.AddAttribute(109, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SelectWorldMaps));
                __builder.AddContent(110, "World Maps");
                __builder.OpenElement(111, "div");
                __builder.AddAttribute(112, "class", "badge pull-right");
                // Counts definitions whose MapID equals AllMapTypes[2], the "world" entry.
                __builder.AddContent(113, (kore.DStore?.Definitions!=null?kore.DStore.Definitions.Where(s=>s.Value.MapID==AllMapTypes[2]).Count():0));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(114, "\n                            ");
                __builder.CloseElement();
                __builder.AddMarkupContent(115, "\n                            <div class=\"Bordered-Box-Section\"></div>\n                            ");
                __builder.OpenElement(116, "button");
                __builder.AddAttribute(117, "type", "button");
                __builder.AddAttribute(118, "class", "btn-box");
                __builder.AddAttribute(119, "style", "width:100%;margin-bottom:10px;color:#fff !important;background-color:#000 !important");
                __builder.AddAttribute(120, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () =>
            await OpenLinkClient.OpenLink("https://team.example")));
                __builder.AddContent(121, "Contact Us");
                __builder.CloseElement();
                __builder.AddMarkupContent(122, "\n                            ");
                __builder.OpenElement(123, "button");
                __builder.AddAttribute(124, "type", "button");
                __builder.AddAttribute(125, "class", "btn-box");
                __builder.AddAttribute(126, "style", "width:100%;margin-bottom:10px;color:#fff !important;background-color:#000 !important");
                __builder.AddAttribute(127, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () =>
            await OpenLinkClient.OpenLink("https://team.example")));
                __builder.AddContent(128, "About Us");
                __builder.CloseElement();
                __builder.AddMarkupContent(129, "\n                            ");
                // QRview receives a fixed share address as its Url and renders the code in the
                // side menu.
                __builder.OpenComponent<Tormeria.Maps.Pages.Controls.QRview>(130);
                __builder.AddAttribute(131, "Url", "https://share.example/");
                __builder.CloseComponent();
                __builder.AddMarkupContent(132, "\n                            ");
                __builder.AddMarkupContent(133, "<p style=\"width:100%\" class=\"text-center\">Use QR To Share...</p>\n                        ");
                __builder.CloseElement();
                __builder.AddMarkupContent(134, "\n                    ");
                __builder.CloseElement();
                __builder.AddMarkupContent(135, "\n                ");
                __builder.CloseElement();
                __builder.AddMarkupContent(136, "\n\n                ");
                __builder.OpenElement(137, "div");
                __builder.AddAttribute(138, "class", "col-md-12");
                __builder.AddAttribute(139, "style", "margin-bottom: 10px;");
                __builder.AddMarkupContent(140, "\n                    ");
                __builder.OpenElement(141, "div");
                __builder.AddMarkupContent(142, "\n");
                // The three test-mode cards appear only once definitions are loaded; their links
                // go to /TakeATest/type/ followed by Learn, Practice or Challenge.
                if (kore.DStore?.Definitions!=null)
                {
                    __builder.AddContent(143, "                            ");
                    __builder.AddMarkupContent(144, "<div class=\"clearfix @*scrolling-wrapper*@\" style=\"margin-bottom: 10px;\">\n                                <div class=\"fh5co-heading\" style=\"margin-bottom: 0px;\">\n                                    <h2 class=\"text-center\">Tests</h2>\n                                </div>\n                                <div class=\"Bordered-Box-no-padding\" style=\"margin-bottom:10px\">\n                                    <a class=\"mapItem bg-success-ani\" href=\"/TakeATest/type/Learn\" style=\"background-color:transparent\">\n                                        <div class=\"testItem-img\" style=\"background-image:url(\'/img/Learn.png\');\">\n                                        </div>\n                                        <div class=\"testItem-details-container\">\n                                            <div style=\"margin-top:4%\">\n                                                <center>\n                                                    <div class=\"mapItem-name\" style=\"text-align:center !important;font-size:1.7rem\">Quick Learn</div>\n                                                    <div class=\"mapItem-more-details\" style=\"margin-bottom:5px;text-align:center !important;-webkit-text-stroke: medium;\">\n                                                        ලකුණු කල සිතියම් බලන්න\n                                                    </div>\n                                                </center>\n                                            </div>\n                                        </div>\n                                    </a>\n                                </div>\n                                <div class=\"Bordered-Box-no-padding\" style=\"margin-bottom:10px\">\n                                    <a class=\"mapItem bg-warning-ani\" href=\"/TakeATest/type/Practice\" style=\"background-color:transparent\">\n                                        <div class=\"testItem-img\" style=\"background-image: url(img/practice.png);\">\n                                        </div>\n                                        <div class=\"testItem-details-container\">\n                                            <div style=\"margin-top:4%\">\n                                                <center>\n                                                    <div class=\"mapItem-name\" style=\"text-align:center !important;font-size:1.7rem\">Quick Practice</div>\n                                                    <div class=\"mapItem-more-details\" style=\"margin-bottom:5px;text-align:center !important;-webkit-text-stroke: medium;\">\n                                                        සිතියම ලකුණු කරලා පුරුදු වෙන්න\n                                                    </div>\n                                                </center>\n                                            </div>\n                                        </div>\n                                    </a>\n                                </div>\n                                <div class=\"Bordered-Box-no-padding\" style=\"margin-bottom:10px\">\n                                    <a class=\"mapItem bg-danger-ani\" href=\"/TakeATest/type/Challenge\" style=\"background-color:transparent\">\n                                        <div class=\"testItem-img\" style=\"background-image:url(\'/img/Challenge.png\');\">\n                                        </div>\n                                        <div class=\"testItem-details-container\">\n                                            <div style=\"margin-top:4%\">\n                                                <center>\n                                                    <div class=\"mapItem-name\" style=\"text-align:center !important;font-size:1.7rem\">Quick Challenge</div>\n                                                    <div class=\"mapItem-more-details\" style=\"margin-bottom:5px;text-align:center !important;-webkit-text-stroke: medium;\">\n                                                        විහාගයෙදී වගේ සිතියම ලකුණු කරන්න\n                                                    </div>\n                                                </center>\n                                            </div>\n                                        </div>\n                                    </a>\n                                </div>\n\n                            </div>\n");
                }
                __builder.AddContent(145, "                    ");
                __builder.CloseElement();
                __builder.AddMarkupContent(146, "\n                    ");
                __builder.OpenElement(147, "div");
                // The map-list section is shown only while SelIndex is 0.
                __builder.AddAttribute(148, "class", SelIndex==0?"":"hide");
                __builder.AddMarkupContent(149, "\n                        ");
                __builder.OpenElement(150, "div");
                __builder.AddAttribute(151, "class", "Bordered-Box");
                __builder.AddAttribute(152, "style", "margin-bottom:10px");
                __builder.AddMarkupContent(153, "\n                            ");
                __builder.OpenElement(154, "table");
                __builder.AddAttribute(155, "style", "width:100%");
                __builder.AddMarkupContent(156, "\n                                ");
                __builder.OpenElement(157, "tr");
                __builder.AddMarkupContent(158, "\n                                    ");
                __builder.OpenElement(159, "th");
                __builder.AddMarkupContent(160, "\n                                        ");
                __builder.OpenElement(161, "center");
                __builder.AddMarkupContent(162, "\n                                            ");
                // All three radio inputs share the name edulevel so the browser keeps one checked;
                // their checked state is re-derived from EduLevel each render, and clicks only
                // change EduLevel.
                __builder.OpenElement(163, "input");
                __builder.AddAttribute(164, "type", "radio");
                __builder.AddAttribute(165, "name", "edulevel");
                __builder.AddAttribute(166, "checked", EduLevel==0);
                __builder.AddAttribute(167, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SetEduLevelAll));
                __builder.AddAttribute(168, "style", "height:20px;width:20px;margin-right:10px;");
                __builder.CloseElement();
                __builder.AddMarkupContent(169, "<label style=\"font-size:20px;margin-bottom:0px\">All</label>\n                                        ");
                __builder.CloseElement();
                __builder.AddMarkupContent(170, "\n                                    ");
                __builder.CloseElement();
                __builder.AddMarkupContent(171, "\n                                    ");
                __builder.OpenElement(172, "th");
                __builder.AddMarkupContent(173, "\n                                        ");
                __builder.OpenElement(174, "center");
                __builder.AddMarkupContent(175, "\n                                            ");
                __builder.OpenElement(176, "input");
                __builder.AddAttribute(177, "type", "radio");
                __builder.AddAttribute(178, "name", "edulevel");
                __builder.AddAttribute(179, "checked", EduLevel==1);
                __builder.AddAttribute(180, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SetEduLevelOrdinary));
                __builder.AddAttribute(181, "style", "height:20px;width:20px;margin-right:10px");
                __builder.CloseElement();
                __builder.AddMarkupContent(182, "<label style=\"font-size:20px;margin-bottom:0px\">O / L</label>\n                                        ");
                __builder.CloseElement();
                __builder.AddMarkupContent(183, "\n                                    ");
                __builder.CloseElement();
                __builder.AddMarkupContent(184, "\n                                    ");
                __builder.OpenElement(185, "th");
                __builder.AddMarkupContent(186, "\n                                        ");
                __builder.OpenElement(187, "center");
                __builder.AddMarkupContent(188, "\n                                            ");
                __builder.OpenElement(189, "input");
                __builder.AddAttribute(190, "type", "radio");
                __builder.AddAttribute(191, "name", "edulevel");
                __builder.AddAttribute(192, "checked", EduLevel==2);
                __builder.AddAttribute(193, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SetEduLevelAdvanced));
                __builder.AddAttribute(194, "style", "height:20px;width:20px;margin-right:10px");
                __builder.CloseElement();
                __builder.AddMarkupContent(195, "<label style=\"font-size:20px;margin-bottom:0px\">A / L</label>\n                                        ");
                __builder.CloseElement();
                __builder.AddMarkupContent(196, "\n                                    ");
                __builder.CloseElement();
                __builder.AddMarkupContent(197, "\n                                ");
                __builder.CloseElement();
                __builder.AddMarkupContent(198, "\n                            ");
                __builder.CloseElement();
                __builder.AddMarkupContent(199, "\n                        ");
                __builder.CloseElement();
                __builder.AddMarkupContent(200, "\n");
                // Derives the heading word from the selected type: "all" gives an empty word, so
                // the heading reads " Maps"; "sl-rivers" gives "SL Maps", "europe" gives "Europe
                // Maps", "world" gives "World Maps". An entry matching none of these also leaves
                // the word empty.
                string s = "";
                if (AllMapTypes[Selmapt] == "all")
                    s = "";
                else if (AllMapTypes[Selmapt] == "sl-rivers")
                    s = "SL";
                else if (AllMapTypes[Selmapt] == "europe")
                    s = "Europe";
                else if (AllMapTypes[Selmapt] == "world")
                    s = "World";
                __builder.AddContent(201, "                        ");
                __builder.OpenElement(202, "table");
                __builder.AddAttribute(203, "class", "fh5co-heading");
                __builder.AddAttribute(204, "width", "100%");
                __builder.AddMarkupContent(205, "\n                            ");
                __builder.OpenElement(206, "tbody");
                __builder.AddMarkupContent(207, "\n                                ");
                __builder.OpenElement(208, "tr");
                __builder.AddMarkupContent(209, "\n                                    ");
                __builder.OpenElement(210, "td");
                __builder.OpenElement(211, "h2");
                __builder.AddAttribute(212, "class", "pull-left");
                // The arrows step through AllMapTypes with wrap-around, so from "all" the left
                // arrow jumps to "europe".
                __builder.AddAttribute(213, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, PreviousMapType));
                __builder.AddMarkupContent(214, "◀");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(215, "\n                                    ");
                __builder.OpenElement(216, "td");
                __builder.AddAttribute(217, "class", "text-center");
                __builder.OpenElement(218, "h2");
                __builder.AddContent(219, s);
                __builder.AddContent(220, " Maps");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(221, "\n                                    ");
                __builder.OpenElement(222, "td");
                __builder.OpenElement(223, "h2");
                __builder.AddAttribute(224, "class", "pull-right");
                __builder.AddAttribute(225, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, NextMapType));
                __builder.AddMarkupContent(226, "▶");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(227, "\n                                ");
                __builder.CloseElement();
                __builder.AddMarkupContent(228, "\n                            ");
                __builder.CloseElement();
                __builder.AddMarkupContent(229, "\n                        ");
                __builder.CloseElement();
                __builder.AddMarkupContent(230, "\n");
                // The search banner and the map cards depend on Definitions; without it, the
                // section keeps only its radio buttons and heading.
                if (kore.DStore?.Definitions!=null)
                {
                    // The banner shows the search text and an × that calls ClearSearch; it appears
                    // only while a non-blank search is active.
                    if (searching)
                    {
                        __builder.AddContent(231, "                                ");
                        __builder.OpenElement(232, "div");
                        __builder.AddAttribute(233, "class", "alert alert-info");
                        __builder.AddContent(234, "Showing Results For \'");
                        __builder.AddContent(235, searchtxt);
                        __builder.AddContent(236, "\'...");
                        __builder.OpenElement(237, "p");
                        __builder.AddAttribute(238, "class", "pull-right");
                        __builder.AddAttribute(239, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ClearSearch));
                        __builder.AddContent(240, "×");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.AddMarkupContent(241, "\n");
                    }
                    // Filters by education level and, while searching, by membership in
                    // SearchList. For example, with EduLevel 1 a map tagged ["O/L", "Rivers"] is
                    // kept and one tagged ["A/L"] is dropped. Contains on the tag list compares
                    // whole entries, so a tag such as "O/L Rivers" would not match "O/L".
                    if(searching)
                        maps = kore.DStore.Definitions.Values.Where(s => (EduLevel == 0 || s.Tag.Contains((EduLevel == 1 ? "O/L" : "A/L"))) && SearchList.Contains(s.ID))
                        .ToList();
                    else
                        maps = kore.DStore.Definitions.Values.Where(s => EduLevel == 0 || s.Tag.Contains((EduLevel == 1 ? "O/L" : "A/L"))).ToList();
                    // This check looks only at the education-level and search filters; the
                    // map-type check happens per card in the loop below, so when maps is non-empty
                    // but no entry has the selected MapID, the list renders no cards and no alert.
                    if (maps == null || maps.Count == 0)
                    {
                        __builder.AddContent(242, "                                ");
                        __builder.AddMarkupContent(243, "<div class=\"alert alert-danger text-center\">Opps!!! No Maps Found!...</div>\n");
                    }
                    else
                    {
                        foreach (DefinedMapCreator k in maps)
                        {
                            // The map-type filter: with "all" selected every remaining map is
                            // shown, otherwise only maps whose MapID equals the selected entry,
                            // e.g. Selmapt 1 keeps MapID "sl-rivers".
                            if (AllMapTypes[Selmapt] == "all" || k.MapID == AllMapTypes[Selmapt])
                            {
                                __builder.AddContent(244, "                                        ");
                                __builder.OpenElement(245, "div");
                                __builder.AddAttribute(246, "class", "Bordered-Box-no-padding");
                                __builder.AddAttribute(247, "style", "margin-bottom:10px");
                                __builder.AddMarkupContent(248, "\n                                            ");
                                __builder.OpenElement(249, "a");
                                __builder.AddAttribute(250, "class", "mapItem");
                                // Each card links to the test page for that map by its ID, for
                                // example /TakeATest/map/42 for a definition with ID "42".
                                __builder.AddAttribute(251, "href", "/TakeATest/map/" + k.ID);
                                __builder.AddMarkupContent(252, "\n                                                ");
                                __builder.OpenElement(253, "div");
                                __builder.AddAttribute(254, "class", "mapItem-img");
                                // The card image path comes from the map type, so every map with
                                // MapID "world" uses /img/world.png.
                                __builder.AddAttribute(255, "style", "background-image:url(\'/img/" + k.MapID + ".png\');");
                                __builder.AddMarkupContent(256, "\n                                                ");
                                __builder.CloseElement();
                                __builder.AddMarkupContent(257, "\n                                                ");
                                __builder.OpenElement(258, "div");
                                __builder.AddAttribute(259, "class", "mapItem-details-container  menu-bg");
                                __builder.AddMarkupContent(260, "\n                                                    ");
                                __builder.OpenElement(261, "div");
                                __builder.AddAttribute(262, "class", "mapItem-name");
                                __builder.AddContent(263, " ");
                                __builder.AddContent(264, k.Name);
                                __builder.AddContent(265, " ");
                                __builder.CloseElement();
                                __builder.AddMarkupContent(266, "\n                                                    ");
                                __builder.OpenElement(267, "div");
                                __builder.AddAttribute(268, "class", "mapItem-more-details");
                                __builder.AddAttribute(269, "style", "margin-bottom:5px");
                                __builder.AddMarkupContent(270, "\n                                                        ");
                                __builder.OpenElement(271, "div");
                                __builder.AddMarkupContent(272, "\n");
                                // Every tag of the map is rendered as a small badge, including the
                                // "O/L" and "A/L" tags that the education filter tests.
                                foreach (string t in k.Tag)
                                {
                                    __builder.AddContent(273, "                                                                ");
                                    __builder.OpenElement(274, "div");
                                    __builder.AddAttribute(275, "class", "badge text-warning");
                                    __builder.AddAttribute(276, "style", "margin-top:2px");
                                    __builder.AddContent(277, t);
                                    __builder.CloseElement();
                                }
                                __builder.AddContent(278, "                                                        ");
                                __builder.CloseElement();
                                __builder.AddMarkupContent(279, "\n                                                    ");
                                __builder.CloseElement();
                                __builder.AddMarkupContent(280, "\n                                                ");
                                __builder.CloseElement();
                                __builder.AddMarkupContent(281, "\n                                            ");
                                __builder.CloseElement();
                                __builder.AddMarkupContent(282, "\n                                        ");
                                __builder.CloseElement();
                            }
                        }
                    }
                }
                __builder.AddContent(283, "                    ");
                __builder.CloseElement();
                __builder.AddMarkupContent(284, "\n                    ");
                __builder.OpenElement(285, "div");
                // Placeholder heading sections shown only when SelIndex is 1 or 2.
                __builder.AddAttribute(286, "class", SelIndex==1?"":"hide");
                __builder.AddMarkupContent(287, "\n                        ");
                __builder.AddMarkupContent(288, "<div id=\"fh5co-course-categories\">\n                            <div class=\"row \">\n                                <div class=\"col-md-6 col-md-offset-3 text-center fh5co-heading\">\n                                    <h2>Pass Papers</h2>\n                                </div>\n                            </div>\n                        </div>\n                    ");
                __builder.CloseElement();
                __builder.AddMarkupContent(289, "\n                    ");
                __builder.OpenElement(290, "div");
                __builder.AddAttribute(291, "class", SelIndex==2?"":"hide");
                __builder.AddMarkupContent(292, "\n                        ");
                __builder.AddMarkupContent(293, "<div id=\"fh5co-course-categories\">\n                            <div class=\"row \">\n                                <div class=\"col-md-6 col-md-offset-3 text-center fh5co-heading\">\n                                    <h2>Model Papers</h2>\n                                </div>\n                            </div>\n                        </div>\n                    ");
                __builder.CloseElement();
                __builder.AddMarkupContent(294, "\n                ");
                __builder.CloseElement();
                __builder.AddMarkupContent(295, "\n            ");
                __builder.CloseElement();
                __builder.AddMarkupContent(296, "\n            ");
                // The floating ☰ button toggles the same collapseser panel that the menu's close
                // button and items collapse.
                __builder.AddMarkupContent(297, "<div class=\"float menu-bg\" style=\"width: 40px; height: 40px; top: 10px; right: 10px; background-color: white;color:#000000;border-style: solid; \" data-toggle=\"collapse\" data-target=\"#collapseser\" aria-expanded=\"false\" aria-controls=\"collapseser\">\n                <label style=\"font-size:30px;margin-top:-7px\">☰</label>\n            </div>\n");
            }
            __builder.AddContent(298, "    ");
            __builder.CloseElement();
            __builder.AddMarkupContent(299, "\n    ");
            // Footer renders whether or not initialisation succeeded, like AdView above.
            __builder.OpenComponent<Tormeria.Maps.Pages.Controls.Footer>(300);
            __builder.CloseComponent();
            __builder.AddMarkupContent(301, "\n");
            __builder.CloseElement();
        }

        /// <summary>
        /// Runs after every render; Ref does its loading work only when firstRender is true but
        /// clears msg every time.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            await Ref(firstRender);
        }
        /// <summary>
        /// Loads the data and prepares state. On a first render (or a Reload) it resets SearchList,
        /// awaits kore.Init(true) and treats 0 as success. On success it sets IsInit, sizes Togle
        /// to the definition count and calls StateHasChanged, because changes made in
        /// OnAfterRenderAsync do not trigger a re-render on their own. On failure it navigates to
        /// /error and returns before touching DStore.
        /// </summary>
        private async Task Ref(bool firstRender)
        {
            // Clearing msg here runs after every render, so any message is removed on the next
            // pass through Ref.
            msg = "";
            if (firstRender)
            {
                // Replacing SearchList here drops IDs from any earlier search, so a Reload starts
                // with an empty list.
                SearchList = new List<string>();
                int init = await kore.Init(true);
                if (init == 0)
                {
                    IsInit = true;
                }
                else
                {
                    // The return below stops the method before it reads kore.DStore.Definitions,
                    // which the failure path may not have set up.
                    navman.NavigateTo("/error", false);
                    IsInit = false;
                    return;
                }
                // Togle starts with capacity equal to the definition count and the loop fills it
                // with that many false entries, e.g. 12 definitions give 12 entries.
                Togle = new List<bool>(kore.DStore.Definitions.Count);
                for (int i = 0; i < kore.DStore.Definitions.Count; i++)
                {
                    Togle.Add(false);
                }
                // Needed because this runs after rendering; without it, the IsInit change would
                // not show until some other event re-rendered the page.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Callback from FindMap with the search text, matching map IDs and a dictionary keyed by
        /// map ID. A blank text turns searching off and leaves SearchList untouched, so the list
        /// filter is simply not applied. It then closes the menu through JavaScript and re-renders
        /// manually, since this Action-based callback does not trigger a render.
        /// </summary>
        private async void onSearch(string s, List<string> mapIds, Dictionary<string, List<string>> placeMatches)
        {
            searchtxt = s;
            // Whitespace-only text counts as no search, so the banner and ID filter are switched
            // off.
            searching = !(string.IsNullOrWhiteSpace(s));
            Console.WriteLine("search");
            if (searching)
            {
                // Builds the union of the IDs in mapIds and the keys of placeMatches, without
                // duplicates and keeping first-seen order. For example, mapIds = [a, b, a] and
                // placeMatches keys {b, c} give [a, b, c].
                List<string> lst = new List<string>();
                foreach (string item in mapIds)
                {
                    if (!(lst.Contains(item)))
                        lst.Add(item);
                }
                foreach (KeyValuePair<string, List<string>> item in placeMatches)
                {
                    if (!(lst.Contains(item.Key)))
                        lst.Add(item.Key);
                }
                SearchList = lst;
                Console.WriteLine(string.Format("search lst count {0}", SearchList.Count));
            }
            // Calls the page-level JavaScript function HideCollapse with the panel selector so the
            // side menu closes after every search, blank or not.
            await Js.InvokeVoidAsync("HideCollapse", "#collapseser");
            // Required because FindMap invokes this method as a plain Action, which gives Blazor
            // no signal to re-render this page.
            StateHasChanged();
        }

        /// <summary>
        /// Bound to the no-internet Reload button; it repeats initialisation by passing true to
        /// Ref.
        /// </summary>
        private async Task Reload()
        {
            await Ref(true);
        }

        /// <summary>
        /// Each Select handler sets Selmapt to a fixed AllMapTypes index; the EventCallback that
        /// invokes it re-renders the page afterwards.
        /// </summary>
        private void SelectAllMaps()
        {
            Selmapt = 0;
        }

        private void SelectSlMaps()
        {
            Selmapt = 1;
        }

        private void SelectEuropeMaps()
        {
            Selmapt = 3;
        }

        private void SelectWorldMaps()
        {
            Selmapt = 2;
        }

        /// <summary>
        /// The three radio handlers map All, O / L and A / L to EduLevel 0, 1 and 2, the values the
        /// map filter in BuildRenderTree tests.
        /// </summary>
        private void SetEduLevelAll() => EduLevel = 0;

        private void SetEduLevelOrdinary() => EduLevel = 1;

        private void SetEduLevelAdvanced() => EduLevel = 2;

        /// <summary>
        /// Steps the selected type back by one and wraps: from index 0 it goes to -1, then to Count
        /// - 1, which is 3 ("europe") with the four entries.
        /// </summary>
        private void PreviousMapType()
        {
            Selmapt--;
            if (Selmapt < 0)
                Selmapt = AllMapTypes.Count - 1;
        }

        /// <summary>
        /// Steps the selected type forward and wraps: from index 3 it becomes 4, equal to Count,
        /// and resets to 0 ("all").
        /// </summary>
        private void NextMapType()
        {
            Selmapt++;
            if (Selmapt == AllMapTypes.Count)
                Selmapt = 0;
        }

        /// <summary>
        /// Ends a search: empties the ID list, blanks the bound text (which FindMap receives
        /// through txt on the next render) and turns searching off so all maps pass the search
        /// filter again.
        /// </summary>
        private void ClearSearch()
        {
            SearchList.Clear();
            searchtxt = "";
            searching = false;
            StateHasChanged();
        }
    }
}
