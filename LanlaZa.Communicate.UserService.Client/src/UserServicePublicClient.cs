using System;

namespace LanlaZa.Communicate.UserService.Client
{
    /// <summary>
    /// Client of the user service: given either the token server's address with the client's name
    /// and secret plus the API's base address, or the two server clients ready made.
    /// </summary>
    [Obsolete("Extend LanlaZa.Mobile.HttpHandling if new functionality required.")]
    public class UserServicePublicClient
    {
        public UserServicePublicClient(Uri endpoint, string clientName, string clientSecret, Uri baseUri)
        {
            Endpoint = endpoint;
            ClientName = clientName;
            ClientSecret = clientSecret;
            BaseUri = baseUri;
        }

        public UserServicePublicClient(ITokenServerClient tokenClient, IApiServerClient apiClient)
        {
            TokenClient = tokenClient;
            ApiClient = apiClient;
        }

        public Uri Endpoint { get; }
        public string ClientName { get; }
        public string ClientSecret { get; }
        public Uri BaseUri { get; }
        public ITokenServerClient TokenClient { get; }
        public IApiServerClient ApiClient { get; }
    }
}
