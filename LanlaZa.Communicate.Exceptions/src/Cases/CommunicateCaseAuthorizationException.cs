/*
 * Case-level permission exception that, besides the standard constructors, can build its message
 * from a case id.
 */
using System;

namespace LanlaZa.Communicate.Exceptions.Cases
{
    public class CommunicateCaseAuthorizationException : CommunicateCaseException
    {
        /// <summary>
        /// Composite format string; {0} receives the Guid.
        /// </summary>
        private const string GuidMessageTemplate = @"You don't have permission to access case {0}.";

        public CommunicateCaseAuthorizationException() { }
        public CommunicateCaseAuthorizationException(string message) : base(message) { }
        public CommunicateCaseAuthorizationException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Only the formatted text records the id; the inherited CaseId keeps its default
        /// Guid.Empty because the message-only constructor is used.
        /// </summary>
        public CommunicateCaseAuthorizationException(Guid id) : this(string.Format(GuidMessageTemplate, id)) { }
    }
}
