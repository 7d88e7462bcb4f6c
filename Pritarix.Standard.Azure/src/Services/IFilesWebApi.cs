/*
 * Internal upload contract taking one file path or an array of paths, with optional name/value
 * parameter collections beside them.
 */
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Pritarix.Standard.Azure.Services
{
    internal interface IFilesWebApi
    {
        Task<bool> UploadFileAsync(string url, string[] filesFullPath,ICollection<NameValueHeaderValue>[] parametersArrays=null);
        Task<bool> UploadFileAsync(string url, string fileFullPath, ICollection<NameValueHeaderValue> parameters = null);
    }
}
