/*
 * Lets ApiRequestHelper add request headers without depending on HeaderUtility directly.
 */
using System.Net.Http;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.ClientInformation
{
    internal interface IHeaderUtility
    {
        void AddHeaders(HttpRequestMessage requestMessage);
    }
}
