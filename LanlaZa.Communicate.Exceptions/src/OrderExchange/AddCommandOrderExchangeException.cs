/*
 * Order-exchange exception whose public constructors only forward to the protected parent ones, so
 * unlike its parent it can be created directly by callers.
 */
using System;
using LanlaZa.Communicate.Exceptions;

namespace LanlaZa.Communicate.Exceptions.OrderExchange
{
    public class AddCommandOrderExchangeException : OrderExchangeException
    {
        public AddCommandOrderExchangeException()
        { }
        public AddCommandOrderExchangeException(string message) : base(message)
        { }
        public AddCommandOrderExchangeException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
