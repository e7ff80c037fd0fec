/*
 * Two flags saying whether deletion and approval or rejection are allowed.
 */
namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class Permissions
    {
        public bool CanDelete { get; set; }
        public bool CanApproveOrReject { get; set; }
    }
}
