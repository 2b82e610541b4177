/*
 * Wraps a region of a string as text, index and count, so slicing, searching, splitting,
 * comparison and number parsing can work on that region without first creating a substring. Every
 * split overload funnels into the eight-argument Split. That method copies the region into the
 * shared static _text buffer and the separator into _separator, scans with the private IndexOf,
 * and emits pieces that point back into the original string rather than into the copy. Overloads
 * that return arrays collect into the shared static _pieces list and copy it out through
 * TextPiecesToArray, which returns null when nothing was found. Conversions go through AsText, and
 * culture-aware comparisons go through GetCompareInfo.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BRARIMEX.Collections;
using BRARIMEX.IO;

namespace BRARIMEX
{
    /// <summary>
    /// <para>Text section. Represents a piece of text extracted from a larger text without copying it.</para>
    /// </summary>
    [Serializable]
    public struct TextPiece
    {
        /// <summary>
        /// Scratch copy of the region being split. Only its array is read and the searched length
        /// is passed separately, so its size is left at 0.
        /// </summary>
        private static DynamicArray<char> _text;
        /// <summary>
        /// Holds the current separator characters. Its length travels as the symbols argument, not
        /// in size.
        /// </summary>
        private static DynamicArray<char> _separator;
        /// <summary>
        /// Collects pieces for the array-returning Split overloads. SetupBuffer clears it before
        /// use and TextPiecesToArray clears it afterwards.
        /// </summary>
        private static DynamicArray<TextPiece> _pieces;

        /// <summary>
        /// Backing string, shared by every piece made from this one through splitting, Skip, Take
        /// or TrimWhiteSpace.
        /// </summary>
        public string text;
        /// <summary>
        /// Start of the region in text. A negative value makes IsEmpty, HasText and AsText treat
        /// the piece as having no content.
        /// </summary>
        public int index;
        /// <summary>
        /// Number of characters in the region. Values below 1 mean empty, and neither the
        /// constructors nor Skip or Take check it against text.Length.
        /// </summary>
        public int count;

        public TextPiece(string text)
        {
            this.text = text;
            index = 0;
            count = text == null ? 0 : text.Length;
        }

        /// <summary>
        /// Takes the rest of the string from index, so ("hello", 2) gives count 3, "llo". The index
        /// is not range-checked: an index past the end produces a negative count, which the empty
        /// checks read as no content.
        /// </summary>
        public TextPiece(string text, int index)
        {
            this.text = text;
            this.index = index;
            count = text == null ? 0 : text.Length - index;
        }

        /// <summary>
        /// Stores the three values as given. Later reads rely on index and count lying inside text.
        /// </summary>
        public TextPiece(string text, int index, int count)
        {
            this.text = text;
            this.index = index;
            this.count = count;
        }

        /// <summary>
        /// Allocates the three shared buffers once for the type. SetupSeparator(char) writes slot 0
        /// of _separator without growing it, so the array created here must already hold at least
        /// one element.
        /// </summary>
        static TextPiece()
        {
            _text = new DynamicArray<char>(16);
            _separator = new DynamicArray<char>(16);
            _pieces = new DynamicArray<TextPiece>(16);

            // Records in this type's TypeMeta entry that it carries a reference, which is the text
            // field.
            TypeMeta.Require(typeof(TextPiece)).HasReferenceTypes = true;
        }

        /// <summary>Converts content to integer value.</summary>
        /// <returns>Integer value of the content.</returns>
        /// <exception cref="FormatException">Content is not a valid number.</exception>
        /// <exception cref="OverflowException">Content does not represent 32-bit integer value.</exception>
        /// <exception cref="ArgumentNullException">
        /// <see cref="text"/> is <c>null</c>.
        /// </exception>
        public int AsInt32() { return Int32.Parse(AsText()); }

        /// <summary>Converts content to integer value.</summary>
        /// <param name="result">Integer value of the content.</param>
        /// <returns>
        /// <c>true</c> if content was a valid 32-bit decimal number; otherwise, <c>false</c>.
        /// </returns>
        public bool AsInt32(out int result) { return Int32.TryParse(AsText(), out result); }

        /// <summary>Converts content to unsigned integer value.</summary>
        /// <returns>Unsigned integer value of the content.</returns>
        /// <exception cref="FormatException">Content is not a valid number.</exception>
        /// <exception cref="OverflowException">Content is negative.</exception>
        /// <exception cref="OverflowException">Content does not represent 32-bit integer value.</exception>
        /// <exception cref="ArgumentNullException">
        /// <see cref="text"/> is <c>null</c>.
        /// </exception>
        public uint AsUInt32() { return UInt32.Parse(AsText()); }

        /// <summary>Converts content to unsigned integer value.</summary>
        /// <param name="result">Unsigned integer value of the content.</param>
        /// <returns>
        /// <c>true</c> if content was a valid unsigned 32-bit decimal number; otherwise, <c>false</c>.
        /// </returns>
        public bool AsUInt32(out uint result) { return UInt32.TryParse(AsText(), out result); }

        /// <summary>
        /// The long and float parsers follow AsInt32 and use the current culture. An empty piece
        /// reaches Parse as null and throws ArgumentNullException, while the out forms return
        /// false.
        /// </summary>
        public long AsInt64() { return Int64.Parse(AsText()); }
        public bool AsInt64(out long result) { return Int64.TryParse(AsText(), out result); }
        public float AsFloat() { return Single.Parse(AsText()); }
        public bool AsFloat(out float result) { return Single.TryParse(AsText(), out result); }

        /// <summary>Content of this text piece.</summary>
        /// <returns>
        /// If <see cref="text"/> is <c>null</c> or if the content is empty, this method returns <c>null</c>.
        /// 
        /// If content encompasses the whole <see cref="text"/>, it will be returned directly without any copying.
        /// Otherwise the proper substring is created and returned.
        /// </returns>
        public string AsText()
        {
            if (text == null)
            {
                return null;
            }

            // An empty region yields null rather than an empty string, so ToString and the string
            // conversion also give null.
            if (index < 0 || count < 1)
            {
                return null;
            }

            // The whole-string case returns the same instance, and any other region allocates.
            // There is no upper-bound check, so an index plus count beyond text.Length makes
            // Substring throw.
            if (index == 0 && count == text.Length)
            {
                return text;
            }

            return text.Substring(index, count);
        }

        /// <summary>Content of this text piece.</summary>
        /// <param name="value">
        /// If <see cref="text"/> is <c>null</c> or if the content is empty, the <paramref name="value"/> is set to
        /// also <c>null</c>.
        /// 
        /// If content encompasses the whole <see cref="text"/>, it will be returned directly without any copying.
        /// Otherwise the proper substring is created and returned.
        /// </param>
        /// <returns><c>true</c> if the value was successfully read.</returns>
        public bool AsText(out string value)
        {
            // Cleared first so both false returns leave value null.
            value = null;

            if (text == null)
            {
                return false;
            }

            if (index < 0 || count < 1)
            {
                return false;
            }

            if (index == 0 && count == text.Length)
            {
                value = text;
            }
            else
            {
                value = text.Substring(index, count);
            }

            return true;
        }

        /// <summary>
        /// Reads size characters from index instead of count. The whole-string shortcut compares
        /// size, not count, with text.Length, and Substring still throws if index plus size passes
        /// the end of the string.
        /// </summary>
        public string AsText(int size)
        {
            if (text == null)
            {
                return null;
            }

            // * we don't check if size is above the current count, because we want to be able to use the buffers for
            //   reading later in the stream.
            if (index < 0 || size < 1)
            {
                return null;
            }

            if (index == 0 && size == text.Length)
            {
                return text;
            }

            return text.Substring(index, size);
        }

        /// <summary>
        /// offset is relative to the piece start: for index 3, offset 2 and size 4 this returns
        /// text.Substring(5, 4).
        /// </summary>
        public string AsText(int offset, int size)
        {
            if (text == null)
            {
                return null;
            }

            // * we don't check if size is above the current count, because we want to be able to use the buffers for
            //   reading later in the stream.
            if (index < 0 || size < 1)
            {
                return null;
            }

            offset += index;

            // Checked on the shifted start, so the original string is returned only when index
            // plus offset is 0 and size covers it all.
            if (offset == 0 && size == text.Length)
            {
                return text;
            }

            return text.Substring(offset, size);
        }

        /// <summary>
        /// Follows the same empty rules as AsText. Lowering uses String.ToLower with the current
        /// culture, unlike ToLower below, which only rewrites when it finds ASCII capitals.
        /// </summary>
        public string AsLowerCase()
        {
            if (text == null)
            {
                return null;
            }

            if (index < 0 || count < 1)
            {
                return null;
            }

            if (index == 0 && count == text.Length)
            {
                return text.ToLower();
            }

            return text.Substring(index, count).ToLower();
        }

        /// <summary>
        /// Splits the whole string with no limit on pieces and keeps empty entries. Null text
        /// returns null, and a split with no pieces, such as one of an empty string, also returns
        /// null, not an empty array.
        /// </summary>
        public static TextPiece[] Split(string text, char separator)
        {
            if (text == null)
            {
                return null;
            }

            Split(text, 0, text.Length, SetupSeparator(separator).array, 1, Int32.MaxValue, StringSplitOptions.None, SetupBuffer());
            return TextPiecesToArray();
        }

        public static TextPiece[] Split(string text, char separator, StringSplitOptions options)
        {
            if (text == null)
            {
                return null;
            }

            Split(text, 0, text.Length, SetupSeparator(separator).array, 1, Int32.MaxValue, options, SetupBuffer());
            return TextPiecesToArray();
        }

        /// <summary>
        /// Has no null check of its own. Null or empty text makes the core Split add nothing, so
        /// the result is null.
        /// </summary>
        public static TextPiece[] Split(string text, int offset, int size, char separator, int count,
            StringSplitOptions options)
        {
            Split(text, offset, size, SetupSeparator(separator).array, 1, count, options, SetupBuffer());
            return TextPiecesToArray();
        }

        /// <summary>
        /// Appends to the caller's buffer without clearing it and returns how many pieces this call
        /// added. The region runs from offset to the end of text.
        /// </summary>
        public static int Split(string text, int offset, char separator, StringSplitOptions options,
            ICollection<TextPiece> buffer)
        {
            if (text == null)
            {
                return 0;
            }

            return Split(text, offset, text.Length - offset, SetupSeparator(separator).array, 1, Int32.MaxValue, options, buffer);
        }

        public static int Split(string text, int offset, int size, char separator, int count, StringSplitOptions options,
            ICollection<TextPiece> buffer)
        {
            return Split(text, offset, size, SetupSeparator(separator).array, 1, count, options, buffer);
        }

        /// <summary>
        /// A null separator returns null. An empty separator reaches the core Split with symbols 0,
        /// which adds nothing, so the result is null as well.
        /// </summary>
        public static TextPiece[] Split(string text, string separator)
        {
            if (text == null)
            {
                return null;
            }

            if (separator == null)
            {
                return null;
            }

            var symbols = separator.Length;
            Split(text, 0, text.Length, SetupSeparator(separator, symbols).array, symbols, Int32.MaxValue, StringSplitOptions.None, SetupBuffer());
            return TextPiecesToArray();
        }

        public static TextPiece[] Split(string text, string separator, StringSplitOptions options)
        {
            if (text == null)
            {
                return null;
            }

            if (separator == null)
            {
                return null;
            }

            var symbols = separator.Length;
            Split(text, 0, text.Length, SetupSeparator(separator, symbols).array, symbols, Int32.MaxValue, options, SetupBuffer());
            return TextPiecesToArray();
        }

        /// <summary>
        /// count caps the pieces returned. Text after the count-th piece is dropped rather than
        /// joined into a last piece.
        /// </summary>
        public static TextPiece[] Split(string text, string separator, int count, StringSplitOptions options)
        {
            if (text == null)
            {
                return null;
            }

            if (separator == null)
            {
                return null;
            }

            var symbols = separator.Length;
            Split(text, 0, text.Length, SetupSeparator(separator, symbols).array, symbols, count, options, SetupBuffer());
            return TextPiecesToArray();
        }

        public static TextPiece[] Split(
            string text, int offset, string separator, int count, StringSplitOptions options)
        {
            if (text == null)
            {
                return null;
            }

            if (separator == null)
            {
                return null;
            }

            var symbols = separator.Length;
            Split(text, offset, text.Length - offset, SetupSeparator(separator, symbols).array, symbols, count, options, SetupBuffer());
            return TextPiecesToArray();
        }

        public static TextPiece[] Split(string text, int offset, int size, string separator, int count,
            StringSplitOptions options)
        {
            if (separator == null)
            {
                return null;
            }

            var symbols = separator.Length;
            Split(text, offset, size, SetupSeparator(separator, symbols).array, symbols, count, options, SetupBuffer());
            return TextPiecesToArray();
        }

        public static int Split(string text, int offset, int size, string separator, int count,
            StringSplitOptions options, ICollection<TextPiece> buffer)
        {
            if (separator == null)
            {
                return 0;
            }

            var symbols = separator.Length;
            return Split(text, offset, size, SetupSeparator(separator, symbols).array, symbols, count, options, buffer);
        }

        /// <summary>
        /// Scans only the region [offset, offset + size) and adds at most count pieces to buffer.
        /// Positions are relative to offset, because the region is copied to the start of _text.
        /// Tracing "a,,b" with ',' and None: a match at 1 gives "a", a match at 2 gives an empty
        /// piece at 2, the next search fails, and the tail "b" is added, so 3 is returned. With
        /// RemoveEmptyEntries the empty piece is skipped and 2 is returned.
        /// </summary>
        public static int Split(string text, int offset, int size, char[] separator, int symbols, int count,
            StringSplitOptions options, ICollection<TextPiece> buffer)
        {
            if (String.IsNullOrEmpty(text))
            {
                return 0;
            }

            if (separator == null || symbols < 1)
            {
                return 0;
            }

            var found = 0;
            var position = 0;
            // The copy only feeds IndexOf. The pieces added refer to text itself, so later reuse
            // of _text leaves them unchanged.
            var chars = SetupText(text, offset, size).array;

            // When found reaches count the loop stops, and neither this loop nor the tail step
            // below adds the rest: "a,b,c" with count 2 yields only "a" and "b".
            while (position >= 0 && position < size && found < count)
            {
                var next = IndexOf(chars, position, size - position, separator, symbols);
                if (next < 0)
                {
                    break;
                }

                // An empty field has next equal to position. It is kept unless RemoveEmptyEntries
                // was requested.
                if (options != StringSplitOptions.RemoveEmptyEntries || next > position)
                {
                    buffer.Add(new TextPiece(text, offset + position, next - position));
                    ++found;
                }

                // Jumps past the whole separator, so the characters of one match are never
                // examined again.
                position = next + symbols;
            }

            // Adds the tail after the last separator, or the whole region when no separator was
            // found. When the region ends with a separator, position equals size and the tail is
            // an empty piece, added only without RemoveEmptyEntries: "a," with None gives "a" and
            // an empty piece.
            if (found < count)
            {
                if (position < size || options != StringSplitOptions.RemoveEmptyEntries)
                {
                    buffer.Add(new TextPiece(text, offset + position, size - position));
                    ++found;
                }
            }

            return found;
        }

        /// <summary>
        /// Clears the shared list so pieces from an earlier call are not returned again.
        /// </summary>
        private static DynamicArray<TextPiece> SetupBuffer()
        {
            _pieces.Clear();
            return _pieces;
        }

        /// <summary>
        /// Copies the collected pieces out and clears the list for the next call. Zero pieces
        /// yields null.
        /// </summary>
        private static TextPiece[] TextPiecesToArray()
        {
            var result = _pieces.size < 1 ? null : _pieces.ToArray();
            _pieces.Clear();
            return result;
        }

        /// <summary>
        /// Grows _text to hold size characters and copies the region to its start, so array slot 0
        /// matches text[offset]. String.CopyTo throws if offset plus size passes the end of text.
        /// </summary>
        private static DynamicArray<char> SetupText(string text, int offset, int size)
        {
            _text.size = 0;
            _text.EnsureCapacity(size);
            text.CopyTo(offset, _text.array, 0, size);
            return _text;
        }

        /// <summary>
        /// Writes slot 0 directly without growing the array. The core Split receives the length 1
        /// as symbols.
        /// </summary>
        private static DynamicArray<char> SetupSeparator(char separator)
        {
            _separator.size = 0;
            _separator.array[0] = separator;
            return _separator;
        }

        /// <summary>
        /// Grows _separator to size and copies the separator in. Callers pass the same length as
        /// symbols, because _separator.size stays 0.
        /// </summary>
        private static DynamicArray<char> SetupSeparator(string separator, int size)
        {
            _separator.size = 0;
            _separator.EnsureCapacity(size);
            separator.CopyTo(0, _separator.array, 0, size);
            return _separator;
        }

        /// <summary>
        /// Returns the first array position at or after offset where all symbols characters of
        /// match appear, or -1. end is one past the last start at which the match still fits: for
        /// "a::b", offset 0, count 4 and "::", end is 3 and the scan returns 1. The result is a
        /// position in the array, not relative to offset.
        /// </summary>
        private static int IndexOf(char[] array, int offset, int count, char[] match, int symbols)
        {
            var end = offset + count - symbols + 1;
            for (; offset < end; ++offset)
            {
                if (array[offset] != match[0])
                {
                    continue;
                }

                var matched = 1;
                while (matched < symbols && array[offset + matched] == match[matched])
                {
                    ++matched;
                }

                if (matched == symbols)
                {
                    return offset;
                }
            }

            return -1;
        }

        /// <summary>Text has no content.</summary>
        /// <returns><c>true</c> if count is less than 1 or index is invalid, otherwise <c>false</c>.</returns>
        public bool IsEmpty { get { return count < 1 || index < 0; } }

        /// <summary>Text has content.</summary>
        /// <returns><c>true</c> if count is greater than 0 and index is not invalid, otherwise <c>false</c>.</returns>
        public bool HasText { get { return count > 0 && index >= 0; } }

        /// <summary>Indexer.</summary>
        /// <param name="i">Index starting at 0.</param>
        /// <returns>Symbol at the given index.</returns>
        /// <exception cref="NullReferenceException">text is <c>null</c>.</exception>
        /// <exception cref="IndexOutOfRangeException">
        /// Parameter <paramref name="i"/> is less than 0 or more than <see cref="count"/> - 1.
        /// </exception>
        public char this[int i] { get { return text[index + i]; } }

        /// <summary>Skip parts on the text.</summary>
        /// <param name="num">1 or more symbols to skip.</param>
        /// <returns>New piece of text, elements are <em>not</em> checked for errors.</returns>
        public TextPiece Skip(int num)
        {
            // Piece (text, 2, 5).Skip(3) gives (text, 5, 2). Skipping more than count leaves a
            // negative count, which IsEmpty reports as empty.
            return new TextPiece(text, index + num, count - num);
        }

        /// <summary>Strip parts of the text allowing to use a part of previous text.</summary>
        /// <param name="num">1 or more symbols to strip.</param>
        /// <returns>New piece of text, elements are <em>not</em> checked for errors.</returns>
        public TextPiece Take(int num)
        {
            // Keeps the start and replaces count with num, so a num larger than count extends the
            // piece into the text that follows it.
            return new TextPiece(text, index, num);
        }

        /// <summary>Trim whitespaces at the begin and end from this text piece.</summary>
        /// <returns>New trimmed text piece.</returns>
        public TextPiece TrimWhiteSpace()
        {
            // Works on a copy, so this piece is unchanged. For "  ab " at index 0 with count 5,
            // the forward loop moves index to 2 and count to 3, and the backward loop drops the
            // trailing space, giving index 2 and count 2. An all-whitespace piece ends with count
            // 0 and the backward loop never runs.
            var result = new TextPiece(text, index, count);

            var length = result.index + result.count;
            while (result.index < length)
            {
                if (!Char.IsWhiteSpace(text[result.index]))
                {
                    break;
                }
                ++result.index;
                --result.count;
            }

            // Starts at the last character of the left-trimmed region and stops at its first
            // non-whitespace character from the end.
            for (var i = result.index + result.count - 1; i >= result.index; i--)
            {
                if (!Char.IsWhiteSpace(text[i]))
                {
                    break;
                }
                --result.count;
            }

            return result;
        }

        /// <summary>
        /// Splits this piece's region. The resulting pieces use absolute indices into the same
        /// text, and the buffer is appended to, not cleared.
        /// </summary>
        public int Split(char separator, IList<TextPiece> buffer)
        {
            return Split(text, index, count, SetupSeparator(separator).array, 1, Int32.MaxValue, StringSplitOptions.None, buffer);
        }

        public int Split(char separator, StringSplitOptions options, IList<TextPiece> buffer)
        {
            return Split(text, index, count, SetupSeparator(separator).array, 1, Int32.MaxValue, options, buffer);
        }

        public int Split(string separator, IList<TextPiece> buffer)
        {
            if (separator == null)
            {
                return 0;
            }

            var symbols = separator.Length;
            return Split(text, index, count, SetupSeparator(separator, symbols).array, symbols, Int32.MaxValue, StringSplitOptions.None, buffer);
        }

        public int Split(string separator, StringSplitOptions options, IList<TextPiece> buffer)
        {
            if (separator == null)
            {
                return 0;
            }

            var symbols = separator.Length;
            return Split(text, index, count, SetupSeparator(separator, symbols).array, symbols, Int32.MaxValue, options, buffer);
        }

        /// <summary>
        /// Goes through the shared _pieces list, so a split with no pieces returns null.
        /// </summary>
        public TextPiece[] Split(char separator, StringSplitOptions options = StringSplitOptions.None)
        {
            Split(text, index, count, SetupSeparator(separator).array, 1, Int32.MaxValue, options, SetupBuffer());
            return TextPiecesToArray();
        }

        public TextPiece[] Split(string separator, StringSplitOptions options = StringSplitOptions.None)
        {
            if (separator == null)
            {
                return null;
            }

            var symbols = separator.Length;
            Split(text, index, count, SetupSeparator(separator, symbols).array, symbols, Int32.MaxValue, options, SetupBuffer());
            return TextPiecesToArray();
        }

        /// <summary>
        /// Drops empty fields, so "1,,2" gives two pieces. Results are appended to the caller's
        /// collection.
        /// </summary>
        public int ParseCSV(char separator, ICollection<TextPiece> results)
        {
            return Split(text, index, count, separator, Int32.MaxValue, StringSplitOptions.RemoveEmptyEntries, results);
        }

        public int ParseCSV(string separator, ICollection<TextPiece> results)
        {
            return Split(text, index, count, separator, Int32.MaxValue, StringSplitOptions.RemoveEmptyEntries, results);
        }

        /// <summary>
        /// Splits into a pooled DynamicArray that the using block disposes, then adds only the
        /// pieces that convert accepts: "1,x,3" with TryInt32 adds 1 and 3 and returns 2. The local
        /// count hides the field, hence this.count for the region length.
        /// </summary>
        public int ParseCSV<T>(char separator, TryConvert<T> convert, ICollection<T> values)
        {
            using (var pieces = DynamicArray<TextPiece>.Get())
            {
                int count = 0;

                Split(text, index, this.count, separator, Int32.MaxValue, StringSplitOptions.RemoveEmptyEntries, pieces);

                for (int i = 0; i < pieces.size; ++i)
                {
                    T value;

                    if (convert(pieces.array[i], out value))
                    {
                        values.Add(value);
                        count++;
                    }
                }

                return count;
            }

        }

        /// <summary>
        /// Same flow as the char overload, with a string separator.
        /// </summary>
        public int ParseCSV<T>(string separator, TryConvert<T> convert, ICollection<T> values)
        {
            using (var pieces = DynamicArray<TextPiece>.Get())
            {
                int count = 0;

                Split(text, index, this.count, separator, Int32.MaxValue, StringSplitOptions.RemoveEmptyEntries, pieces);

                for (int i = 0; i < pieces.size; ++i)
                {
                    T value;

                    if (convert(pieces.array[i], out value))
                    {
                        values.Add(value);
                        count++;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Follows AsText, so an empty piece gives null.
        /// </summary>
        public override string ToString()
        {
            return AsText();
        }

        public bool Equals(string value)
        {
            return Equals(value, StringComparison.Ordinal);
        }

        /// <summary>
        /// Null text matches only a null value. Lengths are compared before the culture-aware
        /// Compare, so strings that a culture would call equal but that differ in length are
        /// reported unequal.
        /// </summary>
        public bool Equals(string value, StringComparison comparisonType)
        {
            if (text == null)
            {
                return value == null;
            }

            if (count != value.Length)
            {
                return false;
            }

            CompareOptions options;

            var compareInfo = GetCompareInfo(comparisonType, out options);

            return compareInfo.Compare(text, index, count, value, 0, count, options) == 0;
        }

        /// <summary>
        /// A piece with null text equals any empty piece, whatever that piece's text is.
        /// </summary>
        public bool Equals(TextPiece value, StringComparison comparisonType)
        {
            if (text == null)
            {
                return value.IsEmpty;
            }

            if (count != value.count)
            {
                return false;
            }

            CompareOptions options;

            var compareInfo = GetCompareInfo(comparisonType, out options);

            return compareInfo.Compare(text, index, count, value.text, value.index, value.count, options) == 0;
        }

        /// <summary>
        /// Searches only inside the region.
        /// </summary>
        public bool Contains(char value)
        {
            return text.IndexOf(value, index, count) >= 0;
        }

        /// <summary>
        /// Null text matches only a null value. Otherwise the search is limited to the region and
        /// uses the given comparison.
        /// </summary>
        public bool Contains(string value, StringComparison comparisonType)
        {
            if (text == null)
            {
                return value == null;
            }

            return text.IndexOf(value, index, count, comparisonType) >= 0;
        }

        public bool StartsWith(char value)
        {
            if (text == null || count < 0)
            {
                return false;
            }

            return text[index] == value;
        }

        /// <summary>
        /// Searches the window of value.Length characters starting at index, using the current
        /// culture, and succeeds only if the match begins at index. A value longer than count is
        /// rejected first.
        /// </summary>
        public bool StartsWith(string value)
        {
            if (text == null || count < 0)
            {
                return false;
            }

            return value.Length <= count && text.IndexOf(value, index, value.Length) == index;
        }

        public bool StartsWith(string value, StringComparison comparisonType)
        {
            if (text == null || count < 0)
            {
                return false;
            }

            return value.Length <= count && text.IndexOf(value, index, value.Length, comparisonType) == index;
        }

        #region IndexOf
        /// <summary>
        /// Uses the invariant culture, and both offset and the result are relative to the piece
        /// start. For text "xx:ab:cd" and the piece at index 3 with count 5, IndexOf(":") finds
        /// text position 5 and returns 2.
        /// </summary>
        public int IndexOf(string value, int offset = 0)
        {
            CompareOptions options;

            var found = text != null ? GetCompareInfo(StringComparison.InvariantCulture, out options).IndexOf(text, value, index + offset, count - offset, options) : -1;
            return found < 0 ? -1 : found - index;
        }

        /// <summary>
        /// GetCompareInfo maps comparisonType to a CompareInfo and options. The result is relative
        /// to the piece start.
        /// </summary>
        public int IndexOf(string value, StringComparison comparisonType)
        {
            CompareOptions options;

            var found = text != null ? GetCompareInfo(comparisonType, out options).IndexOf(text, value, index, count, options) : -1;
            return found < 0 ? -1 : found - index;
        }

        public int IndexOf(char value, int offset = 0)
        {
            var found = text != null ? text.IndexOf(value, index + offset, count - offset) : -1;
            return found < 0 ? -1 : found - index;
        }

        public int IndexOfAny(char[] anyOf, int offset = 0)
        {
            var found = text != null ? text.IndexOfAny(anyOf, index + offset, count - offset) : -1;
            return found < 0 ? -1 : found - index;
        }
        #endregion

        #region LastIndexOf
        /// <summary>
        /// Scans backward, starting offset characters before the end of the piece, and returns a
        /// position relative to the piece start. For the piece "a,b,c", the last ',' is at 3. With
        /// offset 2 the scan starts at 'b' and returns 1.
        /// </summary>
        public int LastIndexOf(char value, int offset = 0)
        {
            if (text == null)
            {
                return -1;
            }

            var oi = index + count - 1 - offset;
            for (var i = oi; i >= index; --i)
            {
                if (text[i] == value)
                {
                    return i - index;
                }
            }

            return -1;
        }

        /// <summary>
        /// A null or empty anyOf returns -1. Otherwise, scanning from the end, the first character
        /// that equals any entry wins.
        /// </summary>
        public int LastIndexOfAny(char[] anyOf, int offset = 0)
        {
            if (text == null)
            {
                return -1;
            }

            if (anyOf == null)
            {
                return -1;
            }

            var anyOfLength = anyOf.Length;
            if (anyOfLength < 1)
            {
                return -1;
            }

            var oi = index + count - 1 - offset;
            for (var i = oi; i >= index; --i)
            {
                for (var j = 0; j < anyOfLength; ++j)
                {
                    if (text[i] == anyOf[j])
                    {
                        return i - index;
                    }
                }
            }

            return -1;
        }
        #endregion

        /// <summary>
        /// Only ASCII 'A' to 'Z' triggers the rewrite. A piece without them, including one whose
        /// only capitals lie outside ASCII, is returned as ToString gives it, which is null when
        /// the piece is empty.
        /// </summary>
        public string ToLower()
        {
            for (var i = index; i < index + count; i++)
            {
                var c = text[i];
                if (c >= 'A' && c <= 'Z')
                {
                    // The region is copied into a pooled MemoryWriter, converted there, and turned
                    // into a new string before the using block disposes the writer.
                    using (var writer = MemoryWriter.Get())
                    {
                        writer.Write(text, index, count);
                        writer.ToLowerCase();
                        return writer.ToString();
                    }
                }
            }

            return ToString();
        }

        /// <summary>
        /// Mirrors ToLower: only ASCII 'a' to 'z' triggers the copy through a pooled MemoryWriter.
        /// </summary>
        public string ToUpper()
        {
            for (var i = index; i < index + count; i++)
            {
                var c = text[i];
                if (c >= 'a' && c <= 'z')
                {
                    using (var writer = MemoryWriter.Get())
                    {
                        writer.Write(text, index, count);
                        writer.ToUpperCase();
                        return writer.ToString();
                    }
                }
            }

            return ToString();
        }

        /// <summary>
        /// Capitalises only the first character of the whole piece, not each word. If the first
        /// character is upper case and every other is lower case, the text is returned as is.
        /// Otherwise everything is lowered and the first character raised, so "hELLO" becomes
        /// "Hello". A space or digit fails Char.IsLower, so "Hello world" is rebuilt into a new
        /// string with the same characters.
        /// </summary>
        public string ToTitleCase()
        {
            if (count < 1)
            {
                return null;
            }

            var canReturn = Char.IsUpper(text[index]);

            for (int i = 1; i < count && canReturn; ++i)
            {
                canReturn = Char.IsLower(text[index + i]);
            }

            if (canReturn)
            {
                return ToString();
            }

            using (var writer = MemoryWriter.Get())
            {
                writer.Write(text, index, count);
                writer.ToLowerCase();
                writer.data[0] = Char.ToUpper(writer.data[0]);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Compares pieces by content under one StringComparison, so they can key dictionaries or
        /// be sorted without creating substrings.
        /// </summary>
        public class Equality : IEqualityComparer<TextPiece>, IComparer<TextPiece>
        {
            public readonly StringComparison comparisonType;

            public Equality(StringComparison comparisonType)
            {
                this.comparisonType = comparisonType;
            }

            /// <summary>
            /// Shared instances for the two ordinal modes.
            /// </summary>
            public static readonly Equality Ordinal = new Equality(StringComparison.Ordinal);
            public static readonly Equality OrdinalIgnoreCase = new Equality(StringComparison.OrdinalIgnoreCase);

            /// <summary>
            /// Compares lengths first, then x.count characters from each piece.
            /// </summary>
            public bool Equals(TextPiece x, TextPiece y)
            {
                return x.count == y.count && String.Compare(x.text, x.index, y.text, y.index, x.count, comparisonType) == 0;
            }

            /// <summary>
            /// Compares the shared prefix, then orders by length, so "ab" sorts before "abc".
            /// </summary>
            public int Compare(TextPiece x, TextPiece y)
            {
                var result = String.Compare(x.text, x.index, y.text, y.index, Math.Min(x.count, y.count), comparisonType);
                return result != 0 ? result : x.count.CompareTo(y.count);
            }

            /// <summary>
            /// Folds the characters as hash * 31 xor c. The culture and ordinal modes hash raw
            /// characters. The ignore-case modes lower each character first, with the invariant or
            /// current culture, so pieces that differ only in case get the same hash.
            /// </summary>
            public int GetHashCode(TextPiece x)
            {
                switch (comparisonType)
                {
                    case StringComparison.CurrentCulture:
                    default:
                    {
                        var hash = 0;
                        var index = x.index;
                        var size = index + x.count;
                        while (index < size)
                        {
                            hash = (hash * 31) ^ x.text[index];
                            ++index;
                        }
                        return hash;
                    }

                    case StringComparison.InvariantCultureIgnoreCase:
                    case StringComparison.OrdinalIgnoreCase:
                    {
                        var hash = 0;
                        var culture = CultureInfo.InvariantCulture;
                        var index = x.index;
                        var size = index + x.count;
                        while (index < size)
                        {
                            hash = (hash * 31) ^ Char.ToLower(x.text[index], culture);
                            ++index;
                        }
                        return hash;
                    }

                    case StringComparison.CurrentCultureIgnoreCase:
                    {
                        var hash = 0;
                        var culture = CultureInfo.CurrentCulture;
                        var index = x.index;
                        var size = index + x.count;
                        while (index < size)
                        {
                            hash = (hash * 31) ^ Char.ToLower(x.text[index], culture);
                            ++index;
                        }
                        return hash;
                    }
                }
            }
        }
        /// <summary>
        /// Converter used by the generic ParseCSV. Returning false skips the piece.
        /// </summary>
        public delegate bool TryConvert<T>(TextPiece piece, out T value);

        /// <summary>
        /// Ready-made converters over AsInt32, AsFloat and AsText, for use as ParseCSV arguments.
        /// TryText rejects empty pieces, because AsText(out) returns false for them.
        /// </summary>
        public static readonly TryConvert<int> TryInt32 = delegate (TextPiece x, out int value) { return x.AsInt32(out value); };
        public static readonly TryConvert<float> TryFloat = delegate (TextPiece x, out float value) { return x.AsFloat(out value); };
        public static readonly TryConvert<string> TryText = delegate (TextPiece x, out string value) { return x.AsText(out value); };

        #region Manual Operators
        /// <summary>Conversion from <see cref="TextPiece"/> to <see cref="String"/>.</summary>
        /// <param name="instnace">The instnace.</param>
        /// <returns>Result of call to <see cref="AsText()"/>.</returns>
        public static explicit operator string(TextPiece instnace)
        {
            return instnace.AsText();
        }

        /// <summary>Conversion from <see cref="String"/> to <see cref="TextPiece"/>.</summary>
        /// <returns>New instance of <see cref="TextPiece"/>.</returns>
        /// <param name="instnace">Text to wrap with <see cref="TextPiece"/>.</param>
        public static implicit operator TextPiece(string instnace)
        {
            // Wraps the whole string without copying. A null string gives a piece with null text
            // and count 0.
            return new TextPiece(instnace);
        }

        public static TextPiece operator +(TextPiece x, TextPiece y)
        {
            // When one side is empty the other is returned unchanged, and no new string is made.
            if (y.IsEmpty)
            {
                return x;
            }

            if (x.IsEmpty)
            {
                return y;
            }

            // Both regions are copied into a borrowed char buffer with room for x.count + y.count,
            // then turned into one new string, which is wrapped as a whole-string piece.
            var buffer = DynamicArray<char>.Lazy.Get();

            ArrayTools.GrowPow2(ref buffer.array, 0, x.count + y.count);

            x.text.CopyTo(x.index, buffer.array, buffer.size, x.count);
            buffer.size += x.count;

            y.text.CopyTo(y.index, buffer.array, buffer.size, y.count);
            buffer.size += y.count;

            var text = new string(buffer.array, 0, buffer.size);

            // The new string holds its own copy of the characters, so the buffer can go back to
            // the pool before the result is returned.
            DynamicArray<char>.Lazy.Return(buffer);

            return (TextPiece)text;
        }

        /// <summary>
        /// An empty piece returns text itself. Otherwise text followed by the region forms a new
        /// string.
        /// </summary>
        public static string operator +(string text, TextPiece piece)
        {
            if (piece.IsEmpty)
            {
                return text;
            }

            var buffer = DynamicArray<char>.Lazy.Get();

            var length = text.Length;

            ArrayTools.GrowPow2(ref buffer.array, 0, length + piece.count);

            text.CopyTo(0, buffer.array, 0, length);
            piece.text.CopyTo(piece.index, buffer.array, length, piece.count);

            text = new string(buffer.array, 0, length + piece.count);

            DynamicArray<char>.Lazy.Return(buffer);

            return text;
        }

        /// <summary>
        /// An empty piece gives a one-character string.
        /// </summary>
        public static string operator +(char symbol, TextPiece piece)
        {
            if (piece.IsEmpty)
            {
                return new string(symbol, 1);
            }

            var buffer = DynamicArray<char>.Lazy.Get();

            ArrayTools.GrowPow2(ref buffer.array, 0, 1 + piece.count);

            buffer.array[0] = symbol;
            piece.text.CopyTo(piece.index, buffer.array, 1, piece.count);

            var text = new string(buffer.array, 0, 1 + piece.count);

            DynamicArray<char>.Lazy.Return(buffer);

            return text;
        }
        #endregion

        /// <summary>
        /// Maps a StringComparison to the CompareInfo and CompareOptions that Compare and IndexOf
        /// need. The ordinal cases use the invariant CompareInfo with the ordinal options, and any
        /// other value throws ArgumentOutOfRangeException.
        /// </summary>
        private static CompareInfo GetCompareInfo(StringComparison comparisonType, out CompareOptions options)
        {
            switch (comparisonType)
            {
                case StringComparison.CurrentCulture:
                    options = CompareOptions.None;
                    return CultureInfo.CurrentCulture.CompareInfo;

                case StringComparison.CurrentCultureIgnoreCase:
                    options = CompareOptions.IgnoreCase;
                    return CultureInfo.CurrentCulture.CompareInfo;

                case StringComparison.InvariantCulture:
                    options = CompareOptions.None;
                    return CultureInfo.InvariantCulture.CompareInfo;

                case StringComparison.InvariantCultureIgnoreCase:
                    options = CompareOptions.IgnoreCase;
                    return CultureInfo.InvariantCulture.CompareInfo;

                case StringComparison.Ordinal:
                    options = CompareOptions.Ordinal;
                    return CultureInfo.InvariantCulture.CompareInfo;

                case StringComparison.OrdinalIgnoreCase:
                    options = CompareOptions.OrdinalIgnoreCase;
                    return CultureInfo.InvariantCulture.CompareInfo;
            }

            throw new ArgumentOutOfRangeException("comparisonType");
        }
    }
}
