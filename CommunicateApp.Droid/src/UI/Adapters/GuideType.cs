namespace CommunicateApp.Droid.UI.Adapters
{
    /// <summary>
    /// Selects which set of guide content is shown.
    /// </summary>
    public enum GuideType
    {
        General,
        ThreeDView,
        ImageFlow,
        // The 3D view's help shows the 3D guide, and in screenshot mode the guide to annotating
        // the image.
        Model3D = ThreeDView,
        Screenshot = ImageFlow
    }
}
