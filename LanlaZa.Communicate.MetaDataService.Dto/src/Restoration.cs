/*
 * Describes one restoration within a model element: restoration types, Unn, and implant
 * manufacturer, system, platform, diameter and length as text. It also holds connection and kit
 * ids and an optional anatomical flag.
 */
namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public sealed class Restoration
    {
        public string PracticeRestorationType { get; set; }
        public string Unn { get; set; }
        public string RestorationType { get; set; }
        public string ImplantManufacturer { get; set; }
        public string ImplantSystem { get; set; }
        public string ImplantPlatformType { get; set; }
        public string ImplantDiameter { get; set; }
        public string ImplantLength { get; set; }
        public string GlobalImplantConnectionId { get; set; }
        public string AbutmentKitID { get; set; }
        public bool? Anatomical { get; set; }
    }
}
