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
        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd;
        public event EventHandler AnimationCancel;
        public event EventHandler AnimationRepeat;

        public long StartDelay { get; set; }
        public bool IsRunning { get; protected set; }
        public virtual long Duration { get; protected set; } = 300;
        public ITimeInterpolator Interpolator { get; private set; }

        public virtual void SetInterpolator(ITimeInterpolator value) => Interpolator = value;

        /// <summary>Runs to the end at once: final values are set, then AnimationEnd is raised.</summary>
        public virtual void Start()
        {
            AnimationStart?.Invoke(this, EventArgs.Empty);
            Finish();
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        internal abstract void Finish();

        public virtual void Cancel()
        {
            if (!IsRunning) return;
            IsRunning = false;
            AnimationCancel?.Invoke(this, EventArgs.Empty);
        }

        public virtual void End() { }
    }

    public class ValueAnimator : Animator
    {
        private readonly List<IAnimatorUpdateListener> _listeners = new List<IAnimatorUpdateListener>();
        private Java.Lang.Object[] _values = new Java.Lang.Object[0];
        private ITypeEvaluator _evaluator;

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public Java.Lang.Object AnimatedValue { get; private set; }
        public int RepeatCount { get; set; }
        public ValueAnimatorRepeatMode RepeatMode { get; set; }

        public static ValueAnimator OfInt(params int[] values) { var a = new ValueAnimator(); a.SetIntValues(values); return a; }
        public static ValueAnimator OfFloat(params float[] values) { var a = new ValueAnimator(); a.SetFloatValues(values); return a; }
        public static ValueAnimator OfObject(ITypeEvaluator evaluator, params Java.Lang.Object[] values)
        {
            var a = new ValueAnimator { _evaluator = evaluator };
            a._values = values;
            return a;
        }

        public void SetIntValues(params int[] values) => _values = values.Select(v => (Java.Lang.Object)v).ToArray();
        public void SetFloatValues(params float[] values) => _values = values.Select(v => (Java.Lang.Object)v).ToArray();
        public void SetObjectValues(params Java.Lang.Object[] values) => _values = values;
        public void SetEvaluator(ITypeEvaluator value) => _evaluator = value;
        public virtual ValueAnimator SetDuration(long duration) { Duration = duration; return this; }
        public void AddUpdateListener(IAnimatorUpdateListener listener) => _listeners.Add(listener);
        public void RemoveAllUpdateListeners() => _listeners.Clear();

        internal override void Finish()
        {
            if (_values.Length == 0) return;
            AnimatedValue = _evaluator != null && _values.Length > 1 ? _evaluator.Evaluate(1f, _values[0], _values[_values.Length - 1]) : _values[_values.Length - 1];
            Apply(AnimatedValue);
            foreach (var l in _listeners.ToList()) l.OnAnimationUpdate(this);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }

        internal virtual void Apply(Java.Lang.Object value) { }

        public interface IAnimatorUpdateListener : IJavaObject
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
            public ValueAnimator Animation { get; }
        }
    }

    public enum ValueAnimatorRepeatMode { Restart = 1, Reverse = 2 }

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
        public void PlayTogether(params Animator[] items) => _children.AddRange(items);
        public void PlaySequentially(params Animator[] items) => _children.AddRange(items);
        public AnimatorSet SetDuration(long duration) { Duration = duration; return this; }
        internal override void Finish() { foreach (var c in _children) c.Start(); }

        public class Builder : Java.Lang.Object
        {
            private readonly AnimatorSet _set;
            internal Builder(AnimatorSet set) { _set = set; }
            public Builder With(Animator anim) { _set._children.Add(anim); return this; }
            public Builder Before(Animator anim) { _set._children.Add(anim); return this; }
            public Builder After(Animator anim) { _set._children.Add(anim); return this; }
        }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : ITimeInterpolator { }

    public class BaseInterpolator : Java.Lang.Object, IInterpolator
    {
        public virtual float GetInterpolation(float input) => input;
    }

    public class LinearInterpolator : BaseInterpolator { }
    public class AccelerateInterpolator : BaseInterpolator { public override float GetInterpolation(float t) => t * t; }
    public class DecelerateInterpolator : BaseInterpolator
    {
        public DecelerateInterpolator() { }
        public DecelerateInterpolator(float factor) { }
        public override float GetInterpolation(float t) => 1 - (1 - t) * (1 - t);
    }
    public class AccelerateDecelerateInterpolator : BaseInterpolator { }
    public class OvershootInterpolator : BaseInterpolator { }

    public enum RepeatMode { Restart = 1, Reverse = 2 }

    public enum Dimension { Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2 }

    public class Transformation : Java.Lang.Object
    {
        public float Alpha { get; set; } = 1f;
        public Matrix Matrix { get; } = new Matrix();
    }

    /// <summary>A view animation: after its duration it applies its end state and raises AnimationEnd.</summary>
    public class Animation : Java.Lang.Object
    {
        public const int Infinite = -1;

        public Animation() { }

        public long Duration { get; set; }
        public bool FillAfter { get; set; }
        public bool FillBefore { get; set; } = true;
        public IInterpolator Interpolator { get; set; }
        public int RepeatCount { get; set; }
        public RepeatMode RepeatMode { get; set; } = RepeatMode.Restart;
        public long StartOffset { get; set; }
        public bool HasEnded { get; private set; }
        public bool HasStarted { get; private set; }
        internal View View { get; private set; }

        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;

        private IAnimationListener _listener;
        public void SetAnimationListener(IAnimationListener listener) => _listener = listener;

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }
        public virtual bool WillChangeBounds() => true;
        public virtual void Initialize(int width, int height, int parentWidth, int parentHeight) { }
        public void Cancel() => HasEnded = true;
        public void Reset() { HasEnded = false; HasStarted = false; }

        internal void RunOn(View view)
        {
            View = view;
            HasStarted = true;
            HasEnded = false;
            AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            _listener?.OnAnimationStart(this);
            if (RepeatCount == Infinite) return;
            view.PostDelayed(() =>
            {
                if (HasEnded) return;
                ApplyTransformation(1f, new Transformation());
                HasEnded = true;
                AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
                _listener?.OnAnimationEnd(this);
            }, StartOffset + Duration * (RepeatCount + 1));
        }

        public interface IAnimationListener : IJavaObject
        {
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
            void OnAnimationStart(Animation animation);
        }

        public class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public class AnimationRepeatEventArgs : EventArgs
        {
            public AnimationRepeatEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }
    }

    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha) { FromAlpha = fromAlpha; ToAlpha = toAlpha; }
        public float FromAlpha { get; }
        public float ToAlpha { get; }
        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            t.Alpha = FromAlpha + (ToAlpha - FromAlpha) * interpolatedTime;
            if (FillAfter && View != null) View.Alpha = t.Alpha;
        }
        public override bool WillChangeBounds() => false;
    }

    public class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees) { FromDegrees = fromDegrees; ToDegrees = toDegrees; }
        public RotateAnimation(float fromDegrees, float toDegrees, float pivotX, float pivotY) : this(fromDegrees, toDegrees) { }
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) : this(fromDegrees, toDegrees) { }
        public float FromDegrees { get; }
        public float ToDegrees { get; }
    }

    public class TranslateAnimation : Animation
    {
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
    }

    public class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY) { }
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }

    public class AnimationSet : Animation
    {
        private readonly List<Animation> _animations = new List<Animation>();
        public AnimationSet(bool shareInterpolator) { }
        public void AddAnimation(Animation a) => _animations.Add(a);
    }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Content.Context context, int id)
        {
            Content.Res.ResourceTable.Name(id, null);
            return new Animation { Duration = 300 };
        }
    }
}
