/*
 * Adds nothing to UserServicePublicClient: both constructors pass their arguments unchanged to the
 * base class, so all behaviour is inherited.
 */
using System;

namespace LanlaZa.Communicate.UserService.Client
{
    /// <summary>
    /// Without the error flag set, code using this class still compiles, only with a warning.
    /// </summary>
    [Obsolete("Extend LanlaZa.Mobile.HttpHandling if new functionality required.")]
    public class UserServicePrivateClient : UserServicePublicClient
    {
        public UserServicePrivateClient(Uri endpoint, string clientName, string clientSecret, Uri baseUri)
            : base(endpoint, clientName, clientSecret, baseUri)
        {
        }

        public UserServicePrivateClient(ITokenServerClient tokenClient, IApiServerClient apiClient)
            : base(tokenClient, apiClient)
        {
        }
    }
}
