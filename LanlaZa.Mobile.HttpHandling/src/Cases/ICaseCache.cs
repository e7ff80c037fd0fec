/*
 * Declares the local case store. It supports lookup, adding cases, deleting a case or its
 * resources, and a full reset, and it holds a settable latest-modified tick count and a read-only
 * cutoff date.
 */
using System;
using LanlaZa.Mobile.DataStructures.Case;

namespace LanlaZa.Mobile.HttpHandling.Cases
{
    public interface ICaseCache
    {
        long LatestModifiedCaseTicks { get; set; }
        DateTime CutoffDate { get; }
        Case? GetFirstCase();
        Case? TryGetCaseById(string id, bool includeHidden = false);
        void AddCase(LanlaZa.Mobile.DataStructures.Case.Case order);
        void DeleteCase(string caseId);
        void DeleteResources(string caseId);
        void Reset();
    }
}
