/*
 * Uploads local files to a URL as one multipart/form-data POST. Each overload reads every file
 * fully into memory and marks it as an attachment with its file name, optionally adding extra
 * Content-Disposition parameters. It posts with a new HttpClient that carries a Bearer token when
 * an authentication service is set and returns a non-null token. The result is true only for
 * status 200, and exceptions from reading files, getting the token or posting reach the caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Pritarix.Standard.Azure.Services
{
    public class FilesWebApi : IFilesWebApi
    {
        private IAuthenticationBaseService _authenticationService;

        /// <summary>
        /// The authentication service is optional; without one, uploads are sent with no
        /// Authorization header.
        /// </summary>
        public FilesWebApi(IAuthenticationBaseService authenticationService = null)
        {
            AuthenticationService = authenticationService;
        }

        public IAuthenticationBaseService AuthenticationService
        {
            get => _authenticationService;
            set => _authenticationService = value;
        }

        public async Task<bool> UploadFileAsync(string url, string[] filesFullPath, System.Collections.Generic.ICollection<System.Net.Http.Headers.NameValueHeaderValue>[] parametersArrays = null)
        {
            bool success = false;

            try
            {
                HttpClient httpClient = new HttpClient();
                if (AuthenticationService != null)
                {
                    var token = await AuthenticationService.GetAccessToken();
                    if (token != null)
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(@"Bearer", token);
                }
                
                using (httpClient)
                using (MultipartFormDataContent content = new MultipartFormDataContent())
                {
                    // count advances in step with filesFullPath, so parameter set i is applied to
                    // file i.
                    int count = 0;
                    // A null array throws here; an empty array posts a multipart body with no
                    // parts.
                    foreach (var fileFullPath in filesFullPath)
                    {
                        var media = new ByteArrayContent(System.IO.File.ReadAllBytes(fileFullPath));

                        media.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                        {
                            FileName = Path.GetFileName(fileFullPath)
                        };

                        // Parameter sets are used only when there is exactly one per file; for
                        // example, 3 files with 2 sets means no file gets extra parameters, and no
                        // error is raised.
                        if (parametersArrays != null && parametersArrays.Count() == filesFullPath.Count())
                        {
                            foreach (var parameter in parametersArrays[count])
                            {
                                media.Headers.ContentDisposition.Parameters.Add(parameter);
                            }
                        }
                        // Every file becomes a part of the same body, so all of them go up in a
                        // single request.
                        content.Add(media);
                        count++;
                    }

                    // Post the content to the API url.
                    var result = await httpClient.PostAsync(url, content);

                    // Only 200 counts as success; other 2xx codes such as 201 or 204 yield false.
                    success = result.StatusCode == HttpStatusCode.OK;                        
                    result.Dispose();
                }
            }
            catch (System.Exception)
            {
                // The exception is rethrown unchanged, so failures surface as exceptions rather
                // than as a false result.
                throw;
            }

            return success;
        }

        /// <summary>
        /// A single-file version of the same flow. Here the parameters apply directly to the one
        /// file, with no count check.
        /// </summary>
        public async Task<bool> UploadFileAsync(string url, string fileFullPath, System.Collections.Generic.ICollection<System.Net.Http.Headers.NameValueHeaderValue> parameters = null)
        {
            bool success = false;

            try
            {
                HttpClient httpClient = new HttpClient();
                if (AuthenticationService != null)
                {
                    var token = await AuthenticationService.GetAccessToken();
                    if (token != null)
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(@"Bearer", token);
                }

                using (httpClient)
                using (MultipartFormDataContent content = new MultipartFormDataContent())
                {
                    var media = new ByteArrayContent(System.IO.File.ReadAllBytes(fileFullPath));

                    media.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                    {
                        FileName = Path.GetFileName(fileFullPath)
                    };

                    if (parameters != null)
                    {
                        foreach(var parameter in parameters)
                        {
                            media.Headers.ContentDisposition.Parameters.Add(parameter);
                        }
                    }

                    content.Add(media);

                    // Post the content to the API url.
                    var result = await httpClient.PostAsync(url, content);

                    success = result.StatusCode == HttpStatusCode.OK;
                    result.Dispose();
                }
            }
            catch (System.Exception)
            {
                throw;
            }

            return success;
        }
    }
}
