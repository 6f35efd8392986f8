/*
 * Data shapes that Kore reads from the store JSON files and exchanges with the management server.
 * They cover the map and definition stores, the command envelope and its reply, maps with their
 * layers of grouped entities, and river points. They are filled through System.Text.Json via
 * settable properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using  System.Security.Cryptography;

namespace Tormeria.Maps
{
    public class MapStore
    {
        /// <summary>
        /// Kore.Init rejects a loaded store whose Version differs from Kore.Version.
        /// </summary>
        public string Version { get; set; } = Kore.Version;
        public Dictionary<string, MapCreator> Maps { get; set; } = new();
        public List<string> MapLayers { get; set; } = new();
    }


    public class DefinitionStore
    {
        /// <summary>
        /// Kore uses Update as the download query suffix, and Reload compares it before and after
        /// reloading to detect a change.
        /// </summary>
        public uint Update { get; set; } = 1000;
        public Dictionary<string, DefinedMapCreator> Definitions { get; set; } = new Dictionary<string, DefinedMapCreator>();

    }
    public class Transmit<T>
    {
        public string Key { get; set; }
        /// <summary>
        /// Names the server endpoint; TransmitSvr appends it to ServerURL.
        /// </summary>
        public string Cmd { get; set; }
        public T Data { get; set; }
    }
    public class TransmitRes
    {
        public int Code { get; set; }
        public string Msg { get; set; }
    }

    public class Map
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public MapLayer Land { get; set; }
        public MapLayer Rivers { get; set; }
        public RiverPoints? RvPoints { get; set; }
        /// <summary>
        /// Produces "0 0 Width Height", e.g. "0 0 1200 1600" with the defaults, which is the form
        /// of an SVG viewBox value.
        /// </summary>
        public string ViewBox() { return $"0 0 {Width} {Height}"; }
        public int Width { get; set; } = 1200;
        public int Height { get; set; } = 1600;

        public Map() { }

        public Map(string iD, string name, MapLayer land, MapLayer rivers,RiverPoints? rps, int w, int h)
        {
            ID = iD;
            Name = name;
            Land = land;
            Rivers = rivers;
            RvPoints = rps;
            Width = w;
            Height = h;
        }
    }
    public class MapCreator
    {
        public string ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Land and Rivers hold layer IDs that Kore turns into file names; null or empty means the
        /// map has no such layer.
        /// </summary>
        public string Land { get; set; }
        public string? Rivers { get; set; }
        public int W { get; set; }
        public int H { get; set; }
        public MapCreator() { }
        public MapCreator(string iD, string name, string land, string rivers, int w,int h)
        {
            ID = iD;
            Name = name;
            Land = land;
            Rivers = rivers;
            W = w;
            H = h;
        }
    }

    public class RiverPoints
    {
        public Dictionary<string, RiverPoint> Points { get; set; } = new();
    }

    public class RiverPoint
    {
        public string Rot { get; set; } = "0";
        public string X { get; set; } = "0";
        public string Y { get; set; } = "0";
    }

    public class MapLayer { 
        public string ID { get; set; }
        public string TransformTag { get; set; }
        public List<MapEntityGroup> Entities { get; set; }

        /// <summary>
        /// Returns only the first group's entities; First throws when the group list is empty.
        /// </summary>
        public List<Entity> DefaultEntities()
        {
            return this.Entities.First<MapEntityGroup>().Entities;
        }
    }
    public class MapEntityGroup
    {
        public string Fill { get; set; }
        public string Stroke { get; set; }
        public List<Entity> Entities { get; set; } = new();
    }
    public class Entity
    {
        public string ID { get; set; }
        public string Data { get; set; }

        public Entity() { }
        public Entity(string iD, string data)
        {
            ID = iD;
            Data = data;
        }
    }

    public class MapLayerCreator
    {
        public string ID { get; set; }
        public string URL { get; set; }
    }
}
