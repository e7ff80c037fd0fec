/*
 * Publicly constructible exception that derives straight from the root, outside the general,
 * order-exchange and validation branches, so only handlers for it or the root catch it.
 */
using System;

namespace LanlaZa.Communicate.Exceptions
{
    public class ExceptionCouldNotBeReconstitutedException : CommunicateBaseException
    {
        public ExceptionCouldNotBeReconstitutedException()
        { }
        public ExceptionCouldNotBeReconstitutedException(string message) : base(message)
        { }
        public ExceptionCouldNotBeReconstitutedException(string message, Exception innerException) :
            base(message, innerException)
        { }
    }
}
