/*
 * Update reply with case and update ids, time, version, and links to the case and the increment.
 */
using System;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class UpdatedCase
    {
        public Guid CaseId { get; set; }
        public Guid UpdateId { get; set; }
        public DateTime UpdatedTime { get; set; }
        public int Version { get; set; }

        public Uri Href { get; set; }
        public Uri IncrementHref { get; set; }
    }
}
