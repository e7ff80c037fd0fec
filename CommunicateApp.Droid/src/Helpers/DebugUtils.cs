/*
 * Sends diagnostics to App Center: an exception, when given, becomes a handled error tagged with
 * the method name, and a Debug event with method name and message is always sent.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace CommunicateApp.Droid.Helpers
{
    public static class DebugUtils
    {
        public static void ReportToAppCenter(Exception e, string message, string methodName)
        {
            if (e != null)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { "Where", methodName } });
            }
            Analytics.TrackEvent("Debug", new Dictionary<string, string> { { "MethodName", methodName }, { "Message", message } });
        }

    }
}
