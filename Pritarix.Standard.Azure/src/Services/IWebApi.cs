/*
 * HTTP contract that WebApi implements: GET as string, deserialized object, bytes or stream, plus
 * POST, PUT and DELETE that send a T and deserialize the reply into R. Only one GET overload
 * accepts a cancellation token.
 */
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Threading;
using System.IO;

namespace Pritarix.Standard.Azure.Services
{
    public interface IWebApi
    {
        Task<string> GetHttpStringContent(string url);
        Task<R> GetHttpStringContent<R>(string url);
        Task<R> GetHttpStringContent<R>(string url, CancellationToken cancellationToken);
        Task<byte[]> GetHttpByteArrayContent(string url);
        Task<Stream> GetHttpStreamContent(string url);
        Task<R> PostHttpStringContent<T, R>(string url, T instance);
        Task<R> PutHttpStringContent<T, R>(string url, T instance);
        Task<R> DeleteHttpStringContent<T, R>(string url);
    }
}
