/*
 * A base class for services that call JSON HTTP endpoints. SendRequestAsync serializes the
 * optional payload into a UTF-8 JSON body and copies the given headers onto the request. It sends
 * the request with an HttpClient created for this one call. It deserializes the response text into
 * T only when the status code is in the success range.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Pritarix.Standard.Azure.Services
{
    public abstract class BaseHttpService
    {
        protected async Task<T> SendRequestAsync<T>(System.Uri url, HttpMethod httpMethod = null, IDictionary<string, string> httpRequestHeaders = null, object data = null)
        {
            var result = default(T);
            // A null method means GET.
            var method = httpMethod ?? HttpMethod.Get;

            var requestBody = data == null ? null : JsonConvert.SerializeObject(data);

            using (var httpRequestMessage = new HttpRequestMessage(method, url))
            {
                if (requestBody != null)
                {
                    httpRequestMessage.Content = new StringContent(requestBody, Encoding.UTF8, "application/json");
                }

                if (httpRequestHeaders != null)
                {
                    // Add header
                    foreach (var httpRequestHeader in httpRequestHeaders)
                    {
                        // Request headers collection rejects content headers such as Content-Type,
                        // so only request-level headers can be passed here.
                        httpRequestMessage.Headers.Add(httpRequestHeader.Key, httpRequestHeader.Value);
                    }
                }

                // Api call.
                using (var httpClientHandler = new HttpClientHandler())
                {
                    using (var httpClient = new HttpClient(httpClientHandler))
                    {
                        using (var response =
                            await httpClient.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var content = response.Content == null ? null : await response.Content.ReadAsStringAsync();

                            // A failed status does not throw; the caller just receives default(T),
                            // for example null for a class or 0 for an int.
                            if (response.IsSuccessStatusCode)
                            {
                                result = JsonConvert.DeserializeObject<T>(content);
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
