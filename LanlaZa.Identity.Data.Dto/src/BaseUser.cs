using System;

namespace LanlaZa.Identity.Data.Dto
{
    /// <summary>
    /// Fields shared by a stored user and a user being created.
    /// </summary>
    public class BaseUser
    {
        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
    }
}
