/*
 * Gives the case clients access to the metadata service over one HttpClient per instance, building
 * the metadata client on first request and reusing it afterwards. A region id is resolved through
 * that metadata client to the region's case client. GetFile fetches a user token and streams an
 * attachment through that case client into a temporary file. Dispose closes the shared HttpClient.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Client;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient;

namespace LanlaZa.Mobile.HttpHandling
{
    /// <summary>
    /// Base of the case clients. It builds the metadata service client once, on first use, over its
    /// own HttpClient, resolves a region id to that region's case client, and downloads files.
    /// </summary>
    public abstract class MetadataClient : IMetadataClient
    {
        private readonly Func<Task<string>> _getUserToken;
        private readonly HttpClient _httpClient;
        private Communicate.MetaDataService.Client.IMetadataClient _metadataClient;

        protected MetadataSettings Settings { get; }

        protected MetadataClient(MetadataSettings settings, Func<Task<string>> getUserToken, int clientTimeOut)
        {
            Settings = settings;
            _getUserToken = getUserToken;
            // clientTimeOut is in seconds; every later metadata and case call of this instance
            // goes through this one HttpClient.
            _httpClient = HttpClientFactory.CreateDefaultHttpClient(clientTimeOut);
        }

        protected Task<string> GetUserToken()
        {
            return _getUserToken();
        }

        public Task<Communicate.MetaDataService.Client.IMetadataClient> CreateMetadataClient()
        {
            // The client is built only while the cached field is null; later calls return the same
            // instance in an already completed task.
            if (_metadataClient == null)
            {
                var caseOriginCreator = new CaseOriginServiceFactory(_httpClient, Settings.ClientSoftwareInformation, Settings.CaseOriginApiEndPoint)
                    .CreateCaseOriginCreator();
                _metadataClient = MetadataClientFactory.Create(_httpClient, Settings.ClientSoftwareInformation, Settings.MetadataDiscoveryApiEndPoint, caseOriginCreator);
            }

            return Task.FromResult(_metadataClient);
        }

        public async Task<IRegionalCasesClient> GetRegionalClient(string regionIdString = null)
        {
            var client = await CreateMetadataClient();
            // The region id is parsed as an int, so a non-numeric id throws FormatException before
            // any request is sent.
            return client.GetRegionalClient(int.Parse(regionIdString)).Cases;
        }

        /// <summary>
        /// Saves the attachment to a new temporary file and returns its path; the caller takes the
        /// file over. Progress runs from 0 to 1.
        /// </summary>
        public async Task<string> GetFile(string regionId, string caseId, string attachmentId, Action<float> progress = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var token = await GetUserToken();
            var client = await GetRegionalClient(regionId);
            // GetTempFileName creates the empty file right away, so it exists even if the download
            // fails, which is why the catch deletes it.
            var tempFile = Path.GetTempFileName();
            try
            {
                using (var source = await client.GetAttachmentAsync(token, new Guid(caseId), new Guid(attachmentId), cancellationToken))
                using (var target = File.Create(tempFile))
                {
                    // A stream that can't seek gives no length, so 0 here turns off partial
                    // progress and only the final 1 is reported.
                    var length = source.CanSeek ? source.Length : 0;
                    var buffer = new byte[81920];
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, read, cancellationToken);
                        if (length > 0)
                        {
                            // This is the fraction written so far: with a 200000-byte attachment,
                            // after one 81920-byte chunk it reports 0.4096.
                            progress?.Invoke((float)target.Length / length);
                        }
                    }
                }
            }
            catch
            {
                // Any failure, cancellation included, removes the partial file and rethrows, so
                // the caller never receives half a download.
                File.Delete(tempFile);
                throw;
            }

            progress?.Invoke(1f);
            return tempFile;
        }

        public void Dispose()
        {
            _httpClient.Dispose();
        }
    }
}
