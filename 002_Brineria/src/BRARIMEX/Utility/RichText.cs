/*
 * Wraps strings in Unity rich-text tags for size, color, bold and italic. Each result is built in
 * a pooled StringBuilder, sized up front from fixed tag lengths, and handed back through
 * LazyTextReturn. Style nests the tags with size outermost, then color, bold and italic, and
 * closes them in reverse order. The single-tag methods throw on null text, but Style returns null
 * or empty text unchanged.
 */
using System;
using BRARIMEX.Collections;
using UnityEngine;

namespace BRARIMEX.Utility
{
	public static class RichText
	{
		private static readonly int BoldOffset = "<b></b>".Length;
		/// <summary>
		/// These lengths are only capacity hints: 17 characters fits a size of up to three digits,
		/// and a longer number just makes the builder grow.
		/// </summary>
		private static readonly int SizeOffset = "<size=###></size>".Length;
		/// <summary>
		/// This is 25 characters, which assumes the color is written as # plus eight digits between
		/// the two tags.
		/// </summary>
		private static readonly int ColorOffset = "<color=#00000000></color>".Length;
		private static readonly int ItalicOffset = "<i></i>".Length;

		public static string Style(string text, FontStyle style, Color? color = null, int? size = null)
		{
			if (string.IsNullOrEmpty(text)) return text;
			var builder = StringBuilderPool.Lazy.Get();
			var xtra = 0;
			switch (style)
			{
				case FontStyle.Bold:		xtra += BoldOffset; break;
				case FontStyle.Italic:		xtra += ItalicOffset; break;
				case FontStyle.BoldAndItalic:	xtra += BoldOffset + ItalicOffset; break;
			}
			// Example: Bold with size 12 and no color reserves text.Length + 7 + 17 and yields
			// <size=12><b>text</b></size>. FontStyle.Normal adds no tag.
			if (size.HasValue) xtra += SizeOffset;
			if (color.HasValue) xtra += ColorOffset;
			builder.Length = 0;
			builder.EnsureCapacity(text.Length + xtra);
			if (size.HasValue)
			{
				builder.Append("<size=");
				builder.Append(size);
				builder.Append(">");
			}
			if (color.HasValue)
			{
				builder.Append("<color=");
				UnityTools.ToHex(color.Value, builder);
				builder.Append(">");
			}
			switch (style)
			{
				case FontStyle.Bold:		builder.Append("<b>");	break;
				case FontStyle.Italic:		builder.Append("<i>");	break;
				case FontStyle.BoldAndItalic:	builder.Append("<b><i>");	break;
			}
			builder.Append(text);
			switch (style)
			{
				case FontStyle.Bold:		builder.Append("</b>");		break;
				case FontStyle.Italic:		builder.Append("</i>");		break;
				case FontStyle.BoldAndItalic:	builder.Append("</i></b>");	break;
			}
			if (color.HasValue) builder.Append("</color>");
			if (size.HasValue) builder.Append("</size>");
			return builder.LazyTextReturn();
		}

		public static string Bold(string text)
		{
			if (text == null) throw new ArgumentNullException("text");
			var builder = StringBuilderPool.Lazy.Get();
			builder.EnsureCapacity(text.Length + BoldOffset);
			builder.Append("<b>");
			builder.Append(text);
			builder.Append("</b>");
			return builder.LazyTextReturn();
		}

		public static string Italic(string text)
		{
			if (text == null) throw new ArgumentNullException("text");
			var builder = StringBuilderPool.Lazy.Get();
			builder.EnsureCapacity(text.Length + ItalicOffset);
			builder.Append("<i>");
			builder.Append(text);
			builder.Append("</i>");
			return builder.LazyTextReturn();
		}

		public static string Size(string text, int size)
		{
			if (text == null) throw new ArgumentNullException("text");
			var builder = StringBuilderPool.Lazy.Get();
			builder.EnsureCapacity(text.Length + SizeOffset);
			builder.Append("<size=");
			builder.Append(size);
			builder.Append(">");
			builder.Append(text);
			builder.Append("</size>");
			return builder.LazyTextReturn();
		}

		public static string Color(this string text, Color color)
		{
			if (text == null) throw new ArgumentNullException("text");
			var builder = StringBuilderPool.Lazy.Get();
			builder.Length = 0;
			builder.EnsureCapacity(text.Length + ColorOffset);
			builder.Append("<color=");
			UnityTools.ToHex(color, builder);
			builder.Append(">");
			builder.Append(text);
			builder.Append("</color>");
			return builder.LazyTextReturn();
		}

		public static string MaybeColor(string text, Color color, bool maybe)
		{
			// When maybe is false, the same string instance comes back and no builder is borrowed.
			return maybe ? Color(text, color) : text;
		}
	}
}
