/*
 * Authorization-failure exception with three constructors that pass message and inner exception
 * straight to CommunicateBaseException, adding no state.
 */
using System;

namespace LanlaZa.Communicate.Exceptions.Authorization
{
    public class CommunicateAuthorizationException : CommunicateBaseException
    {
        public CommunicateAuthorizationException() { }
        public CommunicateAuthorizationException(string message) : base(message) { }
        public CommunicateAuthorizationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
