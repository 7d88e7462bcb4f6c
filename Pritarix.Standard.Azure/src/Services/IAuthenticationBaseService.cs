/*
 * Supplies the access token that WebApi sends as a Bearer header when non-null.
 */
using System.Threading.Tasks;

namespace Pritarix.Standard.Azure.Services
{
    public interface IAuthenticationBaseService
    {
        Task<string> GetAccessToken();
    }
}
