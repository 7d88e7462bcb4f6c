/*
 * Thin HTTP wrapper that sends GET, POST, PUT and DELETE calls and converts bodies with Json.NET.
 * Every call builds its own HttpClient and, when an IAuthenticationBaseService is set and returns
 * a non-null token, adds a Bearer Authorization header before sending. The GET methods throw on a
 * non-success status through EnsureSuccessStatusCode, whereas POST, PUT and DELETE return
 * default(R) instead, so callers face two failure styles. Each catch block rethrows unchanged.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Text;
using System.Net.Http.Headers;
using System.Threading;
using System.IO;

namespace Pritarix.Standard.Azure.Services
{
    public class WebApi : IWebApi
    {
        /// <summary>
        /// The service is optional; with null, requests go out without an Authorization header.
        /// </summary>
        public WebApi(IAuthenticationBaseService authenticationService = null)
        {
            AuthenticationService = authenticationService;
        }

        private IAuthenticationBaseService _authenticationService = null;
        /// <summary>
        /// Each request reads this at send time, so replacing it affects the next call.
        /// </summary>
        public IAuthenticationBaseService AuthenticationService { get => _authenticationService; set => _authenticationService = value; }

        /// <summary>
        /// Plain pass-through to the non-generic GET.
        /// </summary>
        public async Task<string> CallStringApi(string url)
        {
            return await GetHttpStringContent(url);
        }

        public async Task<string> GetHttpStringContent(string url)
        {
            try
            {
                using (var httpClient = new HttpClient())
                using (var request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    if (AuthenticationService != null)
                    {
                        // A token is fetched on every request, not cached here, so each call uses
                        // whatever the service returns at that moment.
                        var authToken = await AuthenticationService.GetAccessToken();
                        if (authToken != null)
                            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
                    }
                    using (var response = await httpClient.SendAsync(request))
                    {
                        // Throws HttpRequestException for any non-2xx status, which the catch
                        // below passes on to the caller.
                        response.EnsureSuccessStatusCode();
                        return await response.Content.ReadAsStringAsync();
                    }
                }
            }
            catch (Exception exc)
            {
                // throw; without a variable keeps the original stack trace.
                throw;
            }
        }


        /// <summary>
        /// The token reaches only GetAsync, so cancelling does not stop fetching the access token
        /// or reading the body.
        /// </summary>
        public async Task<R> GetHttpStringContent<R>(string url, CancellationToken cancellationToken)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    if (AuthenticationService != null)
                    {
                        var authToken = await AuthenticationService.GetAccessToken();
                        if (authToken != null)
                            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
                    }
                    using (var httpResult = await httpClient.GetAsync(url, cancellationToken))
                    {
                        httpResult.EnsureSuccessStatusCode();
                        string responseString = await httpResult.Content.ReadAsStringAsync();
                        // Json.NET maps the body to R; e.g. body 42 with R = long gives 42, and a
                        // JSON array with R = ICollection<X> gives a list.
                        return JsonConvert.DeserializeObject<R>(responseString);
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }


        public async Task<R> GetHttpStringContent<R>(string url)
        {
            // Uncancellable form of the overload above.
            return await GetHttpStringContent<R>(url, CancellationToken.None);
        }

        public async Task<byte[]> GetHttpByteArrayContent(string url)
        {
            try
            {
                var httpClient = new HttpClient();
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                if (AuthenticationService != null)
                {
                    var authToken = await AuthenticationService.GetAccessToken();
                    if (authToken != null)
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
                }
                var response = await httpClient.SendAsync(request);
                response.EnsureSuccessStatusCode();
                // Reads the whole body into memory; a failed status has already thrown above.
                return await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public async Task<Stream> GetHttpStreamContent(string url)
        {
            try
            {
                var httpClient = new HttpClient();
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                if (AuthenticationService != null)
                {
                    var authToken = await AuthenticationService.GetAccessToken();
                    if (authToken != null)
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
                }
                var response = await httpClient.SendAsync(request);
                response.EnsureSuccessStatusCode();
                // The response is not disposed here, so the returned stream, which reads from its
                // content, stays usable after this method returns.
                return await response.Content.ReadAsStreamAsync();
            }
            catch (Exception exc)
            {
                throw;
            }
        }


        public async Task<R> PostHttpStringContent<T, R>(string url, T instance)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {

                    if (AuthenticationService != null)
                    {
                        var authToken = await AuthenticationService.GetAccessToken();
                        if (authToken != null)
                            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
                    }
                    HttpResponseMessage httpresult = null;
                    // A null instance sends an empty plain-text body instead of the JSON text
                    // null; WebApiTable.CreateAsync takes this path for a null instance.
                    if (instance == null)
                    {
                        var httpContent = new StringContent("");
                        httpresult = await httpClient.PostAsync(url, httpContent);
                    }
                    else
                    {
                        var convertedContent = JsonConvert.SerializeObject(instance);
                        var httpContent = new StringContent(convertedContent, Encoding.UTF8, "application/json");
                        httpresult = await httpClient.PostAsync(url, httpContent);
                    }
                    // Disposes the response whichever branch produced it.
                    using (httpresult)
                    {
                        // Unlike the GET methods, a failed status does not throw: the body is
                        // ignored and default(R) is returned, e.g. null for a class or 0 for int.
                        if (httpresult.IsSuccessStatusCode)
                        {
                            string responseString = await httpresult.Content.ReadAsStringAsync();
                            return JsonConvert.DeserializeObject<R>(responseString);
                        }
                        else
                            return default(R);
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }


        public async Task<R> PutHttpStringContent<T, R>(string url, T instance)
        {
            try
            {
                var httpClient = new HttpClient();
                if (AuthenticationService != null)
                {
                    var authToken = await AuthenticationService.GetAccessToken();
                    if (authToken != null)
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
                }
                // PUT has no empty-body branch, so a null instance is sent as the JSON text null.
                var convertedContent = JsonConvert.SerializeObject(instance);
                var httpContent = new StringContent(convertedContent, Encoding.UTF8, "application/json");
                var httpresult = await httpClient.PutAsync(url, httpContent);
                // Same failure rule as POST: default(R) rather than an exception.
                if (httpresult.IsSuccessStatusCode)
                {
                    string responseString = await httpresult.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<R>(responseString);
                }
                else
                    return default(R);
            }
            catch (Exception exc)
            {
                throw;
            }
        }


        /// <summary>
        /// T appears only in the signature; the request has no body and R alone shapes the result.
        /// </summary>
        public async Task<R> DeleteHttpStringContent<T, R>(string url)
        {
            try
            {
                var httpClient = new HttpClient();
                if (AuthenticationService != null)
                {
                    var authToken = await AuthenticationService.GetAccessToken();
                    if (authToken != null)
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
                }
                var httpresult = await httpClient.DeleteAsync(url);
                if (httpresult.IsSuccessStatusCode)
                {
                    string responseString = await httpresult.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<R>(responseString);
                }
                else
                    return default(R);
            }
            catch (Exception exc)
            {
                throw;
            }
        }

    }
}
