using AndroidX.Fragment.App;

namespace LanlaZa.Mobile.Droid.Shared.AppSetup
{
    /// <summary>
    /// Holds the activity that is on screen, so the sign-in flows and dialogs started outside an
    /// activity know where to show themselves.
    /// </summary>
    public interface ICurrentActivityContainer
    {
        FragmentActivity CurrentActivity { get; set; }
    }
}
