/*
 * A reduced case view holding only its scan and design lists.
 */
using System.Collections.Generic;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class RestrictedCase
    {
        public List<Scan> Scans { get; set; }
        public List<Design> Designs { get; set; }
    }
}
