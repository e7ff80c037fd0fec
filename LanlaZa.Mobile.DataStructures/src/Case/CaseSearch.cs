namespace LanlaZa.Mobile.DataStructures.Case
{
    using System;
    using System.Linq;

    /// <summary>
    /// Free-text search over cases, shared by the case manager and the case list.
    /// </summary>
    public static class CaseSearch
    {
        /// <summary>
        /// True when the patient's names, the case number or any comment text contains the query,
        /// ignoring case.
        /// </summary>
        public static bool MatchFilter(this Case @case, string query)
        {
            if (string.IsNullOrWhiteSpace(query))
                return true;

            query = query.Trim();
            bool Contains(string text) => text != null && text.Contains(query, StringComparison.OrdinalIgnoreCase);
            return Contains(@case.PatientFirstName) || Contains(@case.PatientLastName) || Contains(@case.PatientName)
                || Contains(@case.CaseNumber)
                || (@case.StateHistory != null && @case.Comments.Any(c => Contains(c.Text)));
        }
    }
}
