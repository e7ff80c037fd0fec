using System;

namespace LanlaZa.Mobile.HttpHandling.Exceptions
{
    /// <summary>
    /// A request could not be made, for example because access was revoked and no token is left.
    /// </summary>
    public class RequestFailedException : Exception
    {
        public RequestFailedException()
        {
        }
    }
}
