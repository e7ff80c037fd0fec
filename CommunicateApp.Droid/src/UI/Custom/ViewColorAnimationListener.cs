using Android.Animation;
using Android.App;
using Android.Graphics;
using Android.Views;

namespace CommunicateApp.Droid.UI.Custom
{
    /// <summary>
    /// Applies each colour of a colour animation: to an activity's status bar, or to a view's
    /// background.
    /// </summary>
    public class ViewColorAnimationListener : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
    {
        private readonly Activity _activity;
        private readonly View _view;

        public ViewColorAnimationListener(Activity activity)
        {
            _activity = activity;
        }

        public ViewColorAnimationListener(View view)
        {
            _view = view;
        }

        public void OnAnimationUpdate(ValueAnimator animation)
        {
            var color = new Color((int)animation.AnimatedValue);
            if (_activity != null)
                _activity.Window.SetStatusBarColor(color);
            else
                _view.SetBackgroundColor(color);
        }
    }
}
