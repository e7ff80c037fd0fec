/*
 * Dme-not-found exception whose id constructor turns a Guid into a fixed not-found message.
 */
using System;

namespace LanlaZa.Communicate.Exceptions.DmeFiles
{
    public class CommunicateDmeNotFoundException : CommunicateDmeException
    {
        /// <summary>
        /// Format template whose only placeholder {0} takes the requested id.
        /// </summary>
        private const string GuidMessageTemplate = @"No dme with Id {0} could be found.";

        public CommunicateDmeNotFoundException() { }
        public CommunicateDmeNotFoundException(string message) : base(message) { }
        public CommunicateDmeNotFoundException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Delegates to the message constructor, so nothing but the text records which id was
        /// missing.
        /// </summary>
        public CommunicateDmeNotFoundException(Guid id) : this(string.Format(GuidMessageTemplate, id)) { }
    }
}
