/*
 * Picks random markers or rivers across several defined maps, weighting each map by its number of
 * pickable items. The constructor builds cumulative weights once. A caller draws a number with
 * GetRandom and passes it to Next. Next finds the map, reduces the number to an index inside it,
 * and returns a river, a single marker, or a parent marker with its linked markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tormeria.Maps
{
    public class MarkerMachine
    {
        public Dictionary<string, DefinedMap> DMs;
        public Dictionary<string, int> DMSizes;
        /// <summary>
        /// Pairs of running total and map in dictionary order; maps A and B of size 4 each give (4,
        /// A) and (8, B).
        /// </summary>
        public List<(int, DefinedMap)> Weights;

        public readonly int MaxWeight;
        public readonly int TotMkrs;
        public readonly int TotRvs;
        public readonly int TotAll;


        public readonly PIRandom random;
        public readonly bool CareMkrs;
        public readonly bool CareRvs;
        public MarkerMachine(Dictionary<string, DefinedMap> dMs, int seed, bool careMkrs = true, bool careRvs = true)
        {
            DMs = dMs ?? throw new ArgumentNullException(nameof(dMs));
            CareMkrs = careMkrs;
            CareRvs = careRvs;
            if(!careMkrs && !careRvs)
            {
                throw new ArgumentException("Both cannot be false", nameof(careRvs) + " and " + nameof(careMkrs));
            }
            Weights = new(DMs.Count);
            DMSizes = new(DMs.Count);

            random = new PIRandom(seed);
            var w = 0;
            foreach (var d in DMs.Values)
            {
                // Only marker keys without a leading '#' add weight, so a parent and its linked
                // markers weigh as one entry, while TotAll counts every marker.
                var p = 0;
                if (careMkrs)
                {
                    foreach (var key in d.Markers.Keys)
                    {
                        if (!key.StartsWith('#')) p++;
                    }
                    TotMkrs += p;
                    TotAll += d.Markers?.Count ?? 0;
                }
                if (careRvs)
                {
                    p += d.Rivers?.Count ?? 0;
                    TotRvs += d.Rivers?.Count ?? 0;
                }
                DMSizes[d.ID] = p;
                w += p;
                Weights.Add((w, d)); // Cumulativs Weigths 
            }
            TotAll += TotRvs;
            MaxWeight = w;
        }

        public int GetRandom() => random.Next(0, MaxWeight);

        public MarkerMachineResult Next(int r)
        {
            var mmr = new MarkerMachineResult();

            // The first running total above r selects the map. For r from 0 up to below MaxWeight
            // this never lands on a map of size 0, because such a map repeats the previous total.
            foreach (var (wi, dm) in Weights) // Find Random in defined Map weights
            {
                if (wi > r)
                {
                    mmr.dm = dm;
                    break; // Found a DM with Random - Break to fill Marker and Rivers
                }
            }
            if (mmr.dm == null)
            {
                Console.WriteLine("MarkerMachine.Next Warning : Random out of range : Fixed");
                // Falls back to the last map with a positive size; Last throws if no map has one.
                mmr.dm = Weights.Last(w => DMSizes[w.Item2.ID] > 0).Item2;
            }
            // Got DM - Fill Random with MarkerCount for DM
            var msz = DMSizes[mmr.dm.ID];
            // When rivers are counted, indices below the map's river count pick a river and the
            // rest pick a marker. For example, with 2 rivers and size 4, r = 5 becomes 1, a river,
            // and r = 6 becomes 2, the marker at index 0.
            r %= msz;
            if (CareMkrs && (!CareRvs || r >= (mmr.dm.Rivers?.Count ?? 0))) // Random should be in Marker Count
            {
                if (CareRvs) r -= mmr.dm.Rivers?.Count ?? 0;
                // Fill Marker or else if Marker is Linked Marker Fil All Linked Marker
                mmr.Marker = mmr.dm.Markers.ElementAt(r).Value;
                if (mmr.Marker.ID.StartsWith('#'))
                {
                    if (!mmr.dm.Markers.TryGetValue(mmr.Marker.Name, out mmr.Marker)) // Linked Marker ID Starts with '#'
                    {
                        Console.WriteLine("MarkerMachine.Next Error : Defined Map doesn't contain this Marker");
                        return null;
                    }
                    mmr.Markers = new();
                    var u = 0; 
                    // Collects linked markers "#" + parent ID + 0, 1, 2, … and stops at the first
                    // missing number; Marker keeps the parent.
                    while (mmr.dm.Markers.TryGetValue("#" + mmr.Marker.ID + u.ToString(), out var m))
                    {
                        mmr.Markers.Add(m);
                        u++;
                    }
                    Console.WriteLine(string.Format("MarkerMachine.Next : Marker List from Linked Marker : Count {0}", mmr.Markers.Count + 1));
                    mmr.Type = MarkerMachineResult.MarkerList;
                }
                else if (mmr.Marker.ID.EndsWith('#'))
                {
                    mmr.Markers = new();
                    var u = 0;
                    while (mmr.dm.Markers.TryGetValue("#" + mmr.Marker.ID + u.ToString(), out var m))
                    {
                        mmr.Markers.Add(m);
                        u++;
                    }
                    Console.WriteLine($"MarkerMachine.Next : Marker List from Parent Marker : Count {mmr.Markers.Count + 1}");
                    mmr.Type = MarkerMachineResult.MarkerList;
                }
                else
                {
                    Console.WriteLine("MarkerMachine.Next : Single Marker " + mmr.Marker.ID);
                    mmr.Type = MarkerMachineResult.SingleMarker;
                }

            }
            else if (CareRvs)
            {   
                // Here r is below the map's river count whether or not markers are counted.
                mmr.Type = MarkerMachineResult.SingleRiver;
                mmr.River = mmr.dm.Rivers.ElementAt(r).Value;
            }
            
            return mmr;
        }
    }
}
