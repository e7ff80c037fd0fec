/*
 * Notifies that a case was created, updated or deleted, each identified by its string id.
 */
namespace CommunicateApp.Droid.UI.Fragments.OrderList
{
    public interface IOnCaseUpdates
    {
        void CreateCaseWithId(string caseId);

        void UpdateCaseWithId(string caseId);

        void DeleteCaseWithId(string caseId);
    }
}
