/*
 * Tells whether an exception is a CommunicateBaseException or CommunicateAggregateException,
 * subclasses included, separating these from any other failure.
 */
using System;
using LanlaZa.Communicate.Exceptions.Aggregate;

namespace LanlaZa.Communicate.Exceptions.Extensions
{
    public static class CommunicateExceptionExtentions
    {
        public static bool IsCommunicateException(this Exception exception)
        {
            return exception is CommunicateBaseException
                || exception is CommunicateAggregateException;
        }
    }
}
