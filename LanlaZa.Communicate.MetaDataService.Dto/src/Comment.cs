/*
 * Read model of a case comment: a short text, author, timestamp and importance, a flag and link
 * for longer text, and a list of attachments.
 */
using System;
using System.Collections.Generic;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class Comment
    {
        public const int CommentMaxLength = 150;

        public Guid Id { get; set; }
        public string ShortComment { get; set; }
        public string Author { get; set; }
        public DateTime Timestamp { get; set; }
        public string Importance { get; set; }
        public bool MoreTextAvailable { get; set; }
        public Uri FullCommentTextHref { get; set; }
        public IList<Attachment> Attachments { get; set; }
    }
}
