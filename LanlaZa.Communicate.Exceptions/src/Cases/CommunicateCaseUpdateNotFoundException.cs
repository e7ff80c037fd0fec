/*
 * Exception for a missing case update, derived from the case exception so it can be caught
 * together with other case errors.
 */
using System;

namespace LanlaZa.Communicate.Exceptions.Cases
{
    public class CommunicateCaseUpdateNotFoundException : CommunicateCaseException
    {
        /// <summary>
        /// Single {0} placeholder filled with the update's Guid by the id constructor.
        /// </summary>
        private const string GuidMessageTemplate = @"No case update with Id {0} could be found.";

        public CommunicateCaseUpdateNotFoundException() { }
        public CommunicateCaseUpdateNotFoundException(string message) : base(message) { }
        public CommunicateCaseUpdateNotFoundException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// The Guid is an update id, not a case id, and is not stored in CaseId, which stays
        /// Guid.Empty.
        /// </summary>
        public CommunicateCaseUpdateNotFoundException(Guid id) : this(string.Format(GuidMessageTemplate, id)) { }
    }
}
