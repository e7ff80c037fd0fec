/*
 * Immutable result of handling one case update: the case id, the kind of change, the time the
 * change counts from, and whether stored model resources must be dropped. The full variant also
 * carries the resulting case object.
 */
using System;
using LanlaZa.Mobile.DataStructures.Case;

namespace LanlaZa.Mobile.HttpHandling.Cases.Dto
{
    public class CaseUpdateInfo
    {
        public string CaseId { get; }
        public DateTime UpdatedAt { get; }

        public CaseUpdateType UpdateType { get; }
        public bool ShouldReloadModels { get; }

        public CaseUpdateInfo(string caseId, CaseUpdateType updateType, DateTime updatedAt, bool shouldReloadModels)
        {
            CaseId = caseId;
            UpdateType = updateType;
            ShouldReloadModels = shouldReloadModels;
            UpdatedAt = updatedAt;
        }
    }

    public sealed class CaseUpdateFullInfo : CaseUpdateInfo
    {
        public Case Case { get; }

        /// <summary>
        /// The first argument becomes Case; the downloaders pass default here for ignored cases.
        /// </summary>
        public CaseUpdateFullInfo(Case order, string caseId, CaseUpdateType updateType, DateTime updatedAt, bool shouldReloadModels) : base(caseId, updateType, updatedAt, shouldReloadModels)
        {
            Case = order;
        }
    }
}
