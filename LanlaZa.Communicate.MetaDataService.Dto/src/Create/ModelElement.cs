/*
 * Describes one model element in a new case, with bridge type, pontic base shape, tooth type ids,
 * shade, material, margin line file and process status.
 */
using System.Collections.Generic;

namespace LanlaZa.Communicate.MetaDataService.Dto.Create
{
    public class ModelElement
    {
        public ModelElement()
        {
            TypeIds = new List<TypeId>();
        }

        public string BridgeType { get; set; }
        public string PonticBaseShape { get; set; }
        public List<TypeId> TypeIds { get; set; }
        public string Shade { get; set; }
        public string Material { get; set; }
        public string MarginLineFile { get; set; }
        public string ProcessStatus { get; set; }
    }
}
