/*
 * Declares a disposable metadata client that downloads a case attachment with optional progress
 * reports, and that creates either the metadata service client or the cases client for a region.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Client;

namespace LanlaZa.Mobile.HttpHandling
{
    public interface IMetadataClient : IDisposable
    {
        Task<string> GetFile(string regionId, string caseId, string attachmentId, Action<float> progress = null,
            CancellationToken cancellationToken = default(CancellationToken));
        Task<Communicate.MetaDataService.Client.IMetadataClient> CreateMetadataClient();
        Task<IRegionalCasesClient> GetRegionalClient(string regionIdString = null);
    }
}
