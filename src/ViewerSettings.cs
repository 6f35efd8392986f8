using System.Collections.Generic;
using System.Linq;

namespace Tormeria.Maps
{
    /// <summary>
    /// What MapViewer draws and which of its parts report clicks.
    /// </summary>
    public class ViewerSettings
    {
        public string MapID { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Dictionary<string, DefinedMap> DefinedMaps { get; set; } = new();
        /// <summary>
        /// The single defined map of a page: setting it leaves DefinedMaps holding just that map.
        /// </summary>
        public DefinedMap DefinedMap
        {
            get => DefinedMaps.Values.FirstOrDefault();
            set => DefinedMaps = new() { [value.ID ?? ""] = value };
        }
        public bool ShowRivers { get; set; }
        public bool ShowFSP { get; set; }
        public bool UseDefinedMap { get; set; }
        public bool ShowMarkerDefs { get; set; }
        public bool ShowRiverDefs { get; set; }
        public bool ShowAllDefs { get; set; }
        public bool MarkerSensors { get; set; }
        public bool RiverSensors { get; set; }
        public bool VisibleSensors { get; set; }
        public List<Marker> ExternelMarkerSensor { get; set; }
        public Entity HintRiver { get; set; }
        public bool ShowZoomButtons { get; set; } = true;
        public double ZoomLevel { get; set; } = 1.0;
        public string MarkerSClr => VisibleSensors ? "#ff000066" : "#00000000";
        public string RiverSClr => VisibleSensors ? "#0000ff66" : "#00000000";
    }
}
