/*
 * Result of creating a case, holding only the new case's identifier.
 */
using System;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class CreatedCase
    {
        public Guid Id { get; set; }
    }
}
