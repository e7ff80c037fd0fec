using System;
using System.Net.Http;
using System.Security.Authentication;
using Android.Content;
using LanlaZa.Mobile.Droid.Shared.Localization;
using LanlaZa.Mobile.HttpHandling.Exceptions;

namespace LanlaZa.Mobile.Droid.Shared.Dialogs
{
    public static class ExceptionMessageExtensions
    {
        /// <summary>
        /// Turns a failure into the text shown to the user: cancellations, timeouts, a request that
        /// got no answer and rejected sign-ins get their own texts, a message the app made itself (a
        /// Java.Lang.Exception) is shown as it is, everything else gets the general one.
        /// </summary>
        public static string Parse(this Exception exception, Context context)
        {
            ILocalizedHttpErrorStrings strings = new LocalizedHttpErrorStrings(context);

            if (exception is TimeoutException || exception.InnerException is TimeoutException)
                return strings.ServerRequestTimeoutLocalizedString;
            if (exception.IsCancelationType())
                return strings.CanceledLocalizedString;
            if (exception is HttpRequestException { StatusCode: null })
                return strings.NoInternetLocalizedString;
            if (exception is InvalidCredentialException)
                return strings.IncorrectUsernameOrPasswordString;
            if (exception is TokenException || exception is AuthenticationException)
                return strings.AuthenticationFailedString;
            if (exception.GetType() == typeof(Java.Lang.Exception))
                return exception.Message;

            return strings.RequestFailedLocalizedString;
        }
    }
}
