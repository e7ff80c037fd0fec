/*
 * Groups several exceptions into one AggregateException subtype, which IsCommunicateException
 * accepts alongside CommunicateBaseException and its subclasses.
 */
using System;
using System.Collections.Generic;

namespace LanlaZa.Communicate.Exceptions.Aggregate
{
    public class CommunicateAggregateException : AggregateException
    {
        public CommunicateAggregateException(IEnumerable<Exception> innerExceptions)
            : base(innerExceptions)
        {
        }
    }
}
