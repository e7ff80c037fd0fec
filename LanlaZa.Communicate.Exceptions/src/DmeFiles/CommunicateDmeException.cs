/*
 * Common base for dme errors with only pass-through constructors, so the not-found and
 * authorization variants can be caught together.
 */
using System;

namespace LanlaZa.Communicate.Exceptions.DmeFiles
{
    public class CommunicateDmeException : CommunicateBaseException
    {
        public CommunicateDmeException() { }
        public CommunicateDmeException(string message) : base(message) { }
        public CommunicateDmeException(string message, Exception innerException) : base(message, innerException) { }
    }
}
