/*
 * Page of cases that reports only whether more cases follow, rather than a count.
 */
using System.Collections.Generic;
using LanlaZa.Communicate.MetaDataService.Dto;

namespace LanlaZa.Communicate.MetaDataService.Dto.V2
{
    public class CaseList
    {
        public IEnumerable<Case> Cases { get; set; }
        public bool HasMoreCases { get; set; }
    }
}
