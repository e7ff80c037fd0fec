/*
 * Groups the attachments of one case under that case's identifier.
 */
using System;
using System.Collections.Generic;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class CaseAttachmentList
    {
        public Guid CaseId { get; set; }
        public List<Attachment> Attachments { get; set; }
    }
}
