/*
 * A case's state history, kept sorted newest first, so History[0] is always the latest point and
 * History.Last() the oldest. UpdateWithCaseState appends a point when the state, status or
 * initiator changes, and moves later comments onto it. When nothing changed, it can swap a locally
 * dated point's date for the server's modified date. AddComment files a comment under the newest
 * point dated at or before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.Comments;

namespace LanlaZa.Mobile.DataStructures.History
{
    [System.Serializable()]
    public class StateHistory
    {
        public List<PointInTime> History { get; set; }

        public int PointInTimeCount()
        {
            return History.Count;
        }
        public StateHistory()
        {
            History = new List<PointInTime>();
        }

        /// <summary>
        /// An empty history counts as changed, so the first update always creates a point.
        /// </summary>
        public bool HasCaseStateChangedSinceLastEntry(State state, Status status, StatusInitiator initiator)
        {
            if (History.Count == 0)
            {
                return true;
            }

            PointInTime prevPointInTime = History[0];

            return prevPointInTime.State != state || prevPointInTime.Status != status || prevPointInTime.Initiator != initiator;
        }

        /// <summary>
        /// Returns true only when a new point was added. A local date uses the current UTC time and
        /// stays unvalidated, and a later unchanged update then replaces it with order.Modified.
        /// </summary>
        public bool UpdateWithCaseState(ref Case.Case order, bool setLocalCaseStateDate, string userId)
        {
            StatusInitiator initiator = order.Initiator(userId);

            if (HasCaseStateChangedSinceLastEntry(order.State, order.Status, initiator))
            {
                DateTime date = setLocalCaseStateDate ? DateTime.UtcNow : order.Modified;

                PointInTime point = new PointInTime(order.State, order.Status, initiator, date, !setLocalCaseStateDate);

                //Update comments
                if (History.Count > 0)
                {
                    var prevPointInTime = History[0];

                    // Iterates a copy because comments are removed from the original list inside
                    // the loop.
                    var commentsInPastStateToMove = new List<Comment>(prevPointInTime.Comments);

                    foreach (var comment in commentsInPastStateToMove)
                    {
                        // Comments stamped at or after the new point's date belong to the new
                        // state. With a new point at 10:00, a comment at 10:05 moves and one at
                        // 09:55 stays.
                        if (comment.TimeStamp >= point.Date)
                        {
                            prevPointInTime.Comments.Remove(comment);
                            point.AddComment(comment);
                        }
                    }
                }

                History.Add(point);
                // Re-sorting keeps History[0] the latest even when a server date is older than an
                // existing point.
                History = History.OrderByDescending(p => p.Date).ToList();
                return true;
            }
            else
            {
                PointInTime point = History[0];
                if (!point.IsDateValidatedOnServer)
                {
                    point.Date = order.Modified;
                    point.IsDateValidatedOnServer = true;
                }

                return false;
            }
        }

        /// <summary>
        /// Throws on an empty history. With points at 10:00, 09:00 and 08:00, a comment at 09:30
        /// skips 10:00 and lands in 09:00. One at 07:00 is older than every point and goes to the
        /// oldest, 08:00.
        /// </summary>
        public void AddComment(Comment comment)
        {
            if (History.Count == 0)
                throw new Exception("State history is empty");

            if (comment.TimeStamp < History.Last().Date)
            {
                History.Last().AddComment(comment);
            }
            else
            {
                foreach (PointInTime point in History)
                {
                    if (comment.TimeStamp >= point.Date)
                    {
                        point.AddComment(comment);
                        break;
                    }
                }
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            var compareTo = (StateHistory)obj;
            // Points are compared pairwise in list order.
            return (this.History).SequenceEqual(compareTo.History);
        }
        
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }        
    }
}
