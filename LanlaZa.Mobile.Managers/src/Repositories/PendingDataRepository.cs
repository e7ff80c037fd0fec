/*
 * Keeps a first-in, first-out queue of PendingComment entries both in memory and on disk through
 * IDataHandler, so queued comments survive a restart. Each change is written back at once, and
 * Add, Peek, Pop and Clear share one lock.
 */
using LanlaZa.Mobile.DataStructures.Comments;
using System.Collections.Generic;
using System.Linq;

namespace LanlaZa.Mobile.Managers.Repositories
{
    public class PendingDataRepository
    {
        private const string FILENAME = "PendingData";
        private readonly IDataHandler<List<PendingComment>> _dataHandler;

        public List<PendingComment> Data { get; private set; }
        private readonly object _readWriteLock = new object();

        public PendingDataRepository(IDataHandler<List<PendingComment>> dataHandler)
        {
            _dataHandler = dataHandler;
            // Read yields null for a missing or unreadable file, which becomes an empty queue.
            Data = _dataHandler.Read(FILENAME) ?? new List<PendingComment>();
        }

        public void Add(PendingComment comment)
        {
            lock(_readWriteLock)
            {
                Data.Add(comment);
                Save();
            }
        }

        public PendingComment? Peek()
        {
            lock(_readWriteLock)
            {
                if(!Data.Any())
                {
                    return null;
                }

                return Data[0];
            }
        }

        public PendingComment? Pop()
        {
            lock(_readWriteLock)
            {
                // Returns null when the queue is empty, but the list is saved even then.
                PendingComment? first = !Data.Any() ? null : (PendingComment?) Data[0];
                if(first != null)
                {
                    Data.RemoveAt(0);
                }

                Save();
                return first;
            }
        }

        public int Count => Data.Count;

        /// <summary>
        /// The disk write is locked; Add, Pop and Peek take the same lock around the list.
        /// </summary>
        public void Save()
        {
            // C# locks are re-entrant, so Add and Pop can call Save while they already hold this
            // lock.
            lock(_readWriteLock)
            {
                _dataHandler.Write(FILENAME, Data);
            }
        }
        
        public void Clear()
        {
            lock(_readWriteLock)
            {
                // Deletes the handler's whole data directory and then starts an empty list;
                // nothing is written again until the next Add or Pop.
                _dataHandler.Clear();
                Data = new List<PendingComment>();
            }
        }
    }
}
