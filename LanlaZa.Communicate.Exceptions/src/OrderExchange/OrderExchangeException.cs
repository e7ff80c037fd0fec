/*
 * Root of the order-exchange branch: it is not abstract, yet its constructors are protected, so
 * only deriving types can create instances.
 */
using System;

namespace LanlaZa.Communicate.Exceptions.OrderExchange
{
    public class OrderExchangeException : CommunicateBaseException
    {
        protected OrderExchangeException()
        { }
        protected OrderExchangeException(string message) : base(message)
        { }
        protected OrderExchangeException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
