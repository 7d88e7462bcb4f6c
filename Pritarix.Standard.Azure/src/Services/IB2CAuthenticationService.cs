/*
 * Contract for a sign-in service built on Microsoft.Identity.Client that adds sign-in state
 * checks, sign-in, sign-out, profile editing, account lookup by policy and token inspection to the
 * base access-token call.
 */
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pritarix.Standard.Azure.Services
{
    public interface IB2CAuthenticationService : IAuthenticationBaseService
    {
        Task<Boolean> CheckSignedInAsync();

        //LOGIN PROCESS
        Task SignInAsync();
        //LOGOUT PROCESS
        Task SignOutAsync();


        //EDITPROFILE PROCESS
        Task EditProfileAsync();


        Task<AuthenticationResult> GetAuthenticationResultAsync();
        IAccount GetUserByPolicy(IEnumerable<IAccount> accounts, string policy);
     
        string GetTokenInfoAsString(AuthenticationResult authResult);
        Task<string> GetTokenInfoAsStringAsync();

        void UpdateSignInState(bool signedIn);


    }
}
