/*
 * A scan file entry that adds a scan timestamp and a jaw type.
 */
using System;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public sealed class Scan : Model
    {
        public DateTime ScanTimestamp { get; set; }
        public string JawType { get; set; }
    }
}
