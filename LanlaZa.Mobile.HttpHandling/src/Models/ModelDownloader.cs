/*
 * Fetches each model of a case to a temporary file, in collection order, and passes that file to
 * the model cache before the next download starts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Mobile.DataStructures.Model;

namespace LanlaZa.Mobile.HttpHandling.Models
{
    /// <summary>
    /// Downloads a case's model files one after another and hands each to the model cache.
    /// Progress runs from 0 to 1 over all of them.
    /// </summary>
    public sealed class ModelDownloader : HandlerBase<IMetadataClient>, IModelDownloader
    {
        private readonly IModelCache _modelCache;

        public ModelDownloader(IMetadataClient metadataClient, IModelCache modelCache)
            : base(metadataClient)
        {
            _modelCache = modelCache;
        }

        public async Task DownloadModels(string regionId, string caseId, IReadOnlyCollection<ModelInfo> models, Action<float> progressBlock, CancellationTokenSource cancellationSource = null)
        {
            await Execute(async () =>
            {
                // Cancelling either the handler's token or the caller's source stops the
                // downloads; with no source, only the handler's token counts.
                using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(CancellationTokenSource.Token, cancellationSource?.Token ?? CancellationToken.None))
                {
                    var done = 0;
                    foreach (var model in models)
                    {
                        var tempFile = await DataClient.GetFile(regionId, caseId, model.ModelId,
                            progress => progressBlock?.Invoke((done + progress) / models.Count), cancellation.Token);
                        await _modelCache.AddResource(caseId, tempFile, model);
                        done++;
                    }
                }
            });
        }
    }
}
