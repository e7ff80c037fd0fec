/*
 * An invitation of one email address into a company. It lists group IDs and role names, and
 * records who invited and when.
 */
using System;
using System.Collections.Generic;
using LanlaZa.Identity.Data.Dto.ApiDesign;
using LanlaZa.Identity.Data.Dto.ApiDesign.Links;

namespace LanlaZa.Identity.Data.Dto
{
    public class Invitation : ApiResource
    {
        public Guid Id { get; set; }
        public string Email { get; set; }
        public Guid CompanyId { get; set; }
        /// <summary>
        /// Groups and Roles are virtual, so subclasses may override them.
        /// </summary>
        public virtual List<Guid> Groups { get; set; }
        public virtual List<string> Roles { get; set; }
        public Guid InvitedByUserId { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
