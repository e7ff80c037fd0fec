/*
 * Null-argument variant of the argument exception, recording the parameter name through the base
 * class.
 */
using System;

namespace LanlaZa.Communicate.Exceptions.Argument
{
    public class CommunicateArgumentNullException : CommunicateArgumentException
    {
        public CommunicateArgumentNullException() { }
        /// <summary>
        /// The single string is passed as both the message and the parameter name.
        /// </summary>
        public CommunicateArgumentNullException(string parameterName) : base(parameterName, parameterName) {}
        public CommunicateArgumentNullException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Takes the name first and the message second, the reverse of the base constructor, and
        /// swaps them when forwarding.
        /// </summary>
        public CommunicateArgumentNullException(string parameterName, string message) : base(message, parameterName) { }
    }
}
