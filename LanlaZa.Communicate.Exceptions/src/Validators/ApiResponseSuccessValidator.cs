/*
 * Turns an HTTP response into either a silent return or a thrown exception. Successful status
 * codes pass; otherwise the body is read and an exception type is chosen from it. JSON bodies are
 * looked up by their "ExceptionType" value and other bodies through ErrorMessageDeserializer, and
 * any name that does not resolve to an Exception subclass falls back to Exception.
 * ExceptionFactory builds the instance that is thrown, and the synchronous entry runs the
 * asynchronous one and unwraps the resulting AggregateException.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LanlaZa.Communicate.Exceptions.Aggregate;
using LanlaZa.Communicate.Exceptions.Argument;
using LanlaZa.Communicate.Exceptions.Deserializers;
using LanlaZa.Communicate.Exceptions.Extensions;
using LanlaZa.Communicate.Exceptions.Factory;

namespace LanlaZa.Communicate.Exceptions.Validators
{
    public class ApiResponseSuccessValidator : IResponseValidator
    {
        public void ValidateResponse(HttpResponseMessage httpResponseMessage)
        {
            try
            {
                // Running on the thread pool and blocking with Wait means failures arrive wrapped
                // in an AggregateException, which is handled below.
                Task.Run(() => ValidateResponseAsync(httpResponseMessage)).Wait();
            }
            catch (AggregateException e)
            {
                // Prefers the first inner exception recognised as a communicate exception;
                // otherwise the first inner exception of any kind is rethrown.
                foreach (var innerException in e.Flatten().InnerExceptions)
                {
                    if (innerException.IsCommunicateException())
                    {
                        throw innerException;
                    }
                }

                throw e.Flatten().InnerExceptions.First();
            }
        }

        public async Task ValidateResponseAsync(HttpResponseMessage httpResponseMessage)
        {
            try
            {
                if (httpResponseMessage == null
                    || httpResponseMessage.Content == null)
                {
                    // This throw is itself caught by the general handler below and wrapped in a
                    // CommunicateAggregateException.
                    throw new CommunicateArgumentNullException(nameof(httpResponseMessage),
                        $"The supplied {nameof(HttpResponseMessage)} or its Content member was null");
                }

                // Any 2xx status ends validation without reading the body.
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    return;
                }

                ThrowFromResponseContent(await httpResponseMessage.Content.ReadAsStringAsync());
            }
            catch (AggregateException e)
            {
                foreach (var innerException in e.Flatten().InnerExceptions)
                {
                    if (innerException.IsCommunicateException())
                    {
                        // When any flattened inner exception is a communicate exception, all of
                        // them are kept together in one aggregate.
                        throw new CommunicateAggregateException(e.Flatten().InnerExceptions);
                    }
                }

                throw e.Flatten().InnerExceptions.First();
            }
            catch (Exception e)
            {
                throw new CommunicateAggregateException(new[] { e });
            }
        }

        private static void ThrowFromResponseContent(string content)
        {
            if (content.IsJson())
            {
                // There is a possibility that we can deserialize and throw an exception object.
                DeserializeAndThrow(content);
            }
            else
            {
                // Something that is not json can come back, which still is an error (Method not allowed etc).
                ReadAndThrow(content);
            }
        }

        private static void DeserializeAndThrow(string contentReadAsString)
        {
            var jsonDeserializer = new JsonDeserializer();
            // Because deserialized is dynamic, the ResolveExceptionType overload and the Throw
            // argument are bound at run time from its actual type.
            dynamic deserialized = jsonDeserializer.Deserialize(contentReadAsString);
            var exceptionType = ResolveExceptionType(deserialized);
            Throw(exceptionType, deserialized);
        }

        private static void ReadAndThrow(string content)
        {
            // Json was not able to deserialize from received content, the content may have been
            // something that is not json and in this case the type might be javascript.
            var exceptionType = ResolveExceptionType(content);
            // Only the plain Exception fallback receives the raw content; Throw never returns, so
            // the call after this block runs only for a resolved specific type.
            if (exceptionType == typeof(Exception))
            {
                Throw(exceptionType, content);
            }

            Throw(exceptionType, null);
        }

        private static Type ResolveExceptionType(JObject content)
        {
            var contentExceptionType = content.GetValue("ExceptionType");

            // A missing "ExceptionType" gives Exception, while a name that Type.GetType cannot
            // resolve gives null here.
            return contentExceptionType == null 
                ? typeof(Exception) 
                : RestrictToExceptionType(Type.GetType((string)contentExceptionType));
        }

        private static Type RestrictToExceptionType(Type type)
        {
            // For example, System.InvalidOperationException stays as it is, System.String becomes
            // Exception, and null passes through unchanged.
            return type == null || typeof(Exception).IsAssignableFrom(type)
                ? type
                : typeof(Exception);
        }

        private static Type ResolveExceptionType(string content)
        {
            var errorMessageDeserializer = new ErrorMessageDeserializer();
            var typeString = errorMessageDeserializer.GetType(content);

            try
            {
                // A null or malformed type string makes Type.GetType throw or return null, and
                // both cases end as Exception.
                return RestrictToExceptionType(Type.GetType(typeString)) ?? typeof(Exception);
            }
            catch (Exception)
            {
                return typeof(Exception);
            }
        }

        private static void Throw(Type exceptionType, dynamic responseContent)
        {
            var exceptionFactory = new ExceptionFactory();
            throw exceptionFactory.CreateException(exceptionType, responseContent);
        }
    }
}
