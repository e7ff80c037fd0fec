/*
 * An employment with a Guid identifier and the links list it inherits.
 */
using System;
using LanlaZa.Identity.Data.Dto.ApiDesign;
using LanlaZa.Identity.Data.Dto.ApiDesign.Links;

namespace LanlaZa.Identity.Data.Dto
{
    public class Employment : ApiResource
    {
        public Guid Id { get; set; }
    }
}
