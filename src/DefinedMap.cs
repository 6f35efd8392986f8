/*
 * Keeps named point markers and river markers over a base map, keyed by ID. Marker IDs come from
 * hashing the name with this map's ID. A repeated name turns the first marker into a parent whose
 * ID ends in '#', and each later one into a linked marker whose ID starts with '#';
 * ResolveMarkerID and MarkerMachine follow these back to the parent. GenID reads the definition
 * store through Kore.kore.
 */
using System;
using System.Collections.Generic;

namespace Tormeria.Maps
{
    public class DefinedMap
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<string> Tag { get; set; }
        public Dictionary<string, Marker> Markers { get; set; } = new();
        public Dictionary<string, RiverMarker> Rivers { get; set; } = new();
        public string MapID { get; set; }
        /// <summary>
        /// Trace for a name whose hash is H. The first call stores "H". The second moves that
        /// marker to "H#", then finds "H#" taken and stores "#H#0" with Name set to "H#". A third
        /// call stores "#H#1". Linked markers therefore carry the parent's key in Name. Base64
        /// never produces '#', so only these steps put one at either end of an ID.
        /// </summary>
        public string AddMarker(int x, int y, int r, string name)
        {
            string id = Kore.HashSHA1(name + ID);
            if (Markers.TryGetValue(id, out var lastMarker))
            {
                Markers.Remove(id);
                id+= "#";
                lastMarker.ID = id;
                Markers[lastMarker.ID] = lastMarker;
            }
            if (Markers.ContainsKey(id + "#"))
            {
                id += "#";
            }
            var UnicID = id;
            var idn = 0;
            while (Markers.ContainsKey(UnicID))
            {
                UnicID = "#" + id + idn.ToString();
                name = id;
                idn++;
            }
            id = UnicID;
            var mkr = new Marker() { ID = id, Name = name, X = x.ToString(), Y = y.ToString(), R = r.ToString() };
            Markers[mkr.ID] = mkr;
            return mkr.ID;
        }
        /// <summary>
        /// Returns an empty string and adds nothing if any of the three values is not an integer.
        /// </summary>
        public string AddMarker(string x, string y, string r, string name)
        {
            if(!int.TryParse(x, out var ix))
            {
                return "";
            }
            if (!int.TryParse(y, out var iy))
            {
                return "";
            }
            if (!int.TryParse(r, out var ir))
            {
                return "";
            }
            return AddMarker(ix,iy,ir, name);
        }
        /// <summary>
        /// Assigning by ID replaces any river marker already stored under the same ID; r is kept as
        /// the rotation.
        /// </summary>
        public string AddRiverMarker(string id, int x, int y, int r, string name)
        {
            var mkr = new RiverMarker() { ID = id, Name = name, X = x.ToString(), Y = y.ToString(), Rot = r.ToString() };
            Rivers[mkr.ID] = mkr;
            return mkr.ID;
        }
        public string AddRiverMarker(string id, string x, string y, string rot, string name)
        {
            if (!int.TryParse(x, out var ix))
            {
                return "";
            }
            if (!int.TryParse(y, out var iy))
            {
                return "";
            }
            if (!int.TryParse(rot, out var ir))
            {
                return "";
            }
            return AddRiverMarker(id,ix, iy, ir, name);
        }
        /// <summary>
        /// Appends 1, 2, … to the name-derived ID until no definition in the store uses it. For
        /// example, with "abc" and "abc1" taken the result is "abc2".
        /// </summary>
        public void GenID() {
            int n = 1;
            var oid = Kore.IDFromName(Name);
            ID = oid;
            while (Kore.kore.DStore.Definitions.ContainsKey(ID))
            {
                ID = oid + n.ToString();
                n++;
            }
        }
        /// <summary>
        /// A marker whose ID starts with '#' is linked, and its Name holds the parent's key. When
        /// that key is absent, the given marker is returned unchanged after a log line.
        /// </summary>
        public Marker ResolveMarkerID(Marker mkr)
        {
            if(mkr.ID.StartsWith('#'))
            {
                if(Markers.TryGetValue(mkr.Name, out var res))
                {
                    return res;
                }
                Console.WriteLine("Link Marker " + mkr.ID + " : " + mkr.Name + " Not found");
                return mkr;

            }
            return mkr;
        }
    }
    public class DefinedMapCreator
    {
        public string ID { get; set; }
        public string MapID { get; set; }
        public string Name { get; set; }
        public List<string> Tag { get; set; }
    }
    public class Marker
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string X { get; set; } = "0";
        public string Y { get; set; } = "0";
        public string R { get; set; } = "50";

        /// <summary>
        /// Mixing in 1 here and -1 for river markers keeps a marker and a river marker with the
        /// same ID from hashing alike; the overload also mixes in a map ID.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(1, ID);
        public int GetHashCode(string DMID) => HashCode.Combine(DMID, 1, ID);
    }

    public class RiverMarker
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Rot { get; set; } = "0";
        public string X { get; set; } = "0";
        public string Y { get; set; } = "0";
        public override int GetHashCode() => HashCode.Combine(-1, ID);
        public int GetHashCode(string MID) => HashCode.Combine(MID, -1, ID);
    }
}
