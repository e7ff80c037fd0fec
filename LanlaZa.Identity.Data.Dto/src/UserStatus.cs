/*
 * Account state for one user: email, whether it is activated, whether it has a password and a
 * login, plus inherited links.
 */
using System;
using LanlaZa.Identity.Data.Dto.ApiDesign;
using LanlaZa.Identity.Data.Dto.ApiDesign.Links;

namespace LanlaZa.Identity.Data.Dto
{
    public class UserStatus : ApiResource
    {
        public Guid UserId { get; set; }
        public string Email { get; set; }
        public bool IsActivated { get; set; }
        public bool HasPassword { get; set; }
        public bool HasLogin { get; set; }
    }
}
