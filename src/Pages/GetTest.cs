/*
 * A Blazor page that lets a user choose a test type and then either a random test (a map type plus
 * some of its definition entries) or a test for the single definition named in the route, and ends
 * with a link to the chosen test. The render tree is built by hand in BuildRenderTree, which hands
 * parts of the page to helper methods, each with its own fixed range of sequence numbers. After
 * the first render, Ref awaits kore.Init and sets IsInit and HasMaps, and RefName resolves Mapid
 * and ParaTstType. The fields SelTstType, SelMapType, SelectedMaps and All drive both what is
 * drawn and what the click handlers change, and each handler calls StateHasChanged so the page
 * redraws. RefName only does work once HasMaps is set, so the route is resolved only after Init
 * has finished.
 */
using System.Threading.Tasks;

using System.Text.Json;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Tormeria.Maps.Pages.Controls;

using Microsoft.JSInterop;

namespace Tormeria.Maps.Pages
{

    /// <summary>
    /// With no Mapid the page offers a random test; a ParaTstType segment preselects a test type,
    /// but only when it exactly matches an entry of TestTypes.
    /// </summary>
    [Route("/TakeATest")]
    [Route("/TakeATest/type/{ParaTstType}")]
    [Route("/TakeATest/map/{Mapid}")]
    [Route("/TakeATest/map/{Mapid}/{ParaTstType}")]
    public  class GetTest : ComponentBase
    {

        /// <summary>
        /// Supplies Init, MStore.Maps (map types keyed by ID) and DStore.Definitions (definitions
        /// keyed by ID), which this page reads.
        /// </summary>
        [Inject] Kore kore { get; set; }
        [Inject] NavigationManager navman { get; set; }
        [Inject] IJSRuntime Js { get; set; }


        [Parameter] public string Mapid { get; set; }
        [Parameter] public string ParaTstType { get; set; }



        /// <summary>
        /// Order matters here: RenderTestTypes pairs index i with the success/warning/danger styles
        /// and reads indexes 0 to 2, so the list must keep at least three entries.
        /// </summary>
        public List<string> TestTypes { get; set; } = new List<string>() { "Learn", "Practice", "Challenge" };
        /// <summary>
        /// Holds definition IDs; for a random test they are joined with "-" into the link, e.g. {a,
        /// b} gives "/Learn/a-b".
        /// </summary>
        public List<string> SelectedMaps { get; set; } = new List<string>();

        private string SelTstType;
        private string SelMapType;
        private string MapName;
        /// <summary>
        /// True means every definition of the selected map type counts as selected;
        /// RenderDefinitions refills SelectedMaps with all of them while it is set.
        /// </summary>
        public bool All = true;
        private string Mapimg;

       public bool IsInit=false;
        /// <summary>
        /// "noin" shows the no-internet image and a Reload button; any other non-blank text is
        /// shown as a red alert; blank shows neither.
        /// </summary>
        public string msg="";

        private const string RandomTestLink = "<a href=\"/TakeATest\"><div class=\"alert alert-success text-center\">Click Here To Take Random Test...</div></a>";

        /// <summary>
        /// Built once for the type, because the spinner markup never changes.
        /// </summary>
        private static readonly string LoadingMarkup = BuildLoadingMarkup();

        private static string Pad(int width) => new string(' ', width);

        /// <summary>
        /// Returns CRLF followed by the given indent, so the emitted markup keeps a readable
        /// nesting in the page source.
        /// </summary>
        private static string Line(int width) => "\r\n" + Pad(width);

        /// <summary>
        /// Emits six spinner divs and a "Loading..." caption inside a bordered box. The last
        /// spinner is followed by a 20-space indent instead of 24, so that the closing center tag
        /// lines up.
        /// </summary>
        private static string BuildLoadingMarkup()
        {
            var sb = new StringBuilder();
            sb.Append("<div class=\"Bordered-Box floating-ani\">").Append(Line(20));
            sb.Append("<center style=\"width:100%\">").Append(Line(24));
            for (int i = 0; i < 6; i++)
            {
                sb.Append("<div class=\"spinner-grow text-warning\" role=\"status\" style=\"width: 8vh; height: 8vh;\">").Append(Line(28));
                sb.Append("<span class=\"sr-only\">Loading...</span>").Append(Line(24));
                sb.Append("</div>").Append(i < 5 ? Line(24) : Line(20));
            }
            sb.Append("</center>").Append(Line(20));
            sb.Append("<center style=\"width:100%\">").Append(Line(24));
            sb.Append("<strong style=\"font-size:2rem\">Loading...</strong>").Append(Line(20));
            sb.Append("</center>").Append(Line(16));
            sb.Append("</div>");
            return sb.ToString();
        }

