/*
 * Drives a three-step admin editor through step. First it checks kore.AdminEnabled and runs
 * kore.Init(true), then lists the maps of kore.MStore. SelectMap loads the picked map and builds
 * DM and VS together, with DM as VS's only defined map. So markers added to DM by ElementClicked
 * show up in MapViewer on the next render. MapViewer reports taps to ElementClicked, which adds
 * places or river labels to DM depending on the tap type. Upload turns Tags into DM.Tag, gives DM
 * an ID and sends it with the typed password. DM and VS are null until SelectMap succeeds, which
 * is why step 2 is only reached from there.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Tormeria.Maps.Pages
{
    /// <summary>
    /// Admin screen for a new defined map: pick a base map, tap places and rivers, upload it.
    /// Opened by the ad strip once kore.AdminEnabled is on.
    /// </summary>
    [Route("/Define")]
    public class Define : ComponentBase
    {
        [Inject] Kore kore { get; set; }
        [Inject] NavigationManager navman { get; set; }

        /// <summary>
        /// 0 loading, 1 the base map list, 2 the editor.
        /// </summary>
        public int step { get; set; } = 0;
        public string msg { get; set; } = "";
        public ViewerSettings VS { get; set; }
        public DefinedMap DM { get; set; }
        /// <summary>
        /// Used both as the name of a new place and as the label of a river. Free taps are ignored
        /// while it is blank.
        /// </summary>
        public string PlaceName { get; set; } = "";
        /// <summary>
        /// Kept as raw text while editing. It is split into DM.Tag only at Upload.
        /// </summary>
        public string Tags { get; set; } = "";
        public string Password { get; set; } = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each input uses five sequence numbers, seq to seq+4.
            void AddInput(int seq, string type, string placeholder, string value, Action<string> set)
            {
                builder.OpenElement(seq, "input");
                builder.AddAttribute(seq + 1, "type", type);
                builder.AddAttribute(seq + 2, "placeholder", placeholder);
                builder.AddAttribute(seq + 3, "value", BindConverter.FormatValue(value));
                builder.AddAttribute(seq + 4, "onchange", EventCallback.Factory.CreateBinder(this, set, value));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            builder.AddMarkupContent(2, "<h3>Define a Map</h3>");
            builder.OpenElement(3, "h5");
            builder.AddContent(4, msg);
            builder.CloseElement();
            if (step == 0)
            {
                builder.AddMarkupContent(5, "<h2>Loading Maps...</h2>");
            }
            else if (step == 1)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "list-group");
                foreach (MapCreator elem in kore.MStore.Maps.Values)
                {
                    string mapId = elem.ID;
                    builder.OpenElement(8, "a");
                    builder.AddAttribute(9, "class", "list-group-item list-group-item-action");
                    builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectMap(mapId)));
                    builder.AddContent(11, elem.Name);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else if (step == 2)
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "form-group");
                // Each call gets its own block of sequence numbers (14, 20, 26, 32, 46) so the
                // renderer can tell the inputs apart when diffing. A new input needs a block that
                // overlaps none of these or the other numbers.
                AddInput(14, "text", "Name", DM.Name, v => DM.Name = v);
                AddInput(20, "text", "Description", DM.Description, v => DM.Description = v);
                AddInput(26, "text", "Tags (comma-separated)", Tags, v => Tags = v);
                AddInput(32, "text", "Name of the next place or river", PlaceName, v => PlaceName = v);
                // The free-space panel lies over the river sensors, so taps go to one or the other.
                builder.OpenElement(38, "button");
                builder.AddAttribute(39, "class", "btn-box");
                // Flips ShowFSP on the same VS object MapViewer receives, so the re-render after
                // the click switches which layer catches taps. The label names the mode that is
                // now active.
                builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => VS.ShowFSP = !VS.ShowFSP));
                builder.AddContent(41, VS.ShowFSP ? "Tapping adds places" : "Tapping adds river names");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenComponent<MapViewer>(42);
                // Clicked is a plain Action, not an EventCallback, so the page is not re-rendered
                // for it. ElementClicked does that itself at its end.
                builder.AddAttribute(43, "Clicked", new Action<string, string, ClickType>(ElementClicked));
                builder.AddAttribute(44, "VS", VS);
                // If the viewer hands back a ViewerSettings object, the page keeps that object.
                // Later toggles then act on it.
                builder.AddAttribute(45, "VSChanged", EventCallback.Factory.Create<ViewerSettings>(this, value => VS = value));
                builder.CloseComponent();

                AddInput(46, "password", "Management password", Password, v => Password = v);
                builder.OpenElement(52, "button");
                builder.AddAttribute(53, "class", "btn-box");
                builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Upload));
                builder.AddContent(55, "Upload");
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // Same gate as the admin panel, but keyed on AdminEnabled.
                if (!kore.AdminEnabled)
                {
                    navman.NavigateTo("/");
                    return;
                }
                if (await kore.Init(true) != 0)
                {
                    navman.NavigateTo("/error");
                    return;
                }
                step = 1;
                StateHasChanged();
            }
        }

        public async Task SelectMap(string id)
        {
            // A map that cannot be loaded leaves the page on the list (step 1) and shows the ID in
            // msg.
            Map mp = await kore.GetMap(id);
            if (mp == null)
            {
                msg = "Cannot load map " + id;
                return;
            }
            // Tag starts as an empty list. Upload replaces it with the parsed tags.
            DM = new DefinedMap() { MapID = id, Tag = new() };
            VS = new ViewerSettings
            {
                MapID = id,
                Width = 480,
                Height = (int)(480.0 * mp.Height / mp.Width),
                DefinedMap = DM,
                ShowRivers = true,
                ShowFSP = true,
                UseDefinedMap = true,
                ShowMarkerDefs = true,
                ShowRiverDefs = true,
                RiverSensors = true
            };
            step = 2;
        }

        /// <summary>
        /// A free tap adds a place named PlaceName, a river tap that river's name at its saved river
        /// point.
        /// </summary>
        public async void ElementClicked(string x, string y, ClickType type)
        {
            if (type == ClickType.Free && !string.IsNullOrWhiteSpace(PlaceName))
            {
                DM.AddMarker(x, y, "50", PlaceName);
            }
            else if (type == ClickType.River)
            {
                RiverPoints rps = await kore.GetRiverPointsFromMapID(DM.MapID);
                // Nothing is added when the map has no saved river points or none for this ID. The
                // page still re-renders.
                if (rps != null && rps.Points.TryGetValue(y, out RiverPoint rp))
                {
                    // The label goes at the saved river point's position and rotation, not where
                    // the tap landed.
                    DM.AddRiverMarker(y, rp.X, rp.Y, rp.Rot, PlaceName);
                }
            }
            // InvokeAsync brings the re-render onto the renderer's context. That matters because
            // this method resumes after an await and is not called as an EventCallback.
            await InvokeAsync(StateHasChanged);
        }

        public async Task Upload()
        {
            // Empty entries are dropped and each tag is trimmed. For example, "O/L, hills" becomes
            // ["O/L", "hills"], and "a,,b " becomes ["a", "b"].
            DM.Tag = Tags.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
            // GenID runs on every Upload, just before DM is sent.
            DM.GenID();
            TransmitRes res = await kore.UploadDM(Password, DM);
            // The server's code comes first in msg, so "200 ..." means the upload was accepted.
            msg = res.Code + " " + res.Msg;
        }
    }
}
