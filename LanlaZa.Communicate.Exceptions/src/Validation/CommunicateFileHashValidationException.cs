/*
 * Validation exception with public constructors that forward unchanged to the validation base, so
 * catching the validation exception or the root also catches it.
 */
using System;
using LanlaZa.Communicate.Exceptions;

namespace LanlaZa.Communicate.Exceptions.Validation
{
    public class CommunicateFileHashValidationException : CommunicateValidationException
    {
        public CommunicateFileHashValidationException()
        { }
        public CommunicateFileHashValidationException(string message) : base(message)
        { }
        public CommunicateFileHashValidationException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
