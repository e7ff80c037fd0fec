/*
 * Declares a cancellable, disposable refresh of one case that takes an onCaseFetched callback and
 * returns the result as a CaseUpdateInfo.
 */
using System;
using System.Threading.Tasks;
using LanlaZa.Mobile.HttpHandling.Cases.Dto;

namespace LanlaZa.Mobile.HttpHandling.Cases
{
    public interface ICaseUpdater : IDisposable
    {
        bool InProgress { get; }
        bool IsCancelled { get; }
        Task<CaseUpdateInfo> UpdateCase(LanlaZa.Mobile.DataStructures.Case.Case target, Action onCaseFetched);
        void Cancel();
    }
}
