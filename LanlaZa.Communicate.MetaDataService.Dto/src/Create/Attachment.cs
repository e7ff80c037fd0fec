/*
 * Upload attachment given as a file name and a content stream. The extension methods turn one
 * attachment, or many, into stream-to-name key-value pairs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LanlaZa.Communicate.MetaDataService.Dto.Create

{
    public class Attachment
    {
        public string FileName { get; set; }
        public Stream Content { get; set; }
    }

    public static class AttachmentExtensions
    {
        public static KeyValuePair<Stream, string> ToKeyValuePair(this Attachment source)
        {
            return new KeyValuePair<Stream, string>(source.Content, source.FileName);
        }

        public static List<KeyValuePair<Stream, string>> ToKeyValuePairs(this IEnumerable<Attachment> source)
        {
            // Builds a new list eagerly, so the source is enumerated once here.
            return source.Select(a => a.ToKeyValuePair()).ToList();
        }
    }
}
