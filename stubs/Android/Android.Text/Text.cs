// Stands in for Android.Text: text change events and watchers, editable text, InputTypes, TextUtils and
// Html (tags removed, entities decoded).
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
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

	public interface ISpanned : ICharSequence
	{
	}

	public interface IEditable : ISpanned
	{
		void Clear();
		IEditable Append(ICharSequence text);
	}

	public interface ITextWatcher : IJavaObject
	{
		void AfterTextChanged(IEditable s);
		void BeforeTextChanged(ICharSequence s, int start, int count, int after);
		void OnTextChanged(ICharSequence s, int start, int before, int count);
	}

	/// <summary>Text held as a .NET string.</summary>
	public class SpannableString : Java.Lang.Object, ISpanned
	{
		readonly string _text;
		public SpannableString(string text) { _text = text ?? ""; }
		public SpannableString(ICharSequence text) : this(text?.ToString()) { }
		public char CharAt(int index) { return _text[index]; }
		public int Length() { return _text.Length; }
		public ICharSequence SubSequenceFormatted(int start, int end) { return new SpannableString(_text.Substring(start, end - start)); }
		/// <summary>
		/// Spans are dropped here, so no styling is kept, unlike Android, which attaches them to
		/// the text.
		/// </summary>
		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { }
		public override string ToString() { return _text; }
		public IEnumerator<char> GetEnumerator() { return _text.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	internal sealed class Editable : Java.Lang.Object, IEditable
	{
		string _text;
		public Editable(string text) { _text = text ?? ""; }
		public char CharAt(int index) { return _text[index]; }
		public int Length() { return _text.Length; }
		public ICharSequence SubSequenceFormatted(int start, int end) { return new Java.Lang.String(_text.Substring(start, end - start)); }
		public void Clear() { _text = ""; }
		public IEditable Append(ICharSequence text) { _text += text?.ToString(); return this; }
		public override string ToString() { return _text; }
		public IEnumerator<char> GetEnumerator() { return _text.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public interface IInputFilter : IJavaObject
	{
		/// <summary>What replaces source[start..end) in dest[dstart..dend): null keeps source as is.</summary>
		ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
	}

	/// <summary>Keeps the text within a maximum length.</summary>
	public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
	{
		readonly int _max;

		public InputFilterLengthFilter(int max) { _max = max; }

		public int Max { get { return _max; } }

		public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			int keep = _max - (dest.Length() - (dend - dstart));
			if (keep <= 0)
				return new Java.Lang.String("");
			if (keep >= end - start)
				return null;
			keep += start;
			if (char.IsHighSurrogate(source.CharAt(keep - 1)))
			{
				--keep;
				if (keep == start)
					return new Java.Lang.String("");
			}
			return source.SubSequenceFormatted(start, keep);
		}
	}

	[Flags]
	public enum SpanTypes
	{
		ExclusiveExclusive = 33,
		ExclusiveInclusive = 34,
		InclusiveExclusive = 17,
		InclusiveInclusive = 18
	}

	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassText = 1,
		ClassNumber = 2,
		ClassPhone = 3,
		TextFlagCapSentences = 16384,
		TextFlagNoSuggestions = 524288,
		TextVariationPassword = 128,
		TextVariationEmailAddress = 32,
		NumberFlagDecimal = 8192
	}

	public static class TextUtils
	{
		public static bool IsEmpty(string str) { return string.IsNullOrEmpty(str); }
		public static bool IsEmpty(ICharSequence str) { return str == null || str.Length() == 0; }
		public enum TruncateAt { Start, Middle, End, Marquee }
	}

	public enum FromHtmlOptions
	{
		ModeLegacy = 0,
		ModeCompact = 63
	}

	public static class Html
	{
		/// <summary>The text of HTML: line breaks for br and paragraph ends, other tags dropped and
		/// entities decoded.</summary>
		public static ISpanned FromHtml(string source)
		{
			// Android builds styled spans from the tags; this stub keeps only the text.
			var text = System.Text.RegularExpressions.Regex.Replace(source ?? "", "<br\\s*/?>|</p>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", "");
			return new SpannableString(System.Net.WebUtility.HtmlDecode(text).Trim('\n'));
		}

		/// <summary>
		/// The flags are ignored here; on Android they choose, among other things, how many line
		/// breaks separate block elements.
		/// </summary>
		public static ISpanned FromHtml(string source, FromHtmlOptions flags) { return FromHtml(source); }
	}
}
