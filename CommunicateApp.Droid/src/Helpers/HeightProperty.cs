/*
 * Lets property animators read and write a view's height: Get returns its current Height, and Set
 * replaces its layout parameters with FrameLayout ones of parent width and the given height.
 */
using Android.Util;
using Android.Views;
using Java.Lang;
using Object = Java.Lang.Object;

namespace CommunicateApp.Droid.Helpers
{
    public class HeightProperty : Property
    {
        public HeightProperty() : base(Java.Lang.Integer.Type, "Height")
        {
        }

        public override Object Get(Object object1)
        {
            return ((View)object1).Height;
        }

        public override void Set(Object object1, Object value)
        {
            ((View)object1).LayoutParameters = new Android.Widget.FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)value); ;
        }
    }
}
