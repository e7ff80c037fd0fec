/*
 * Holds app-wide constants: the storage permissions the app requests with their request codes,
 * default UI size and timing values, a placeholder-free set of identifiers used as intent or
 * bundle keys, and numeric codes for the steps of the guide.
 */
using System.Runtime.CompilerServices;

namespace CommunicateApp.Droid;

internal static class ApplicationParameters
{
    public enum PermissionType
    {
        WRITE_EXTERNAL_STORAGE,
        READ_EXTERNAL_STORAGE
    }

    public const int PermsRequestCodeTakePhoto = 100;
    public const int PermsRequestCodeImportFromGallery = 101;
    public const int PermsRequestCreateSmileDesign = 102;

    /// <summary>
    /// Lists the same permissions as PermissionType and in the same order, so an enum value's
    /// ordinal indexes its matching entry here.
    /// </summary>
    public static readonly string[] Perms =
    {
        Android.Manifest.Permission.WriteExternalStorage,
        Android.Manifest.Permission.ReadExternalStorage
    };

    public const int DefaultActionBarSize = 56; 
    public const int DefaultAnimationDuration = 500;
    public const string MobileCenterId = "YOUR_MOBILE_CENTER_APP_ID";

    public const int GuideEnableDelay = 500;
    public const int LightChangeDuration = 1000;
    public const string TabletType = "tablet";

    public const string UpdateForCaseId = nameof(UpdateForCaseId);

    /// <summary>
    /// Guide case codes run from 101 to 106, one per guide step.
    /// </summary>
    public const int ColorsGuideCase = 101;

    public const int BackgroundGuideCase = 102;

    public const int TakeScreenshotGuideCase = 103;

    public const int AddDrawingsGuideCase = 104;

    public const int AddArrowsGuideCase = 105;

    public const int DoneButtonGuideCase = 106;
}
