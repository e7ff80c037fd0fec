/*
 * Contract for adding headers to an outgoing HttpRequestMessage.
 */
namespace LanlaZa.Communicate.MetaDataService.Client.Internal.ClientInformation;

using System.Net.Http;

internal interface IHeaderUtility
{
    void AddHeaders(HttpRequestMessage requestMessage);
}
