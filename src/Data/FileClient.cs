using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Tormeria.Maps.Data
{
    /// <summary>
    /// This class is a client part to a backend class
    /// (http call === http://localhost:35647/File?action=set&file=render.file)
    /// (action = set -> WriteFile | get -> ReadFile)
    /// </summary>
    public class FileClient
    {
        /// <summary>
        /// Target class
        /// Reads a file using the server.
        /// Client send a call with the filename, to the interested file to be read by the Read File function.
        /// 
        /// This class returns a string content from the requested file.
        /// 
        /// If the requested file is not found, null is returned.
        /// If the program is capable of reading the requested file, the content given back as a string
        /// 
        /// </summary>
        /// 
        public static async Task<string?> ReadFile(string? filename)
        {
            {
                //http object
                using HttpClient http = new HttpClient();
                // Failures never throw out of ReadFile: the caller gets null for a missing file, a
                // load error, a bad status or an exception alike.
                try
                {

                    //http call
                    //http://localhost:35647/File?action=get&file={?filename} -> ?filename=render.file
                    //action=get -> to perform the ReadFile() function
                    using HttpResponseMessage resp = await http.GetAsync("http://localhost:35647/File?action=get&file=" + filename);

                    if (resp != null && resp.IsSuccessStatusCode)
                    {
                        string? code = await resp.Content.ReadAsStringAsync();
                        // The service's "$NF" and "$NULL" markers both become null, so a file
                        // whose whole content is one of those strings reads as null.
                        return code switch
                        {
                            "$NF" => null,      //Means not found 
                            "$NULL" => null,    //Error when load, therefore return as null
                            _ => code,          //Normal code out with the content of the file 
                        };
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(string.Format("Error on FileClient => ReadFile {0} {1} \n {2}", ex, ex.Message, ex.StackTrace));
                }
            }
            return null;
        }

        /// <summary>
        /// Target class
        /// Parameters
        /// filename -> The name of the file.
        /// content  ->  Content of the to be wrriten file.
        /// 
        /// This class returns a boolean result, that corresponds to a success or a non success.
        /// 
        /// </summary>
        public static async Task<bool> WriteFile(string? filename,string? content)
        {
            //http object
            using HttpClient http = new HttpClient();
            // Only "$OK" means the write worked. Every other reply or failure gives false.
            try
            {
                //http://localhost:35647/File?action=set&file={?filename}
                //Http method = 'POST'
                // action=set , to perform the WriteFile() function
                using HttpResponseMessage resp = await http.PostAsync("http://localhost:35647/File?action=set&file=" + filename ,new StringContent(content));
                if (resp != null && resp.IsSuccessStatusCode)
                {
                    //Return back with $OK for a good request, else $ER
                    string? code = await resp.Content.ReadAsStringAsync();
                    return code switch
                    {
                        "$OK" => true,  //Successfully written to the file
                        "$ER" => false, //Error when writing to the file
                        _     => false, //Something else happens when writing to the file, error 
                    };
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error on FileClient => WriteFile {0} {1} \n {2}", ex, ex.Message, ex.StackTrace));
            }
            return false;
        }

    }
}
