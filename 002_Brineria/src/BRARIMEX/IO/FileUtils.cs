/*
 * Pools byte and char arrays in two lock-guarded stacks and encodes text into streams in
 * fixed-size chunks. Get*Buffer pops the most recently returned array, or allocates a new one of
 * fixed capacity, and ReturnBuffer pushes it back and nulls the caller's variable. Both Write
 * paths borrow one byte buffer, encode up to 1024 chars per step into it, write the encoded bytes
 * and return the buffer in finally. Failures are printed to standard error and handed back as the
 * Fact result instead of being thrown.
 */
using System;
using System.IO;
using System.Text;
using System.Security;

using BRARIMEX.Collections;

namespace BRARIMEX.IO
{

    public static class FileUtils
    {

        /// <summary>
        /// Stacks of idle arrays: size is the number of pooled entries, and the top is array[size -
        /// 1].
        /// </summary>
        private static readonly DynamicArray<byte[]> byteCache = new DynamicArray<byte[]>();
        private static readonly DynamicArray<char[]> charCache = new DynamicArray<char[]>();

        /// <summary>
        /// Byte buffers hold 4096 bytes, and char buffers hold half as many chars, 2048.
        /// </summary>
        public static readonly int BYTE_BUFFER_CAPACITY = 4096;//*#-->|(1024 * 4)|-><--###
        public static readonly int CHAR_BUFFER_CAPACITY = BYTE_BUFFER_CAPACITY / 2;

        /// <summary>
        /// The vacated slot is cleared so the pool keeps no reference to an array it has handed
        /// out; when the pool is empty, allocation happens outside the lock.
        /// </summary>
        public static byte[] GetByteBuffer()
        {
            lock (byteCache)
            {
                if (byteCache.size > 0)
                {
                    byte[] buffer = byteCache.array[--byteCache.size];
                    byteCache.array[byteCache.size] = null;
                    return buffer;
                }
            }
            return new byte[BYTE_BUFFER_CAPACITY];
        }

        public static char[] GetCharBuffer()
        {
            lock (charCache)
            {
                if (charCache.size > 0)
                {
                    char[] buffer = charCache.array[--charCache.size];
                    charCache.array[charCache.size] = null;
                    return buffer;
                }
            }
            return new char[CHAR_BUFFER_CAPACITY];
        }

        /// <summary>
        /// Nulling the caller's variable through ref stops further use of an array that another
        /// caller may now take. Arrays of any length are accepted into the pool.
        /// </summary>
        public static void ReturnBuffer(ref byte[] buffer)
        {
            if (buffer == null) return;

            lock (byteCache)
            {
                byteCache.Add(buffer);
            }

            buffer = null;
        }

        public static void ReturnBuffer(ref char[] buffer)
        {
            if (buffer == null) return;

            lock (charCache)
            {
                charCache.Add(buffer);
            }

            buffer = null;
        }

        /// <summary>
        /// Convert string into bytes and write to output, using buffer and encoding
        /// </summary>
        public static Fact Write(string input, Stream output, Encoding encoding)
        {
            byte[] buffer = GetByteBuffer();
            try
            {
                // A quarter of the byte capacity, 1024 chars, so output of up to four bytes per
                // char still fits the 4096-byte buffer.
                int byte_buffer_length = BYTE_BUFFER_CAPACITY / 4;
                // A null input throws at input.Length inside the try and comes back as the Fact;
                // an empty one writes nothing and returns Fact.OK.
                int idx = 0, len = input.Length;
                // Example: 2500 chars go out as chunks of 1024, 1024 and 452. If char 1023 is a
                // high surrogate, the first chunk shrinks to 1023 so the pair is encoded together,
                // and the later chunks shift by one.
                while (idx < len)
                {
                    //  remains
                    int rem = len - idx;
                    //  restriction
                    if (rem > byte_buffer_length) rem = byte_buffer_length;
                    //  keep a surrogate pair together in one chunk
                    if (rem < len - idx && char.IsHighSurrogate(input[idx + rem - 1])) rem--;
                    //  number of written bytes
                    int number = encoding.GetBytes(input, idx, rem, buffer, 0);
                    //  write bytes
                    output.Write(buffer, 0, number);
                    //  increment
                    idx += rem;
                }

                return Fact.OK;
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
                // Bytes from chunks already written stay in the output.
                return exception;
            }
            finally
            {
                ReturnBuffer(ref buffer);
            }
        }

        public static Fact Write(ArrayRange<char> input, Stream output, Encoding encoding)
        {
            return Write(input.array, input.offset, input.size, output, encoding);
        }

        public static Fact Write(char[] input, int offset, int size, Stream output, Encoding encoding)
        {
            byte[] buffer = GetByteBuffer();
            try
            {
                int byte_buffer_length = BYTE_BUFFER_CAPACITY / 4;
                // len is the exclusive end index offset + size, so chunking counts from offset. An
                // out-of-range slice makes GetBytes throw, and that exception is returned as the
                // Fact.
                int idx = offset, len = offset + size;
                while (idx < len)
                {
                    int rem = len - idx; //  remains
                    if (rem > byte_buffer_length) rem = byte_buffer_length;     //  restriction
                    if (rem < len - idx && char.IsHighSurrogate(input[idx + rem - 1])) rem--;     //  keep a surrogate pair together

                    //  number of written bytes
                    int number = encoding.GetBytes(input, idx, rem, buffer, 0);
                    //  write bytes
                    output.Write(buffer, 0, number);
                    //  increment
                    idx += rem;
                }

                return Fact.OK;
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
                return exception;
            }
            finally
            {
                ReturnBuffer(ref buffer);
            }
        }

    }

}
