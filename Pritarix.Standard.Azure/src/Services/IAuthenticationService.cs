using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Threading.Tasks;

namespace Pritarix.Standard.Azure.Services
{
    public interface IAuthenticationService
    {
        Task SignInAsync(string clientId, Uri authenticationUrl, Uri callbackUrl, Action<string> accessTokenCallback, Action<string> errorCallback);
        void ClearCookies();

        /// <summary>
        /// Refreshes user 
        /// </summary>
        /// <param name="client"></param>
        /// <returns>true if refresh is ok</returns>
        Task<bool> RefreshUser(IMobileServiceClient client);
    }
}
