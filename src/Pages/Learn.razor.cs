/*
 * Shows one or more defined maps that share a base map, split into pages so that marker labels on
 * a page do not overlap. After the first render it reads '-'-separated IDs from the route, loads
 * each map through Kore, and checks that they all share one MapID. It then assigns every marker
 * and every river to the first page where it fits, and builds a ViewerSettings for page 0. The
 * rendered body follows step. The previous/next buttons swap VS.DefinedMaps between the
 * dictionaries in DMPages, and the toggle buttons flip display flags on the same VS object passed
 * to MapViewer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Tormeria.Maps.Pages.Controls;

namespace Tormeria.Maps.Pages
{
    [Route("/learn/{DMPara}")]
    [Route("/learn")]
    public class Learn : ComponentBase
    {
        /// <summary>
        /// Built once per type from five identical spinner elements and shown while step is 0.
        /// </summary>
        private static readonly string LoadingMarkup =
            "<div class=\"Bordered-Box floating-ani\"><center style=\"width:100%\">"
            + string.Concat(Enumerable.Repeat("<div class=\"spinner-grow\" role=\"status\" style=\"width: 8vh; height: 8vh;color:#6E4C00\"><span class=\"sr-only\">Loading...</span></div>", 5))
            + "</center><center style=\"width:100%\"><strong style=\"font-size:2rem\">Loading Map/s...</strong></center></div>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Uses sequence numbers seq through seq+5, so callers space the buttons by 10 (40, 50,
            // 60), which keeps every number unique and below 70. The button colour shows the
            // current state. Because the callback is created with this as receiver, the toggle is
            // followed by a re-render.
            void AddToggleButton(int seq, bool active, string caption, Action toggle)
            {
                builder.OpenElement(seq, "input");
                builder.AddAttribute(seq + 1, "type", "button");
                builder.AddAttribute(seq + 2, "class", "btn-sm " + (active ? "btn-success" : "btn-warning"));
                builder.AddAttribute(seq + 3, "style", "margin-top:2px;margin-bottom:2px;width:100%");
                builder.AddAttribute(seq + 4, "value", caption);
                builder.AddAttribute(seq + 5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, toggle));
                builder.CloseElement();
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "clearfix");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container");
            builder.OpenComponent<Controls.AdView>(4);
            builder.CloseComponent();

            // Selects the body from step: -1 shows msg as an error, 0 shows the spinner, 2 shows
            // the toolbar and map. Any other value renders only the container, the ad and the
            // footer.
            if (step == -1)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "alert alert-danger text-center");
                builder.AddContent(7, msg);
                builder.CloseElement();
            }
            else if (step == 0)
            {
                builder.AddMarkupContent(8, LoadingMarkup);
            }
            else if (step == 2)
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "navbar-fixed-bottom container menu-bg");
                builder.OpenElement(11, "table");
                builder.AddAttribute(12, "width", "100%");
                builder.AddAttribute(13, "style", "background-color: #000 !important; color: white; font-size:19px");
                builder.OpenElement(14, "tbody");
                builder.AddAttribute(15, "style", "padding: 8px 5px !important;");
                builder.OpenElement(16, "tr");
                // With several pages, the bar shows arrows around a 1-based "Page n of m" label
                // (CurDMPage is zero-based). Both this label and the single-page cell open and
                // close the #collapse1 panel through data-toggle attributes.
                if (DMPages.Count > 1)
                {
                    builder.OpenElement(17, "td");
                    builder.AddAttribute(18, "style", "text-align:left");
                    builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PrevDMPage()));
                    builder.AddMarkupContent(20, "◀");
                    builder.CloseElement();

                    builder.OpenElement(21, "td");
                    builder.AddAttribute(22, "class", "text-center");
                    builder.AddAttribute(23, "data-toggle", "collapse");
                    builder.AddAttribute(24, "data-target", "#collapse1");
                    builder.AddAttribute(25, "aria-expanded", "false");
                    builder.AddAttribute(26, "aria-controls", "collapse1");
                    builder.AddContent(27, "Page ");
                    builder.AddContent(28, CurDMPage + 1);
                    builder.AddContent(29, " of ");
                    builder.AddContent(30, DMPages.Count);
                    builder.CloseElement();

                    builder.OpenElement(31, "td");
                    builder.AddAttribute(32, "style", "text-align:right");
                    builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NextDMPage()));
                    builder.AddMarkupContent(34, "▶");
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(35, "<td class=\"text-center\" data-toggle=\"collapse\" data-target=\"#collapse1\" aria-expanded=\"false\" aria-controls=\"collapse1\">▲▼</td>");
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "collapse");
                builder.AddAttribute(38, "id", "collapse1");
                builder.AddAttribute(39, "style", "padding-bottom:10px;padding-top:10px");
                AddToggleButton(40, ShowMkrDefs, BtnShowMkrDefs, () => ShowMkrDefs = !ShowMkrDefs);
                AddToggleButton(50, ShowRvrDefs, BtnShowRvrDefs, () => ShowRvrDefs = !ShowRvrDefs);
                AddToggleButton(60, ShowRvrs, BtnShowRvrs, () => ShowRvrs = !ShowRvrs);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "Bordered-Box-no-padding");
                builder.AddAttribute(72, "style", "margin-bottom: 10px; background-color: white");
                // MapViewer appears only once VS exists with a map ID, which OnAfterRenderAsync
                // sets just before step becomes 2. Clicked takes a plain Action, so ElementCLicked
                // does its own re-render, and VSChanged stores any settings object the viewer
                // hands back.
                if (VS != null && !string.IsNullOrEmpty(VS.MapID))
                {
                    builder.OpenComponent<MapViewer>(73);
                    builder.AddAttribute(74, "Clicked", new Action<string, string, ClickType>(async (ly, eid, type) => await ElementCLicked(ly, eid, type)));
                    builder.AddAttribute(75, "VS", VS);
                    builder.AddAttribute(76, "VSChanged", EventCallback.Factory.Create<ViewerSettings>(this, value => VS = value));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.OpenComponent<Controls.Footer>(77);
            builder.CloseComponent();
            builder.CloseElement();
        }

        [Parameter]
        public string DMPara { get; set; }
        /// <summary>
        /// Stays null until loading succeeds. Its DefinedMaps is replaced with the current page's
        /// dictionary whenever the page changes.
        /// </summary>
        public ViewerSettings VS { get; set; }

        [Inject]
        Kore kore { get; set; }

        [Inject]
        NavigationManager navigationManager { get; set; }

        public int step { get; set; } = 0;
        public string msg { get; set; }

        public bool ShowMkrDefs
        {
            // Reads false while VS is null.
            get => VS != null && VS.ShowMarkerDefs;

            set
            {
                if (VS != null) VS.ShowMarkerDefs = value;
                else VS.ShowMarkerDefs = false;
            }
        }
        public string BtnShowMkrDefs => ShowMkrDefs ? "Hide Places" : "Show Places";

        public bool ShowRvrDefs
        {
            get => VS != null && VS.ShowRiverDefs;

            set
            {
                // Turning names on also forces ShowRivers to true, while turning them off leaves
                // ShowRivers as it is.
                if (VS != null)
                {
                    VS.ShowRiverDefs = value;
                    if (value) VS.ShowRivers = true;
                }
                else VS.ShowRiverDefs = false;
            }
        }
        public string BtnShowRvrDefs => ShowRvrDefs ? "Hide River names" : "Show River names";

        public bool ShowRvrs
        {
            get => VS != null && VS.ShowRivers;

            set
            {
                // Sets both flags together, so hiding rivers also hides their names, and showing
                // rivers turns the names back on even if they were hidden before.
                if (VS != null)
                {
                    VS.ShowRivers = value;
                    VS.ShowRiverDefs = value;
                }
                else VS.ShowRivers = false;
            }
        }
        public string BtnShowRvrs => ShowRvrs ? "Hide Rivers" : "Show Rivers";

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Loading runs once, after the first render, while the spinner (step 0) is on screen.
            // Each exit path sets step and calls StateHasChanged, because changes made in
            // OnAfterRenderAsync do not re-render on their own.
            if (firstRender)
            {
                if (String.IsNullOrWhiteSpace(DMPara))
                {
                    Console.WriteLine("Learn :  Para " + DMPara + " Error Returning to index");
                    navigationManager.NavigateTo("/");
                    return;
                }

                int init = await kore.Init(true);
                if (init != 0)
                {
                    navigationManager.NavigateTo("/error");
                    return;
                }

                // Empty segments from doubled or trailing dashes are skipped below. Maps are keyed
                // by their own ID, so "a-b-a" yields two entries even though GetDefinedMap is
                // called three times; IDs that fail to load are only logged.
                string[] DMIDs = DMPara.Split('-');
                var DMs = new Dictionary<string, DefinedMap>(DMIDs.Length);
                string MapID = "";

                foreach (string DMID in DMIDs)
                {
                    if (!String.IsNullOrWhiteSpace(DMID))
                    {
                        var dm = await kore.GetDefinedMap(DMID);
                        if (dm != null)
                        {
                            // The first loaded map fixes MapID. A later map on another base map
                            // aborts loading with a message naming both.
                            if (MapID == "" || MapID == dm.MapID)
                            {
                                DMs[dm.ID] = dm;
                                MapID = dm.MapID;
                                Console.WriteLine("Learn : DM loaded " + DMID + " of map " + MapID);
                            }
                            else
                            {
                                step = -1;
                                msg = "Defined Maps must be in the same Base Map. " + dm.MapID + " of " + dm.Name + " is not " + MapID;
                                StateHasChanged();
                                return;
                            }
                        }
                        else Console.WriteLine("Learn : Cannot load DM " + DMID);
                    }
                }
                // Reached when every ID was blank or failed to load.
                if (DMs.Count == 0 || MapID == "")
                {
                    Console.WriteLine($"Learn : DM Count {DMs.Count}  MapID {MapID} Para {DMPara}  DMIDs {string.Join(',', DMIDs)}  Error Returning to index");
                    msg = "Sorry, I cannot load DefinedMaps '" + string.Join(", ", DMIDs) + "' of Map '" + MapID + "' ";
                    step = -1;
                    StateHasChanged();
                    return;
                }

                // Each page has LISTS of Markers and Rivers
                var AllMkrs = new List<HashSet<(int x, int y, int l, int r)>>(); // per page there is a list of ORIGINATES
                var AllRivers = new List<HashSet<string>>(); // per page there is a list of rivernames
                // AllMkrs, AllRivers and DMPages are parallel: index npg refers to the same page
                // in all three, and each new page is appended to all three at once. DMPages holds
                // what is displayed, while the two sets hold what the placement checks read.
                foreach (DefinedMap dm in DMs.Values)
                {
                    foreach (Marker mkr in dm.Markers.Values)
                    {
                        int x = Int32.Parse(mkr.X);
                        int y = Int32.Parse(mkr.Y);
                        int r = Int32.Parse(mkr.R);
                        // l is an estimated label width of name length × 20 + 18; for example
                        // "Rome" gives 98.
                        var mkrtup = (x: x, y: y, l: mkr.Name.Length * 20 + 18, r: r);
                        bool add = false;
                        for (int npg = 0; npg < AllMkrs.Count; npg++)
                        {
                            bool Collides = false;
                            HashSet<(int x, int y, int l, int r)> MkrLst = AllMkrs[npg];
                            // Markers whose ID starts with '#' join the first existing page
                            // without any collision or size check. When no page exists yet the
                            // loop body never runs, and they open a new page.
                            if (mkr.ID.StartsWith('#'))
                            {
                                MkrLst.Add(mkrtup);
                                DMPages[npg][dm.ID].Markers[mkr.ID] = mkr;
                                add = true;
                                break;
                            }
                            // A page is tried only while it holds fewer than 21 markers, so this
                            // path adds at most the 21st; '#' markers are not bound by this limit.
                            if (MkrLst.Count < 21)
                            {
                                foreach (var omkr in MkrLst)
                                {
                                    // Two labels collide when their y values differ by less than
                                    // 20 and their horizontal spans overlap. A span starts at x
                                    // and extends right by l. If the new marker lies right of the
                                    // other (dx > 0), the other's width is tested; otherwise the
                                    // new marker's width is tested. Example: the other is at
                                    // (100,100) and named "Ab", so l is 58; a new marker at
                                    // (150,110) gives dy 10 and dx 50 < 58, so it collides. Equal
                                    // x always collides when dy < 20, since l is at least 18.
                                    int dy = Math.Abs(y - omkr.y);
                                    if (dy < 20) // less than cut off - Height
                                    {
                                        int dx = x - omkr.x;
                                        if (dx > 0)
                                        {
                                            if (dx < omkr.l)
                                            {
                                                Collides = true;
                                            }
                                        }
                                        else
                                        {
                                            if (dx * -1 < mkrtup.l)
                                            {
                                                Collides = true;
                                            }
                                        }
                                    }
                                }
                                if (!Collides)
                                {
                                    MkrLst.Add(mkrtup);
                                    DMPages[npg][dm.ID].Markers[mkr.ID] = mkr;
                                    add = true;
                                    break;
                                }
                            }
                        }
                        // No page accepted the marker, so a new page is opened. It holds an empty
                        // copy of every loaded map with the same ID, MapID and Name, and with
                        // Rivers null where the source has none, so the lookup DMPages[npg][dm.ID]
                        // always finds an entry.
                        if (add == false)
                        {
                            var newLst = new HashSet<(int x, int y, int l, int r)>();
                            newLst.Add(mkrtup);
                            AllMkrs.Add(newLst);
                            AllRivers.Add(new HashSet<string>());

                            var newPg = new Dictionary<string, DefinedMap>();
                            foreach (DefinedMap dmm in DMs.Values)
                            {
                                newPg.Add(dmm.ID, new DefinedMap
                                {
                                    ID = dmm.ID,
                                    MapID = dmm.MapID,
                                    Name = dmm.Name,
                                    Markers = new Dictionary<string, Marker>(),
                                    Rivers =  dmm.Rivers == null ? null : new Dictionary<string, RiverMarker>(),
                                });
                            }
                            newPg[dm.ID].Markers[mkr.ID] = mkr;
                            DMPages.Add(newPg);
                        }
                    }
                }
                // Rivers are placed after all markers. Each goes to the first page that has no
                // river with the same ID and whose markers are clear of it; rivers are tested only
                // against markers, not against other rivers. Maps without rivers are skipped, so
                // the null Rivers of their page copies is never indexed.
                foreach (DefinedMap dm in DMs.Values)
                {
                    if (dm.Rivers == null) continue;
                    foreach (RiverMarker rm in dm.Rivers.Values)
                    {
                        bool add = false;
                        for (int npg = 0; npg < AllRivers.Count; npg++)
                        {
                            HashSet<string> ORvs = AllRivers[npg];
                            if (!ORvs.Contains(rm.ID))
                            {
                                HashSet<(int x, int y, int l, int r)> MkrLst = AllMkrs[npg];
                                bool IsCollided = false;
                                int rmx = Int32.Parse(rm.X);
                                int rmy = Int32.Parse(rm.Y);
                                double rmr = Double.Parse(rm.Rot);
                                foreach (var omkr in MkrLst)
                                {
                                    int dx = Math.Abs(omkr.x - rmx);
                                    int dy = Math.Abs(omkr.y - rmy);
                                    // && binds tighter than ||. The river collides if the marker
                                    // is within 40 vertically and 100 horizontally. It also
                                    // collides if the marker lies closer than √500 (about 22) and
                                    // the line through the river point at angle Rot degrees passes
                                    // within 60 vertically of the marker. Example: a marker at
                                    // (100,100) and a river at (150,120) give dx 50 and dy 20, so
                                    // the first test holds.
                                    if (dy < 40 && dx < 100 || dx * dx + dy * dy < 500 && Math.Abs(omkr.y + (int)(Math.Tan(rmr * Math.PI / 180.0) * (rmx - omkr.x)) - rmy) < 60)
                                    {
                                        Console.WriteLine($"Rv-Mkr collide rv {rm.Name} ({rm.X},{rm.Y})  - mkr ({omkr.x},{omkr.y}) L {omkr.l}");
                                        IsCollided = true;
                                        break;
                                    }
                                }
                                if (!IsCollided)
                                {
                                    ORvs.Add(rm.ID);
                                    DMPages[npg][dm.ID].Rivers[rm.ID] = rm;
                                    add = true;
                                    break;
                                }
                            }
                        }
                        // A page opened for a river has no markers, so any later river with a
                        // different ID that no earlier page accepts will fit here.
                        if (!add)
                        {
                            AllRivers.Add(new HashSet<string> { rm.ID });
                            AllMkrs.Add(new HashSet<(int x, int y, int l, int r)>());

                            var newPg = new Dictionary<string, DefinedMap>();

                            foreach (DefinedMap dmm in DMs.Values)
                            {
                                newPg.Add(dmm.ID, new DefinedMap
                                {
                                    ID = dmm.ID,
                                    MapID = dmm.MapID,
                                    Name = dmm.Name,
                                    Markers = new Dictionary<string, Marker>(),
                                    Rivers = dmm.Rivers == null ? null : new Dictionary<string, RiverMarker>()
                                });
                            }
                            newPg[dm.ID].Rivers[rm.ID] = rm;
                            DMPages.Add(newPg);
                        }
                    }
                }

                // DMPages is empty only when none of the loaded maps has markers or rivers.
                if (DMPages.Count == 0)
                {
                    Console.WriteLine($"Learn : DMPages Count {DMPages.Count} DM Count {DMs.Count}  MapID {MapID} Para {DMPara}  DMIDs {string.Join(',', DMIDs)}  Error Returning to index");
                    msg = "Sorry, I cannot load DefinedMaps '" + string.Join(", ", DMs.Keys) + "' of Map '" + MapID + "' ";
                    step = -1;
                    StateHasChanged();
                    return;
                }

                CurDMPage = 0;

                var mp = await kore.GetMap(MapID);
                if (mp == null)
                {
                    msg = "Cannot load map " + MapID;
                    step = -1;
                    StateHasChanged();
                    return;
                }
                // The width is fixed at 480 and the height keeps the base map's aspect ratio,
                // truncated; for example a 1000×750 map gives 360.
                int h = (int)(480.0 * mp.Height / mp.Width);

                // The viewer starts on page 0 with markers and rivers shown. River names start on
                // only when the base map has RvPoints.
                VS = new ViewerSettings
                {
                    MapID = MapID,
                    Height = h,
                    Width = 480,
                    DefinedMaps = DMPages[CurDMPage],
                    ShowRivers = true,
                    ShowFSP = false,
                    UseDefinedMap = true,
                    ShowMarkerDefs = true,
                    ShowRiverDefs = mp.RvPoints != null,
                    MarkerSensors = false,
                    RiverSensors = false,
                    VisibleSensors = false
                };
                step = 2;
                StateHasChanged();
            }
        }

        public int CurDMPage { get; set; } = -1;
        public List<Dictionary<string, DefinedMap>> DMPages = new List<Dictionary<string, DefinedMap>>();

        /// <summary>
        /// Paging wraps around: with 3 pages, next from index 2 goes to 0, and previous from 0 goes
        /// to 2. Swapping DefinedMaps on the shared VS and calling StateHasChanged makes MapViewer
        /// show the new page.
        /// </summary>
        public void NextDMPage()
        {
            CurDMPage++;
            if (CurDMPage >= DMPages.Count) CurDMPage = 0;
            VS.DefinedMaps = DMPages[CurDMPage];
            StateHasChanged();
        }
        public void PrevDMPage()
        {
            CurDMPage--;
            if (CurDMPage < 0) CurDMPage = DMPages.Count - 1;
            VS.DefinedMaps = DMPages[CurDMPage];
            StateHasChanged();
        }

        /// <summary>
        /// Only marker clicks are handled: x is used as the defined-map ID and y as the marker key.
        /// The marker is resolved through ResolveMarkerID and a summary is written into msg. Other
        /// click types only re-render, and InvokeAsync is used because this runs from a plain
        /// Action rather than an EventCallback.
        /// </summary>
        public async Task ElementCLicked(string x, string y, ClickType type)
        {
            switch (type)
            {
                case ClickType.Marker:
                    var dm = await kore.GetDefinedMap(x);
                    if (dm.Markers.TryGetValue(y, out Marker mkr))
                    {
                        var superMkr = dm.ResolveMarkerID(mkr);
                        msg = $"Marker {mkr.ID} {mkr.Name} -> {superMkr.ID} {superMkr.Name}";
                    }
                    else
                    {
                        msg = $"Wrong marker {y}";
                    }
                    break;
            }

            await InvokeAsync(StateHasChanged);
        }

    }
}
