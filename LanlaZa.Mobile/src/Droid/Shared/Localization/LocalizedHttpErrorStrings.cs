/*
 * Maps each request-failure message to a string resource and fetches it from the stored context on
 * every read.
 */
using Android.Content;
using LanlaZa.Mobile.HttpHandling.Exceptions;

namespace LanlaZa.Mobile.Droid.Shared.Localization
{
    /// <summary>
    /// The request-failure texts from the app's string resources, in the language of the given
    /// context.
    /// </summary>
    public class LocalizedHttpErrorStrings : ILocalizedHttpErrorStrings
    {
        /// <summary>
        /// Kept for the object's lifetime; every property calls GetString on it.
        /// </summary>
        private readonly Context _context;

        public LocalizedHttpErrorStrings(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// Nothing is cached: each access performs a fresh resource lookup through the context.
        /// </summary>
        public string NoInternetLocalizedString => _context.GetString(Resource.String.error_no_internet);
        public string AuthenticationFailedString => _context.GetString(Resource.String.error_authentication_failed);
        public string IncorrectUsernameOrPasswordString => _context.GetString(Resource.String.error_incorrect_username_or_password);
        public string ServerRequestTimeoutLocalizedString => _context.GetString(Resource.String.error_server_timeout);
        public string CanceledLocalizedString => _context.GetString(Resource.String.error_canceled);
        public string RequestFailedLocalizedString => _context.GetString(Resource.String.error_request_failed);
    }
}
