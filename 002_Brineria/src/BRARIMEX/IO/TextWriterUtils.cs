/*
 * Extension helpers over a text writer that chain Write calls and end with a line break; each
 * returns the sum of the counts the underlying calls report.
 */
using System;
using JetBrains.Annotations;

namespace BRARIMEX.IO {
  public static class TextWriterUtils {
    public static int WriteLine(this ITextWriter writer, string value) {
      return writer.Write(value) + writer.WriteLine();
    }

    public static int WriteLine(this ITextWriter writer, bool value) {
      return writer.Write(value) + writer.WriteLine();
    }

    public static int WriteLine(this ITextWriter writer, float value) {
      return writer.Write(value) + writer.WriteLine();
    }

    public static int WriteLine(this ITextWriter writer, int value) {
      return writer.Write(value) + writer.WriteLine();
    }

    [StringFormatMethod("format")]
    public static int WriteLine(this ITextWriter writer, int value, string format) {
      return writer.Write(value, format) + writer.WriteLine();
    }

    /// <summary>
    /// The prefix is written right before the value with no separator, so any spacing must be part
    /// of the prefix.
    /// </summary>
    public static int WriteLine(this ITextWriter writer, string prefix, string value) {
      return writer.Write(prefix) + writer.Write(value) + writer.WriteLine();
    }

    public static int WriteLine(this ITextWriter writer, string prefix, bool value) {
      return writer.Write(prefix) + writer.Write(value) + writer.WriteLine();
    }

    public static int WriteLine(this ITextWriter writer, string prefix, float value) {
      return writer.Write(prefix) + writer.Write(value) + writer.WriteLine();
    }

    public static int WriteLine(this ITextWriter writer, string prefix, double value) {
      return writer.Write(prefix) + writer.Write(value) + writer.WriteLine();
    }

    public static int WriteLine(this ITextWriter writer, string prefix, int value) {
      return writer.Write(prefix) + writer.Write(value) + writer.WriteLine();
    }

    [StringFormatMethod("format")]
    public static int WriteLine(this ITextWriter writer, string prefix, int value, string format) {
      return writer.Write(prefix) + writer.Write(value, format) + writer.WriteLine();
    }

    [StringFormatMethod("format")]
    public static int WriteFormat(this ITextWriter writer, string format, params object[] args) {
      // Forwards to the writer's own three-argument WriteFormat, with null as its first argument.
      return writer.WriteFormat(null, format, args);
    }

    [StringFormatMethod("format")]
    public static int WriteFormatLine(this ITextWriter writer, string format, params object[] args) {
      return writer.WriteFormat(null, format, args) + writer.WriteLine();
    }

    /// <summary>
    /// Turns a camel-case name into spaced words with a capitalised first letter, so "maxHP2"
    /// becomes "Max HP2"; an empty name writes nothing and returns 0.
    /// </summary>
    public static int WritePropertyName(this ITextWriter writer, string property) {
      char c;
      var word = false;
      int i = 0, written = 0, len = property.Length;

      // This loop runs at most once: it uppercases the first character but takes its word state
      // from the original character, so a lowercase start counts as not starting a word.
      for (; i < 1 && i < len; i++) {
        c = property[i];
        word = Char.IsUpper(c) || Char.IsDigit(c);
        written += writer.Write(Char.ToUpper(c));
      }

      for (; i < len; i++) {
        c = property[i];
        var currentWord = Char.IsUpper(c) || Char.IsDigit(c);
        // A space goes in only where an uppercase letter or digit follows a character that is
        // neither, so runs like "HP2" stay together.
        if (word == false && currentWord) {
          written += writer.Write(' ');
        }

        word = currentWord;
        written += writer.Write(c);
      }

      return written;
    }
  }
}
