/*
 * Abstract root of every exception type below: catching it catches all of them, but it can never
 * be thrown directly.
 */
using System;

namespace LanlaZa.Communicate.Exceptions
{
    public abstract class CommunicateBaseException : Exception
    {
        protected CommunicateBaseException()
        { }
        protected CommunicateBaseException(string message) : base(message)
        { }
        protected CommunicateBaseException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
