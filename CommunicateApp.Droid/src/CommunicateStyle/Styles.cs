namespace CommunicateStyle
{
    /// <summary>
    /// The app's look where the shared screens ask for it.
    /// </summary>
    public static class Styles
    {
        /// <summary>
        /// The login screen shows the app's launcher icon as its logo.
        /// </summary>
        public static int LogoResource => CommunicateApp.Droid.Resource.Mipmap.ic_launcher;
    }
}
