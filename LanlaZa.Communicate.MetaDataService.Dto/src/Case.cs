/*
 * Full read model of a case as returned by the service. It carries patient details, state, dates,
 * order numbers and a 3D model, plus lists of actors, comments, model elements, scans, designs and
 * attachments.
 */
using System;
using System.Collections.Generic;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class Case
    {
        public Guid Id { get; set; }
        public int Version { get; set; }
        public string PatientName { get; set; }
        public Patient Patient { get; set; }
        public DateTime Created { get; set; }
        public DateTime UpdatedOn { get; set; }
        public DateTime ReceivedOn { get; set; }
        public Guid CreatorId { get; set; }
        public string State { get; set; }
        public string StateFlag { get; set; }
        /// <summary>
        /// Nullable, unlike the other dates, so a case may have no delivery date.
        /// </summary>
        public DateTime? DeliveryDate { get; set; }
        public string OrderNo { get; set; }
        public string OperatorId { get; set; }
        public string ScanSource { get; set; }
        public string Application { get; set; }
        public string LanlaZaOrderNo { get; set; }
        public string ManufacturingProductionTag { get; set; }
        public Model3D Model3D { get; set; }

        public List<Actor> Actors { get; set; }
        public List<Comment> Comments { get; set; }
        public List<ModelElement> ModelElements { get; set; }
        public List<Scan> Scans { get; set; }
        public List<Design> Designs { get; set; }
        public List<Attachment> Attachments { get; set; }

        [Obsolete(@"This is deprecated. Use instead the self link in the Links collection")]
        public Uri Href { get; set; }
        /// <summary>
        /// Typed as object, so any link structure serializes as it is; Href above is marked
        /// obsolete in favour of the self link here.
        /// </summary>
        public object Links { get; set; }
    }
}
