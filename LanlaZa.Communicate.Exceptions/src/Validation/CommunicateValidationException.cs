/*
 * Public root of the validation branch, deriving directly from the abstract root; it is unrelated
 * to the order-exchange validation exception, which sits under the order-exchange branch.
 */
using System;
using LanlaZa.Communicate.Exceptions;

namespace LanlaZa.Communicate.Exceptions.Validation
{
    public class CommunicateValidationException : CommunicateBaseException
    {
        public CommunicateValidationException()
        { }
        public CommunicateValidationException(string message) : base(message)
        { }
        public CommunicateValidationException(string message, Exception innerException) 
            : base(message, innerException)
        { }
    }
}
