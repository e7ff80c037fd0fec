/*
 * Bridges a ValueAnimator to C# code: on each animation frame it casts the animator's current
 * value to int and passes it to the AnimationUpdate delegate, if one is set.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Views;

namespace CommunicateApp.Droid.UI.Custom
{
    public class AnimationListener : View, ValueAnimator.IAnimatorUpdateListener
    {
        public Action<int>? AnimationUpdate;

        public AnimationListener(Context context) : base(context)
        {
        }

        public void OnAnimationUpdate(ValueAnimator? animation)
        {
            AnimationUpdate?.Invoke((int)animation.AnimatedValue);
        }
    }
}
