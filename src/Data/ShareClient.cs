/*
 * Posts the text to share as the body of a request to the local Share endpoint and returns true
 * only for a "$OK" reply.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Tormeria.Maps.Data
{
    public class ShareClient
    {
        public static async Task<bool> Share(string? content)
        {
            //Http object
            using HttpClient http = new HttpClient();
            try
            {
                using HttpResponseMessage resp = await http.PostAsync("http://localhost:35647/Share",new StringContent(content));
                if (resp != null && resp.IsSuccessStatusCode)
                {
                    string? code = await resp.Content.ReadAsStringAsync();

                    // "$ER", any other body and a non-success status all end as false.
                    return code switch
                    {
                        "$OK" => true,
                        "$ER" => false,
                        _ => false,
                    };
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error on ShareClient => Share {0} {1} \n {2}", ex, ex.Message, ex.StackTrace));
            }
            return false;
        }
    }
}
