/*
 * Shared base exception for this client, passing its message straight to Exception.
 */
using System;

namespace LanlaZa.Identity.TreatmentGroups.Client.Exceptions
{
    public class BaseException : Exception
    {
        public BaseException(string message) : base(message)
        {
        }
    }
}
