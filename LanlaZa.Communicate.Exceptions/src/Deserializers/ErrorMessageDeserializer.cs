/*
 * Turns a default .NET exception message into a bare type name by deleting fixed wrapper
 * fragments.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanlaZa.Communicate.Exceptions.Deserializers
{
    internal class ErrorMessageDeserializer
    {
        /// <summary>
        /// Fragments are removed in list order, so "Exception of type 'A.B' was thrown." becomes
        /// "A.B"; text without them comes back unchanged.
        /// </summary>
        internal string GetType(string content)
        {
            return ExcessTextFragmentsInErrorMessages.Aggregate(
                content,
                (current, excessTextFragment) => current.Replace(excessTextFragment, string.Empty));
        }

        private static readonly IList<string> ExcessTextFragmentsInErrorMessages = new List<string>
        {
            "Exception of type '",
            "' was thrown."
        };
    }
}
