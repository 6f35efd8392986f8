/*
 * Runs a map practice quiz as a Blazor page. The route names one or more defined maps joined by
 * '-' and may add a numeric seed. OnAfterRenderAsync loads the maps once, after the first render,
 * and builds a MarkerMachine that draws one marker or river per question. NextClick puts each
 * drawn item into the page's own DefinedMap CDM, which MapViewer displays through VS, and
 * ElementCLicked scores the player's taps, halving the question's points on each miss. Moving on
 * goes through NextQuiz and SelectNext, which show the answer for two seconds before the next
 * draw, until MaxPlaces questions have been asked and BuildRenderTree, driven by step, shows the
 * summary.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Tormeria.Maps.Data;
using Tormeria.Maps.Pages.Controls;

namespace Tormeria.Maps.Pages
{
    [Route("/practice/{DMPara}")]
    [Route("/practice/{DMPara}/{seed}")]
    public class Practice : ComponentBase
    {
        /// <summary>
        /// One pulsing spinner; LoadingMarkup repeats it five times inside the box shown while step
        /// is 0.
        /// </summary>
        private const string SpinnerMarkup =
            "\r\n                <div class=\"spinner-grow\" role=\"status\" style=\"width: 8vh; height: 8vh;color:#6E4C00\">\r\n                    <span class=\"sr-only\">Loading...</span>\r\n                </div>";

        /// <summary>
        /// Built once per type from fixed text, so every render at step 0 adds the same markup
        /// string without rebuilding it.
        /// </summary>
        private static readonly string LoadingMarkup =
            "<div class=\"Bordered-Box floating-ani\">\r\n            <center style=\"width:100%\">"
            + string.Concat(Enumerable.Repeat(SpinnerMarkup, 5))
            + "\r\n            </center>\r\n            <center style=\"width:100%\">\r\n                <strong style=\"font-size:2rem\">Loading Map/s...</strong>\r\n            </center>\r\n        </div>\r\n";

        /// <summary>
        /// Route value holding one or more defined-map IDs joined by '-'. After loading it is
        /// rewritten to the IDs that actually loaded, so replay and share links carry only those.
        /// </summary>
        [Parameter] public string? DMPara { get; set; }
        /// <summary>
        /// Optional route value. When it parses as an int, it seeds the question draw; otherwise a
        /// time-based seed is used. That generated seed lives only in a local and is never written
        /// back here, so PlayAgain and the share link reuse a seed only when the URL carried one.
        /// </summary>
        [Parameter] public string? seed { get; set; }
        [Inject] private IJSRuntime Js { get; set; }
        /// <summary>
        /// Supplies all map data through Init, GetDefinedMap and GetMap; Init returning anything
        /// but 0 sends the user to /error.
        /// </summary>
        [Inject] private Kore kore { get; set; }
        [Inject] private NavigationManager navigationManager { get; set; }
        /// <summary>
        /// Page state read by BuildRenderTree: -1 is the error alert with msg, 0 is loading, 2 is
        /// the answer shown for two seconds, 3 is a question open, 4 is out of tries and 5 is the
        /// summary.
        /// </summary>
        public int step { get; set; } = 0;
        /// <summary>
        /// Holds 0 before the first draw, 1 while a marker is asked for and 2 while a river is
        /// asked for; ElementCLicked and ShowCorrect branch on it.
        /// </summary>
        public int SelectMode { get; set; } = 0;
        public Marker SelectMarker { get; set; } = null;
        public RiverMarker SelectRiver { get; set; } = null;
        /// <summary>
        /// Sum of the ResultScore values added by scoring taps; a question is worth at most 10,
        /// which is why RenderSummaryBottom uses MaxPlaces * 10 as the maximum.
        /// </summary>
        public int TotalScore { get; set; } = 0;
        /// <summary>
        /// Questions drawn so far; NextClick increments it before each draw and switches to the
        /// summary once it reaches MaxPlaces.
        /// </summary>
        public int PlaceCount = 0;
        /// <summary>
        /// Points the open question is still worth: 10 when drawn, 5 after a hint, halved by
        /// integer division on each miss (10, 5, 2, 1, 0). It stays -1 until the first question is
        /// drawn.
        /// </summary>
        public int ResultScore { get; set; } = -1;
        /// <summary>
        /// Counts down by one per miss, from 4 for a fresh question or from 3 after a hint,
        /// alongside the halving of ResultScore.
        /// </summary>
        public int Attempts { get; set; } = 0;
        public string ResultMsg { get; set; } = "";
        /// <summary>
        /// Starts at 3. GetHint spends one and ads add 1 or 5. At 0 the hint button reads 'Get
        /// Hint' and leads to ads instead.
        /// </summary>
        public int HintCount { get; set; } = 3;
        /// <summary>
        /// Set when a rewarded ad only reported being opened; while it is set, pressing the hint
        /// button with no hints calls GetHints again instead of opening the modal.
        /// </summary>
        public bool WaitingForAd = false;

        /// <summary>
        /// Settings object passed to MapViewer. The viewer can hand back a replacement through
        /// VSChanged, and this class switches its sensor and hint flags for each question.
        /// </summary>
        public ViewerSettings? VS { get; set; }
        /// <summary>
        /// Seeded with the same value as the MarkerMachine; in this class it only supplies the
        /// number in CDM's ID.
        /// </summary>
        public PIRandom random;
        /// <summary>
        /// Loaded defined maps, keyed by their own ID and all sharing one MapID; the MarkerMachine
        /// draws from them.
        /// </summary>
        private Dictionary<string, DefinedMap> DMs;
        /// <summary>
        /// Scratch defined map shown by the viewer. NextClick empties it and adds only the current
        /// question's river or markers, so nothing else from the source maps is drawn.
        /// </summary>
        public DefinedMap? CDM;
        /// <summary>
        /// IDs of recently asked markers and rivers, oldest first; NextClick redraws while a draw
        /// is found in it.
        /// </summary>
        public Queue<string> Recent;
        /// <summary>
        /// A quarter of the machine's MaxWeight, by integer division; for example, 12 gives 3.
        /// </summary>
        public int MaxRecent;
        private MarkerMachine Machine;
        /// <summary>
        /// Questions per round, equal to the machine's MaxWeight capped at 50.
        /// </summary>
        public int MaxPlaces ;
        /// <summary>
        /// Both are toggled from the collapsible menu and passed to the step-2 overlay. The miss
        /// sound played through PlayTrack does not check Mute.
        /// </summary>
        private bool ShowAnimation = true, Mute = false;
        /// <summary>
        /// Text of the error alert at step -1. It is also set to 'Too many tries' at step 4 and
        /// cleared on a scoring tap, though only step -1 renders it here.
        /// </summary>
        public string? msg { get; set; }
        /// <summary>
        /// Does all loading on the first render only, so the page first shows the step-0 loading
        /// markup. Each failure returns early: a blank DMPara goes back to the index, a failed
        /// kore.Init goes to /error, and mixed base maps, nothing loaded or a missing base map set
        /// step -1 with a message and re-render. On success it builds the machine, the empty CDM
        /// and VS, then asks the first question.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                if (string.IsNullOrWhiteSpace(DMPara))
                {
                    Console.WriteLine("Practice :  Para " + DMPara + " Error Returning to index");
                    navigationManager.NavigateTo("/",false);
                    return;
                }
                if (await kore.Init(true) != 0)
                {
                    navigationManager.NavigateTo("/error", false);
                    return;
                }
                // A seed that doesn't parse, including a missing one, falls back to a time-based
                // value, so visits without a seed are not repeatable.
                if (!int.TryParse(seed, out int intSeed)) intSeed = Environment.TickCount + DateTime.Now.Millisecond;
                random = new PIRandom(intSeed);
                // Empty pieces from a doubled or trailing '-' are skipped below, and IDs that fail
                // to load are only logged and left out.
                string[] DMIDs = DMPara.Split('-');
                DMs = new Dictionary<string, DefinedMap>(DMIDs.Length);
                string MapID = "";
                foreach (string DMID in DMIDs)
                {
                    if (!string.IsNullOrWhiteSpace(DMID))
                    {
                        DefinedMap dm = await kore.GetDefinedMap(DMID);
                        if (dm != null)
                        {
                            if (MapID == "" || MapID == dm.MapID)  //all DMs belongs to same map
                            {
                                // Keyed by the defined map's own ID, so an ID repeated in the
                                // route is stored once.
                                DMs[dm.ID] = dm;
                                MapID = dm.MapID;
                                Console.WriteLine("Practice : DM loaded " + DMID+" of map "+MapID);
                            }
                            else
                            {
                                // A defined map from a different base map aborts the whole load,
                                // even when earlier ones loaded.
                                step = -1;
                                msg = "Defined Maps must be in the same Base Map. " + dm.MapID + " of " + dm.Name + " is not " + MapID;
                                StateHasChanged();
                                return;
                            }
                        }
                        else
                        {
                            Console.WriteLine("Practice : Cannot load DM " + DMID);
                        }
                    }
                }
                // Rebuilds the route value from what loaded. For example, 'a--b-zz' with zz
                // failing to load becomes 'a-b', which PlayAgain and the share link then use.
                DMPara = string.Join('-', DMs.Keys);
                Machine = new MarkerMachine(DMs, intSeed, true, true);
                // With a MaxWeight of 12 this gives MaxRecent 3 and MaxPlaces 12; with 200 it
                // gives 50 and 50. Below 4, MaxRecent is 0, and NextClick empties Recent before
                // every draw, so repeats are not held back.
                MaxRecent = Machine.MaxWeight/4;
                MaxPlaces = Math.Min(50, Machine.MaxWeight);
                Recent = new Queue<string>(MaxRecent);
                // MapID stays empty only when no defined map loaded, and a MaxWeight of 0 leaves
                // nothing to ask. Passing this check also keeps MaxPlaces from being 0, which
                // RenderSummary divides by.
                if(DMs.Count == 0 || MapID=="" ||  Machine.MaxWeight == 0)
                {
                    Console.WriteLine($"Practice : DM Count {DMs.Count}  MapID {MapID} Para {DMPara} TotalMksRvs {Machine.MaxWeight}  DMIDs {string.Join(',',DMIDs)}   Error Returning to index");
                    msg = "Sorry, I cannot load DefinedMaps '" + string.Join(", ", DMs.Keys) + "' of Map '" + MapID +"' ";
                    step= -1;
                    StateHasChanged();
                    return;
                }
                Console.WriteLine("Practice : Getting map " + MapID);
                Map mp = await kore.GetMap(MapID);
                if (mp == null)
                {
                    msg = "Cannot load map " + MapID;
                    step = -1;
                    StateHasChanged();
                    return;
                }
                // Keeps the base map's aspect ratio at a fixed width of 480: a map 1000 wide and
                // 800 high gives 480 * 800 / 1000 = 384.
                int h = (int)(480.0 * mp.Height / mp.Width);
                Console.WriteLine($"Practice : Height is {h}");
                CDM = new DefinedMap
                {
                    MapID = MapID,
                    ID = "Practice " + random.Next(),
                    Markers = new Dictionary<string, Marker>(),
                    Rivers = new Dictionary<string, RiverMarker>()
                };
                // Sensors start off and definitions hidden; NextClick turns on the marker or river
                // sensors for each question.
                VS = new ViewerSettings
                {
                    MapID = MapID,
                    Height = h,
                    Width = 480,
                    DefinedMap = CDM,
                    ShowRivers = true,
                    ShowFSP = false,
                    UseDefinedMap = true,
                    ShowMarkerDefs = false,
                    ShowRiverDefs = false,
                    MarkerSensors = false,
                    RiverSensors = false,
                    VisibleSensors = false
                };
                // With first set, SelectNext skips the result step and the delay, and ShowCorrect
                // finds SelectMode still 0 and does nothing. So this call just draws the first
                // question and moves step from 0 to 3.
                await SelectNext(true);
                StateHasChanged();
            }
        }
        /// <summary>
        /// Shows the answer to the question just finished, then draws the next. Unless first is
        /// set, it sets step 2, so the result overlay renders and ElementCLicked ignores taps. It
        /// then waits two seconds before NextClick replaces the question and sets step 3.
        /// ShowAllDefs and ShowCorrect reveal the answer on the map during that pause.
        /// </summary>
        public async Task SelectNext(bool first=false)
        {
            Console.WriteLine("Practice : Showing step 2");
            if(!first)step = 2;
            VS.ShowAllDefs = true;
            await ShowCorrect();
            StateHasChanged();
            if (!first) await Task.Delay(2000);
            NextClick();
        }
        /// <summary>
        /// Clears everything from the previous question first, so the viewer shows only the new
        /// target. Once PlaceCount reaches MaxPlaces it ends the round at step 5. Otherwise it
        /// draws from the machine until the result is not in Recent, stores it in CDM, turns on the
        /// matching sensors and resets the question to 10 points, 4 attempts and step 3.
        /// </summary>
        public void NextClick()
        {
            VS.VisibleSensors = false;
            VS.HintRiver= null;
            VS.ShowAllDefs = false;
            VS.MarkerSensors = false;
            VS.RiverSensors = false;
            SelectMarker = null;
            SelectRiver = null;
            CDM.Markers.Clear();
            CDM.Rivers.Clear();
            // Checked before the increment, so exactly MaxPlaces questions are drawn: with
            // MaxPlaces 12, the thirteenth call shows the summary.
            if (PlaceCount>=MaxPlaces)
            {
                step = 5;
                StateHasChanged();
                return;
            }
            PlaceCount++;
            Console.WriteLine("Practice : Selecting next");
            // Counts draws for this one question; after 20, the queue is trimmed on every pass,
            // which empties it and lets any draw through.
            int h = 0;
            while(true)
            {
                h++;
                // Dropping the oldest entry before drawing keeps Recent at MaxRecent entries or
                // fewer. With MaxRecent 3 and A, B, C queued, A leaves and may be drawn again.
                if ((Recent.Count >= MaxRecent || h> 20) && Recent.Count > 0) Recent.Dequeue();
                // SingleRiver gives a river. Any other type gives a marker, and MarkerList also
                // carries extra markers in mm.Markers.
                MarkerMachineResult mm = Machine.Next(Machine.GetRandom());
                if (mm.Type==MarkerMachineResult.SingleRiver)
                {
                    SelectRiver = mm.River;
                    // A repeat draws again without counting toward PlaceCount.
                    if (Recent.Contains(SelectRiver.ID))
                    {
                        continue;
                    }
                    else
                    {
                        Recent.Enqueue(SelectRiver.ID);
                    }
                    // For a river question, CDM holds just this river, and only river sensors are
                    // turned on.
                    SelectMode = 2;
                    CDM.Rivers[SelectRiver.ID] = SelectRiver;
                    VS.RiverSensors = true;
                }
                else
                {
                    SelectMarker = mm.Marker;
                    if (Recent.Contains(SelectMarker.ID))
                    {
                        continue;
                    }
                    else
                    {
                        Recent.Enqueue(SelectMarker.ID);
                    }
                    SelectMode = 1;
                    CDM.Markers[SelectMarker.ID] = SelectMarker;
                    // A MarkerList result's extra markers are added to CDM beside the target
                    // marker.
                    if (mm.Type == MarkerMachineResult.MarkerList)
                    {
                        foreach (Marker m in mm.Markers) CDM.Markers[m.ID] = m;
                    }
                    VS.MarkerSensors = true;
                }break;
            }
            // Every accepted draw starts fresh: 10 points, 4 attempts and an open question at step
            // 3.
            ResultMsg = "";
            ResultScore = 10;
            Attempts = 4;
            step = 3;
            StateHasChanged();
        }
        /// <summary>
        /// Moves on after a scoring tap, a Free tap, a tap of the wrong kind or the 'Go to Next'
        /// button; it always passes through SelectNext's two-second result step.
        /// </summary>
        public async Task NextQuiz()
        {
            Console.WriteLine("Practice : Next Quiz");
            await SelectNext(false);
            StateHasChanged();
        }
        /// <summary>
        /// Scores a tap reported by MapViewer through OnMapClicked, where x is the layer and y is
        /// the element ID. Misses halve ResultScore and play the 'aud1' sound: from 10 the values
        /// run 5, 2, 1, 0, so the fourth miss reaches 0 and sets step 4, where the question stays
        /// open for 0 points until 'Go to Next' or a hint. Scoring taps add ResultScore to
        /// TotalScore and move on.
        /// </summary>
        public async Task ElementCLicked(string x, string y, ClickType type)
        {
            // Taps during the two-second result (step 2) are ignored; the next question follows it.
            if (step == 2) return;
            switch (type)
            {
                // A tap on empty map counts as a miss only in marker mode; in river mode it
                // changes nothing.
                case ClickType.None:
                    if (SelectMode == 1)
                    {
                        ResultScore /= 2;
                        Attempts--;
                        await Js.InvokeVoidAsync("PlayTrack", "aud1");
                        if (ResultScore < 1)
                        {
                            msg = "Too many tries";
                            step = 4;
                        }
                    }
                    break;
                // Turns ShowFSP off and moves on without adding to TotalScore.
                case ClickType.Free:
                    VS.ShowFSP = false;
                    await NextQuiz();
                    break;
                // The tapped marker's ID is not compared here: any Marker click in marker mode
                // adds ResultScore. In river mode, a marker tap moves on for no points.
                case ClickType.Marker:
                    if (SelectMode == 1)
                    {
                        TotalScore += ResultScore;
                        msg = "";
                        await NextQuiz();
                    }
                    else
                    {
                        await NextQuiz();
                    }
                    break;
                case ClickType.River:
                    if (SelectMode == 2)
                    {
                        // The river must match by the element ID passed in y; a different river
                        // counts as a miss, just like a tap on empty map.
                        if (SelectRiver.ID == y)
                        {
                            TotalScore += ResultScore;
                            msg = "";
                            await NextQuiz();
                        }
                        else
                        {
                            ResultScore /= 2;
                            Attempts--;
                            await Js.InvokeVoidAsync("PlayTrack", "aud1");
                            if (ResultScore < 1)
                            {
                                msg = "Too many tries";
                                step = 4;
                            }
                        }
                    }
                    else
                    {
                        await NextQuiz();
                    }
                    break;
                default:
                    break;
            }
            // Goes through InvokeAsync because this runs from MapViewer's Action callback via
            // OnMapClicked, not from an EventCallback that would re-render the page by itself.
            await this.InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Reveals the answer on the map and drops the question to 5 points with 3 attempts, so
        /// later misses give 2, 1, 0. Setting step 3 also reopens a question left at step 4 after
        /// too many tries. HintButtonClicked calls it only while HintCount is above 0.
        /// </summary>
        public async Task GetHint()
        {
            await ShowCorrect();
            ResultScore = 5;
            Attempts = 3;
            step = 3;
            HintCount--;
            StateHasChanged();
        }
        /// <summary>
        /// Reveals the current target. In marker mode it makes the sensors visible; in river mode
        /// it loads the base map and puts the matching default river into VS.HintRiver. It does
        /// nothing while SelectMode is 0, as on the first call from OnAfterRenderAsync.
        /// </summary>
        private async Task ShowCorrect()
        {
            if (SelectMode == 1)
            {
                VS.VisibleSensors = true;
            }
            else if (SelectMode == 2)
            {
                // With no selected river there is nothing to reveal, so the quiz moves on.
                if(SelectRiver == null)
                {
                    await NextQuiz();
                    return;
                }
                // A failed base-map load ends the quiz in the error state.
                Map mp = await kore.GetMap(CDM.MapID);
                if(mp == null)
                {
                    msg = "Error : This map cannot be loaded!";
                    step = -1;
                    StateHasChanged();
                    return;
                }
                // Cleared first so a river from an earlier lookup is not left as the hint.
                VS.HintRiver = null;
                foreach(var r in mp.Rivers.DefaultEntities())
                {
                    if(r.ID== SelectRiver.ID)
                    {
                        VS.HintRiver = r;break;
                    }
                }
                // The selected river is not among the base map's default rivers, so there is
                // nothing to highlight, and the quiz moves on. During the step-2 result SelectNext
                // moves on itself.
                if(VS.HintRiver == null && step != 2)
                {
                    await NextQuiz();
                    return;
                }
            }
        }
        /// <summary>
        /// Fire-and-forget JS call. RenderQuiz calls it while rendering at step 4, so it runs on
        /// every render in that step, and the render does not wait for it.
        /// </summary>
        private async void ShowCollapse(string S)
        {
            await Js.InvokeVoidAsync("ShowCollapse", S);
        }
        /// <summary>
        /// At 0 hints, either retries the ad directly while a rewarded ad is pending or opens the
        /// 'hintModal' dialog, whose 'Watch Ad' button leads to GetHints.
        /// </summary>
        private async void TogleGetHints()
        {
            if(WaitingForAd)
            {
                GetHints();
            }
            else
            {
                await Js.InvokeVoidAsync("ShowModal", "#hintModal");
            }
        }
        /// <summary>
        /// Tries a rewarded ad first. If there is no ad server or no loaded ad, it falls back to an
        /// interstitial worth one hint if it opens. A rewarded ad that only reports being opened
        /// sets WaitingForAd; a watched or played one gives five hints. Any other status changes
        /// nothing.
        /// </summary>
        private async void GetHints()
        {
            var res = await AdClient.ShowAd(AdType.Reward);
            if (res== AdStatus.AdServerNotFound || res== AdStatus.AdNotLoaded)
            {
                res = await AdClient.ShowAd(AdType.Interstitial);
                if (res == AdStatus.AdOpened)
                    HintCount += 1;
                WaitingForAd = false;
                StateHasChanged();
            }
            else if (res == AdStatus.AdOpened)
            {
                WaitingForAd = true;
            }
            else if (res == AdStatus.AdWatched || res == AdStatus.AdPlayed)
            {
                HintCount += 5;
                StateHasChanged();
                WaitingForAd = false;
            }
        }

        private void ToggleMute() => Mute = !Mute;

        private void ToggleAnimation() => ShowAnimation = !ShowAnimation;

        /// <summary>
        /// With no hints left the button leads to ads; otherwise it spends a hint on the open
        /// question.
        /// </summary>
        private async Task HintButtonClicked()
        {
            if (HintCount == 0)
                TogleGetHints();
            else
                await GetHint();
        }

        private void WatchAdClicked()
        {
            GetHints();
        }

        /// <summary>
        /// Adapter with the Action signature that MapViewer's Clicked parameter takes; being async
        /// void, it lets the viewer continue without awaiting the scoring.
        /// </summary>
        private async void OnMapClicked(string layer, string elementId, ClickType type)
        {
            await ElementCLicked(layer, elementId, type);
        }

        /// <summary>
        /// Keeps VS in step with the viewer through its VSChanged callback.
        /// </summary>
        private void SetViewerSettings(ViewerSettings value) => VS = value;

        /// <summary>
        /// Forces a full reload of the same route, so OnAfterRenderAsync runs again from fresh
        /// state. When the URL had no seed, seed is null here and the replay gets a new time-based
        /// seed.
        /// </summary>
        private void PlayAgain()
        {
            navigationManager.NavigateTo(navigationManager.BaseUri + "practice/" + DMPara + "/" + seed, true);
        }

        private void CloseSummary()
        {
            navigationManager.NavigateTo("/", false);
        }

        /// <summary>
        /// Picks the view from step, after an AdView that is rendered in every state. Sequence
        /// numbers stay fixed per call site for Blazor's diffing, and each helper has its own
        /// range: toolbars 12-93, quiz 94-140, step result 120-137, hint modal 141-173, summary
        /// 174-221. Any new call needs an unused number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            builder.AddMarkupContent(2, "\r\n    ");
            builder.OpenComponent<Controls.AdView>(3);
            builder.CloseComponent();
            builder.AddMarkupContent(4, "\r\n");
            if (step == -1)
            {
                builder.AddContent(5, "        ");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "alert alert-danger text-center");
                builder.AddContent(8, msg);
                builder.CloseElement();
                builder.AddMarkupContent(9, "\r\n");
            }
            else if (step == 0)
            {
                builder.AddContent(10, "        ");
                builder.AddMarkupContent(11, LoadingMarkup);
            }
            else if (step > 1 && step < 5)
            {
                RenderQuiz(builder);
            }
            else if (step == 5)
            {
                RenderSummary(builder);
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Draws the question view for steps 2 to 4: toolbars only while a question is open (3 or
        /// 4), the map viewer once VS exists, and the result overlay at step 2. The hidden audio
        /// element carries the id 'aud1' that ElementCLicked plays through PlayTrack.
        /// </summary>
        private void RenderQuiz(RenderTreeBuilder builder)
        {
            if (step == 3 || step == 4)
            {
                RenderToolbars(builder);
            }
            if (step == 4)
            {
                ShowCollapse("#collapse1");
            }

            builder.AddContent(94, "        ");
            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "Bordered-Box-no-padding");
            builder.AddAttribute(97, "style", "margin-bottom: 10px; background-color: white");
            builder.AddMarkupContent(98, "\r\n");
            // VS is null until loading finishes.
            if (VS != null && !string.IsNullOrEmpty(VS.MapID))
            {
                builder.AddContent(99, "                ");
                builder.OpenComponent<MapViewer>(100);
                builder.AddAttribute(101, "Clicked", new Action<string, string, ClickType>(OnMapClicked));
                builder.AddAttribute(102, "VS", VS);
                builder.AddAttribute(103, "VSChanged", EventCallback.Factory.Create<ViewerSettings>(this, SetViewerSettings));
                builder.CloseComponent();
                builder.AddMarkupContent(104, "\r\n");
            }
            builder.AddContent(105, "        ");
            builder.CloseElement();
            builder.AddMarkupContent(106, "\r\n");

            // At step 2, ResultScore still holds the finished question's points, since NextClick
            // resets it only after the two-second delay. A score of 3 or less counts as bad: a
            // first-try 10 plays the correct sound, while 2 after two misses plays the wrong one.
            if (step == 2 && ResultScore > -1)
            {
                bool bad = ResultScore <= 3;
                builder.AddContent(107, "                ");
                builder.OpenElement(108, "div");
                builder.AddAttribute(109, "class", "navbar-fixed-top");
                builder.AddMarkupContent(110, "\r\n                    ");
                builder.OpenComponent<TestEnd>(111);
                builder.AddAttribute(112, "PlayAudio", !Mute);
                builder.AddAttribute(113, "ShowPic", ShowAnimation);
                builder.AddAttribute(114, "ShowShare", false);
                builder.AddAttribute(115, "StarValue", ResultScore);
                builder.AddAttribute(116, "AudioSrc", bad ? "audio/wrong1.mp3" : "audio/correct.mp3");
                builder.AddAttribute(117, "Bad", bad);
                builder.AddAttribute(118, "Text", ResultMsg);
                builder.AddAttribute(119, "Bottom", new RenderFragment(RenderStepResult));
                builder.CloseComponent();
                builder.AddMarkupContent(138, "\r\n                ");
                builder.CloseElement();
                builder.AddMarkupContent(139, "\r\n");
            }

            builder.AddMarkupContent(140, "        <audio class=\"hide\" src=\"audio/wrong2.mp3\" id=\"aud1\"></audio>\r\n");
            RenderHintModal(builder);
        }

        /// <summary>
        /// Top bar shows the question's points (red at 3 or less), the hints left (red below 3) and
        /// the total. Bottom bar shows the target's name, and tapping it toggles a collapsed menu
        /// holding the sound and animation toggles, the hint button and, at step 4, 'Go to Next'.
        /// </summary>
        private void RenderToolbars(RenderTreeBuilder builder)
        {
            builder.AddContent(12, "            ");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "navbar-fixed-top container bg-warning");
            builder.AddAttribute(15, "style", "padding:2px 5px;/*background-color:#000;*/");
            builder.AddMarkupContent(16, "\r\n                ");
            builder.OpenElement(17, "center");
            builder.AddMarkupContent(18, "\r\n                    ");

            builder.OpenElement(19, "label");
            builder.AddAttribute(20, "class", "pull-left " + (ResultScore <= 3 ? "text-danger" : ""));
            builder.AddAttribute(21, "style", "margin-bottom:0px");
            builder.AddContent(22, "Points : ");
            builder.AddContent(23, ResultScore.ToString());
            builder.CloseElement();
            builder.AddMarkupContent(24, "\r\n                    ");

            builder.OpenElement(25, "label");
            builder.AddAttribute(26, "class", HintCount < 3 ? "text-danger" : "");
            builder.AddAttribute(27, "style", "margin-bottom:0px");
            builder.AddContent(28, "Hints : ");
            builder.AddContent(29, HintCount);
            builder.CloseElement();
            builder.AddMarkupContent(30, "\r\n                    ");

            builder.OpenElement(31, "label");
            builder.AddAttribute(32, "style", "margin-bottom:0px");
            builder.AddAttribute(33, "class", "pull-right text-success");
            builder.AddContent(34, "Score : ");
            builder.AddContent(35, TotalScore.ToString());
            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n                ");
            builder.CloseElement();
            builder.AddMarkupContent(37, "\r\n            ");
            builder.CloseElement();
            builder.AddMarkupContent(38, "\r\n            ");

            string target = "";
            if (SelectMode == 1)
                target = "☉ : " + (SelectMarker != null ? SelectMarker.Name : "");
            else if (SelectMode == 2)
                target = "♒\uFE0E : " + (SelectRiver != null ? SelectRiver.Name : "");

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "navbar-fixed-bottom container menu-bg");
            builder.AddMarkupContent(41, "\r\n                ");
            builder.OpenElement(42, "button");
            builder.AddAttribute(43, "type", "button");
            builder.AddAttribute(44, "class", "btn-box");
            builder.AddAttribute(45, "style", "width:100%;font-size:1.5rem;padding:3px 5px !important;background-color:#000 !important;color:#fff !important;");
            builder.AddAttribute(46, "data-toggle", "collapse");
            // The same #collapse1 panel is what ShowCollapse opens at step 4, which brings 'Go to
            // Next' into view.
            builder.AddAttribute(47, "data-target", "#collapse1");
            builder.AddAttribute(48, "aria-expanded", "false");
            builder.AddAttribute(49, "aria-controls", "collapse1");
            builder.AddMarkupContent(50, "\r\n                    ");
            builder.AddContent(51, target);
            builder.AddMarkupContent(52, "\r\n                ");
            builder.CloseElement();
            builder.AddMarkupContent(53, "\r\n                ");

            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "collapse");
            builder.AddAttribute(56, "id", "collapse1");
            builder.AddAttribute(57, "style", "padding-bottom:10px");
            builder.AddMarkupContent(58, "\r\n                    <div class=\"Bordered-Box-Section-no-padding\" style=\"margin-top:6px\"></div>\r\n                    ");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "clearfix");
            builder.AddAttribute(61, "style", "margin:3px 0px;");
            builder.AddMarkupContent(62, "\r\n                        ");

            builder.OpenElement(63, "button");
            builder.AddAttribute(64, "style", "padding:2px 5px;font-size:18px");
            builder.AddAttribute(65, "class", "pull-left btn-sm btn-" + (!Mute ? "success" : "warning"));
            builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ToggleMute)));
            builder.AddMarkupContent(67, "🔊");
            builder.CloseElement();
            builder.AddMarkupContent(68, "\r\n                        ");

            builder.OpenElement(69, "button");
            builder.AddAttribute(70, "style", "padding:2px 5px;font-size:18px");
            builder.AddAttribute(71, "class", "pull-right btn-sm btn-" + (ShowAnimation ? "success" : "warning"));
            builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ToggleAnimation)));
            builder.AddMarkupContent(73, "😳");
            builder.CloseElement();
            builder.AddMarkupContent(74, "\r\n                    ");
            builder.CloseElement();
            builder.AddMarkupContent(75, "\r\n                    <div class=\"Bordered-Box-Section-no-padding\"></div>\r\n                    ");

            builder.OpenElement(76, "input");
            builder.AddAttribute(77, "type", "button");
            builder.AddAttribute(78, "class", "btn-sm btn-success");
            builder.AddAttribute(79, "style", "margin-top:4px;width:100%");
            // Label follows HintButtonClicked's choice: 'Get Hint' leads to ads, 'Use Hint' spends
            // one.
            builder.AddAttribute(80, "value", (HintCount == 0 ? "Get" : "Use") + " Hint");
            builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(HintButtonClicked)));
            builder.CloseElement();
            builder.AddMarkupContent(82, "\r\n");

            if (step == 4)
            {
                builder.AddContent(83, "                        ");
                builder.OpenElement(84, "input");
                builder.AddAttribute(85, "type", "button");
                builder.AddAttribute(86, "class", "btn-sm btn-danger");
                builder.AddAttribute(87, "style", "margin-top:4px;width:100%");
                builder.AddAttribute(88, "value", "Go to Next");
                builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(NextQuiz)));
                builder.CloseElement();
                builder.AddMarkupContent(90, "\r\n");
            }
            builder.AddContent(91, "                ");
            builder.CloseElement();
            builder.AddMarkupContent(92, "\r\n            ");
            builder.CloseElement();
            builder.AddMarkupContent(93, "\r\n");
        }

        /// <summary>
        /// Bootstrap modal with id 'hintModal', opened by TogleGetHints through the ShowModal JS
        /// function. 'Watch Ad' calls WatchAdClicked and closes the modal through data-dismiss.
        /// </summary>
        private void RenderHintModal(RenderTreeBuilder builder)
        {
            builder.AddContent(141, "        ");
            builder.OpenElement(142, "div");
            builder.AddAttribute(143, "class", "modal fade");
            builder.AddAttribute(144, "id", "hintModal");
            builder.AddAttribute(145, "tabindex", "-1");
            builder.AddAttribute(146, "role", "dialog");
            builder.AddAttribute(147, "aria-labelledby", "hintModalLabel");
            builder.AddAttribute(148, "aria-hidden", "true");
            builder.AddMarkupContent(149, "\r\n            ");
            builder.OpenElement(150, "div");
            builder.AddAttribute(151, "class", "modal-dialog");
            builder.AddAttribute(152, "role", "document");
            builder.AddMarkupContent(153, "\r\n                ");
            builder.OpenElement(154, "div");
            builder.AddAttribute(155, "class", "modal-content");
            builder.AddMarkupContent(156, "\r\n                    ");
            builder.AddMarkupContent(157, "<div class=\"modal-header\">\r\n                        <button type=\"button\" class=\"close\" data-dismiss=\"modal\" aria-label=\"Close\">\r\n                            <span aria-hidden=\"true\">&times;</span>\r\n                        </button>\r\n                        <label>Get Hints</label>\r\n                    </div>\r\n                    ");
            builder.AddMarkupContent(158, "<div class=\"modal-body\">\r\n                        <div class=\"alert alert-danger text-center\">Watch A Video Ad And Get Hint/s...</div>\r\n                    </div>\r\n                    ");
            builder.OpenElement(159, "div");
            builder.AddAttribute(160, "class", "modal-footer");
            builder.AddMarkupContent(161, "\r\n                        ");
            builder.AddMarkupContent(162, "<button type=\"button\" class=\"btn-sm btn-secondary\" data-dismiss=\"modal\">Cancel</button>\r\n                        ");
            builder.OpenElement(163, "button");
            builder.AddAttribute(164, "type", "button");
            builder.AddAttribute(165, "class", "btn-sm btn-success");
            builder.AddAttribute(166, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(WatchAdClicked)));
            builder.AddAttribute(167, "data-dismiss", "modal");
            builder.AddContent(168, "Watch Ad");
            builder.CloseElement();
            builder.AddMarkupContent(169, "\r\n                    ");
            builder.CloseElement();
            builder.AddMarkupContent(170, "\r\n                ");
            builder.CloseElement();
            builder.AddMarkupContent(171, "\r\n            ");
            builder.CloseElement();
            builder.AddMarkupContent(172, "\r\n        ");
            builder.CloseElement();
            builder.AddMarkupContent(173, "\r\n");
        }

        /// <summary>
        /// Bottom content of the step-2 overlay: ResultScore shown as '+N' above the running
        /// TotalScore.
        /// </summary>
        private void RenderStepResult(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(120, "\r\n                            ");
            builder.OpenElement(121, "center");
            builder.AddAttribute(122, "style", "margin-top:50px");
            builder.AddMarkupContent(123, "\r\n");

            string points = ResultScore.ToString();
            if (!string.IsNullOrWhiteSpace(points))
            {
                builder.AddContent(124, "                                    ");
                builder.OpenElement(125, "h1");
                builder.AddAttribute(126, "style", "text-shadow: 0 0 20px #0f0f0f; ");
                builder.AddContent(127, "+");
                builder.AddContent(128, points);
                builder.CloseElement();
                builder.AddMarkupContent(129, "\r\n");
            }

            string total = TotalScore.ToString();
            if (!string.IsNullOrWhiteSpace(total))
            {
                builder.AddContent(130, "                                    ");
                builder.OpenElement(131, "h4");
                builder.AddAttribute(132, "style", "text-shadow: 0 0 20px #0f0f0f; ");
                builder.AddContent(133, "Total : ");
                builder.AddContent(134, total);
                builder.CloseElement();
                builder.AddMarkupContent(135, "\r\n");
            }

            builder.AddContent(136, "                            ");
            builder.CloseElement();
            builder.AddMarkupContent(137, "\r\n                        ");
        }

        /// <summary>
        /// Average points per question, by integer division. TotalScore 320 over MaxPlaces 50 gives
        /// 6, so 7 stars, the correct sound and 'Congratulations!'; 250 gives 5 and 'Try Again!'.
        /// Step 5 is reached only after the load check, so MaxPlaces is not 0 here.
        /// </summary>
        private void RenderSummary(RenderTreeBuilder builder)
        {
            int average = TotalScore / MaxPlaces;
            // Same address PlayAgain reloads; it repeats the seed only if seed came from the URL.
            string shareLink = navigationManager.BaseUri + "practice/" + DMPara + "/" + seed;

            builder.AddContent(174, "        ");
            builder.OpenComponent<TestEnd>(175);
            builder.AddAttribute(176, "Bad", average <= 5);
            builder.AddAttribute(177, "StarValue", average + 1);
            builder.AddAttribute(178, "PlayAudio", true);
            builder.AddAttribute(179, "ShowBackgroundImage", true);
            builder.AddAttribute(180, "ShareQRLink", shareLink);
            builder.AddAttribute(181, "ShareLink", shareLink);
            builder.AddAttribute(182, "AudioSrc", average <= 5 ? "audio/wrong1.mp3" : "audio/correct.mp3");
            builder.AddAttribute(183, "Text", average > 5 ? "Congratulations!" : "Try Again!");
            builder.AddAttribute(184, "Bottom", new RenderFragment(RenderSummaryBottom));
            builder.CloseComponent();
            builder.AddMarkupContent(221, "\r\n");
        }

        /// <summary>
        /// Shows the total against the round's maximum of 10 points per question, with the
        /// percentage to two decimals: 320 of 500 gives 64.00 %. 'Play Again' reloads the same
        /// round and 'Close' returns to the index.
        /// </summary>
        private void RenderSummaryBottom(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(185, "\r\n");
            int maximum = MaxPlaces * 10;
            float percentage = (float)TotalScore / maximum * 100f;

            builder.AddContent(186, "                ");
            builder.OpenElement(187, "div");
            builder.AddAttribute(188, "class", "floating-ani");
            builder.AddMarkupContent(189, "\r\n                    ");
            builder.OpenElement(190, "center");
            builder.AddAttribute(191, "style", "margin-top:20px");
            builder.AddMarkupContent(192, "\r\n                        ");

            builder.OpenElement(193, "h1");
            builder.AddAttribute(194, "style", "text-shadow: 0 0 20px #0f0f0f; ");
            builder.AddContent(195, TotalScore);
            builder.AddContent(196, " / ");
            builder.AddContent(197, maximum);
            builder.CloseElement();
            builder.AddMarkupContent(198, "\r\n                        ");

            builder.OpenElement(199, "h4");
            builder.AddAttribute(200, "style", "text-shadow: 0 0 20px #0f0f0f; ");
            builder.AddContent(201, "Percentage : ");
            builder.AddContent(202, percentage.ToString("0.00"));
            builder.AddContent(203, " %");
            builder.CloseElement();
            builder.AddMarkupContent(204, "\r\n                    ");
            builder.CloseElement();
            builder.AddMarkupContent(205, "\r\n                    ");

            builder.OpenElement(206, "button");
            builder.AddAttribute(207, "type", "button");
            builder.AddAttribute(208, "class", "btn-box");
            builder.AddAttribute(209, "style", "margin:5px;background-color:#000000;color:#fff !important");
            builder.AddAttribute(210, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(PlayAgain)));
            builder.AddContent(211, "Play Again");
            builder.CloseElement();
            builder.AddMarkupContent(212, "\r\n                    ");

            builder.OpenElement(213, "button");
            builder.AddAttribute(214, "type", "button");
            builder.AddAttribute(215, "class", "btn-box");
            builder.AddAttribute(216, "style", "margin:5px;background-color:#000000;color:#fff !important");
            builder.AddAttribute(217, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(CloseSummary)));
            builder.AddContent(218, "Close");
            builder.CloseElement();
            builder.AddMarkupContent(219, "\r\n                ");
            builder.CloseElement();
            builder.AddMarkupContent(220, "\r\n            ");
        }
    }
}
