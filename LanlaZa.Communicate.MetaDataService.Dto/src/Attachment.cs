using System;
using Newtonsoft.Json;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class Attachment
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Hash { get; set; }
        public string FileType { get; set; }
        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }
        public string Href { get; set; }
        public string Type { get; set; }
        public string ImageHref { get; set; }

        /// <summary>
        /// Will be null unless state filtering is enabled. Currently, should only be used internally.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ApprovalState { get; set; }
    }
}
