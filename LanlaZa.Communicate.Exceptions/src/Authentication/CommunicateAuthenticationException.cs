/*
 * Exception for authentication failures whose three constructors forward unchanged to
 * CommunicateBaseException; it adds no state of its own.
 */
using System;

namespace LanlaZa.Communicate.Exceptions.Authentication
{
    public class CommunicateAuthenticationException : CommunicateBaseException
    {
        public CommunicateAuthenticationException() { }
        public CommunicateAuthenticationException(string message) : base(message) { }
        public CommunicateAuthenticationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
