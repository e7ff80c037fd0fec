/*
 * Builds an exception of a requested type from dynamic response content, picking constructor
 * arguments by reflection. CreateException asks GenerateConstructorArguments for a message, plus
 * an inner exception carrying the content's stack trace text when a constructor can take one, then
 * instantiates the type. If that fails, the same steps are repeated for CommunicateException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LanlaZa.Communicate.Exceptions.Aggregate;
using LanlaZa.Communicate.Exceptions.Deserializers;
using LanlaZa.Communicate.Exceptions.Extensions;

namespace LanlaZa.Communicate.Exceptions.Factory
{
    internal class ExceptionFactory
    {
        /// <summary>
        /// Any failure here, such as no matching constructor or a missing ExceptionMessage member,
        /// switches to the fallback below; a failure in the fallback itself propagates.
        /// </summary>
        internal Exception CreateException(Type exceptionType, dynamic responseContent)
        {
            try
            {
                dynamic constructorArguments = GenerateConstructorArguments(exceptionType, responseContent);
                return (Exception) Activator.CreateInstance(exceptionType, constructorArguments);
            }

            catch
            {
                dynamic constructorArguments = GenerateConstructorArguments(typeof (CommunicateException), responseContent);
                return (Exception) Activator.CreateInstance(typeof (CommunicateException), constructorArguments);
            }
        }

        protected virtual object[] GenerateConstructorArguments(Type objectType, dynamic responseContent)
        {
            IList<dynamic> constructorArguments = new List<dynamic>();

            // Null content yields no arguments, so the parameterless constructor is chosen.
            if (responseContent == null)
            {
                return constructorArguments.ToArray();
            }

            var exceptionMessage = BuildExceptionMessage(objectType, responseContent);
            constructorArguments.Add(exceptionMessage);

            // Adds an inner exception only when some declared constructor takes the message and
            // one more parameter, one of them an Exception.
            if (!objectType.GetTypeInfo().DeclaredConstructors.Any(c => c.GetParameters().Count() >= constructorArguments.Count + 1 && c.GetParameters().Any(p => p.ParameterType == typeof(Exception))))
            {
                return constructorArguments.ToArray();
            }

            // The content's StackTrace text becomes the inner exception's message.
            var innerException = new Exception((string)responseContent.StackTrace);
            constructorArguments.Add(innerException);

            return constructorArguments.ToArray();
        }

        private static string BuildExceptionMessage(Type objectType, dynamic responseContent)
        {
            // Only exactly Exception gets the whole content's ToString text; every other type
            // reads its ExceptionMessage member.
            return objectType == typeof (Exception)
                ? responseContent.ToString()
                : responseContent.ExceptionMessage;
        }
    }
}
