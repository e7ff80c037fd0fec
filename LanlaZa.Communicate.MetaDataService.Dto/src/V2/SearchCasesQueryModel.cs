using System;

namespace LanlaZa.Communicate.MetaDataService.Dto.V2
{
    /// <summary>
    /// DTO intended to be used in query strings for searching the Meta Data Service for cases.
    /// </summary>
    /// <example>
    /// 
    /// GeT /cases?page=1&amp;pageSize=100&amp;caseStates=open,QUote&amp;from=...&amp;to=...&amp;actorId=...&amp;treatmentCategories=BITEPLATE,Bruxism
    /// 
    /// </example>
    public class SearchCasesQueryModel
    {
        public int Page { get; set; }
        public int PageSize { get; set; }
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
        public Guid? ActorId { get; set; }
        /// <summary>
        /// Comma-separated lists, as in the example; case is mixed there, so matching is expected
        /// to ignore case.
        /// </summary>
        public string CaseStates { get; set; }
        public string TreatmentCategories { get; set; }
        public string SearchString { get; set; }
    }
}
