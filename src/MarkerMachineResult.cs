/*
 * Holds what MarkerMachine.Next returns: Type tells which of Marker, Markers or River is filled,
 * and for a list, Marker is the parent.
 */
using System;
using System.Collections.Generic;

namespace Tormeria.Maps
{
    public class MarkerMachineResult
    {
        public const byte None = 0;
        public const byte SingleMarker = 1;
        public const byte MarkerList = 2;
        public const byte SingleRiver = 3;

        public DefinedMap dm;
        public List<Marker> Markers;
        public Marker Marker;
        public RiverMarker River;
        public byte Type = None;
    }
}
