/*
 * Validation exception with public constructors that only forward to the validation base; it does
 * not derive from the framework's InvalidOperationException, so handlers for that miss it.
 */
using System;
using LanlaZa.Communicate.Exceptions;

namespace LanlaZa.Communicate.Exceptions.Validation
{
    public class CommunicateInvalidOperationException : CommunicateValidationException
    {
        public CommunicateInvalidOperationException()
        { }
        public CommunicateInvalidOperationException(string message) : base(message)
        { }
        public CommunicateInvalidOperationException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
