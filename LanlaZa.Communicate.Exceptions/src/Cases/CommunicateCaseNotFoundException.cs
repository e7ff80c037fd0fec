/*
 * Case-not-found exception whose id constructor formats the missing case's Guid into a fixed
 * message.
 */
using System;

namespace LanlaZa.Communicate.Exceptions.Cases
{
    public class CommunicateCaseNotFoundException : CommunicateCaseException
    {
        private const string GuidMessageTemplate = @"No case with Id {0} could be found.";

        public CommunicateCaseNotFoundException() { }
        public CommunicateCaseNotFoundException(string message) : base(message) { }
        public CommunicateCaseNotFoundException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Routes through the message constructor, so the id lives only in the text and the
        /// inherited CaseId stays Guid.Empty.
        /// </summary>
        public CommunicateCaseNotFoundException(Guid id) : this(string.Format(GuidMessageTemplate, id)) { }
    }
}
