/*
 * Draws a map as an SVG with layers for land, rivers, defined-map labels and markers, a free-space
 * panel and clickable sensors. Clicks are reported to the parent through Clicked, together with a
 * ClickType. The first render shows a spinner, because msg starts as "Loading Map..." and IsInit
 * is false. OnAfterRenderAsync then fetches the map through kore for VS.MapID, sets IsInit and
 * calls StateHasChanged, which draws the SVG. Pixel Width and Height come from the VS size times
 * ZoomLevel through UpdateZoom, and the zoom buttons change that level. Free-space clicks pass
 * through JavaScript: RegisterOnClickPos hands over the panel id, and FSPanelClicked reads a
 * position back and scales it into map coordinates.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Globalization;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Tormeria.Maps.Pages
{

    public class MapViewer : ComponentBase
    {

        /// <summary>
        /// Multiplier on VS.Width and VS.Height. Each zoom button moves it by 0.3; zooming out stops
        /// once it is 0.3 or less.
        /// </summary>
        public double ZoomLevel { get => VS.ZoomLevel; set => VS.ZoomLevel = value; }
        /// <summary>
        /// Pixel size of the svg element. UpdateZoom replaces both defaults before IsInit becomes
        /// true, so the svg is drawn with computed values.
        /// </summary>
        public int Width { get; set; } = 540;
        public int Height { get; set; } = 720;
        /// <summary>
        /// Records whether RegisterOnClickPos has been called for the FSPnl panel now shown.
        /// OnAfterRenderAsync sets it and clears it.
        /// </summary>
        public bool FSPReg = false;
        /// <summary>
        /// The two strings depend on the ClickType. None gives null and null, River gives the
        /// rivers layer id and entity id, and Marker gives a map id and marker id. Free gives the
        /// map x and y as decimal strings.
        /// </summary>
        [Parameter] public Action<string, string, ClickType> Clicked { get; set; }

        [Parameter] public ViewerSettings VS { get; set; }
        [Parameter] public EventCallback<ViewerSettings> VSChanged { get; set; }


        /// <summary>
        /// Null when VS is null. OnAfterRenderAsync treats null or empty as "no map selected".
        /// </summary>
        public string MapID => VS?.MapID;
        /// <summary>
        /// Also acts as view state. The exact text "Loading Map..." selects the spinner, any other
        /// text while IsInit is false selects the red alert, and it is cleared once the map is
        /// ready.
        /// </summary>
        public string msg { get; set; } = "Loading Map...";
        public bool IsInit { get; set; } = false;
        /// <summary>
        /// Null until the first successful load, and it is never fetched again after that. Changing
        /// VS.MapID later therefore keeps showing the map already loaded.
        /// </summary>
        public Map map { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] private Kore kore { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "clearfix");
            __builder.AddAttribute(2, "style", "overflow-x: scroll; overflow-y: scroll; margin:auto;");
            __builder.AddMarkupContent(3, "\r\n");
            // Every svg layer below reads map and VS, which OnAfterRenderAsync has set by the time
            // IsInit is true.
            if (this.IsInit)
            {
                __builder.AddContent(4, "        ");
                __builder.OpenElement(5, "svg");
                __builder.AddAttribute(6, "id", "mapSvg");
                __builder.AddAttribute(7, "class", "center-block");
                __builder.AddAttribute(8, "width", this.Width);
                __builder.AddAttribute(9, "height", this.Height);
                // Zooming changes only width and height, not the viewBox, so the same map
                // coordinates are stretched over more or fewer pixels.
                __builder.AddAttribute(10, "viewBox", map.ViewBox());
                __builder.AddMarkupContent(11, "\r\n\r\n            ");
                __builder.OpenElement(12, "rect");
                __builder.AddAttribute(13, "id", "BackPnl");
                __builder.AddAttribute(14, "x", "0");
                __builder.AddAttribute(15, "y", "0");
                __builder.AddAttribute(16, "width", map.Width);
                __builder.AddAttribute(17, "height", map.Height);
                __builder.AddAttribute(18, "style", "fill:white");
                // A click on the bare background reports ClickType.None with both ids null.
                // Clicked is read when the click happens, so a handler assigned later is still
                // used.
                __builder.AddAttribute<MouseEventArgs>(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    if (Clicked != null) { Clicked(null, null, ClickType.None); }
                }));
                __builder.CloseElement();
                __builder.AddMarkupContent(20, "\r\n\r\n");
                // Land is drawn first, and SVG paints later elements over earlier ones, so every
                // other layer sits above it.
                if (map.Land != null)
                {
                    __builder.AddContent(21, "                ");
                    __builder.OpenElement(22, "g");
                    __builder.AddAttribute(23, "transform", map.Land.TransformTag);
                    __builder.AddAttribute(24, "stroke", "black");
                    __builder.AddMarkupContent(25, "\r\n\r\n");
                    foreach (Entity land in map.Land.DefaultEntities())
                    {
                        __builder.AddContent(26, "                        ");
                        __builder.OpenElement(27, "path");
                        __builder.AddAttribute(28, "stroke-width", "6");
                        __builder.AddAttribute(29, "d", land.Data);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(30, "\r\n");
                    }
                    __builder.AddContent(31, "                ");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(32, "\r\n");
                }
                // River shapes use a fully transparent stroke and a translucent fill. They are
                // drawn only when ShowRivers is on and the map has a rivers layer.
                if (VS.ShowRivers && map.Rivers != null)
                {
                    __builder.AddContent(33, "                ");
                    __builder.OpenElement(34, "g");
                    __builder.AddAttribute(35, "transform", map.Rivers.TransformTag);
                    __builder.AddAttribute(36, "stroke", "#00000000");
                    __builder.AddAttribute(37, "fill", "#11116699");
                    __builder.AddMarkupContent(38, "\r\n\r\n");
                    foreach (Entity river in map.Rivers.DefaultEntities())
                    {
                        __builder.AddContent(39, "                        ");
                        __builder.OpenElement(40, "path");
                        __builder.AddAttribute(41, "stroke-width", "1");
                        __builder.AddAttribute(42, "d", river.Data);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(43, "\r\n");
                    }
                    // The hint path sits inside the rivers group, so it shares the group's
                    // transform and appears only when rivers are shown.
                    if (VS.HintRiver != null)
                    {
                        __builder.OpenElement(148, "path");
                        __builder.AddAttribute(149, "stroke", "red");
                        __builder.AddAttribute(150, "stroke-width", "20");
                        __builder.AddAttribute(151, "d", VS.HintRiver.Data);
                        __builder.CloseElement();
                    }
                    __builder.AddContent(44, "                ");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(45, "\r\n");
                }
                __builder.AddMarkupContent(46, "\r\n");
                if (VS.UseDefinedMap)
                {
                    if (VS.ShowRivers && map.Rivers != null)
                    {
                        // Each river is drawn a second time with a 300-unit stroke in VS.RiverSClr
                        // and no fill. The wide outline takes the clicks and reports
                        // ClickType.River.
                        if (VS.RiverSensors)
                        {
                            __builder.AddContent(47, "                        ");
                            __builder.OpenElement(48, "g");
                            __builder.AddAttribute(49, "transform", map.Rivers.TransformTag);
                            __builder.AddAttribute(50, "stroke", VS.RiverSClr);
                            __builder.AddAttribute(51, "fill", "#00000000");
                            __builder.AddMarkupContent(52, "\r\n\r\n");
                            foreach (Entity river in map.Rivers.DefaultEntities())
                            {
                                // Copied into a local so each path's handler reports the id that
                                // path was drawn with.
                                string EID = river.ID;
                                __builder.AddContent(53, "                                ");
                                __builder.OpenElement(54, "path");
                                __builder.AddAttribute(55, "stroke-width", "300");
                                __builder.AddAttribute(56, "d", river.Data);
                                __builder.AddAttribute<MouseEventArgs>(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                                {
                                    if (Clicked != null) { Clicked(map.Rivers.ID, EID, ClickType.River); }
                                }));
                                __builder.CloseElement();
                                __builder.AddMarkupContent(58, "\r\n");
                            }
                            __builder.AddMarkupContent(59, "\r\n                        ");
                            __builder.CloseElement();
                            __builder.AddMarkupContent(60, "\r\n");
                        }
                        // Defined maps whose Rivers is null are skipped. Labels from all the other
                        // defined maps are drawn on this map.
                        if (VS.ShowRiverDefs || VS.ShowAllDefs)
                        {
                            foreach (DefinedMap defMap in VS.DefinedMaps.Values)
                            {
                                if (defMap.Rivers == null) continue;
                                foreach (RiverMarker riverMarker in defMap.Rivers.Values)
                                {
                                    __builder.AddMarkupContent(61, "\r\n                                    ");
                                    __builder.OpenElement(62, "text");
                                    __builder.AddAttribute(63, "x", riverMarker.X);
                                    __builder.AddAttribute(64, "y", riverMarker.Y);
                                    __builder.AddAttribute(65, "fill", "black");
                                    __builder.AddAttribute(66, "stroke", "black");
                                    __builder.AddAttribute(67, "font-size", "1.6em");
                                    // Rotates the label by Rot degrees about its own anchor and
                                    // then shifts it 5 units right and down. For example, X=100,
                                    // Y=50 and Rot=30 give "rotate(30 100,50) translate(5,5)".
                                    __builder.AddAttribute(68, "transform", "rotate(" + riverMarker.Rot + " " + riverMarker.X + "," + riverMarker.Y + ") translate(5,5)");
                                    __builder.AddContent(69, " ");
                                    __builder.AddContent(70, riverMarker.Name);
                                    __builder.AddContent(71, " ");
                                    __builder.CloseElement();
                                    __builder.AddMarkupContent(72, "\r\n                                ");
                                }
                            }
                        }
                    }
                    // For each marker this draws a fixed 5-unit dot and, offset by 10,10, the name
                    // that ResolveMarkerID returns for it.
                    if (VS.ShowMarkerDefs || VS.ShowAllDefs)
                    {
                        foreach (DefinedMap defMap in VS.DefinedMaps.Values)
                        {
                            foreach (Marker marker in defMap.Markers.Values)
                            {
                                __builder.AddContent(73, "                            ");
                                __builder.OpenElement(74, "circle");
                                __builder.AddAttribute(75, "cx", marker.X);
                                __builder.AddAttribute(76, "cy", marker.Y);
                                __builder.AddAttribute(77, "r", "5");
                                __builder.AddAttribute(78, "fill", "black");
                                __builder.CloseElement();
                                __builder.AddMarkupContent(79, "\r\n");
                                __builder.AddMarkupContent(80, "\r\n                                ");
                                __builder.OpenElement(81, "text");
                                __builder.AddAttribute(82, "x", marker.X);
                                __builder.AddAttribute(83, "y", marker.Y);
                                __builder.AddAttribute(84, "fill", "black");
                                __builder.AddAttribute(85, "stroke", "black");
                                __builder.AddAttribute(86, "font-size", "2em");
                                __builder.AddAttribute(87, "transform", "translate(10,10)");
                                __builder.AddContent(88, " ");
                                __builder.AddContent(89, defMap.ResolveMarkerID(marker).Name);
                                __builder.AddContent(90, " ");
                                __builder.CloseElement();
                                __builder.AddMarkupContent(91, "\r\n                            ");
                            }
                        }
                    }
                }
                __builder.AddMarkupContent(92, "\r\n");
                // FSPnl is drawn after the land, river and defined-map layers, so it covers them
                // and catches clicks anywhere on the map. Only the marker sensors drawn after it
                // stay clickable above it.
                if (VS.ShowFSP)
                {
                    __builder.AddContent(93, "                ");
                    __builder.OpenElement(94, "rect");
                    __builder.AddAttribute(95, "id", "FSPnl");
                    __builder.AddAttribute(96, "x", "0");
                    __builder.AddAttribute(97, "y", "0");
                    __builder.AddAttribute(98, "width", map.Width);
                    __builder.AddAttribute(99, "height", map.Height);
                    __builder.AddAttribute(100, "style", "fill:grey;fill-opacity:0.3");
                    __builder.AddAttribute<MouseEventArgs>(101, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                    {
                        // Awaited so the EventCallback re-renders only after the position has been
                        // read and Clicked has run.
                        await FSPanelClicked();
                    }));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(102, "\r\n");
                }
                __builder.AddMarkupContent(103, "\r\n");
                // These sensors are drawn after FSPnl so they sit on top of it. Their radius comes
                // from marker.R rather than the fixed 5 used for the visible dots.
                if (VS.UseDefinedMap && VS.MarkerSensors)
                {
                    foreach (DefinedMap defMap in VS.DefinedMaps.Values)
                    {
                        // Both ids go into locals so each circle's handler reports the defined map
                        // and marker it was drawn for.
                        string DMID = defMap.ID;
                        foreach (Marker marker in defMap.Markers.Values)
                        {
                            string MID = marker.ID;
                            __builder.AddContent(104, "                            ");
                            __builder.OpenElement(105, "circle");
                            __builder.AddAttribute(106, "cx", marker.X);
                            __builder.AddAttribute(107, "cy", marker.Y);
                            __builder.AddAttribute(108, "r", marker.R);
                            __builder.AddAttribute(109, "fill", VS.MarkerSClr);
                            __builder.AddAttribute<MouseEventArgs>(110, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                            {
                                if (Clicked != null) { Clicked(DMID, MID, ClickType.Marker); }
                            }));
                            __builder.CloseElement();
                            __builder.AddMarkupContent(111, "\r\n");
                        }
                    }
                }
                // Sensors of the markers a page hands in (Challenge's current task), also above FSPnl.
                if (VS.ExternelMarkerSensor != null)
                {
                    // Pages hand these markers in directly, so the click reports the viewer's own
                    // MapID as the map id.
                    foreach (Marker marker in VS.ExternelMarkerSensor)
                    {
                        string MID = marker.ID;
                        __builder.OpenElement(140, "circle");
                        __builder.AddAttribute(141, "cx", marker.X);
                        __builder.AddAttribute(142, "cy", marker.Y);
                        __builder.AddAttribute(143, "r", marker.R);
                        __builder.AddAttribute(144, "fill", VS.MarkerSClr);
                        __builder.AddAttribute<MouseEventArgs>(145, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            if (Clicked != null) { Clicked(MapID, MID, ClickType.Marker); }
                        }));
                        __builder.CloseElement();
                    }
                }
                __builder.AddContent(112, "        ");
                // Closes the svg element, so the zoom buttons below sit outside the drawing inside
                // the outer div.
                __builder.CloseElement();
                __builder.AddMarkupContent(113, "\r\n        ");
                // The buttons sit in a fixed-position div, so they stay in place while the outer
                // div scrolls.
                if (VS.ShowZoomButtons)
                {
                __builder.OpenElement(114, "div");
                __builder.AddAttribute(115, "class", "pull-right top-right");
                __builder.AddAttribute(116, "style", "margin-right:10px;position:fixed;top:25px;right:15px");
                __builder.AddMarkupContent(117, "\r\n            ");
                __builder.OpenElement(118, "button");
                __builder.AddAttribute(119, "id", "zoomIn");
                __builder.AddAttribute(120, "type", "button");
                // An EventCallback created with this as receiver re-renders the component after
                // the handler runs, so the new Width and Height take effect at once.
                __builder.AddAttribute<MouseEventArgs>(121, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ZoomIn()));
                __builder.AddMarkupContent(122, "🔍➕");
                __builder.CloseElement();
                __builder.AddMarkupContent(123, "\r\n            ");
                __builder.OpenElement(124, "button");
                __builder.AddAttribute(125, "id", "zoomOut");
                __builder.AddAttribute(126, "type", "button");
                __builder.AddAttribute<MouseEventArgs>(127, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ZoomOut()));
                __builder.AddMarkupContent(128, "➖");
                __builder.CloseElement();
                __builder.AddMarkupContent(129, "\r\n        ");
                __builder.CloseElement();
                }
                __builder.AddMarkupContent(130, "\r\n");
            }
            else if (this.msg == "Loading Map...")
            {
                __builder.AddContent(131, "            ");
                __builder.AddMarkupContent(132, "<div class=\"Bordered-Box\">\r\n                <center style=\"width:100%\">\r\n                    <div class=\"spinner-grow text-primary\" role=\"status\" style=\"width: 8vh; height: 8vh;\">\r\n                        <span class=\"sr-only\">Loading...</span>\r\n                    </div>\r\n                    <div class=\"spinner-grow text-secondary\" role=\"status\" style=\"width: 8vh; height: 8vh;\">\r\n                        <span class=\"sr-only\">Loading...</span>\r\n                    </div>\r\n                    <div class=\"spinner-grow text-success\" role=\"status\" style=\"width: 8vh; height: 8vh;\">\r\n                        <span class=\"sr-only\">Loading...</span>\r\n                    </div>\r\n                    <div class=\"spinner-grow text-danger\" role=\"status\" style=\"width: 8vh; height: 8vh;\">\r\n                        <span class=\"sr-only\">Loading...</span>\r\n                    </div>\r\n                    <div class=\"spinner-grow text-warning\" role=\"status\" style=\"width: 8vh; height: 8vh;\">\r\n                        <span class=\"sr-only\">Loading...</span>\r\n                    </div>\r\n                    <div class=\"spinner-grow text-info\" role=\"status\" style=\"width: 8vh; height: 8vh;\">\r\n                        <span class=\"sr-only\">Loading...</span>\r\n                    </div>\r\n                </center>\r\n                <center style=\"width:100%\">\r\n                    <strong style=\"font-size:2rem\">Loading Map...</strong>\r\n                </center>\r\n            </div>\r\n");
            }
            else
            {
                __builder.AddContent(133, "            ");
                __builder.OpenElement(134, "div");
                __builder.AddAttribute(135, "class", "alert alert-danger text-center");
                __builder.AddContent(136, this.msg);
                __builder.CloseElement();
                __builder.AddMarkupContent(137, "\r\n");
            }
            __builder.AddMarkupContent(138, "\r\n\r\n");
            __builder.CloseElement();
            __builder.AddMarkupContent(139, "\r\n<br>\r\n<br>\r\n<br>");
        }

        /// <summary>
        /// Runs after every render. The map is fetched only while map is null, and StateHasChanged
        /// is called only when something was loaded or created, the size changed or the missing-map
        /// error was first set. The render this causes finds nothing new, so the render and
        /// after-render cycle stops.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            IsInit = false;
            bool Changed = false;

            await base.OnAfterRenderAsync(firstRender);

            if (map == null)
            {

                // Without a map id there is nothing to fetch, so the method stops with IsInit
                // still false and the error text in msg.
                if (string.IsNullOrEmpty(MapID))
                {
                    // Rendered once more so the error replaces the spinner.
                    if (msg != "Error : Map not selected") { msg = "Error : Map not selected"; StateHasChanged(); }
                    return;
                }
                // Fetched from the entry that kore.MStore.Maps holds under MapID. This is the only
                // await that can suspend the method, and IsInit stays false until it completes.
                map = await kore.GetMap(kore.MStore.Maps[MapID]);
                Changed = true;
                UpdateZoom();
            }
            if (VS == null)
            {
                // The same 540 by 720 size as the Width and Height defaults.
                VS = new ViewerSettings() { Width = 540, Height = 720 };
                Changed = true;
            }
            if (VS.ShowFSP)
            {
                // Register once while ShowFSP stays on, and only after a render that drew the panel
                // (not in the pass that first loads the map). Clearing the flag when it is off makes
                // a later switch back on register the newly rendered panel.
                if (FSPReg == false && !Changed)
                {
                    RegisterOnClickPos("FSPnl");
                    FSPReg = true;
                }
            }
            else
            {
                FSPReg = false;
            }
            // Runs on every pass so Width and Height follow VS.Width, VS.Height and ZoomLevel; a new
            // size is rendered again.
            var size = (Width, Height);
            UpdateZoom();
            if (size != (Width, Height)) { Changed = true; }
            // Set only after map and VS exist and the size has been recomputed, which is what the
            // svg branch of the render needs.
            this.IsInit = true;
            this.msg = "";
            if (Changed) { StateHasChanged(); }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it, and the call returns before the
        /// JavaScript call has finished.
        /// </summary>
        public async void RegisterOnClickPos(string Elmnt)
        {
            await JsRuntime.InvokeVoidAsync("RegisterOnClickPos", Elmnt);
        }
        /// <summary>
        /// GetPosition returns "N" while no position is available. This loop calls it up to 10 more
        /// times, 11 calls in all, with no delay between tries.
        /// </summary>
        public async Task FSPanelClicked() // mouse pos on Free space panel
        {
            string s = await JsRuntime.InvokeAsync<string>("GetPosition");
            int tries = 0;
            while (s == "N" && tries < 10)
            {
                tries++;
                s = await JsRuntime.InvokeAsync<string>("GetPosition");
            }
            // Input that is empty, still "N", not exactly two parts, or not a number is dropped
            // without calling Clicked.
            if (string.IsNullOrEmpty(s) || s == "N") { return; }
            string[] p = s.Split(',');
            if (p.Length != 2) { return; }
            // Parsing uses the invariant culture, so the JavaScript side must use '.' as the
            // decimal mark regardless of the user's locale.
            if (!double.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double x)) { return; }
            if (!double.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double y)) { return; }
            // Scaling by map size over pixel size treats the position as pixels of the svg at its
            // current zoom. For example, x=270.5 with Width 540 and map.Width 1080 gives
            // (int)541.0 = 541. Casting to int truncates toward zero.
            int mapX = (int)(x * map.Width / Width);
            int mapY = (int)(y * map.Height / Height);
            // The map coordinates travel in the two string slots of Clicked, marked
            // ClickType.Free.
            Clicked?.Invoke(mapX.ToString(), mapY.ToString(), ClickType.Free);
        }

        /// <summary>
        /// There is no upper limit. Each press adds 0.3 and recomputes the pixel size straight
        /// away, so 1.0 becomes 1.3.
        /// </summary>
        public void ZoomIn() { ZoomLevel += 0.3; UpdateZoom(); }
        /// <summary>
        /// Starting from 1.0, the level goes to 0.7, then 0.4, then about 0.1, and then stops
        /// changing. UpdateZoom still runs on every press.
        /// </summary>
        public void ZoomOut() { if (ZoomLevel > 0.3) ZoomLevel -= 0.3; UpdateZoom(); }
        /// <summary>
        /// Truncates to whole pixels and reads VS, so VS must be set before this is called.
        /// </summary>
        public void UpdateZoom()
        {
            this.Width = (int)(VS.Width * ZoomLevel);
            this.Height = (int)(VS.Height * ZoomLevel);
        }
    }

}
