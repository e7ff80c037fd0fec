/*
 * Concrete general exception under the abstract root, with public constructors; the not-found
 * exception derives from it, so catching this also catches that.
 */
using System;

namespace LanlaZa.Communicate.Exceptions
{
    public class CommunicateException : CommunicateBaseException
    {
        public CommunicateException()
        { }
        public CommunicateException(string message) : base(message)
        { }
        public CommunicateException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
