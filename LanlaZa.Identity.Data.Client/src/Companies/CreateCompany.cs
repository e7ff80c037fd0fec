/*
 * Request data for creating a company: an owner reference, role names, invitations and contact
 * details, with no behaviour of its own.
 */
using System;
using System.Collections.Generic;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Companies
{
    public class CreateCompany
    {
        public CreateCompanyOwner Owner { get; set; }
        /// <summary>
        /// Starts as an empty list, while Invitations has no initializer and starts null.
        /// </summary>
        public List<string> Roles { get; set; } = new List<string>();
        public List<CreateGroupInvitation> Invitations { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public Address Address { get; set; }
        public string Website { get; set; }
        public string Email { get; set; }
    }

    public class CreateCompanyOwner
    {
        /// <summary>
        /// The owner is given only by this Guid.
        /// </summary>
        public Guid Id { get; set; }
    }
}
