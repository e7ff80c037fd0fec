/*
 * Approval-state check that accepts only pending, approved or rejected, in any letter case.
 */
namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class AttachmentApprovalStatusAttribute : ApprovalStatusAttribute
    {
        public AttachmentApprovalStatusAttribute() : base(new[] {"pending", "approved", "rejected"})
        {
        }
    }
}
