/*
 * A user's request to join a company. User may hold the full user record alongside UserId.
 */
using System;
using LanlaZa.Identity.Data.Dto.ApiDesign;
using LanlaZa.Identity.Data.Dto.ApiDesign.Links;

namespace LanlaZa.Identity.Data.Dto
{
    public class JoinRequest : ApiResource
    {
        public Guid UserId { get; set; }
        public Guid CompanyId { get; set; }
        public User User { get; set; }
    }
}
