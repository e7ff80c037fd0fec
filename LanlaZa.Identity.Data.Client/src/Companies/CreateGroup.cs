/*
 * Request data for a new group: a name and role names, which default to empty.
 */
using System.Collections.Generic;

namespace LanlaZa.Identity.Data.Client.Companies
{
    public class CreateGroup
    {
        public string Name { get; set; }
        public List<string> Roles { get; set; } = new List<string>();
    }
}
