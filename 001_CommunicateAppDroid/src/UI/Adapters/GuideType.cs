namespace CommunicateApp.Droid.UI.Adapters
{
    /// <summary>
    /// Selects which set of guide content is shown.
    /// </summary>
    public enum GuideType
    {
        General,
        ThreeDView,
        ImageFlow
    }
}
