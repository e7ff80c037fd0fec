/*
 * Base exception for case errors that can record the affected case id and a list of actor ids. A
 * constructor overload exists for each combination, with and without an inner exception, so
 * subclasses and throwers choose how much context to attach.
 */
using System;
using System.Collections.Generic;

namespace LanlaZa.Communicate.Exceptions.Cases
{
    public class CommunicateCaseException : CommunicateBaseException
    {
        /// <summary>
        /// Guid.Empty when a constructor without caseId is used; the private setter means only
        /// constructors assign it.
        /// </summary>
        public Guid CaseId { get; private set; }
        /// <summary>
        /// Null unless a constructor taking actorIds is used; the caller's list reference is stored
        /// as given, so later changes to that list show through here.
        /// </summary>
        public List<Guid> ActorIds { get; private set; }

        public CommunicateCaseException() { }
        public CommunicateCaseException(string message) : base(message) { }
        public CommunicateCaseException(string message, Guid caseId) : base(message) { CaseId = caseId; }
        public CommunicateCaseException(string message, Guid caseId, List<Guid> actorIds) : base(message) { CaseId = caseId; ActorIds = actorIds; }
        public CommunicateCaseException(string message, Exception innerException) : base(message, innerException) { }
        public CommunicateCaseException(string message, Exception innerException, Guid caseId) : base(message, innerException) { CaseId = caseId; }
        public CommunicateCaseException(string message, Exception innerException, Guid caseId, List<Guid> actorIds) : base(message, innerException) { CaseId = caseId; ActorIds = actorIds; }
    }
}
