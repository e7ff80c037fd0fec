/*
 * Order-exchange exception whose public constructors only forward to the protected parent ones,
 * letting callers create it directly, alongside the add-command exception.
 */
using System;
using LanlaZa.Communicate.Exceptions;

namespace LanlaZa.Communicate.Exceptions.OrderExchange
{
    public class UpdateCommandOrderExchangeException : OrderExchangeException
    {
        public UpdateCommandOrderExchangeException()
        { }
        public UpdateCommandOrderExchangeException(string message) : base(message)
        { }
        public UpdateCommandOrderExchangeException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
