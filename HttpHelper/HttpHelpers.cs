using System;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace HttpHelper
{
    /// <summary>
    /// Blocking HTTP helpers for the view models' worker threads. Each returns the response body,
    /// or null on any failure (no answer, timeout, a status other than 2xx); callers then tell the
    /// user to check the network.
    /// </summary>
    public class HttpHelpers
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// GET url; null when no complete answer arrives within timeoutMs milliseconds.
        /// </summary>
        public static string GetHttpResponse(string url, int timeoutMs)
        {
            try
            {
                using (CancellationTokenSource cts = new CancellationTokenSource(timeoutMs))
                using (HttpResponseMessage res = client.GetAsync(url, cts.Token).Result)
                {
                    return res.IsSuccessStatusCode ? res.Content.ReadAsStringAsync(cts.Token).Result : null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// POST jsonBody to url as application/json.
        /// </summary>
        public static string Postdata(string jsonBody, string url)
        {
            try
            {
                using (StringContent content = new StringContent(jsonBody, Encoding.UTF8, "application/json"))
                using (HttpResponseMessage res = client.PostAsync(url, content).Result)
                {
                    return res.IsSuccessStatusCode ? res.Content.ReadAsStringAsync().Result : null;
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
