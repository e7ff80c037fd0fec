/*
 * A snapshot of a case's state, status and initiator at one date, with the comments filed under
 * that moment. IsDateValidatedOnServer records whether Date came from the server and not from the
 * local clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.Comments;

namespace LanlaZa.Mobile.DataStructures.History
{
    [System.Serializable()]
    public class PointInTime
    {
        public DateTime Date { get; set; }
        public State State { get; set; }
        public Status Status { get; set; }
        public StatusInitiator Initiator { get; set; }
        public List<Comment> Comments { get; set; }
        public bool IsDateValidatedOnServer { get; set; }

        public PointInTime()
        {
            IsDateValidatedOnServer = false;
            Comments = new List<Comment>();
        }

        public PointInTime(State state, Status status, StatusInitiator initiator, DateTime date, bool isDateValidatedOnServer)
        {
            State = state;
            Status = status;
            Initiator = initiator;
            Date = date;
            IsDateValidatedOnServer = isDateValidatedOnServer;
            Comments = new List<Comment>();
        }

        /// <summary>
        /// Replaces any comment with the same CommentID, so re-adding an edited comment does not
        /// duplicate it, then re-sorts newest first.
        /// </summary>
        public void AddComment(Comment comment)
        {
            //Delete duplicates
            if (Comments.Exists(c => c.CommentID == comment.CommentID))
            {
                Comments.RemoveAll(c => c.CommentID == comment.CommentID);
            }

            Comments.Add(comment);

            // Assigns a new sorted list, so a reference to the previous Comments list held
            // elsewhere stops tracking this point.
            Comments = Comments.OrderByDescending(x => x.TimeStamp).ToList();
        }
    }
}
