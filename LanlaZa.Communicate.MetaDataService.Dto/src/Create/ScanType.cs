/*
 * Names a scan file with its scan type and jaw type.
 */
namespace LanlaZa.Communicate.MetaDataService.Dto.Create
{
    public class ScanType
    {
        public string FileName { get; set; }
        public string Type { get; set; }
        public string JawType { get; set; }
    }
}
