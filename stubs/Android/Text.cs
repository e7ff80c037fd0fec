// Stand-in for Android.Text and Android.Text.Style: spannable text keeps its characters and spans.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Runtime;

namespace Android.Text
{
    public interface IEditable : Java.Lang.ICharSequence { }
    public interface INoCopySpan : IJavaObject { }

    public interface ITextWatcher : INoCopySpan
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public enum SpanTypes { ExclusiveExclusive = 33, ExclusiveInclusive = 34, InclusiveExclusive = 17, InclusiveInclusive = 18 }

    public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
    {
        private readonly string _text;
        private readonly List<(Java.Lang.Object What, int Start, int End)> _spans = new List<(Java.Lang.Object, int, int)>();

        public SpannableString(string source) { _text = source ?? string.Empty; }
        public SpannableString(Java.Lang.ICharSequence source) { _text = source?.ToString() ?? string.Empty; }

        public int Length() => _text.Length;

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > _text.Length || start > end)
                throw new Java.Lang.IndexOutOfBoundsException($"setSpan ({start} ... {end}) ends beyond length {_text.Length}");
            // The flags are dropped here; Android keeps them with the span and returns them from
            // GetSpanFlags.
            _spans.Add((what, start, end));
        }

        public override string ToString() => _text;
    }

    internal class SpannableStringBuilder : SpannableString, IEditable
    {
        public SpannableStringBuilder(string text) : base(text) { }
    }

    public class TextChangedEventArgs : EventArgs
    {
        /// <summary>
        /// start, before and after are dropped here, while Xamarin's args also carry them as Start,
        /// BeforeCount and AfterCount.
        /// </summary>
        public TextChangedEventArgs(string text, int start, int before, int after)
        {
            Text = text;
        }
        public IEnumerable<char> Text { get; }
    }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
    }

}

namespace Android.Text.Style
{
    public class CharacterStyle : Java.Lang.Object { }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color) { }
    }

    public class TypefaceSpan : CharacterStyle
    {
        public TypefaceSpan(Typeface typeface) { }
    }

    public class UnderlineSpan : CharacterStyle { }

}
