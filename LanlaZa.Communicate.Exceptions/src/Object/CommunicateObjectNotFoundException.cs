/*
 * Not-found exception under the general exception; besides the usual constructors it builds its
 * message from a type's short name, with or without an identifier.
 */
using System;

namespace LanlaZa.Communicate.Exceptions.Object
{
    public class CommunicateObjectNotFoundException : CommunicateException
    {
        private const string TypeMessageTemplate = "Could not find an object of type {0}";
        private const string TypeAndIdMessageTemplate = "{0} not found. Id: {1}";

        public CommunicateObjectNotFoundException()
        { }
        public CommunicateObjectNotFoundException(string message) : base(message)
        { }
        public CommunicateObjectNotFoundException(string message, Exception innerException) : base(message, innerException)
        { }
        /// <summary>
        /// A null type throws NullReferenceException while the message is built; a type named
        /// Invoice gives "Could not find an object of type Invoice".
        /// </summary>
        public CommunicateObjectNotFoundException(Type objectType) : base(string.Format(TypeMessageTemplate, objectType.Name))
        { }
        /// <summary>
        /// Type Invoice with id "42" gives "Invoice not found. Id: 42"; a null id is formatted as
        /// empty text.
        /// </summary>
        public CommunicateObjectNotFoundException(Type objectType, string objectId) : base(
            string.Format(TypeAndIdMessageTemplate, objectType.Name, objectId))
        { }
    }
}
