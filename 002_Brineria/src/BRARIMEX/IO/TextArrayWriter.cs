/*
 * Builds text in a pooled DynamicArray<char>: every Write appends to data.array at data.size,
 * first growing the array through ArrayTools.GrowPow2, and returns the number of chars added.
 * Create borrows the array from DynamicArray<Char>.Lazy, and Dispose or AsText(true) hands it back
 * and sets data to null. The struct only holds a reference, so copies of one writer append to the
 * same DynamicArray.
 */
using System;
using BRARIMEX.Collections;

namespace BRARIMEX.IO
{
    public struct TextArrayWriter
    {

        public DynamicArray<Char> data;

        public TextArrayWriter(DynamicArray<Char> data)
        {
            this.data = data;
        }

        public static TextArrayWriter Create()
        {
            return new TextArrayWriter(DynamicArray<Char>.Lazy.Get());
        }

        public int Write(char value)
        {
            ArrayTools.GrowPow2(ref data.array, data.size, data.size + 1);
            data.array[data.size++] = value;
            return 1;
        }

        /// <summary>
        /// Appends count copies at the end through DynamicArray.Insert and reports count as given.
        /// </summary>
        public int Write(char value, int count)
        {
            data.Insert(data.size, value, count);
            return count;
        }

        public int Write(int value)
        {
            return Write(value.ToString());
        }

        public int Write(int value, string format)
        {
            return Write(value.ToString(format));
        }

        public int Write(uint value)
        {
            return Write(value.ToString());
        }

        public int Write(long value)
        {
            return Write(value.ToString());
        }

        public int Write(long value, string format)
        {
            return Write(value.ToString(format));
        }

        public int Write(ulong value)
        {
            return Write(value.ToString());
        }

        public int Write(object value)
        {
            // Null appends the six chars "(null)" and returns 6; strings skip the extra ToString
            // call.
            if (value == null) return WriteNull();
            else if (value is string) return Write((string)value);
            else return Write(value.ToString());
        }

        public int Write(string value)
        {
            // Null or empty strings return 0 before touching the array, so no growth happens.
            int count = value != null ? value.Length : 0;
            if (count < 1) return 0;

            ArrayTools.GrowPow2(ref data.array, data.size, data.size + count);
            value.CopyTo(0, data.array, data.size, count);
            data.size += count;

            return count;
        }

        public int Write(TextPiece value)
        {
            // Copies count chars of value.text, starting at value.index.
            if (value.count < 1) return 0;

            ArrayTools.GrowPow2(ref data.array, data.size, data.size + value.count);
            value.text.CopyTo(value.index, data.array, data.size, value.count);
            data.size += value.count;

            return value.count;
        }

        public int Write(DynamicArray<Char> value)
        {
            return Write(value.array, 0, value.size);
        }

        public int Write(char[] array, int offset, int size)
        {
            // A null array or a negative size appends nothing and returns 0.
            if (array == null || size < 0) return 0;

            ArrayTools.GrowPow2(ref data.array, data.size, data.size + size);
            Array.Copy(array, offset, data.array, data.size, size);
            data.size += size;

            return size;
        }

        public int WriteNull()
        {
            return Write("(null)");
        }

        public int WriteValue<T>(T value)
            where T : struct
        {
            return Write(value.ToString());
        }

        /// <summary>
        /// Turns a camel-case name into spaced words. The first char is upper-cased, and a space
        /// goes before each upper-case letter or digit that follows a char that is neither.
        /// "maxHealth2" becomes "Max Health 2", "xPos" becomes "X Pos", and a run such as "HP"
        /// stays together. An empty name writes nothing and returns 0.
        /// </summary>
        public int PrettyName(string property)
        {
            char character;
            bool isUpperOrDigit = false;

            int index = 0, written = 0, length = property.Length;
            //  first character
            for (; index < 1 && index < length; index++)
            {
                character = property[index];
                isUpperOrDigit = Char.IsUpper(character) || Char.IsDigit(character);
                written += Write(Char.ToUpper(character));
            }
            //  sequential
            for (; index < length; index++)
            {
                character = property[index];
                bool isUpper = Char.IsUpper(character) || Char.IsDigit(character);
                if (!isUpperOrDigit && isUpper) written += Write(' ');
                isUpperOrDigit = isUpper;
                written += Write(character);
            }

            return written;
        }

        public void WriteLine()
        {
            Write('\n');
        }

        public string AsText()
        {
            // An empty or disposed writer yields null, not an empty string.
            if (data == null || data.size < 1) return null;
            return new string(data.array, 0, data.size);
        }

        public string AsText(bool dispose)
        {
            if (data == null || data.size < 1) return null;
            string text = new string(data.array, 0, data.size);
            if (!dispose) return text;
            // With data null afterwards, a later AsText returns null and Dispose does nothing.
            DynamicArray<Char>.Lazy.Return(data); data = null;
            return text;
        }

        public void Dispose()
        {
            if (data == null) return;
            DynamicArray<Char>.Lazy.Return(data);
            data = null;
        }

    }

}
