/*
 * Asks the local HTTP service to clear its cache and reports success only when the reply body is
 * exactly "1".
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Tormeria.Maps.Data
{
    public class CacheClient
    {
        public static async Task<bool> ClearCache(bool RelaodAfterClear = false)
        {
            using HttpClient http = new HttpClient();
            try
            {
                using HttpResponseMessage resp = await http.GetAsync(
                    $"http://localhost:35647/Cache?action="+(RelaodAfterClear?"clear-reload":"clear"));
                if (resp != null && resp.IsSuccessStatusCode)
                {
                    string? code = await resp.Content.ReadAsStringAsync();
                    return code switch
                    {
                        "1" => true,
                        _ => false,
                    };
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error on CacheClient {0} {1} \n {2}", ex, ex.Message, ex.StackTrace));
            }
            // Reached on a non-success status or any exception, so callers cannot tell a refused
            // clear from an unreachable service.
            return false;
        }
    }
}
