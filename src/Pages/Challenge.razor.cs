/*
 * Runs a map-placement quiz as a Blazor page. On first render it loads the defined maps named in
 * the route, which must all share one base map, and draws a random set of non-overlapping markers
 * and distinct rivers into CDM, the answer key. It also builds VS, whose DefinedMap starts empty
 * and holds the player's placements. Selecting a task sets TskMarker or TskRiver and configures
 * the viewer's sensors. The next ElementCLicked call records an answer for that task, clears it
 * and recomputes IsFinished, so tasks must be selected before clicks mean anything.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Tormeria.Maps.Pages
{
    public partial class Challenge : ComponentBase
    {
        /// <summary>
        /// Hyphen-separated defined map IDs; empty or whitespace sends the user back to the index.
        /// After loading it is rewritten to hold only the IDs that actually loaded.
        /// </summary>
        [Parameter] public string DMPara { get; set; }

        /// <summary>
        /// Parsed as an int; when it does not parse, Environment.TickCount is used and written
        /// back, so the parameter always shows the seed really used.
        /// </summary>
        [Parameter] public string seed { get; set; }

        /// <summary>
        /// Defaults to 10 when it does not parse; it is written back before the cap to the
        /// machine's total is applied, so it can exceed the real task count.
        /// </summary>
        [Parameter] public string mkrcount { get; set; }

        /// <summary>
        /// Defaults to 2 when it does not parse; written back before capping, like mkrcount.
        /// </summary>
        [Parameter] public string rivercount { get; set; }

        [Inject] private IJSRuntime js { get; set; }

        [Inject] private Kore kore { get; set; }
        [Inject] private NavigationManager navigationManager { get; set; }

        public ViewerSettings VS { get; set; }
        /// <summary>
        /// 0 while loading, 1 once the quiz is ready, -1 on an error described by msg.
        /// </summary>
        public int step { get; set; } = 0;
        public string msg { get; set; }

        /// <summary>
        /// Count tasks actually created, which can be below the requested counts when the retry
        /// budget runs out; linked markers are not counted.
        /// </summary>
        private int MkrCount = 0;
        private int RvrCount = 0;
        /// <summary>
        /// Keyed by each task marker's ID; the list holds the markers accepted as sensors for that
        /// task, the task marker included.
        /// </summary>
        public Dictionary<string, List<Marker>> LinkedMarkers = new Dictionary<string, List<Marker>>();

        private MarkerMachine MkrMachine;
        private MarkerMachine RvrMachine;

        /// <summary>
        /// Answer key; clicks are resolved against it, while VS.DefinedMap receives what the player
        /// placed.
        /// </summary>
        private DefinedMap CDM;
        private Map map;

        private Marker TskMarker = null;
        private RiverMarker TskRiver = null;

        /// <summary>
        /// IDs of tasks whose current placement matches the key; a later wrong placement removes
        /// the ID again.
        /// </summary>
        private System.Collections.Generic.HashSet<string> CorrectMkrs = new System.Collections.Generic.HashSet<string>();
        private System.Collections.Generic.HashSet<string> CorrectRivers = new System.Collections.Generic.HashSet<string>();

        public bool IsFinished { get; set; } = false;

        /// <summary>
        /// Placed entries over total tasks, e.g. 3 markers and 1 river placed out of 10 + 2 gives
        /// "4 / 12". If VS or a dictionary is null, the nullable sum is null and shows as 0.
        /// </summary>
        public string TxtProgress { get { return string.Format("{0} / {1}", (VS?.DefinedMap?.Markers?.Count + VS?.DefinedMap?.Rivers?.Count).GetValueOrDefault(), MkrCount + RvrCount); } }

        /// <summary>
        /// Maps a river task ID to the ID of the wrong river shown for it, so a retry can remove
        /// that wrong river first.
        /// </summary>
        private Dictionary<string, string> WrongRivers = new Dictionary<string, string>();

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {

                if (string.IsNullOrWhiteSpace(DMPara))
                {
                    Console.WriteLine("Learn :  Para " + DMPara + " Error Returning to index");
                    navigationManager.NavigateTo("/", false);
                    return;
                }

                // A nonzero result from kore.Init means setup failed and the page moves to /error.
                int init = await kore.Init(true);
                if (init != 0)
                {
                    navigationManager.NavigateTo("/error", false);
                    return;
                }

                string[] DMIDs = DMPara.Split('-');
                Dictionary<string, DefinedMap> DMs = new Dictionary<string, DefinedMap>(DMIDs.Length);
                string MapID = "";
                foreach (string DMID in DMIDs)
                {
                    if (!string.IsNullOrWhiteSpace(DMID))
                    {
                        DefinedMap dm = await kore.GetDefinedMap(DMID);

                        if (dm != null)
                        {
                            // The first loaded map fixes MapID; a later map on a different base
                            // map aborts the page with step -1.
                            if (MapID == "" || MapID == dm.MapID)
                            {
                                DMs[dm.ID] = dm;
                                MapID = dm.MapID;
                                Console.WriteLine("Challenge : DM loaded " + DMID + " of map " + MapID);
                            }
                            else
                            {
                                step = -1;
                                msg = "Defined Maps must be in the same Base Map. " + dm.MapID + " of " + dm.Name + " is not " + MapID;
                                StateHasChanged();
                                return;
                            }
                        }
                        else
                        {
                            // An ID that cannot be loaded is only logged and skipped; the page
                            // fails only if none load.
                            Console.WriteLine("Challenge : Cannot load DM " + DMID);
                        }
                    }
                }

                if (DMs.Count == 0 || MapID == "")
                {
                    Console.WriteLine(String.Format("Challenge : DM Count {0}  MapID {1} Para {2}  DMIDs {3}  Error Returning to index", DMs.Count, MapID, DMPara, string.Join(',', DMIDs)));
                    msg = "Sorry, I cannot load DefinedMaps '" + string.Join(", ", DMs.Keys) + "' of Map '" + MapID + "' ";
                    step = -1;
                    StateHasChanged();
                    return;
                }

                // Duplicate or failed IDs drop out here because only the dictionary keys are kept.
                DMPara = string.Join<string>('-', DMs.Keys);

                int iseed;
                if (!int.TryParse(seed, out iseed))
                {
                    iseed = Environment.TickCount;
                }
                seed = iseed.ToString();

                // Both machines share the seed, so the same seed and counts reproduce the same
                // challenge; markers are drawn only from the first machine and rivers only from
                // the second.
                MkrMachine = new MarkerMachine(DMs, iseed, true, false);
                RvrMachine = new MarkerMachine(DMs, iseed, false, true);

                int imkrcount;
                if (!int.TryParse(mkrcount, out imkrcount))
                {
                    imkrcount = 10;
                }
                mkrcount = imkrcount.ToString();

                int irivercount;
                if (!int.TryParse(rivercount, out irivercount))
                {
                    irivercount = 2;
                }
                rivercount = irivercount.ToString();

                // Caps the requests at what the machines can offer, so the loops below can end by
                // count.
                if (imkrcount > MkrMachine.TotMkrs)
                {
                    imkrcount = MkrMachine.TotMkrs;
                }

                if (irivercount > RvrMachine.TotRvs)
                {
                    irivercount = RvrMachine.TotRvs;
                }

                CDM = new DefinedMap
                {
                    ID = "challenge" + DateTime.Now.ToBinary().ToString(),
                    MapID = MapID,
                    Markers = new Dictionary<string, Marker>(),
                    Rivers = new Dictionary<string, RiverMarker>()
                };

                //add random markers

                System.Collections.Generic.HashSet<(int, int, int, int)> AllMarkers = new System.Collections.Generic.HashSet<(int, int, int, int)>();

                // Retry budget: 20 consecutive misses before the first hit, then reset to 50 after
                // every hit; the loop stops when the budget runs out.
                int EmpyTries = 20;
                while (AllMarkers.Count < imkrcount)
                {
                    bool Found = false;
                    // A draw counts as a miss when the result is null, has type None, or collides
                    // with an accepted marker.
                    MarkerMachineResult res = MkrMachine.Next(MkrMachine.GetRandom());
                    if (res != null && res.Type != MarkerMachineResult.None)
                    {
                        int x, y, labelWidth, r;
                        (x, y, labelWidth, r) = (
                            int.Parse(res.Marker.X),
                            int.Parse(res.Marker.Y),
                            res.Marker.Name.Length * 20,
                            int.Parse(res.Marker.R));

                        bool IsCollided = false;

                        foreach (var o in AllMarkers)
                        {
                            // Two labels clash when the vertical gap is under 50 and the
                            // horizontal gap is under the wider label, which is name length × 20.
                            // Example: "Tor" at (100,200), width 60, against "Ash" at (140,230):
                            // dy 30 < 50 and dx 40 < 60, so the new one is rejected. A marker
                            // drawn twice clashes with itself when its name is non-empty.
                            if (Math.Abs(o.Item2 - y) < 50)
                            {
                                if (Math.Abs(o.Item1 - x) < Math.Max(labelWidth, o.Item3))
                                {
                                    IsCollided = true;
                                    break;
                                }
                            }
                        }

                        if (!IsCollided)
                        {

                            Found = true;
                            AllMarkers.Add((x, y, labelWidth, r));

                            // Only the primary marker counts as a task; linked markers are put in
                            // CDM so clicks on them can still be looked up.
                            CDM.Markers[res.Marker.ID] = res.Marker;
                            MkrCount++;
                            if (res.Type == MarkerMachineResult.MarkerList)
                            {

                                foreach (var mkr in res.Markers)
                                {
                                    CDM.Markers[mkr.ID] = mkr;
                                }
                                // The primary is appended to the linked list so its own sensor is
                                // active during its task.
                                res.Markers.Add(res.Marker);
                                LinkedMarkers[res.Marker.ID] = res.Markers;
                            }
                            else
                            {
                                LinkedMarkers[res.Marker.ID] = new List<Marker>() { res.Marker };
                            }
                        }
                    }

                    if (!Found)
                    {
                        EmpyTries--;
                        if (EmpyTries <= 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        EmpyTries = 50;
                    }
                }

                // Rivers are deduplicated by ID; unlike markers, no position check is made.
                HashSet<string> AllRivers = new HashSet<string>();

                EmpyTries = 50;

                while (AllRivers.Count < irivercount)
                {
                    bool Found = false;
                    MarkerMachineResult res = RvrMachine.Next(RvrMachine.GetRandom());
                    if (res != null && res.Type != MarkerMachineResult.None)
                    {
                        if (!AllRivers.Contains(res.River.ID))
                        {
                            Found = true;
                            AllRivers.Add(res.River.ID);
                            CDM.Rivers[res.River.ID] = res.River;
                            RvrCount++;
                            Console.WriteLine("Added River " + res.River.ID + " " + res.River.Name);
                        }
                    }

                    if (!Found)
                    {
                        EmpyTries--;
                        if (EmpyTries <= 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        EmpyTries = 50;
                    }
                }

                // Loaded after the draw; its size is needed for the viewer and its river points
                // for wrong river clicks.
                map = await kore.GetMap(MapID);

                if (map == null)
                {
                    msg = "Cannot load map " + MapID;
                    step = -1;
                    StateHasChanged();
                    return;
                }

                // Width is fixed at 480 and the height keeps the aspect ratio with integer math,
                // e.g. a 1200×900 map gives 480*900/1200 = 360. River definitions are shown only
                // when the map has river points.
                VS = new ViewerSettings
                {
                    MapID = MapID,
                    Height = 480 * map.Height / map.Width,
                    Width = 480,
                    DefinedMap = new DefinedMap()
                    {
                        ID = "Challenge" + Environment.TickCount.ToString(),
                        MapID = CDM.MapID,
                        Markers = new Dictionary<string, Marker>(),
                        Rivers = new Dictionary<string, RiverMarker>()
                    },
                    ShowRivers = true,
                    ShowFSP = false,
                    UseDefinedMap = true,
                    ShowMarkerDefs = true,
                    ShowRiverDefs = map.RvPoints != null,
                    MarkerSensors = false,
                    RiverSensors = false,
                    VisibleSensors = false,

                };

                // Switching to step 1 lets the page render the quiz.
                step = 1;
                StateHasChanged();
            }
        }

        /// <summary>
        /// mkr.ID must be a key of LinkedMarkers, which holds only primary task markers; any other
        /// ID makes the indexer throw KeyNotFoundException. The marker task turns river sensors
        /// off.
        /// </summary>
        public async Task MarkerTaskSelected(Marker mkr)
        {
            TskMarker = mkr;
            TskRiver = null;

            VS.RiverSensors = false;
            VS.ExternelMarkerSensor = LinkedMarkers[mkr.ID];
            VS.ShowFSP = true;
            HideCollapse("#collapse1");
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// A river task turns off the marker sensors and the FSP display and turns river sensors
        /// on.
        /// </summary>
        public async Task RiverTaskSelected(RiverMarker rm)
        {
            TskRiver = rm;
            TskMarker = null;

            VS.ExternelMarkerSensor = null;
            VS.RiverSensors = true;
            VS.ShowFSP = false;
            HideCollapse("#collapse1");
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Does not re-render; callers trigger StateHasChanged themselves.
        /// </summary>
        public void ClearTask()
        {
            TskRiver = null;
            TskMarker = null;

            VS.ExternelMarkerSensor = null;
            VS.RiverSensors = false;
            VS.ShowFSP = false;
        }

        /// <summary>
        /// For Free clicks x and y are coordinates; for Marker and River clicks y carries the
        /// clicked element's ID. Every call, even without an active task, ends by clearing the task
        /// and rechecking completion.
        /// </summary>
        public async Task ElementCLicked(string x, string y, ClickType type)
        {
            switch (type)
            {
                case ClickType.Free:
                    if (TskMarker != null)
                    {
                        var mkr = new Marker()
                        {
                            ID = TskMarker.ID,
                            Name = TskMarker.Name,
                            R = TskMarker.R,
                            X = x,
                            Y = y
                        };

                        // A free click places the task's marker at the clicked point; it counts as
                        // placed but not correct.
                        CorrectMkrs.Remove(mkr.ID);
                        VS.DefinedMap.Markers[mkr.ID] = mkr;
                    }
                    break;
                case ClickType.Marker:
                    if (TskMarker != null)
                    {
                        Marker mkr;
                        // Clicks on IDs missing from CDM are ignored; the resolved marker must
                        // match the task ID to be recorded, and a mismatch records nothing.
                        if (CDM.Markers.TryGetValue(y, out mkr))
                        {

                            mkr = CDM.ResolveMarkerID(mkr);

                            if (TskMarker.ID == mkr.ID)
                            {
                                VS.DefinedMap.Markers[mkr.ID] = mkr;
                                CorrectMkrs.Add(mkr.ID);
                            }
                        }
                    }
                    break;
                case ClickType.River:
                    if (TskRiver != null)
                    {
                        // Any earlier answer for this task, and the wrong river shown for it, are
                        // removed first, so a miss below still clears the previous answer.
                        VS.DefinedMap.Rivers.Remove(TskRiver.ID);
                        string oldwrongrv;
                        if (WrongRivers.TryGetValue(TskRiver.ID, out oldwrongrv))
                        {
                            WrongRivers.Remove(TskRiver.ID);
                            VS.DefinedMap.Rivers.Remove(oldwrongrv);
                        }

                        RiverMarker rm;
                        if (CDM.Rivers.TryGetValue(y, out rm))
                        {
                            if (rm.ID == TskRiver.ID)
                            {
                                //Add
                                VS.DefinedMap.Rivers[rm.ID] = rm;
                                CorrectRivers.Add(rm.ID);
                            }
                            else
                            {
                                //Add
                                VS.DefinedMap.Rivers[rm.ID] = rm;
                                // The wrong river is shown under its own ID, and the mapping lets
                                // the next attempt remove it.
                                CorrectRivers.Remove(TskRiver.ID);
                                WrongRivers[TskRiver.ID] = rm.ID;
                                Console.WriteLine("wrong river " + rm.Name);
                            }
                        }
                        else
                        {
                            // A river point that is not in CDM gets a temporary marker with the
                            // task's name, keyed by the point's ID, placed at the point's position
                            // and rotation.
                            if (map.RvPoints != null)
                            {
                                RiverPoint rp;
                                if (map.RvPoints.Points.TryGetValue(y, out rp))
                                {
                                    rm = new RiverMarker()
                                    {
                                        ID = y,
                                        Name = TskRiver.Name,
                                        Rot = rp.Rot,
                                        X = rp.X,
                                        Y = rp.Y
                                    };

                                    VS.DefinedMap.Rivers[rm.ID] = rm;
                                    CorrectRivers.Remove(TskRiver.ID);
                                    WrongRivers[TskRiver.ID] = rm.ID;
                                    Console.WriteLine("wrong river " + rm.Name + " inserted fake");
                                }
                            }

                        }
                    }
                    break;

                case ClickType.None:
                    break;
            }

            // Runs for every click type: the panel hidden on task selection is shown again, and
            // the task is cleared before completion is checked.
            ShowCollapse("#collapse1");
            ClearTask();
            IsFinished = CheckFinish();
            await InvokeAsync(StateHasChanged);
        }

        public bool CheckFinish()
        {
            // Counts placements, not correctness: 12 entries against 10 markers + 2 rivers
            // finishes even if some are wrong.
            if ((VS?.DefinedMap?.Markers?.Count + VS?.DefinedMap?.Rivers?.Count).GetValueOrDefault() >= MkrCount + RvrCount)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The caller does not wait for the JS call, so it continues before the panel is shown;
        /// HideCollapse works the same way.
        /// </summary>
        private async void ShowCollapse(string S)
        {
            await js.InvokeVoidAsync("ShowCollapse", S);
        }

        private async void HideCollapse(string S)
        {
            await js.InvokeVoidAsync("HideCollapse", S);
        }
    }
}
