/*
 * Shared base of Scan and Design: id, type, link, hash and file type.
 */
using System;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public abstract class Model
    {
        public Guid Id { get; set; }
        public string Type { get; set; }
        public Uri Href { get; set; }
        public string Hash { get; set; }
        public string FileType { get; set; }
    }
}
