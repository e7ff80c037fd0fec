/*
 * Supplies localized user-facing texts for HTTP failures: no connection, failed authentication,
 * wrong credentials, timeout, cancellation and a generic request failure.
 */
namespace LanlaZa.Mobile.HttpHandling.Exceptions
{
    public interface ILocalizedHttpErrorStrings
    {
        string NoInternetLocalizedString { get; }
        string AuthenticationFailedString { get; }
        string IncorrectUsernameOrPasswordString { get; }
        string ServerRequestTimeoutLocalizedString { get; }
        string CanceledLocalizedString { get; }
        string RequestFailedLocalizedString { get; }
    }
}
