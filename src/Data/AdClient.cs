/*
 * Asks a local HTTP service to show an ad of the given type and maps its plain-text reply to an
 * AdStatus. The enum goes into the query by member name, so Reward is sent as "Reward", not 1.
 */
using System;
using System.Net.Http;
using System.Text.Encodings;
using System.Threading.Tasks;

namespace Tormeria.Maps.Data
{
    public static class AdClient
    {
        public static async Task<AdStatus> ShowAd(AdType type)
        {
            using HttpClient http = new HttpClient();
            try
            {
                using HttpResponseMessage resp = await http.GetAsync(
                    $"http://localhost:35647/ShowAD?type={type}");
                // A non-success status skips the switch and, like any exception, falls through to
                // AdServerNotFound.
                if (resp != null && resp.IsSuccessStatusCode)
                {
                    string? code = await resp.Content.ReadAsStringAsync();
                    // Replies "-1" to "3" map to the AdStatus member with that number; any other
                    // body, including an empty one, gives UnknownError.
                    return code switch
                    {
                        "-1" => AdStatus.AdTypeNotFound,
                        "0" => AdStatus.AdNotLoaded,
                        "1" => AdStatus.AdOpened,
                        "2" => AdStatus.AdWatched,
                        "3" => AdStatus.AdPlayed,
                        _ => AdStatus.UnknownError, //unknown status (Is the server or the client outdated)
                    };
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error on AdClient {0} {1} \n {2}", ex, ex.Message, ex.StackTrace));
            }
            return AdStatus.AdServerNotFound; // connection for server not available
        }

    }
}
