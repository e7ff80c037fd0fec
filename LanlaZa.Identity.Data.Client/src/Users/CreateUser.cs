/*
 * Carries the data for creating a user: the inherited BaseUser fields plus password, login, role
 * names and registration platform, and an optional company invitation id and code.
 */
using System;
using System.Collections.Generic;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Users {
    public class CreateUser : BaseUser {
        public Guid? InvitedToCompanyId { get; set; }
        public string Password { get; set; }
        public UserLogin UserLogin { get; set; }
        public List<string> Roles { get; set; }
        public string RegistrationPlatform { get; set; }
        public string InvitationCode { get; set; }
    }
}
