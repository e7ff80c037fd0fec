/*
 * Pairs a tenant provider name with a tenant ID. Despite its name, it is an ApiResource and not a
 * Link subclass.
 */
using System;
using LanlaZa.Identity.Data.Dto.ApiDesign;
using LanlaZa.Identity.Data.Dto.ApiDesign.Links;

namespace LanlaZa.Identity.Data.Dto
{
    public class IdProviderTenantLink : ApiResource
    {
        public Guid Id { get; set; }
        public string TenantProvider { get; set; }
        public string TenantId { get; set; }
    }
}
