/*
 * Plain data for an account: its ID, name, email and logo bytes.
 */
namespace LanlaZa.Mobile.Apps.Shared.Models
{
    public class Collaborator
    {

        public string AccountID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public byte[] Logo { get; set; }
    }
}
