/*
 * Subtype of the order-exchange exception whose constructors are all protected, so instances come
 * only from types deriving from it.
 */
using System;

namespace LanlaZa.Communicate.Exceptions.OrderExchange
{
    public class OrderExchangeValidationException : OrderExchangeException
    {
        protected OrderExchangeValidationException()
        { }
        protected OrderExchangeValidationException(string message) : base(message)
        { }
        protected OrderExchangeValidationException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
