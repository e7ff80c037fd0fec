/*
 * Pairs an attachment checksum with a requested approval state that is validated.
 */
namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class AttachmentState
    {
        public string Checksum { get; set; }

        [AttachmentApprovalStatus]
        public string ApprovalState { get; set; }
    }
}
