/*
 * Reports whether a WebException's status is a connect failure, name resolution failure or unknown
 * error, each treated as no internet.
 */
using System.Net;

namespace LanlaZa.Communicate.Exceptions.Validators
{
    public class InternetValidator
    {
        public static bool NoInternet(WebException e)
        {
            return e.Status == WebExceptionStatus.ConnectFailure
                || e.Status == WebExceptionStatus.NameResolutionFailure
                || e.Status == WebExceptionStatus.UnknownError;
        }
    }
}
