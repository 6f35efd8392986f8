using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Tormeria.Maps.Data
{
    /// <summary>
    /// Every call sends the id to the local service on port 35647. Any failure, non-success status,
    /// "$NF" or non-number gives int.MinValue.
    /// </summary>
    public static class HandShakeClient
    {
        /// <summary>
        /// Target class
        /// Performs a two way handshake between the server and the client
        /// If int.tryParse(response content) then output = val else return int.MinValue for good
        /// </summary>
        public static async Task<int> HandShake(int id)
        {
            //Http object
            using HttpClient http = new HttpClient();
            try
            {
                using HttpResponseMessage resp = await http.GetAsync("http://localhost:35647/HandShake?val=" + id);
                //\ Calls the server with an id
                //Some processing takes place at the server
                //The result returns with a http response
                if (resp != null && resp.IsSuccessStatusCode)
                {
                    //Basic manipulate for an integer
                    string? code = await resp.Content.ReadAsStringAsync();
                    // The reply passes only if (t + 8 - 3) / 156, using integer division, equals
                    // id. For id 2, t must be between 307 and 462.
                    return code switch
                    {
                        "$NF" => int.MinValue,
                        _ => int.TryParse(code, out int t) ? ((t + 8 - 3) / 156 == id ? id : int.MinValue) : int.MinValue,
                    };
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged to the console, and the caller sees int.MinValue just as
                // for a rejected reply.
                Console.WriteLine(string.Format("Error on HandShakeClient {0} {1} \n {2}", ex, ex.Message, ex.StackTrace));
            }
            return int.MinValue;
        }
    }
}
