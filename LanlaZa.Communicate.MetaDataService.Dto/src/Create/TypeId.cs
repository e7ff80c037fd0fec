/*
 * Pairs a type string with a tooth number, both as text.
 */
namespace LanlaZa.Communicate.MetaDataService.Dto.Create
{
    public class TypeId
    {
        public string Type { get; set; }
        public string ToothNumber { get; set; }
    }
}