        /// <summary>
        /// Sequence numbers are constants tied to source positions, because Blazor diffs frames by
        /// them. The ranges are: 15–30 for the message, 31–39 and 190–200 for the layout, 40–135
        /// for the random test, 101–121 for the definitions (nested inside the random test's gap),
        /// and 136–189 for the map test.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "clearfix");
            builder.AddMarkupContent(2, Line(4));
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "container");
            builder.AddMarkupContent(5, Line(8));
            builder.OpenComponent<Controls.AdView>(6);
            builder.AddAttribute(7, "Click", true);
            builder.CloseComponent();
            builder.AddMarkupContent(8, Line(8));
            builder.OpenElement(9, "img");
            // The no-internet image is always in the tree; only its "hide" class changes.
            builder.AddAttribute(10, "class", msg == "noin" ? "" : "hide");
            builder.AddAttribute(11, "src", "img/no_internet_Hi.png");
            builder.AddAttribute(12, "width", "100%");
            builder.AddAttribute(13, "style", "height:auto");
            builder.CloseElement();
            builder.AddMarkupContent(14, "\r\n");

            RenderMessage(builder);

            // There are three states: initialised, which shows the test chooser or "Maps Not
            // Found"; not initialised with no message, which shows the spinner; and not
            // initialised with a message, which shows only what RenderMessage drew.
            if (IsInit)
            {
                if (HasMaps)
                {
                    builder.AddContent(31, Pad(16));
                    builder.AddMarkupContent(32, "<div class=\"fh5co-heading\" style=\"margin-bottom: 0px;\">" + Line(20)
                        + "<h2 class=\"text-center\">Get Tests</h2>" + Line(16) + "</div>" + Line(16));
                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "row");
                    builder.AddAttribute(35, "style", "margin: 0px");
                    builder.AddMarkupContent(36, Line(20));
                    builder.OpenElement(37, "div");
                    builder.AddAttribute(38, "class", "col-md-12");
                    builder.AddMarkupContent(39, "\r\n");
                    // A blank Mapid means no definition was named in the route, so the random-test
                    // chooser is shown.
                    if (string.IsNullOrWhiteSpace(Mapid))
                        RenderRandomTest(builder);
                    else
                        RenderMapTest(builder);
                    builder.AddContent(190, Pad(20));
                    builder.CloseElement();
                    builder.AddMarkupContent(191, "\r\n" + Line(16));
                    builder.CloseElement();
                    builder.AddMarkupContent(192, "\r\n");
                }
                else
                {
                    builder.AddContent(193, Pad(16));
                    builder.AddMarkupContent(194, "<div class=\"alert alert-danger text-center\">Maps Not Found...</div>\r\n");
                }
            }
            else if (string.IsNullOrWhiteSpace(msg))
            {
                builder.AddContent(195, Pad(16));
                builder.AddMarkupContent(196, LoadingMarkup);
            }

            builder.AddMarkupContent(197, Pad(8) + "<div style=\"margin-top:10px;width:100%\"></div>" + Line(4));
            builder.CloseElement();
            builder.AddMarkupContent(198, Line(4));
            builder.OpenComponent<Controls.Footer>(199);
            builder.CloseComponent();
            builder.AddMarkupContent(200, "\r\n");
            builder.CloseElement();
        }

        /// <summary>
        /// Returns without output for a blank message; otherwise it uses its own sequence range
        /// 15–30, one branch per message kind.
        /// </summary>
        private void RenderMessage(RenderTreeBuilder builder)
        {
            if (string.IsNullOrWhiteSpace(msg))
                return;

            if (msg != "noin")
            {
                builder.AddContent(15, Pad(16));
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "alert alert-danger text-center");
                builder.AddContent(18, msg);
                builder.CloseElement();
                builder.AddContent(19, " ");
            }
            else
            {
                builder.AddContent(20, Pad(16));
                builder.OpenElement(21, "center");
                builder.AddAttribute(22, "style", "margin-top:15px");
                builder.AddMarkupContent(23, Line(20));
                builder.OpenElement(24, "button");
                builder.AddAttribute(25, "style", "font-size:2rem");
                builder.AddAttribute(26, "class", "btn-box");
                // Reload re-runs the full first-render initialisation through Ref(true).
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reload));
                builder.AddContent(28, "Reload");
                builder.CloseElement();
                builder.AddMarkupContent(29, Line(16));
                builder.CloseElement();
                builder.AddMarkupContent(30, "\r\n");
            }
        }

        /// <summary>
        /// The flow is: pick a map type (MapTypeChanged), pick a test type, optionally narrow the
        /// definitions under "Advanced", then follow the link. RenderDefinitions runs before the
        /// button check, so when All is true it has already filled SelectedMaps. For example, a map
        /// type with definitions a, b and c and test type Practice yields the link
        /// "/Practice/a-b-c".
        /// </summary>
        private void RenderRandomTest(RenderTreeBuilder builder)
        {
            builder.AddContent(40, Pad(28));
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "course Bordered-Box-no-padding");
            builder.AddMarkupContent(43, Line(32));
            builder.OpenElement(44, "a");
            builder.AddAttribute(45, "class", "course-img");
            // Mapimg is the selected map type's ID, or the default image name set in Ref,
            // OnParametersSet or MapTypeChanged.
            builder.AddAttribute(46, "style", "background-image: url('img/" + Mapimg + ".png');");
            builder.AddMarkupContent(47, Line(32));
            builder.CloseElement();
            builder.AddMarkupContent(48, Line(32));
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "desc menu-bg");
            builder.AddMarkupContent(51, Line(36));
            builder.AddMarkupContent(52, "<h3><a>Random Test</a></h3>" + Line(36));
            builder.OpenElement(53, "span");
            builder.AddAttribute(54, "style", "width:100%;");
            builder.AddMarkupContent(55, "\r\n" + Line(40));
            builder.AddMarkupContent(56, "<label>Select Map Type</label>" + Line(40));
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "list-group Bordered-Box-no-padding");
            builder.AddMarkupContent(59, "\r\n");
            foreach (var map in kore.MStore.Maps.Values)
            {
                // Each handler captures the ID of its own item, so a click selects the map type
                // that was drawn.
                string mapId = map.ID;
                builder.AddContent(60, Pad(48));
                builder.OpenElement(61, "a");
                builder.AddAttribute(62, "class", "list-group-item list-group-item" + (SelMapType == mapId ? "-success active" : ""));
                builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MapTypeChanged(mapId)));
                builder.AddContent(64, map.Name);
                builder.CloseElement();
            }
            builder.AddContent(65, Pad(40));
            builder.CloseElement();
            builder.AddMarkupContent(66, Line(36));
            builder.CloseElement();
            builder.AddMarkupContent(67, Line(36));

            RenderTestTypes(builder, 68, 36);

            builder.AddMarkupContent(91, Line(36));
            // This toggle is raw markup driven by the collapse script through #collapseAdv; Blazor
            // does not handle the click.
            builder.AddMarkupContent(92, "<span style=\"width:100%;\"><a class=\"pull-right\" data-toggle=\"collapse\" href=\"#collapseAdv\" role=\"button\" aria-expanded=\"false\" aria-controls=\"collapseAdv\" style=\"width: 100%; margin-bottom: 10px; \">Advanced</a></span>" + Line(36));
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "collapse");
            builder.AddAttribute(95, "id", "collapseAdv");
            builder.AddAttribute(96, "style", "width: 100%; margin-bottom: 10px; ");
            builder.AddMarkupContent(97, Line(40));
            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "style", "margin-top:50px;");
            builder.AddMarkupContent(100, "\r\n");

            RenderDefinitions(builder);

            builder.AddContent(122, Pad(40));
            builder.CloseElement();
            builder.AddMarkupContent(123, Line(36));
            builder.CloseElement();
            builder.AddMarkupContent(124, "\r\n");
            // The button needs both a test type and at least one definition ID.
            if (!string.IsNullOrWhiteSpace(SelTstType) && SelectedMaps.Count > 0)
            {
                builder.AddContent(125, Pad(40));
                RenderTakeTestButton(builder, 126, "/" + SelTstType + "/" + string.Join("-", SelectedMaps));
            }
            builder.AddContent(133, Pad(32));
            builder.CloseElement();
            builder.AddMarkupContent(134, Line(28));
            builder.CloseElement();
            builder.AddContent(135, " ");
        }

        /// <summary>
        /// Changes SelectedMaps while rendering, when All is set. It uses sequence numbers 101–121,
        /// and each early exit emits only its own alert.
        /// </summary>
        private void RenderDefinitions(RenderTreeBuilder builder)
        {
            if (string.IsNullOrWhiteSpace(SelMapType))
            {
                builder.AddContent(120, Pad(48));
                builder.AddMarkupContent(121, "<div class=\"alert alert-danger text-center\">Please Select Map Type First...</div>");
                return;
            }

            // Keeps only definitions belonging to the selected map type whose Tag does not contain
            // "test".
            var definitions = kore.DStore.Definitions.Values
                .Where(d => d.MapID == SelMapType && !d.Tag.Contains("test"))
                .ToList();

            if (definitions.Count == 0)
            {
                builder.AddContent(101, Pad(52));
                builder.AddMarkupContent(102, "<div class=\"alert alert-info text-center\">No Definition Maps Found On Map type . Try a Different Map Type...</div> ");
                return;
            }

            // Compares counts only. For example, with 3 definitions and the user having picked all
            // 3 one by one, All turns back on and "All" is highlighted.
            if (definitions.Count == SelectedMaps.Count) All = true;
            if (All)
            {
                foreach (var definition in definitions)
                {
                    if (!SelectedMaps.Contains(definition.ID)) SelectedMaps.Add(definition.ID);
                }
            }

            builder.AddContent(103, Pad(52));
            builder.AddMarkupContent(104, "<label>Select Maps Which You Want To Mark In The Test...</label>" + Line(52));
            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "list-group Bordered-Box-no-padding");
            builder.AddMarkupContent(107, Line(56));
            builder.OpenElement(108, "a");
            builder.AddAttribute(109, "class", "list-group-item list-group-item-action " + (All ? "active" : ""));
            builder.AddAttribute(110, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAllClick));
            builder.AddContent(111, "All");
            builder.CloseElement();
            builder.AddMarkupContent(112, "\r\n");
            foreach (var definition in definitions)
            {
                string id = definition.ID;
                builder.AddContent(113, Pad(60));
                builder.OpenElement(114, "a");
                // An item is highlighted if its ID is selected or All is on.
                builder.AddAttribute(115, "class", "list-group-item list-group-item" + (SelectedMaps.Contains(id) || All ? "-info" : ""));
                builder.AddAttribute(116, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnItemClick(id)));
                builder.AddContent(117, definition.Name);
                builder.CloseElement();
            }
            builder.AddContent(118, Pad(52));
            builder.CloseElement();
            builder.AddContent(119, " ");
        }

        /// <summary>
        /// An empty MapName means RefName did not find Mapid in DStore.Definitions, so an error and
        /// a link to a random test are shown instead of the card.
        /// </summary>
        private void RenderMapTest(RenderTreeBuilder builder)
        {
            if (string.IsNullOrWhiteSpace(MapName))
            {
                builder.AddContent(136, Pad(32));
                builder.AddMarkupContent(137, "<div class=\"alert alert-danger text-center\">Opps!!! Map ID Not Found...</div>" + Line(32));
                builder.AddMarkupContent(138, RandomTestLink + " ");
                return;
            }

            builder.AddContent(139, Pad(32));
            builder.AddMarkupContent(140, RandomTestLink + Line(32));
            builder.OpenElement(141, "div");
            builder.AddAttribute(142, "class", "course Bordered-Box-no-padding");
            builder.AddMarkupContent(143, Line(36));
            builder.OpenElement(144, "a");
            builder.AddAttribute(145, "class", "course-img");
            builder.AddAttribute(146, "style", "background-image: url('img/" + Mapimg + ".png');");
            builder.AddMarkupContent(147, Line(36));
            builder.CloseElement();
            builder.AddMarkupContent(148, Line(36));
            builder.OpenElement(149, "div");
            builder.AddAttribute(150, "class", "desc  menu-bg");
            builder.AddMarkupContent(151, Line(40));
            builder.OpenElement(152, "h3");
            builder.OpenElement(153, "a");
            builder.AddContent(154, MapName);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(155, Line(40));

            // Sequence numbers 156–178 are reserved for the test-type list, so the next free
            // number is 179.
            RenderTestTypes(builder, 156, 40);

            builder.AddMarkupContent(179, "\r\n");
            if (!string.IsNullOrWhiteSpace(SelTstType))
            {
                builder.AddContent(180, Pad(44));
                // The link goes to "/{test type}/{Mapid}", e.g. "/Challenge/x1".
                RenderTakeTestButton(builder, 181, "/" + SelTstType + "/" + Mapid);
            }
            builder.AddContent(188, Pad(36));
            builder.CloseElement();
            builder.AddMarkupContent(189, Line(32));
            builder.CloseElement();
        }

        /// <summary>
        /// Uses sequence numbers seq to seq+22: seq..seq+6 for the header, five per item for three
        /// items (seq+7..seq+21), and seq+22 for the trailing text. For example, with seq = 68 the
        /// items start at 75, 80 and 85, and the trailing text is at 90, so the caller resumes at
        /// 91.
        /// </summary>
        private void RenderTestTypes(RenderTreeBuilder builder, int seq, int indent)
        {
            string[] styles = { "success", "warning", "danger" };

            builder.OpenElement(seq, "span");
            builder.AddAttribute(seq + 1, "style", "width:100%;");
            builder.AddMarkupContent(seq + 2, Line(indent + 4));
            builder.AddMarkupContent(seq + 3, "<label>Select Test Type</label>" + Line(indent + 4));
            builder.OpenElement(seq + 4, "div");
            builder.AddAttribute(seq + 5, "class", "list-group Bordered-Box-no-padding");
            builder.AddMarkupContent(seq + 6, Line(indent + 8));
            for (int i = 0; i < styles.Length; i++)
            {
                // The for variable i is shared across iterations. Without this copy, every handler
                // would read i after the loop had finished (3), and TestTypes[3] would throw.
                int index = i;
                int itemSeq = seq + 7 + i * 5;
                builder.OpenElement(itemSeq, "a");
                builder.AddAttribute(itemSeq + 1, "class", "list-group-item list-group-item-" + styles[i] + " " + (SelTstType == TestTypes[i] ? "active" : ""));
                builder.AddAttribute(itemSeq + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TstTypeChange(TestTypes[index])));
                builder.AddContent(itemSeq + 3, TestTypes[i]);
                builder.CloseElement();
                builder.AddMarkupContent(itemSeq + 4, i < styles.Length - 1 ? Line(indent + 8) : Line(indent + 4));
            }
            builder.CloseElement();
            builder.AddMarkupContent(seq + 22, Line(indent));
            builder.CloseElement();
        }

        /// <summary>
        /// Uses sequence numbers seq to seq+6; callers reserve that range (126–132 and 181–187).
        /// </summary>
        private static void RenderTakeTestButton(RenderTreeBuilder builder, int seq, string href)
        {
            builder.OpenElement(seq, "span");
            builder.AddAttribute(seq + 1, "style", "width:100%");
            builder.OpenElement(seq + 2, "a");
            builder.AddAttribute(seq + 3, "href", href);
            builder.AddAttribute(seq + 4, "class", "btn btn-primary btn-sm btn-course");
            builder.AddAttribute(seq + 5, "style", "width:100%");
            builder.AddContent(seq + 6, "Take A Test");
            builder.CloseElement();
            builder.CloseElement();
        }

        private async Task Reload()
        {
            await Ref(true);
        }

        /// <summary>
        /// Ref only does work on the first render or a Reload; on every other render it just clears
        /// msg.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            await Ref(firstRender);
        }

        /// <summary>
        /// On the first pass it resets the image and name and awaits kore.Init(true). Any non-zero
        /// result sends the user to /error. On zero it marks the page initialised, sets HasMaps
        /// when DStore has a Definitions table, and resolves the route through RefName.
        /// StateHasChanged is needed because this runs after a render and would otherwise not
        /// redraw.
        /// </summary>
        private async Task Ref(bool firstRender)
        {

            msg = "";
            if (firstRender)
            {

                Mapimg = "sithiyam";
                MapName = "";
                var init = await kore.Init(true);
                if (init == 0)
                {
                    IsInit = true;

                }
                else
                {
                    navman.NavigateTo("/error");
                    IsInit = false;
                    return;
                }

                if (IsInit)
                {
                    // The null-conditional means a missing DStore also leaves HasMaps false, which
                    // shows "Maps Not Found".
                    HasMaps = kore.DStore?.Definitions != null;
                    RefName();
                }


                StateHasChanged();

            }

        }

        public bool HasMaps = false;

        /// <summary>
        /// Runs before the first render and again when route parameters change on the same page
        /// instance. Before Init has finished, HasMaps is false, so RefName only logs, and the
        /// route is resolved later by Ref.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            Mapimg = "sithiyam";
            RefName();
            StateHasChanged();
        }

        /// <summary>
        /// With a non-blank Mapid, it takes the definition's name and uses its MapID as the image,
        /// or clears MapName if the ID is unknown. A blank Mapid leaves MapName unchanged.
        /// </summary>
        private void RefName()
        {
            if (HasMaps)
            {
                if (!string.IsNullOrWhiteSpace(Mapid))
                {

                    if (kore.DStore.Definitions.TryGetValue(Mapid, out var d1))
                    {
                        MapName = d1.Name;
                        Mapimg = d1.MapID;
                        Console.WriteLine("GetTest : MapID " + Mapid + " found in DefinitionStore. Map name " + MapName);
                    }
                    else
                    {
                        MapName = "";
                        Console.WriteLine("GetTest : MapID " + Mapid + " not found in DefinitionStore");
                    }

                }
                if (!string.IsNullOrWhiteSpace(ParaTstType))
                {
                    // An unknown ParaTstType clears any selected test type.
                    TstTypeChange(ParaTstType);
                }

            }
            else
            {
                Console.WriteLine($"GetTest : HasMaps False DStore {kore.DStore?.Definitions} count {kore.DStore?.Definitions?.Count}");
            }
        }


        /// <summary>
        /// Clears SelectedMaps instead of filling it, because the next render of RenderDefinitions
        /// adds every definition while All is true.
        /// </summary>
        private void OnAllClick()
        {
            if (!All)
            {
                SelectedMaps.Clear();
                All = true;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Toggles one ID. When All is on, every ID is already in SelectedMaps, so the first click
        /// deselects that item. For example, starting from {a, b, c} and clicking b gives {a, c}
        /// with All off. Removing the last ID turns All back on, which selects everything again on
        /// the next render.
        /// </summary>
        private void OnItemClick(string item)
        {
            if (SelectedMaps.Contains(item))
            {
                SelectedMaps.Remove(item);
                if (SelectedMaps.Count == 0) All = true;
                else
                    All = false;

            }
            else
            {
                SelectedMaps.Add(item);
                All = false;
            }
            StateHasChanged();
        }

        private void TstTypeChange(string s)
        {
            // The match is exact and case-sensitive, so "learn" clears the selection.
            if (TestTypes.Contains(s))
            {
                SelTstType = s;
            }
            else
                SelTstType = "";
            StateHasChanged();
        }
        /// <summary>
        /// Switching map type restarts with every definition of the new type selected. An ID not
        /// found in MStore.Maps clears SelMapType, so RenderDefinitions shows "Please Select Map
        /// Type First", and a fallback image is used.
        /// </summary>
        private void MapTypeChanged(string s)
        {
            All = true;
            SelectedMaps.Clear();

            if (kore.MStore.Maps.TryGetValue(s, out var r))
            {
                Console.WriteLine("SelMapType " + r.ID);
                SelMapType = r.ID;
                Mapimg = r.ID;
            }
            else
            {
                Console.WriteLine("SelMapType nope" );
                SelMapType = "";
                Mapimg = "sithiyam512";

            }
            StateHasChanged();
        }

        /// <summary>
        /// Navigates to "/{test type}/{Mapid}" only when a test type is chosen; with an empty or
        /// null SelTstType it does nothing.
        /// </summary>
        private void TakeTest()
        {
            if (!string.IsNullOrEmpty(SelTstType))
            {
                navman.NavigateTo("/" + SelTstType + "/" + Mapid);
            }
        }
    }
}
