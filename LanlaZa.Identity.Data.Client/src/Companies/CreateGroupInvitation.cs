/*
 * Pairs a user email with group names; Groups starts null.
 */
using System.Collections.Generic;

namespace LanlaZa.Identity.Data.Client.Companies
{
    public class CreateGroupInvitation
    {
        public string UserEmail { get; set; }
        public List<string> Groups { get; set; }
    }
}
