using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Misadex.YokoEDI
{
    public class ApiClient
    {
        /// <summary>
        /// Posts the XML synchronously and returns the response body; a non-success status throws
        /// HttpRequestException to the caller.
        /// </summary>
        public static string SendOrder(string xmlContent, string requestUri, string username, string password, Encoding encoding)
        {
            using (var content = new StringContent(xmlContent, encoding, "text/xml"))
            using (HttpClient client = new HttpClient())
            {
                // Configure HTTP basic authentication parameters
                string credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(username + ":" + password));

                // Add authentication header
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
                try
                {
                    // Blocking on Result turns a failure into AggregateException, which this catch
                    // does not handle, so it reaches the caller.
                    using (HttpResponseMessage response = client.PostAsync(requestUri, content).Result)
                    {
                        // Throws HttpRequestException on a non-success status, which is printed and
                        // rethrown below.
                        response.EnsureSuccessStatusCode();
                        string responseContent = response.Content.ReadAsStringAsync().Result;
                        Console.WriteLine("XML sent successfully!");
                        Console.WriteLine("Response from server: " + responseContent);

                        return responseContent;
                    }
                }
                catch (HttpRequestException e)
                {
                    Console.WriteLine("\nException Caught!");
                    Console.WriteLine("Message :{0} ", e.Message);
                    throw;
                }
            }
        }
    }
}
