/*
 * Snapshot of one update to a case, with its own Id and the parent case in CaseId. It carries most
 * fields of Case, such as state, version, actors and the attachment lists. It lacks the creation
 * and receipt dates, creator, patient object, order number and application.
 */
using System;
using System.Collections.Generic;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public sealed class CaseIncrement
    {
        /// <summary>
        /// Identifies this increment, distinct from CaseId.
        /// </summary>
        public Guid Id { get; set; }
        public Guid CaseId { get; set; }
        public int Version { get; set; }
        public string PatientName { get; set; }
        public DateTime UpdatedOn { get; set; }
        public string State { get; set; }
        public string StateFlag { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public string OperatorId { get; set; }
        public string ScanSource { get; set; }
        public string LanlaZaOrderNo { get; set; }
        public string ManufacturingProductionTag { get; set; }
        public Model3D Model3D { get; set; }

        public List<Actor> Actors { get; set; }
        public List<ModelElement> ModelElements { get; set; }
        public List<Scan> Scans { get; set; }
        public List<Design> Designs { get; set; }
        public List<Attachment> Attachments { get; set; }
        public List<Comment> Comments { get; set; }

        [Obsolete(@"This is deprecated. Use instead the self link in the Links collection")]
        public Uri Href { get; set; }
        /// <summary>
        /// Untyped links object, replacing the obsolete Href.
        /// </summary>
        public object Links { get; set; }
    }
}
