/*
 * Logo data: raw bytes with a content type, an address and an availability flag.
 */
using System;

namespace LanlaZa.Identity.Data.Dto
{
    public class Logo
    {
        public byte[] Content { get; set; }
        public string ContentType { get; set; }
        public Uri Href { get; set; }
        public bool IsAvailable { get; set; }
    }
}
