/*
 * State change request in which only ApprovalStatus is validated, against the default approval
 * names.
 */
namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class StateModel
    {
        public string WorkflowStep { get; set; }
        [ApprovalStatus]
        public string ApprovalStatus { get; set; }
        public string TransmissionStatus { get; set; }
    }
}
