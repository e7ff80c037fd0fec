/*
 * Validation exception with public constructors that forward unchanged to the validation base; it
 * adds no state, so the message and inner exception are its only data.
 */
using System;
using LanlaZa.Communicate.Exceptions;

namespace LanlaZa.Communicate.Exceptions.Validation
{
    public class CommunicatePreviousFieldValidationException : CommunicateValidationException
    {
        public CommunicatePreviousFieldValidationException()
        { }
        public CommunicatePreviousFieldValidationException(string message) : base(message)
        { }
        public CommunicatePreviousFieldValidationException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
