/*
 * Buckets cases by date and sorts groups or cases, taking the sort direction and search text from
 * UserSettingsManager.Instance.ActiveFilters. ToGroups keys each case by ToGroupDate: a case
 * modified today gets today's date, and any other case gets the first day of its local month. The
 * OrderByDate overloads return new sorted lists and leave the input as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.Managers;

namespace LanlaZa.Mobile.Apps.Shared
{
    public static class CaseHelper
    {
        /// <summary>
        /// Groups come out in the order their first case appears in the input, and cases keep their
        /// input order, so call OrderByDate afterwards.
        /// </summary>
        public static List<CaseItemGroup> ToGroups(this IEnumerable<Case> cases)
        {
            return cases
                .GroupBy(c => ToGroupDate(c.Modified))
                .Select(g => new CaseItemGroup() { Date = g.Key, Cases = g.ToList() })
                .ToList();
        }

        public static DateTime ToGroupDate(DateTime date)
        {
            // ToLocalTime leaves a Local value unchanged and treats an Unspecified one as UTC;
            // .Date drops the time of day.
            DateTime localTime = date.ToLocalTime().Date;

            // For example, a case from yesterday in the current month keys to the 1st of this
            // month, so today's cases form a group of their own.
            return localTime == DateTime.Today ? localTime : new DateTime(localTime.Year, localTime.Month, 1);
        }

        public static List<CaseItemGroup> OrderByDate(this List<CaseItemGroup> groups)
        {
            Dictionary<ActiveCase, dynamic> filters = UserSettingsManager.Instance.ActiveFilters;

            IOrderedEnumerable<CaseItemGroup> ordered = null;

            if (filters.ContainsKey(ActiveCase.ByNew))
            {
                // The dynamic entry is used as a bool: true sorts newest first and false oldest
                // first; with no ByNew entry the else branch sorts newest first.
                ordered = filters[ActiveCase.ByNew] ? groups.OrderByDescending(g => g.Date) : groups.OrderBy(g => g.Date);
            }
            else
            {
                ordered = groups.OrderByDescending(g => g.Date);
            }

            return ordered.ToList();
        }

        public static List<Case> OrderByDate(this List<Case> cases)
        {
            Dictionary<ActiveCase, dynamic> filters = UserSettingsManager.Instance.ActiveFilters;

            IOrderedEnumerable<Case> ordered = null;

            if (filters.ContainsKey(ActiveCase.ByNew))
            {
                ordered = filters[ActiveCase.ByNew] ? cases.OrderByDescending(c => c.Modified) : cases.OrderBy(c => c.Modified);
            }
            else
            {
                ordered = cases.OrderByDescending(g => g.Modified);
            }

            return ordered.ToList();
        }

        public static bool MatchedToSearch(this LanlaZa.Mobile.DataStructures.Case.Case @case)
        {
            Dictionary<ActiveCase, dynamic> filters = UserSettingsManager.Instance.ActiveFilters;

            // With no BySearch filter every case matches; otherwise the stored value is cast to
            // string and passed to MatchFilter.
            return !filters.ContainsKey(ActiveCase.BySearch) || @case.MatchFilter((string)filters[ActiveCase.BySearch]);
        }
    }
}
