/*
 * Permission exception for dme items, able to build its message from the Guid of the refused item.
 */
using System;

namespace LanlaZa.Communicate.Exceptions.DmeFiles
{
    public class CommunicateDmeAuthorizationException : CommunicateDmeException
    {
        /// <summary>
        /// string.Format replaces {0} with the Guid in its default hyphenated form.
        /// </summary>
        private const string GuidMessageTemplate = @"You don't have permission to access dme {0}.";

        public CommunicateDmeAuthorizationException() { }
        public CommunicateDmeAuthorizationException(string message) : base(message) { }
        public CommunicateDmeAuthorizationException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Chains through this class's message constructor on to the dme base.
        /// </summary>
        public CommunicateDmeAuthorizationException(Guid id) : this(string.Format(GuidMessageTemplate, id)) { }
    }
}
