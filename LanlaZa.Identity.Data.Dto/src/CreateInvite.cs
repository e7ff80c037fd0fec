/*
 * Invite request that lists several email addresses, together with the group IDs and role names
 * they share.
 */
using System;
using System.Collections.Generic;

namespace LanlaZa.Identity.Data.Dto
{
    public class CreateInvite
    {
        public List<string> UserEmails { get; set; }
        public List<Guid> Groups { get; set; }
        public List<string> Roles { get; set; }
    }
}
