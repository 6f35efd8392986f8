/*
 * Holds the app's shared client state. It loads the map store and the definition store over HTTP,
 * then downloads layers, river points and defined maps on demand into per-ID dictionaries that
 * later calls reuse. Init must succeed before the getters run, because they read MStore and
 * DStore. Failed downloads clear IsInit, so the next Init or Reload fetches the stores again.
 * Authentication, upload and delete go through TransmitSvr, which posts a command object to the
 * management server and returns null on any failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using System.Threading.Tasks;
using Tormeria.Maps.Data;

namespace Tormeria.Maps
{
    public class Kore
    {
        /// <summary>
        /// Static instance read by DefinedMap.GenID; it must be set, with DStore loaded, before
        /// that call.
        /// </summary>
        public static Kore kore;

        public static bool IsLocalHost = false;

        public const string AdDisableFile = "Addis.json";
        public const string ToastEnableFile = "Toasten.json";
        public const string UserHistoryFile = "UserHis.json";
        public const string Version = "001";
        public bool AdminEnabled = false;
        public bool AdminPanel = false;
        /// <summary>
        /// Appended as a query string to every store download. Init replaces it first with a
        /// time-based value and then with the definition store's Update number, so the download
        /// URLs change only when Update changes.
        /// </summary>
        public string SubVersionSuffix { get; set; } = "?v=" +Version;
        /// <summary>
        /// When writing JSON, the encoder leaves Basic Latin, Sinhala and the U+2000 to U+200F
        /// range unescaped; other characters are escaped.
        /// </summary>
        public JsonSerializerOptions JsonOptions = new JsonSerializerOptions()
        {
            WriteIndented = true,
            Encoder = JavaScriptEncoder.Create(UnicodeRanges.BasicLatin, UnicodeRanges.Sinhala, UnicodeRange.Create('\u2000', '\u200F'))
        };

        //Server Enpoints to Git storege Raw File Reader
        public string ServerURL = IsLocalHost ? "https://localhost:6001/" : "https://mapapi.example/";
        public bool IsAuthed = false;
        /// <summary>
        /// Chosen from IsLocalHost when the instance is built, so IsLocalHost has to be set before
        /// Kore is constructed; this base and ServerURL stay fixed afterwards.
        /// </summary>
        public string MapStoreBase = IsLocalHost ? 
            "https://localhost:5001/mapstore/" :
            "https://raw.githubusercontent.com/example-user/mapstore/master/";


        public MapStore MStore;
        public DefinitionStore DStore;
        /// <summary>
        /// Caches keyed by map ID, layer ID, defined map ID and river layer ID. Entries are added
        /// only after a successful download, and nothing in Kore removes them, so Reload keeps
        /// them.
        /// </summary>
        public Dictionary<string, Map> CachedMaps = new Dictionary<string, Map>();
        public Dictionary<string, MapLayer> CachedLayers = new Dictionary<string, MapLayer>();
        public Dictionary<string, DefinedMap> CachedDMs = new Dictionary<string, DefinedMap>();
        /// <summary>
        /// Pending downloads by defined map ID, so GetDefinedMap can await a download Init already
        /// started instead of starting a second one.
        /// </summary>
        public Dictionary<string, Task<DefinedMap>> DownloadingDMs = new Dictionary<string, Task<DefinedMap>>();
        public Dictionary<string, RiverPoints> CachedRPs = new Dictionary<string, RiverPoints>();

        // Init Return
        // 0 Kore Init Sucess
        // 404 Map Not Found from Server
        // 409 Map Version Update is Not Equal to ServerInfo
        // 1 App Verification Fail - Unauthorized to use this app
        public bool IsInit = false;
        /// <summary>
        /// IsInit is set before the downloads, so a second call made while loading returns 0 at
        /// once. Download failures and a store of another version clear it again so a later call
        /// rechecks.
        /// </summary>
        public async Task<int> Init(bool checkApp = true)
        {
            if (IsInit)
            {
                Console.WriteLine("Kore already Init");
                return 0;
            }
            Console.WriteLine("Kore Init");


            // The handshake result is compared with 0; any other value stops Init with code 1
            // before IsInit is set.
            if (!IsInit & checkApp)
            {
                var failres = 0;
                var res = await HandShakeClient.HandShake(failres);
                if (res != failres)
                {
                    return 1;
                }
            }
            IsInit = true;

            // A time-based suffix makes the store file URLs differ on each Init, so each Init
            // requests a URL not used before.
            SubVersionSuffix = "?v=" + DateTime.Now.ToBinary().ToString();
            using var Http = new HttpClient();
            try
            {
                var json = await Http.GetStringAsync(MapStoreBase + "MapStore.json" + SubVersionSuffix);
                MStore = JsonSerializer.Deserialize<MapStore>(json, JsonOptions);
                // A store whose Version differs from the Version constant is rejected with 409.
                if (MStore.Version != Version)
                {
                    IsInit = false;
                    return 409;
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Failed to HTTP GET MapStore.json on {0} \n {1} - {2} \n {3}", MapStoreBase + "MapStore.json" + SubVersionSuffix, ex, ex.Message, ex.StackTrace));
                IsInit = false;
                return 404;
            }
            try
            {
                var json = await Http.GetStringAsync(MapStoreBase + "DStore.json" + SubVersionSuffix);
                DStore = JsonSerializer.Deserialize<DefinitionStore>(json, JsonOptions);
                Console.WriteLine(string.Format("Dstore Count {0} Update {1}", DStore.Definitions.Count, DStore.Update));
                // From here on, every layer, river and defined map download uses the Update number
                // as its suffix.
                SubVersionSuffix = "?v=" + DStore.Update.ToString();
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Failed to HTTP GET DStore.json on {0} \n {1} - {2} \n {3}", MapStoreBase + "DStore.json" + SubVersionSuffix, ex, ex.Message, ex.StackTrace));
                IsInit = false;
                return 404;

            }
            // Starts one download per definition without awaiting. Each result lands in CachedDMs
            // when done, and the task stays in DownloadingDMs for GetDefinedMap.
            foreach (var deg in DStore.Definitions.Values)
            {
                GetDefinedMapBackground(deg); // Fine if blow task is not awaited for background Loading defs
            }
            return 0;
        }
        // Website frontpage "App has been updated to reload" Messagebox warins if returns true
        public async Task<bool> Reload()
        {
            // Returns false at once when no store was ever loaded. Otherwise it forces a full
            // Init, including the handshake, and returns true when Init fails or the Update number
            // changed. For example, 1000 before and 1001 after gives true, while 1000 and 1000
            // gives false.
            uint lu;
            if (DStore != null) { lu = DStore.Update; } else { return false; }
            IsInit = false;
            var r = await Init();
            if (r == 0) { 
                uint nu;
                if (DStore != null) { nu = DStore.Update; } else { nu = 0; }
                if (lu != nu) { return true; } 
                return false;
            }
            return true;
        }

        public async Task<int> Auth(string pass)
        {
            // The current millisecond, 0 to 999, is sent as a challenge. A 200 reply authenticates
            // only when Msg echoes it: sending 417 needs Msg "417", otherwise the result is 421. A
            // null reply gives 503, and any other code is returned with IsAuthed false.
            var s = DateTime.Now.Millisecond;
            var tr = new Transmit<int>() { Key = pass, Cmd = "auth", Data = s };
            var res = await TransmitSvr(tr);
            if(res == null) 
            {
                IsAuthed = false;
                return 503;
            }
            if(res.Code == 200 && res.Msg != s.ToString())
            {
                IsAuthed = false;
                return 421;
            }
            if (res.Code == 200)
            {
                IsAuthed = true;
            }
            else { IsAuthed = false; }
            return res.Code;
        }
        public async Task<TransmitRes> UploadDM(string pass, DefinedMap DM)
        {
            // A null from TransmitSvr becomes a 503 result, so callers always get a TransmitRes.
            var tr = new Transmit<DefinedMap>() { Key = pass, Cmd = "uploaddm", Data = DM };
            var res = await TransmitSvr(tr);
            if (res == null) return new TransmitRes() { Code = 503, Msg = "Managment server is not available" };
            return res;
        }

        public async Task<TransmitRes> DeleteDM(string pass, string DMID)
        {
            // An ID missing from the local store counts as deleted, with code 200 and no request
            // sent. Otherwise the entry is removed locally before the request, so it stays removed
            // whatever the server answers.
            if(!DStore.Definitions.ContainsKey(DMID))            {
                return new TransmitRes() { Code = 200 };
            }
            DStore.Definitions.Remove(DMID);
            var tr = new Transmit<string>() { Key = pass, Cmd = "deletedm", Data = DMID };
            var res = await TransmitSvr(tr);
            if (res == null) return new TransmitRes() { Code = 503, Msg = "Managment server is not available" };
            return res;
        }

        public async Task<TransmitRes> TransmitSvr<T>(Transmit<T> tr)
        {
            using var Http = new HttpClient();
            try
            {
                // The command doubles as the endpoint path under ServerURL, e.g. Cmd "auth" posts
                // to ServerURL + "auth".
                using var resp = await Http.PostAsJsonAsync<Transmit<T>>(ServerURL + tr.Cmd, tr);
                // Only a success status is parsed; any other status, and any thrown exception,
                // gives null.
                if (resp.IsSuccessStatusCode)
                {
                    var jsr = await resp.Content.ReadAsStringAsync();
                    var TR = JsonSerializer.Deserialize<TransmitRes>(jsr);
                    Console.WriteLine(JsonSerializer.Serialize(TR, JsonOptions));
                    return TR;
                }
                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Failed to Auth on {0} \n {1} - {2} \n {3}", ServerURL + "auth", ex, ex.Message, ex.StackTrace));
                return null;
            }
        }

        public async Task<Map> GetMap(string MapID)
        {
            // A cached map is returned without checking MStore; an ID absent from both gives null.
            if (CachedMaps.TryGetValue(MapID, out var chMap))
            {
                return chMap;
            }
            if (!MStore.Maps.TryGetValue(MapID, out var mc))
            {
                return null;
            }
            return await GetMap(mc);
        }

        /// <summary>
        /// Land and river layers are looked up by layer ID in CachedLayers, so maps sharing a layer
        /// download it once. An empty layer ID leaves that layer null. A failed layer download
        /// clears IsInit and returns null without caching the map, while failed river points only
        /// leave RvPoints null.
        /// </summary>
        public async Task<Map> GetMap(MapCreator mc)
        {
            MapLayer land;
            if(string.IsNullOrEmpty(mc.Land))
            {
                land = null;
            }
            else {
                if (!CachedLayers.TryGetValue(mc.Land, out land))
                {
                    // Layer files are named after the layer ID plus ".ly.json" and the current
                    // suffix.
                    var url = MapStoreBase + mc.Land + ".ly.json" + SubVersionSuffix;
                    try {
                        using var Http = new HttpClient();
                        var json = await Http.GetStringAsync(url);
                        land = JsonSerializer.Deserialize<MapLayer>(json, JsonOptions);
                        CachedLayers[mc.Land] = land;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(string.Format("Failed to HTTP GET MapLayer {0} for Map {1} on url {2}\n {3} - {4} \n {5}", mc.Land, mc.Name, url, ex, ex.Message, ex.StackTrace));
                        IsInit = false;
                        return null;
                    }
                }
            }
            MapLayer rivers;
            RiverPoints? rps;
            if (string.IsNullOrEmpty(mc.Rivers))
            {
                rivers = null;
                rps = null;
            }
            else { 
            if (!CachedLayers.TryGetValue(mc.Rivers, out rivers))
            {
                var url = MapStoreBase + mc.Rivers + ".ly.json"+ SubVersionSuffix;
                try
                    {
                        using var Http = new HttpClient();
                        var json = await Http.GetStringAsync(url);
                        rivers = JsonSerializer.Deserialize<MapLayer>(json, JsonOptions);
                        CachedLayers[mc.Rivers] = rivers;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(string.Format("Failed to HTTP GET MapLayer {0} for Map {1} on url {2}\n {3} - {4} \n {5}", mc.Rivers, mc.Name, url, ex, ex.Message, ex.StackTrace));
                        IsInit = false;
                        return null;
                    }
                }
                // River points come from a ".rv.json" file named after the same river layer ID.
                rps = await GetRiverPoints(mc.Rivers);

            }
            var ret = new Map(mc.ID, mc.Name, land, rivers, rps, mc.W, mc.H);
            // Reached only when every requested layer loaded, so a map that failed is retried on
            // the next call.
            CachedMaps[ret.ID] = ret;
            return ret;

        }
        public async Task<RiverPoints> GetRiverPointsFromMapID(string mapid)
        {
            if (MStore.Maps.TryGetValue(mapid, out MapCreator mc) && !string.IsNullOrEmpty(mc.Rivers))
            {
                return await GetRiverPoints(mc.Rivers);
            }
            return null;
        }
        public async Task<RiverPoints> GetRiverPoints(string lyid)
        {
            // A failed download is logged and returns null without caching, so the next call tries
            // again. Unlike layer downloads, it leaves IsInit unchanged.
            if(!CachedRPs.TryGetValue(lyid, out var rps))
            {
                var url = MapStoreBase + lyid + ".rv.json" + SubVersionSuffix;
                try
                {
                    using var Http = new HttpClient();
                    var json = await Http.GetStringAsync(url);
                    rps = JsonSerializer.Deserialize<RiverPoints>(json, JsonOptions);
                    CachedRPs[lyid] = rps;
                }
                catch (Exception)
                {
                    Console.WriteLine("Failed to HTTP GET RiverPoints " + lyid + " on url " + url + "... Skipping RiverPoint use");
                    rps = null;
                }
            }
            return rps;
        }


        public async Task<DefinedMap> GetDefinedMap(string ID)
        {
            // Needs DStore loaded by Init; an unknown ID gives null.
            if(!DStore.Definitions.TryGetValue(ID,out var dmc))
            {
                return null;
            }
            return await GetDefinedMap(dmc);
        }

        public async Task<DefinedMap> GetDefinedMap(DefinedMapCreator dmc)
        {
            if (string.IsNullOrEmpty(dmc.MapID) || string.IsNullOrEmpty(dmc.ID))
            {
                return null;
            }

            // The base map load starts before the defined map download and is awaited last, so
            // both run at the same time.
            var gmt = GetMap(dmc.MapID);

            DefinedMap DM;
            if (!CachedDMs.TryGetValue(dmc.ID, out DM))
            {
                // Reuses a download Init started, or registers a new one so a concurrent caller
                // awaits the same task. Either way the entry is removed once it finishes, and the
                // result is null when that download failed.
                if (DownloadingDMs.TryGetValue(dmc.ID, out var oldtsk))
                {
                    DM = await oldtsk;
                    DownloadingDMs.Remove(dmc.ID);
                    Console.WriteLine("Background get DefinedMap " + dmc.ID);
                }
                else
                {
                    var Tsk = DownloadDefinedMap(dmc);
                    DownloadingDMs[dmc.ID] = Tsk;
                    DM = await Tsk;
                    DownloadingDMs.Remove(dmc.ID);
                    Console.WriteLine("Get DefinedMap " + dmc.ID);
                }
            }

            await gmt; // Wait for Save operation in MapCache
            return DM;
        }


        void GetDefinedMapBackground(DefinedMapCreator dmc)
        {
            if(string.IsNullOrEmpty(dmc.MapID) || string.IsNullOrEmpty(dmc.ID)) 
            { 
                return; }
            // Overwrites any pending task for the same ID. DownloadDefinedMap fills CachedDMs
            // itself, so the map is cached even if nothing awaits the task.
            DownloadingDMs[dmc.ID] = DownloadDefinedMap(dmc); // intentionally is not awaited
        }

        async Task<DefinedMap> DownloadDefinedMap(DefinedMapCreator dmc)
        {
            // Defined map files are named after the definition ID plus ".dm.json" and the current
            // suffix. A failure clears IsInit and returns null without caching.
            var url = MapStoreBase + dmc.ID + ".dm.json"+ SubVersionSuffix;
            try
            {
                using var Http = new HttpClient();
                var json = await Http.GetStringAsync(url);
                var DM = JsonSerializer.Deserialize<DefinedMap>(json, JsonOptions);
                CachedDMs[dmc.ID] = DM;
                return DM;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Failed to HTTP GET Background Defined map {0} {1} for Map {2} on url {3}\n {4} - {5} \n {6}", dmc.ID, dmc.Name, dmc.MapID, url, ex, ex.Message, ex.StackTrace));
                IsInit = false;
                return null;
            }
        }

        /// <summary>
        /// Hashes the UTF-16 little-endian bytes with SHA-1 and writes the 20-byte digest as five
        /// big-endian 32-bit words in lowercase hex without leading zeros. The ID is therefore at
        /// most 40 characters; for example, the word 0x00ab12cd is written "ab12cd".
        /// </summary>
        public static string IDFromName(string text)
        {
            StringBuilder sb = new StringBuilder();
            byte[] utf16 = UnicodeEncoding.Unicode.GetBytes(text);

            byte[] hash = (new SHA1Managed()).ComputeHash(utf16);

            for (int i = 0; i < hash.Length; i += 4)
            {
                UInt32 number = hash[i];
                number <<= 8;
                number |= hash[i + 1];
                number <<= 8;
                number |= hash[i + 2];
                number <<= 8;
                number |= hash[i + 3];
                sb.Append(Convert.ToString(number, 16));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Returns the same SHA-1 digest in Base64, always 28 characters ending in one '='; Base64
        /// never contains '#', which DefinedMap's marker ID scheme depends on.
        /// </summary>
        public static string HashSHA1(string text)
        {
            byte[] utf16 = UnicodeEncoding.Unicode.GetBytes(text);
            byte[] hash = (new SHA1Managed()).ComputeHash(utf16);
            return Convert.ToBase64String(hash);
        }

    }
}
