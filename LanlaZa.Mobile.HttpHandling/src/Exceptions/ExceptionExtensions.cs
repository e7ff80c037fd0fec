using System;

namespace LanlaZa.Mobile.HttpHandling.Exceptions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// True when an operation was cancelled, so callers can stay silent. An HttpClient timeout
        /// also arrives as a TaskCanceledException, but with a TimeoutException inside, and is not
        /// a cancellation.
        /// </summary>
        public static bool IsCancelationType(this Exception exception)
        {
            return exception is OperationCanceledException && !(exception.InnerException is TimeoutException);
        }
    }
}
