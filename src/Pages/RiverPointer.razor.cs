/*
 * Lets a user pick each river's label position and rotation on a chosen map, and exports those
 * placements as JSON. After the first render it initializes the injected Kore service and lists
 * its stored maps. Choosing a map builds ViewerSettings for an embedded MapViewer and seeds the
 * editable rivers from the map's saved river points. A river click arms rv, a following free click
 * stores a marker there with the slider's rotation, and GenOut turns all stored markers into the
 * text shown in the output box. The step field picks the stage that renders: 0 loading, 1 map
 * list, 2 editor, and -1 (while a map loads) none.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Text.Json;
using System.Threading.Tasks;
using Tormeria.Maps.Pages.Controls;

namespace Tormeria.Maps.Pages
{
	/// <summary>
	/// The page takes no route or query parameters; the map is chosen inside the component.
	/// </summary>
	[Route("/rp")]
	public class RiverPointer : ComponentBase
	{


        /// <summary>
        /// Used only to leave for /error when Kore initialization fails.
        /// </summary>
        [Inject]
        private NavigationManager navman { get; set; }
        /// <summary>
        /// Supplies the Init call that must succeed first, the map list (MStore.Maps), per-map
        /// loading through GetMap and the serializer options used for export.
        /// </summary>
        [Inject]
        private Kore kore { get; set; }
		
		[Inject]
		private IJSRuntime Js { get; set; }

        /// <summary>
        /// True only after kore.Init returned 0 on first render.
        /// </summary>
        public bool IsInit = false;
        /// <summary>
        /// Status line shown in the h5 under the headings; click handlers and a failed map load
        /// overwrite it, so it shows the latest event.
        /// </summary>
        public string msg = "";
        /// <summary>
        /// Stage selector checked by BuildRenderTree; values outside 0 to 2 render only the
        /// headings and msg.
        /// </summary>
        public int step { get; set; } = 0;

        /// <summary>
        /// River chosen by the last river click, waiting for a free click to fix its label spot;
        /// when null, the heading reads "Select a river".
        /// </summary>
        public RiverMarker rv;
        /// <summary>
        /// Marker just placed from rv, kept after rv is cleared so the slider can still adjust its
        /// rotation; reset by the next river click or a failed placement.
        /// </summary>
        public RiverMarker lastrv;

        /// <summary>
        /// Viewer configuration passed to MapViewer and replaced by it through VSChanged; null
        /// until a map is selected. Its DefinedMap holds the edited river markers keyed by river
        /// ID.
        /// </summary>
        public ViewerSettings VS { get; set; }

        /// <summary>
        /// File name built by GenOut from the map's Rivers ID and appended to the button caption.
        /// </summary>
        public string RVID { get; set; }
        public string rjs { get; set; }







        /// <summary>
        /// Rotation used only when neither rv nor lastrv is set.
        /// </summary>
        public int _rot = 0;
        /// <summary>
        /// Slider rotation in degrees, stored as text on the current marker: rv first, then lastrv,
        /// then _rot. Example: a river click creates rv with no Rot, so the getter fails to parse,
        /// stores "0" and returns 0. Moving the slider to 45 stores "45" on rv, and the next free
        /// click places the marker with rotation 45.
        /// </summary>
        public int rot
        {
            get {
                if(rv != null)
                {
                    if(int.TryParse(rv.Rot, out int vd))
                    {
                        return vd;
                    } else
                    {
                        // Missing or unparsable rotation text is normalized to "0" on the marker
                        // itself, so reading rot can change it.
                        rv.Rot = "0"; return 0;
                    }
                } else if (lastrv != null)
                {
                    if (int.TryParse(lastrv.Rot, out int vd))
                    {
                        return vd;
                    }
                    else
                    {
                        lastrv.Rot = "0"; return 0;
                    }
                } else
                {
                    return _rot;
                }
            }
            // Writes to the same marker the getter reads, in the same priority, then re-renders so
            // slider and viewer show the new value.
            set {
                if (rv != null)
                {

                    rv.Rot = value.ToString();
                } else if (lastrv != null)
                {
                    lastrv.Rot = value.ToString();
                } else
                {
                    _rot = value;

                } StateHasChanged();



            }
        }


        /// <summary>
        /// Sequence numbers are fixed per source position so the diff can match frames between
        /// renders. The map-list loop reuses 16 to 23 for every entry.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>RiverPointer</h3>\r\n\r\n\r\n");
            if (rv == null)
            {
                builder.AddContent(1, "    ");
                builder.AddMarkupContent(2, "<h4> Select a river </h4>\r\n");
            }
            else
            {
                builder.AddContent(3, "    ");
                builder.AddMarkupContent(4, "<h4> Select a place for the name  </h4>\r\n");
            }
            builder.AddMarkupContent(5, "\r\n\r\n");
            builder.OpenElement(6, "h5");
            builder.AddContent(7, msg);
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n\r\n\r\n\r\n");

            if (step == 0)
            {
                builder.AddContent(9, "        ");
                builder.AddMarkupContent(10, "<h2>Loading Maps...</h2>\r\n");
            }
            else if (step == 1)
            {
                builder.AddContent(11, "        ");
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "list-group");
                builder.AddMarkupContent(14, "\r\n            ");
                builder.AddMarkupContent(15, "<a class=\"list-group-item list-group-item-action active text-center\">Create New Map Definition</a>\r\n\r\n\r\n");

                foreach (MapCreator elem in kore.MStore.Maps.Values)
                {
                    // Copied to a local before the lambda so each entry's handler carries its own
                    // map's ID.
                    string mapId = elem.ID;
                    builder.AddContent(16, "                ");
                    builder.OpenElement(17, "a");
                    builder.AddAttribute(18, "class", "list-group-item list-group-item-action");
                    // An EventCallback re-renders this component once SelectMap finishes.
                    builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => { await SelectMap(mapId); }));
                    builder.AddContent(20, " ");
                    builder.AddContent(21, elem.Name);
                    builder.AddContent(22, " ");
                    builder.CloseElement();
                    builder.AddMarkupContent(23, "\r\n");
                }

                builder.AddContent(24, "        ");
                builder.CloseElement();
                builder.AddMarkupContent(25, "\r\n");
            }
            else if (step == 2)
            {
                builder.AddContent(26, "        ");
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "navbar-fixed-bottom container");
                builder.AddMarkupContent(29, "\r\n            ");
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "form-group clearfix");
                builder.AddMarkupContent(32, "\r\n                ");
                builder.OpenElement(33, "input");
                builder.AddAttribute(34, "class", "form-control");
                builder.AddAttribute(35, "type", "range");
                builder.AddAttribute(36, "min", "0");
                builder.AddAttribute(37, "max", "360");
                builder.AddAttribute(38, "step", "1");
                builder.AddAttribute(39, "value", BindConverter.FormatValue(rot, culture: null));
                // Writes back on onchange, so rot updates when the slider is released, not while
                // dragging. SetUpdatesAttributeName tells the renderer the browser also changes
                // value.
                builder.AddAttribute(40, "onchange", EventCallback.Factory.CreateBinder(this, value => rot = value, rot, culture: null));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.AddMarkupContent(41, "\r\n            ");
                builder.CloseElement();
                builder.AddMarkupContent(42, "\r\n        ");
                builder.CloseElement();
                builder.AddMarkupContent(43, "\r\n");

                // The viewer appears only after SelectMap sets a map ID. Clicked is a plain
                // Action, not an EventCallback.
                if (VS != null && !string.IsNullOrEmpty(VS.MapID))
                {
                    builder.AddContent(44, "            ");
                    builder.OpenComponent<MapViewer>(45);
                    builder.AddAttribute(46, "Clicked", new System.Action<string, string, ClickType>(ElementCLicked));
                    builder.AddAttribute(47, "VS", VS);
                    builder.AddAttribute(48, "VSChanged", EventCallback.Factory.Create<ViewerSettings>(this, value => VS = value));
                    builder.CloseComponent();
                    builder.AddMarkupContent(49, "\r\n");
                }

                builder.AddMarkupContent(50, "        <br>\r\n        <br>\r\n");
                builder.AddContent(51, "        ");
                builder.OpenElement(52, "input");
                builder.AddAttribute(53, "type", "button");
                builder.AddAttribute(54, "name", "btnout");
                builder.AddAttribute(55, "value", "Generate Output  " + RVID);
                builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => { await GenOut(); }));
                builder.CloseElement();
                builder.AddMarkupContent(57, "\r\n        ");
                builder.OpenElement(58, "textarea");
                builder.AddAttribute(59, "readonly", true);
                builder.AddAttribute(60, "style", "background: #4CAF50; color: white; padding: 30px; width: 100%; overflow: visible; border: 5px solid #ccc;");
                builder.AddMarkupContent(61, "\r\n        ");
                // rjs holds the export from GenOut or its error text.
                builder.AddContent(62, rjs);
                builder.AddMarkupContent(63, "\r\n        ");
                builder.CloseElement();
                builder.AddMarkupContent(64, "\r\n");
            }

            builder.AddMarkupContent(65, "\r\n\r\n\r\n<br>\r\n<br>");
        }



        /// <summary>
        /// Initialization runs after the first render, so "Loading Maps..." (step 0) shows while it
        /// works.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
          

            if (firstRender)
            {
                int i = await kore.Init(true);
                
                // Only 0 counts as ready; any other value navigates to /error and leaves step at
                // 0.
                if (i == 0)
                {
                    IsInit = true;
                }
                else
                {
                    navman.NavigateTo("/error");
                    IsInit = false;
                    return;
                }


                step = 1;
                // Needed because finishing OnAfterRenderAsync does not itself re-render.
                StateHasChanged();
            }
        }


        public async Task SelectMap(string id  )
        {
            // IDs not in the store are ignored without a message.
            if (!kore.MStore.Maps.ContainsKey(id))
            {

                return;
            }

            // Step -1 matches no stage branch, so the list vanishes while the map loads.
            step = -1; StateHasChanged();

            // A fresh ViewerSettings per selection drops markers placed on a previously chosen
            // map. The viewer is 540 wide by 720 high, with rivers, definition layers and sensors
            // on, and the free-spot layer (ShowFSP) hidden.
            VS = new ViewerSettings();
            VS.MapID = id;
            VS.Height = 720;
            VS.Width = 540;
            VS.ShowRivers = true;
            VS.ShowFSP= false;
            VS.DefinedMap = new DefinedMap() { MapID = id };
            VS.UseDefinedMap = true;
            VS.ShowAllDefs = true;
            VS.ShowMarkerDefs = true;
            VS.ShowRiverDefs = true;
            VS.MarkerSensors = true;
            VS.RiverSensors = true;
            VS.VisibleSensors = true;
            Map mp = await kore.GetMap(VS.MapID);
            if(mp == null)
            {
                msg = $"MapID {VS.MapID} cannot be loaded";
                // Returns to the map list with the failure in msg.
                step = 1; StateHasChanged();
                return; 
            }
            // Seeds DefinedMap.Rivers with already saved positions, so earlier placements reappear
            // and are included in the next export; a map without RvPoints starts with no rivers.
            if(mp.RvPoints!=null)
            {

                foreach (var rh in mp.RvPoints.Points)
                {
                    VS.DefinedMap.Rivers[rh.Key] = new RiverMarker() { ID = rh.Key , Name = $"River {rh.Key} {rh.Key}" , Rot = rh.Value.Rot, X =rh.Value.X , Y = rh.Value.Y};
                }

            }
            step = 2; StateHasChanged();


        }

        /// <summary>
        /// Handles viewer clicks. For a river click, y carries the river's ID. Every branch except
        /// River disarms rv and hides the free-spot layer.
        /// </summary>
        public async  void ElementCLicked(string x,string y,ClickType type)
        {
            switch(type)
            {
                case ClickType.None:
                    msg = $"Back click {x} {y}";
                    rv = null;
                    VS.ShowFSP = false;
                    break;
                case ClickType.Free:
                    msg = $"Free click {x} {y}";
                    if (rv != null)
                    {
                        string amr = VS.DefinedMap.AddRiverMarker(rv.ID, x, y, rot.ToString(), $"River {rv.ID} - {rv.ID} ගඟ");
                        // A non-empty result from AddRiverMarker counts as success. The stored
                        // marker is then fetched into lastrv so the slider keeps editing it.
                        if (amr != "")
                        {
                            if(!VS.DefinedMap.Rivers.TryGetValue(rv.ID,out lastrv))
                            {
                                msg = "Error on adding river marker";
                                lastrv = null;
                                rv = null;
                            }
                        } else
                        {
                            msg = "Cannot add that river marker";
                            lastrv = null;
                            rv = null;
                        }
                        // rv is cleared on every outcome, so each placement needs a new river
                        // click.
                        rv = null;
                        
                    }
                    VS.ShowFSP = false;
                    break;
                case ClickType.Marker:
                    msg = $"Marker click {x} {y}";
                    rv = null;
                    VS.ShowFSP = false;
                    break;
                case ClickType.River:
                    msg = $"River click {x} {y}";
                    rv = new RiverMarker() { ID = y };
                    VS.ShowFSP = true;
                    // Clearing lastrv makes rot read from the newly armed rv.
                    lastrv = null;
                    break;
            }

            // Because the viewer calls through a plain Action, the re-render is dispatched
            // explicitly onto the renderer's context.
            await InvokeAsync(StateHasChanged);
        }








        /// <summary>
        /// Replaces the loaded map's RvPoints entirely with one point per marker in
        /// DefinedMap.Rivers, then serializes them with kore.JsonOptions into rjs. It runs from the
        /// button's EventCallback, so the page re-renders afterwards without StateHasChanged.
        /// </summary>
        public async Task GenOut()
        {
            if (VS != null & VS.DefinedMap!=null)
            {
                Map mp = await kore.GetMap(VS.MapID);
                if (mp == null)
                {
                                        rjs = $"MapID {VS.MapID} cannot be loaded";             return;
                }
                mp.RvPoints = new RiverPoints();
                foreach(RiverMarker rm in VS.DefinedMap.Rivers.Values)
                {
                    mp.RvPoints.Points[rm.ID] = new RiverPoint() { Rot = rm.Rot, X = rm.X, Y = rm.Y };
                }
                RVID = $"{mp.Rivers.ID}.rv.json";
                rjs = JsonSerializer.Serialize(mp.RvPoints, kore.JsonOptions);

            } else
            {
                rjs = "Resources not loaded yet";
            }
        }









    }
}
