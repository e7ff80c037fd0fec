/*
 * Builds an HttpRequestException for a failed response, with the status code and reason phrase in
 * its message.
 */
using System;
using System.Net.Http;

namespace LanlaZa.Communicate.MetaDataService.Client.Internal
{
    internal static class Extensions
    {
        /// <summary>
        /// Returns the exception without throwing it, so the caller decides when to throw.
        /// </summary>
        internal static Exception ToHttpRequestException(this HttpResponseMessage httpResponseMessage)
        {
            return new HttpRequestException(
                $"Response status code does not indicate success: {httpResponseMessage.StatusCode} ({httpResponseMessage.ReasonPhrase}).");
        }
    }
}
