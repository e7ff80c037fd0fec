/*
 * Handler signature taking a sender and ScrolledEventArgs for scroll notifications.
 */
namespace CommunicateApp.Droid.UI.Custom
{
    public delegate void ScrolledEventDelegate(object sender, ScrolledEventArgs args);
}
