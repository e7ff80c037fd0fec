/*
 * A Case that also carries the identifier of one specific stored version.
 */
using System;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class CaseVersion : Case
    {
        public Guid CaseVersionId { get; set; }
    }
}
