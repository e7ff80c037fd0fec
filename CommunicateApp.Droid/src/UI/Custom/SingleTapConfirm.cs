/*
 * A gesture listener that reports each single tap-up as handled.
 */
using Android.Views;

namespace CommunicateApp.Droid.UI.Custom
{
    class SingleTapConfirm : GestureDetector.SimpleOnGestureListener
    {
        public override bool OnSingleTapUp(MotionEvent e)
        {
            return true;
        }
    }
}
