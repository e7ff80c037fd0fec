/*
 * Describes a participant on a case: an identifier, role names, email address and display name.
 */
using System;
using System.Collections.Generic;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public sealed class Actor
    {
        public Guid Id { get; set; }
        public List<string> Roles { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
    }
}
