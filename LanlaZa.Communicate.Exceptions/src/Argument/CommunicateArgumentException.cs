/*
 * Argument-error exception that can carry the name of the offending parameter alongside the
 * message and an optional inner exception.
 */
using System;

namespace LanlaZa.Communicate.Exceptions.Argument
{
    public class CommunicateArgumentException : CommunicateException
    {
        /// <summary>
        /// Null unless one of the two constructors taking parameterName is used; the private setter
        /// fixes it after construction.
        /// </summary>
        public virtual string ParameterName { get; private set; }

        public CommunicateArgumentException() {}
        public CommunicateArgumentException(string message) : base(message) {}
        public CommunicateArgumentException(string message, Exception innerException) : base(message, innerException) {}
        public CommunicateArgumentException(string message, string parameterName) : base(message) { ParameterName = parameterName;  }
        public CommunicateArgumentException(string message, string parameterName, Exception innerException) : base(message, innerException) { ParameterName = parameterName; }
    }
}
