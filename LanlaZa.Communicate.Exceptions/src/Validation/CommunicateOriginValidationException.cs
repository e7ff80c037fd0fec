/*
 * Validation exception with public constructors that forward unchanged to the validation base;
 * handlers catching the validation exception or the root also catch it.
 */
using System;
using LanlaZa.Communicate.Exceptions;

namespace LanlaZa.Communicate.Exceptions.Validation
{
    public class CommunicateOriginValidationException : CommunicateValidationException
    {
        public CommunicateOriginValidationException()
        { }
        public CommunicateOriginValidationException(string message) : base(message)
        { }
        public CommunicateOriginValidationException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
