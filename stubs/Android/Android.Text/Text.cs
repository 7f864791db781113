// Stand-in for Android.Text (Mono.Android): spannable text (the text and its spans), text
// watchers and their event args, input types and filters, Html.FromHtml (tags dropped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum SpanTypes { Composing = 256, ExclusiveExclusive = 33, ExclusiveInclusive = 34, InclusiveExclusive = 17, InclusiveInclusive = 18, Paragraph = 51, Priority = 16711680 }

    [Flags]
    public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4, TextVariationEmailAddress = 32, TextVariationPassword = 128, TextFlagMultiLine = 131072, TextFlagCapSentences = 16384, TextFlagNoSuggestions = 524288, NumberFlagDecimal = 8192 }

    public interface ISpanned : ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type);
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
        SpanTypes GetSpanFlags(Java.Lang.Object tag);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    public interface IEditable : ISpannable
    {
        IEditable Replace(int st, int en, ICharSequence source);
        IEditable Append(ICharSequence text);
        IEditable Insert(int where, ICharSequence text);
        IEditable Delete(int st, int en);
        void Clear();
    }

    /// <summary>Text with spans: the base of SpannableString and SpannableStringBuilder.</summary>
    public abstract class SpannableBase : Java.Lang.Object, ISpannable, IEnumerable<char>
    {
        protected string mText;
        internal readonly List<(Java.Lang.Object what, int start, int end, SpanTypes flags)> mSpans = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        protected SpannableBase(ICharSequence source)
        {
            mText = source == null ? "" : source.ToString();
            if (source is SpannableBase s) mSpans.AddRange(s.mSpans);
        }

        protected SpannableBase(string source) { mText = source ?? ""; }

        public char CharAt(int index) { return mText[index]; }
        public int Length() { return mText.Length; }
        public override string ToString() { return mText; }
        public IEnumerator<char> GetEnumerator() { return mText.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > mText.Length || start > end) throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + mText.Length);
            RemoveSpan(what);
            mSpans.Add((what, start, end, flags));
        }

        public void RemoveSpan(Java.Lang.Object what) { mSpans.RemoveAll(s => ReferenceEquals(s.what, what)); }

        public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type)
        {
            // Spans that only touch the range are included, as a span over [0, 3) for a query of
            // (3, 5); Android leaves out such adjacent non-empty spans and orders the result by
            // priority.
            return mSpans.Where(s => s.start <= end && s.end >= start && (type == null || type.Type.IsInstanceOfType(s.what))).Select(s => s.what).ToArray();
        }

        public int GetSpanStart(Java.Lang.Object tag) { foreach (var s in mSpans) if (ReferenceEquals(s.what, tag)) return s.start; return -1; }
        public int GetSpanEnd(Java.Lang.Object tag) { foreach (var s in mSpans) if (ReferenceEquals(s.what, tag)) return s.end; return -1; }
        public SpanTypes GetSpanFlags(Java.Lang.Object tag) { foreach (var s in mSpans) if (ReferenceEquals(s.what, tag)) return s.flags; return 0; }
    }

    public class SpannableString : SpannableBase
    {
        public SpannableString(ICharSequence source) : base(source) { }
        public SpannableString(string source) : base(source) { }
    }

    public class SpannableStringBuilder : SpannableBase, IEditable
    {
        public SpannableStringBuilder() : base("") { }
        public SpannableStringBuilder(ICharSequence text) : base(text) { }
        public SpannableStringBuilder(string text) : base(text) { }

        /// <summary>Replaces [st, en) with the source; spans after it move, spans inside it go.</summary>
        public IEditable Replace(int st, int en, ICharSequence source)
        {
            string text = source == null ? "" : source.ToString();
            int delta = text.Length - (en - st);
            mText = mText.Substring(0, st) + text + mText.Substring(en);
            for (int i = mSpans.Count - 1; i >= 0; i--)
            {
                var s = mSpans[i];
                // Span flags are not consulted: an insertion at a span's end leaves the span as it
                // was and one at its start moves it right, where Android grows an inclusive span
                // over the new text.
                if (s.start >= en) mSpans[i] = (s.what, s.start + delta, s.end + delta, s.flags);
                else if (s.end <= st) continue;
                else if (s.start >= st && s.end <= en && (st != en)) mSpans.RemoveAt(i);
                else mSpans[i] = (s.what, Math.Min(s.start, st), Math.Max(st + text.Length, s.end + delta), s.flags);
            }
            if (source is SpannableBase sp)
                foreach (var s in sp.mSpans.ToArray()) mSpans.Add((s.what, s.start + st, s.end + st, s.flags));
            return this;
        }

        public IEditable Replace(int st, int en, string source) { return Replace(st, en, new SpannableString(source)); }
        public IEditable Append(ICharSequence text) { return Replace(mText.Length, mText.Length, text); }
        public IEditable Append(string text) { return Append(new SpannableString(text)); }
        public IEditable Insert(int where, ICharSequence text) { return Replace(where, where, text); }
        public IEditable Insert(int where, string text) { return Insert(where, new SpannableString(text)); }
        public IEditable Delete(int st, int en) { return Replace(st, en, new SpannableString("")); }
        public void Clear() { mText = ""; mSpans.Clear(); }
    }

    public static class Html
    {
        /// <summary>The HTML's text: &lt;br&gt; and &lt;p&gt; become line breaks, other tags go, entities are decoded.</summary>
        public static ISpanned FromHtml(string source)
        {
            string s = source ?? "";
            s = Regex.Replace(s, @"<\s*br\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<\s*/\s*p\s*>", "\n\n", RegexOptions.IgnoreCase);
            // No spans are made for <b>, <i>, <a> or other styling tags, and whitespace such as
            // newlines in the source is kept, where Android's FromHtml styles that text and
            // collapses whitespace.
            s = Regex.Replace(s, @"<[^>]*>", "");
            return new SpannableString(System.Net.WebUtility.HtmlDecode(s));
        }

    }


    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount;
        }
        public IEnumerable<char> Text { get; private set; }
        public int Start { get; private set; }
        public int BeforeCount { get; private set; }
        public int AfterCount { get; private set; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; private set; }
    }

    public interface IInputFilter
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    /// <summary>Keeps text at most Max characters long (applied by TextView when text is set).</summary>
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; private set; }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            int keep = Max - (dest.Length() - (dend - dstart));
            if (keep >= end - start) return null;
            if (keep <= 0) return new SpannableString("");
            // Unlike Android's LengthFilter, the cut can split a surrogate pair and the kept text
            // loses the source's spans.
            return new SpannableString(source.ToString().Substring(start, keep));
        }
    }

}
