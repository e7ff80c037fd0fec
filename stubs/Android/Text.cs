// Stand-in for Android.Text and Android.Text.Style: spannable text keeps its characters and spans.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Runtime;

namespace Android.Text
{
    public interface IEditable : Java.Lang.ICharSequence { }
    public interface ISpannable : Java.Lang.ICharSequence { }
    public interface INoCopySpan : IJavaObject { }

    public interface ITextWatcher : INoCopySpan
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public enum SpanTypes { ExclusiveExclusive = 33, ExclusiveInclusive = 34, InclusiveExclusive = 17, InclusiveInclusive = 18 }

    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, TextVariationEmailAddress = 32,
        TextVariationPassword = 128, TextVariationVisiblePassword = 144, TextFlagCapSentences = 16384, TextFlagNoSuggestions = 524288,
    }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        private readonly string _text;
        private readonly List<(Java.Lang.Object What, int Start, int End)> _spans = new List<(Java.Lang.Object, int, int)>();

        public SpannableString(string source) { _text = source ?? string.Empty; }
        public SpannableString(Java.Lang.ICharSequence source) { _text = source?.ToString() ?? string.Empty; }

        public int Length() => _text.Length;
        public char CharAt(int index) => _text[index];

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > _text.Length || start > end)
                throw new Java.Lang.IndexOutOfBoundsException($"setSpan ({start} ... {end}) ends beyond length {_text.Length}");
            _spans.Add((what, start, end));
        }

        public void RemoveSpan(Java.Lang.Object what) => _spans.RemoveAll(s => s.What == what);
        public IReadOnlyList<(Java.Lang.Object What, int Start, int End)> Spans => _spans;
        public override string ToString() => _text;
    }

    public class SpannableStringBuilder : SpannableString, IEditable
    {
        public SpannableStringBuilder(string text) : base(text) { }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text, int start, int before, int after)
        {
            Text = text; Start = start; BeforeCount = before; AfterCount = after;
        }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
        public static bool IsEmpty(Java.Lang.ICharSequence str) => str == null || str.Length() == 0;

        public enum TruncateAt { Start = 0, Middle = 1, End = 2, Marquee = 3 }
    }

    public class TextPaint : Paint { }
}

namespace Android.Text.Style
{
    public class CharacterStyle : Java.Lang.Object { }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color) { ForegroundColor = color.ToArgb(); }
        public ForegroundColorSpan(int color) { ForegroundColor = color; }
        public int ForegroundColor { get; }
    }

    public class TypefaceSpan : CharacterStyle
    {
        public TypefaceSpan(Typeface typeface) { Typeface = typeface; }
        public TypefaceSpan(string family) { Family = family; }
        public Typeface Typeface { get; }
        public string Family { get; }
    }

    public class UnderlineSpan : CharacterStyle { }

    public class StyleSpan : CharacterStyle
    {
        public StyleSpan(TypefaceStyle style) { Style = style; }
        public TypefaceStyle Style { get; }
    }

    public class AbsoluteSizeSpan : CharacterStyle
    {
        public AbsoluteSizeSpan(int size, bool dip) { Size = size; }
        public int Size { get; }
    }
}
