/*
 * Passes a URL to the local HTTP service to be opened and returns true only for a "$OK" reply.
 * "$NF", any other text, a non-success status and any exception all give false.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Tormeria.Maps.Data
{
    public class OpenLinkClient
    {
        public static async Task<bool> OpenLink(string url)
        {
            //Http object
            using HttpClient http = new HttpClient();
            // Example: a url of "a b&c" is sent as link=a%20b%26c, because EscapeDataString
            // encodes both the space and the ampersand.
            try
            {
                // The url is escaped, so any & or # inside it stays part of the link.
                using HttpResponseMessage resp = await http.GetAsync("http://localhost:35647/OpenURL?link="+Uri.EscapeDataString(url));
                if (resp != null && resp.IsSuccessStatusCode)
                {
                    string? code = await resp.Content.ReadAsStringAsync();

                    return code switch
                    {
                        "$NF" => false,
                        "$OK" => true,
                        _ => false,
                    };
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error on OpenLinkClient {0} {1} \n {2}", ex, ex.Message, ex.StackTrace));
            }
            // A new HttpClient is built per call and disposed when the method returns, on this
            // path as on the success path.
            return false;
        }
    }
}
