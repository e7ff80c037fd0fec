/*
 * Holds a sequence of cases together with an integer Count value.
 */
using System.Collections.Generic;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class CaseList
    {
        public IEnumerable<Case> Cases { get; set; }
        public int Count { get; set; }
    }
}
