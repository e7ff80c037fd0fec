/*
 * Read model of one model element on a case. It holds shade and material with their display names,
 * a link id, bridge and process details, a delivery date, an index, a scan module and its
 * restorations.
 */
using System;
using System.Collections.Generic;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public sealed class ModelElement
    {
        public string Shade { get; set; }
        public string ShadeDisplayName { get; set; }
        public string Material { get; set; }
        public string MaterialDisplayName { get; set; }
        public string LinkId { get; set; }
        public string BridgeType { get; set; }
        public string ProcessStatus { get; set; }
        public string PonticBaseShape { get; set; }
        public string PreparationLineFileName { get; set; }
        /// <summary>
        /// Nullable, so an element may carry no delivery date of its own.
        /// </summary>
        public DateTime? DeliveryDate { get; set; }
        public string ModelElementIndex { get; set; }
        public string ScanModule { get; set; }
        
        public List<Restoration> Restorations { get; set; }
    }
}
