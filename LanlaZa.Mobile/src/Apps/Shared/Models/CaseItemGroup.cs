/*
 * Holds one date bucket of cases keyed by ToGroupDate, keeps them unique by Id, and re-sorts them
 * through CaseHelper.OrderByDate after an add or a date change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Mobile.DataStructures.Case;

namespace LanlaZa.Mobile.Apps.Shared.Models
{
    public class CaseItemGroup
    {
        public DateTime Date { get; set; }

        public List<Case> Cases { get; set; } = new List<Case>();

        /// <summary>
        /// True only for the bucket that ToGroupDate made for today, since month buckets hold the
        /// 1st.
        /// </summary>
        public bool IsToday => Date == DateTime.Today;

        public void AddCase(Case newCase)
        {
            if (!Cases.Any(c => c.Id == newCase.Id))
            {
                Cases.Add(newCase);
                // Sorting replaces Cases with a new list, so code holding the old list no longer
                // sees changes.
                Cases = CaseHelper.OrderByDate(Cases);
            }
        }

        public bool RemoveCase(Case caseToRemove)
        {
            // Matches by the list's default equality, not by Id as the other methods do.
            return Cases.Remove(caseToRemove);
        }

        public void UpdateCase(Case newCase)
        {
            int index = Cases.FindIndex(c => c.Id == newCase.Id);
            if (index >= 0)
            {
                Case oldCase = Cases[index];
                Cases[index] = newCase;

                // The case stays in this group whatever its new Modified is, because the group's
                // Date is not checked.
                if (oldCase.Modified != newCase.Modified)
                {
                    Cases = CaseHelper.OrderByDate(Cases);
                }
            }
        }

        public Case GetCase(string id)
        {
            return Cases.FirstOrDefault(c => c.Id == id);
        }

        public bool ContainsCaseId(string id)
        {
            return Cases.Any(c => c.Id == id);
        }
    }
}
