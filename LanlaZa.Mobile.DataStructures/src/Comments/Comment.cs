/*
 * Comment is a timestamped note with an author, importance, state and attachment list. Id holds
 * the identifier of the case it belongs to, and CommentID identifies the comment itself. Every
 * constructor sets Importance to Medium and starts an empty attachment list. Only the
 * parameterless one leaves Id, Text and Author null. Equality covers every property, and the
 * ordering puts newer comments first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Mobile.DataStructures.Attachments;
using LanlaZa.Mobile.DataStructures.Case;

namespace LanlaZa.Mobile.DataStructures.Comments
{
    [System.Serializable()]
    public class Comment : IEquatable<Comment>, IComparable<Comment>
    {
        /// <summary>
        /// Filled from the caseId constructor argument, so comments of one case share this value;
        /// CommentID is the per-comment key.
        /// </summary>
        public string Id { get; set; }
        public Guid CommentID { get; set; }
        public string Text { get; set; }
        public string Author { get; set; }
        public DateTime TimeStamp { get; set; }
        public Importance Importance { get; set; }
        public CommentState CommentState { get; set; }
        public List<AttachmentInfo> Attachments { get; set; }

        public Comment(string caseId, Guid commentId, string message, string author, DateTime timestamp, CommentState commentState)
        {
            Id = caseId;
            CommentID = commentId;
            Text = message;
            Author = author;
            TimeStamp = timestamp;
            CommentState = commentState;
            Importance = Importance.Medium;
            Attachments = new List<AttachmentInfo>();
        }

        /// <summary>
        /// Generates a fresh CommentID, so two comments built this way with equal arguments still
        /// differ in Equals.
        /// </summary>
        public Comment(string caseId, string message, string author, DateTime timestamp, CommentState commentState)
        {
            CommentID = System.Guid.NewGuid();
            Id = caseId;
            Text = message;
            Author = author;
            TimeStamp = timestamp;
            CommentState = commentState;
            Importance = Importance.Medium;
            Attachments = new List<AttachmentInfo>();
        }

        public Comment()
        {
            CommentID = System.Guid.NewGuid();
            Importance = Importance.Medium;
            Attachments = new List<AttachmentInfo>();
        }

        public void AddAttachment(AttachmentInfo attachment)
        {
            Attachments.Add(attachment);
        }

        public void ClearAttachments()
        {
            Attachments.Clear();
        }

        /// <summary>
        /// Attachments must match element by element in the same order; the same attachments in
        /// another order make the comments unequal.
        /// </summary>
        public bool Equals(Comment other)
        {
            return (this.Id == other.Id) && (this.CommentID == other.CommentID)
                                         && (this.Text == other.Text)
                                         && (this.Author == other.Author)
                                         && (this.TimeStamp == other.TimeStamp)
                                         && (this.Importance == other.Importance)
                                         && (this.CommentState == other.CommentState)
                                         && (this.Attachments.SequenceEqual(other.Attachments));
        }

        /// <summary>
        /// The comparison is reversed, so sorting puts the newest first: this at 10:00 and other at
        /// 09:00 gives 09:00.CompareTo(10:00) = -1, placing this before other.
        /// </summary>
        public int CompareTo(Comment other)
        {
            return other.TimeStamp.CompareTo(TimeStamp);
        }
    }

    /// <summary>
    /// Carries only the case Id and CommentID of a comment, with no text or attachments.
    /// </summary>
    [System.Serializable()]
    public struct PendingComment
    {
        public string Id { get; set; }
        public Guid CommentID { get; set; }
    }
}
