/*
 * An HTTP pipeline handler for the Mobile Apps client that retries a request once after a 401.
 * Every request goes out as a copy. On an unauthorized reply it takes a shared semaphore. If
 * another request changed the user's token meanwhile, it just resends with that token. Otherwise
 * it refreshes through the injected IAuthenticationService, falls back to a full login on the
 * default AzureService, and resends with the new X-ZUMO-AUTH header.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;

namespace Pritarix.Standard.Azure.Services
{
    class MessagesHandlerWithAuthentication : DelegatingHandler
    {
        /// <summary>
        /// A single-slot semaphore, static so that all handler instances share it: only one refresh
        /// or login runs at a time.
        /// </summary>
        private static readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);
        /// <summary>
        /// While a refresh is in progress, any other 401 is returned to its caller unchanged
        /// instead of waiting for the semaphore.
        /// </summary>
        private static bool isReauthenticating = false;
        private IAuthenticationService _authenticationService;
        public IAuthenticationService AuthenticationService
        {
            get => _authenticationService;
            set => _authenticationService = value;
        }
        public MessagesHandlerWithAuthentication(IAuthenticationService authenticationService)
        {
            AuthenticationService = authenticationService;
        }
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;
            try
            {
                // The original is cloned so that it stays unsent and can be cloned again for a
                // resend; HttpClient refuses to send the same message instance twice.
                HttpRequestMessage clonedRequest = await CloneRequest(request);
                response = await base.SendAsync(clonedRequest, cancellationToken);
            }
            catch (Exception)
            { throw; }
            
            if (response?.StatusCode == HttpStatusCode.Unauthorized) // Need refreshing of auth_token.
            {
                if (isReauthenticating)
                    return response;

                var azureService = AzureService.DefaultService;
                var mobileClient = azureService?.MobileClient;

                // The token is captured before waiting, so that a different token after the
                // semaphore is acquired shows another request has already refreshed it.
                var currentToken = mobileClient?.CurrentUser?.MobileServiceAuthenticationToken;
                await semaphore.WaitAsync();
                if (currentToken != mobileClient?.CurrentUser?.MobileServiceAuthenticationToken)
                {
                    semaphore.Release();
                    response.Dispose();
                    return await ResendRequest(mobileClient, request, cancellationToken);
                }

                isReauthenticating = true;
                bool result = false;
                try
                {
                    // After a refresh, the user id and token are copied onto AzureService so that
                    // it matches the client's current user.
                    result = await RefreshToken(mobileClient);
                    azureService.AzureUserId = mobileClient?.CurrentUser?.UserId;
                    azureService.AuthenticationToken = mobileClient?.CurrentUser?.MobileServiceAuthenticationToken;

                    // A false refresh result falls back to a full interactive login.
                    if (!result)
                        result = await azureService?.LoginAsync();
                }
                catch (Exception)
                { }
                finally
                {
                    isReauthenticating = false;
                    semaphore.Release();
                }

                // Requests to /.auth/me are never retried, even after a successful refresh; their
                // 401 response goes back to the caller.
                if (result && !request.RequestUri.OriginalString.Contains("/.auth/me"))
                {
                    // The provided authenticated authenticationService will now have
                    // refreshed auth item, so we can send the message again.
                    response.Dispose();
                    return await ResendRequest(mobileClient, request, cancellationToken);
                }

                azureService = null;
                mobileClient = null;
                currentToken = null;
            }

            return response;
        }

        /// <summary>
        /// Builds a fresh clone of the original and swaps X-ZUMO-AUTH for the current user's token;
        /// this needs client.CurrentUser to be non-null.
        /// </summary>
        private async Task<HttpResponseMessage> ResendRequest(IMobileServiceClient client, HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var clonedRequest = await CloneRequest(request);
            clonedRequest.Headers.Remove("X-ZUMO-AUTH");
            clonedRequest.Headers.Add("X-ZUMO-AUTH", client.CurrentUser.MobileServiceAuthenticationToken);
            return await base.SendAsync(clonedRequest, cancellationToken);
        }

        private async Task<bool> RefreshToken(IMobileServiceClient client)
        {
            if (AuthenticationService == null)
                throw new InvalidOperationException("AuthenticationService may not have an instance of IAuthenticationService");

            try
            {
                // An exception from RefreshUser counts as a failed refresh and yields false.
                return await AuthenticationService?.RefreshUser(client);
            }
            catch (Exception)
            { }

            return false;
        }

        private async Task<HttpRequestMessage> CloneRequest(HttpRequestMessage request)
        {
            HttpRequestMessage result = new HttpRequestMessage(request.Method, request.RequestUri);

            foreach (KeyValuePair<string, IEnumerable<string>> header in request.Headers)
            {
                result.Headers.Add(header.Key, header.Value);
            }
            // We only support JSON messages since all Zumo requests are JSON.
            // Also test requests are always made with JSON, since this is
            // the typical usage scenario.
            if (request.Content != null && request.Content.Headers.ContentType != null)
            {
                var body = await request.Content.ReadAsStringAsync();
                var mediaType = request.Content.Headers.ContentType.MediaType;
                // The body is rebuilt as a UTF-8 string with the original media type, so any other
                // charset on the original becomes UTF-8.
                result.Content = new StringContent(body, Encoding.UTF8, mediaType);

                foreach (KeyValuePair<string, IEnumerable<string>> header in request.Content.Headers)
                {
                    // StringContent has already set Content-Type, and adding it a second time
                    // would throw.
                    if (!header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        result.Content.Headers.Add(header.Key, header.Value);
                    }
                }
            }
            return result;
        }
    }
}
