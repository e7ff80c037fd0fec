/*
 * Decides from an Android MotionEvent whether scrolling should proceed, returning true or false.
 */
using Android.Views;

namespace CommunicateApp.Droid.UI.Custom
{
    public delegate bool ShouldScrollDelegate(MotionEvent e);
}
