/*
 * Request body for creating a case, naming the receiving account, patient names, delivery date,
 * order number, scan source, model elements, scan types and comments.
 */
using System;
using System.Collections.Generic;

namespace LanlaZa.Communicate.MetaDataService.Dto.Create
{
    public class Case
    {
        /// <summary>
        /// Starts ModelElements and ScanTypes as empty lists; Comments is left null.
        /// </summary>
        public Case()
        {
            ModelElements = new List<ModelElement>();
            ScanTypes = new List<ScanType>();
        }

        public Guid ReceiverAccountId { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public DateTime DeliveryDate { get; set; }
        public string OrderNo { get; set; }
        public string ScanSource { get; set; }
        public List<ModelElement> ModelElements { get; set; }
        public List<ScanType> ScanTypes { get; set; }

        public List<Comment> Comments { get; set; }
    }
}
