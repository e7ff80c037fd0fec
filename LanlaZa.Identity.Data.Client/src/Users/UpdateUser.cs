/*
 * Holds a user's first name, last name and verified flag for an update.
 */
namespace LanlaZa.Identity.Data.Client.Users {
    public class UpdateUser {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool Verified { get; set; }
    }
}
