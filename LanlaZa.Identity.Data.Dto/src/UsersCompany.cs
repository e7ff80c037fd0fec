/*
 * Pairs a user ID with a Company object.
 */
using System;

namespace LanlaZa.Identity.Data.Dto
{
    public class UsersCompany
    {
        public Guid UserId { get; set; }
        public Company Company { get; set; }
    }
}
