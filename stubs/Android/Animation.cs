// Stand-in for Android.Animation (property animators end at once with their final values and raise their events) and
// Android.Views.Animations (view animations end after their duration).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Animation
{
    /// <summary>
    /// Property animators finish inside Start, and view animations finish in one PostDelayed
    /// callback, so no intermediate frame is ever produced.
    /// </summary>
    public interface ITypeEvaluator : IJavaObject
    {
        Java.Lang.Object Evaluate(float fraction, Java.Lang.Object startValue, Java.Lang.Object endValue);
    }

    public class ArgbEvaluator : Java.Lang.Object, ITypeEvaluator
    {
        public Java.Lang.Object Evaluate(float fraction, Java.Lang.Object startValue, Java.Lang.Object endValue)
        {
            int s = (int)startValue, e = (int)endValue;
            int Mix(int shift) => (int)(((s >> shift) & 255) + fraction * (((e >> shift) & 255) - ((s >> shift) & 255))) << shift;
            return Mix(24) | Mix(16) | Mix(8) | Mix(0);
        }
    }

    public abstract class Animator : Java.Lang.Object
    {
        public event EventHandler AnimationEnd;
        public event EventHandler AnimationCancel;

        public long StartDelay { get; set; }
        public virtual long Duration { get; protected set; } = 300;
        public ITimeInterpolator Interpolator { get; private set; }

        public virtual void SetInterpolator(ITimeInterpolator value) => Interpolator = value;

        /// <summary>Runs to the end at once: final values are set, then AnimationEnd is raised.</summary>
        public virtual void Start()
        {
            // StartDelay is never read; Android waits it out and animates over Duration on later
            // frames.
            Finish();
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        internal abstract void Finish();

        /// <summary>Animators end as they start, so there is never a running one to cancel.</summary>
        public virtual void Cancel() { }

    }

    public class ValueAnimator : Animator
    {
        private readonly List<IAnimatorUpdateListener> _listeners = new List<IAnimatorUpdateListener>();
        private Java.Lang.Object[] _values = new Java.Lang.Object[0];
        private ITypeEvaluator _evaluator;

        public Java.Lang.Object AnimatedValue { get; private set; }

        public static ValueAnimator OfInt(params int[] values) { var a = new ValueAnimator(); a.SetIntValues(values); return a; }

        public void SetIntValues(params int[] values) => _values = values.Select(v => (Java.Lang.Object)v).ToArray();
        internal void SetFloatValues(params float[] values) => _values = values.Select(v => (Java.Lang.Object)v).ToArray();
        public void SetEvaluator(ITypeEvaluator value) => _evaluator = value;
        public virtual ValueAnimator SetDuration(long duration) { Duration = duration; return this; }
        public void AddUpdateListener(IAnimatorUpdateListener listener) => _listeners.Add(listener);

        internal override void Finish()
        {
            if (_values.Length == 0) return;
            AnimatedValue = _evaluator != null && _values.Length > 1 ? _evaluator.Evaluate(1f, _values[0], _values[_values.Length - 1]) : _values[_values.Length - 1];
            Apply(AnimatedValue);
            // Listeners get a single update with the final value, unlike Android's per-frame
            // updates.
            foreach (var l in _listeners.ToList()) l.OnAnimationUpdate(this);
        }

        internal virtual void Apply(Java.Lang.Object value) { }

        public interface IAnimatorUpdateListener : IJavaObject
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }

    }

    /// <summary>Animates a named property of a view (x, y, alpha, scaleX, backgroundColor...).</summary>
    public sealed class ObjectAnimator : ValueAnimator
    {
        private Java.Lang.Object _target;
        private string _propertyName;
        private Property _property;

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
            => Make(target, propertyName, null, a => a.SetFloatValues(values));
        public static ObjectAnimator OfFloat(Java.Lang.Object target, Property property, params float[] values)
            => Make(target, property.Name, property, a => a.SetFloatValues(values));
        public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values)
            => Make(target, propertyName, null, a => a.SetIntValues(values));

        private static ObjectAnimator Make(Java.Lang.Object target, string name, Property property, Action<ObjectAnimator> values)
        {
            var a = new ObjectAnimator { _target = target, _propertyName = name, _property = property };
            values(a);
            return a;
        }

        public override ValueAnimator SetDuration(long duration) { Duration = duration; return this; }

        internal override void Apply(Java.Lang.Object value)
        {
            if (_property != null) { _property.Set(_target, value); return; }
            if (!(_target is View v)) return;
            float F() => Convert.ToSingle(value.ToNet());
            // Other property names, and targets that are not views, are ignored; Android calls the
            // matching setter by reflection.
            switch (_propertyName)
            {
                case "x": v.SetX(F()); break;
                case "y": v.SetY(F()); break;
                case "alpha": v.Alpha = F(); break;
                case "scaleX": v.ScaleX = F(); break;
                case "scaleY": v.ScaleY = F(); break;
                case "translationX": v.TranslationX = F(); break;
                case "translationY": v.TranslationY = F(); break;
                case "rotation": v.Rotation = F(); break;
                case "backgroundColor": v.SetBackgroundColor(new Color((int)value)); break;
            }
        }
    }

    public class AnimatorSet : Animator
    {
        private readonly List<Animator> _children = new List<Animator>();

        public Builder Play(Animator anim) { _children.Add(anim); return new Builder(this); }
        public AnimatorSet SetDuration(long duration) { Duration = duration; return this; }
        /// <summary>
        /// The set's duration is not passed on to its children, as Android's SetDuration does.
        /// </summary>
        internal override void Finish() { foreach (var c in _children) c.Start(); }

        public class Builder : Java.Lang.Object
        {
            private readonly AnimatorSet _set;
            internal Builder(AnimatorSet set) { _set = set; }
            public Builder With(Animator anim) { _set._children.Add(anim); return this; }
        }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : ITimeInterpolator { }

    public class LinearInterpolator : Java.Lang.Object, IInterpolator { }

    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator { }

    public enum RepeatMode { Restart = 1, Reverse = 2 }

    public class Transformation : Java.Lang.Object
    {
        internal float Alpha { get; set; } = 1f;
    }

    /// <summary>A view animation: after its duration it applies its end state and raises AnimationEnd, unless a newer one replaced it on the view.</summary>
    public class Animation : Java.Lang.Object
    {

        public Animation() { }

        public long Duration { get; set; }
        public bool FillAfter { get; set; }
        public IInterpolator Interpolator { get; set; }
        public int RepeatCount { get; set; }
        public RepeatMode RepeatMode { get; set; } = RepeatMode.Restart;
        private bool HasEnded { get; set; }
        internal View View { get; private set; }

        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }
        public virtual bool WillChangeBounds() => true;
        /// <summary>
        /// Marks it ended so AnimationEnd is never raised; Android raises it when cancelling a
        /// started animation.
        /// </summary>
        public void Cancel() => HasEnded = true;

        internal void RunOn(View view)
        {
            View = view;
            HasEnded = false;
            if (RepeatCount == -1) return;
            view.PostDelayed(() =>
            {
                if (HasEnded || view.Animation != this) return;
                // Always 1f, whatever the RepeatMode or Interpolator; in Android, Reverse with an
                // odd RepeatCount ends at 0.
                ApplyTransformation(1f, new Transformation());
                HasEnded = true;
                AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
            }, Duration * (RepeatCount + 1));
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

    }

    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha) { FromAlpha = fromAlpha; ToAlpha = toAlpha; }
        private float FromAlpha { get; }
        private float ToAlpha { get; }
        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            t.Alpha = FromAlpha + (ToAlpha - FromAlpha) * interpolatedTime;
            // Android leaves View.Alpha as is and only draws the transformation.
            if (FillAfter && View != null) View.Alpha = t.Alpha;
        }
        public override bool WillChangeBounds() => false;
    }

    public class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees, float pivotX, float pivotY) { }
    }
}
