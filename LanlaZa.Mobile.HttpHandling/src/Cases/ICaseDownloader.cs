/*
 * Declares a cancellable, disposable case download. The download type picks the mode, and optional
 * callbacks report the start and each case update as a CaseUpdateInfo.
 */
using System;
using System.Threading.Tasks;
using LanlaZa.Mobile.HttpHandling.Cases.Dto;
using LanlaZa.Mobile.HttpHandling.Cases.Implementation;

namespace LanlaZa.Mobile.HttpHandling.Cases
{
    public interface ICaseDownloader : IDisposable
    {
        bool InProgress { get; }
        bool IsCancelled { get; }
        Task Download(DownloadType downloadType, Action didStart = null, Action<CaseUpdateInfo> caseUpdated = null);
        void Cancel();
    }
}
