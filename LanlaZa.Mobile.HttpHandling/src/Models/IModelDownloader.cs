/*
 * Declares a cancellable download of a case's models within a region that reports progress as a
 * float. The caller may pass its own cancellation source, which otherwise defaults to null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Mobile.DataStructures.Model;

namespace LanlaZa.Mobile.HttpHandling.Models
{
    public interface IModelDownloader
    {
        bool InProgress { get; }
        bool IsCancelled { get; }
        Task DownloadModels(string regionId, string caseId, IReadOnlyCollection<ModelInfo> models, Action<float> progressBlock, CancellationTokenSource cancellationSource = null);
        void Cancel();
    }
}
