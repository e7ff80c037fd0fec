/*
 * Declares a read-only case list, id lookups with an optional include-hidden flag, adding a case
 * and resetting.
 */
using System.Collections.Generic;
using LanlaZa.Mobile.DataStructures.Case;

namespace LanlaZa.Mobile.Managers
{
    public interface ICaseManager
    {
        IReadOnlyList<Case> Cases { get; }

        Case? GetCaseById(string id, bool includeHidden = false);

        Case? TryGetCaseById(string id, bool includeHidden = false);

        void AddCase(Case @case);

        void Reset();
    }
}
