/*
 * Collects text in a growable char array so that repeated writes avoid building intermediate
 * strings, and keeps a static pool of reusable writers. Get pops a writer from a shared Stack or
 * creates one, and disposing a pooled writer resets its newline and length and pushes it back.
 * Integer overloads format digit by digit into a static scratch array and copy the digits in,
 * while other values go through ToString. When a write would overflow, Write(char) doubles the
 * buffer, the others round the needed length up to a power of two, and the existing characters are
 * copied across.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Globalization;

namespace BRARIMEX.IO {
	/// <summary>
	/// MemoryWriter reduces allocation for multiple writing by storing characters in a cache.
	/// </summary>
	/// <remarks>Because the MemoryWriter is not channel based, it is not possible to read back
	/// written values.</remarks>
	public class MemoryWriter : System.IDisposable, ITextWriter {
		/// <summary>
		/// Char code of '0'; adding a digit from 0 to 9 gives that digit's character.
		/// </summary>
		const int ASCII_ZERO = 48;
		/// <summary>
		/// Default capacity and the length of the RAW scratch buffer; 32 chars hold the longest
		/// long or ulong text, which is 20 chars.
		/// </summary>
		const int RAW_CAPACITY = 32;
		/// <summary>Buffer capacity in character count.</summary>
		protected int capacity;
		/// <summary>Internal new-line sequence representation.</summary>
		protected string newLine;
		/// <summary>Number of characters written.</summary>
		public int size;

		/// <summary>
		/// Only the first size chars are meaningful, and growth replaces the array, so a reference
		/// held from before a write may no longer be the live buffer.
		/// </summary>
		public char[] data;
		/// <summary>Create a new memory writer for text.</summary>
		public MemoryWriter() : this(RAW_CAPACITY) {} //Default Capacity 32
		/// <summary>Creates a new memory writer for text with a given capacity.</summary>
		/// <param name="capacity">Initial capacity of the memory writer. This is the starting number of characters
		/// that can be written. Capacity may (if needed) be increased from the initial amount. If it needs to increase the
		/// capacity, it will double.</param>
		public MemoryWriter(int capacity) {
			this.capacity = capacity; data = new char[capacity];
			ToDefaults();
		}
		#region Get
		/// <summary>
		/// Static pool of writers returned by Dispose; Get takes from it last in, first out.
		/// </summary>
		static readonly Stack cache = new Stack();
		/// <summary>
		/// Captured once when the type is initialised, so later changes to CurrentCulture do not
		/// affect case conversion.
		/// </summary>
		static readonly TextInfo currentCultureTextInfo = CultureInfo.CurrentCulture.TextInfo;
		/// <summary>
		/// Shared scratch space for integer formatting, filled from its end backwards.
		/// </summary>
		static readonly char[] RAW = new char[RAW_CAPACITY];

		/// <summary>
		/// Get a new memory writer reusable writer from the cache
		/// </summary>
		public static MemoryWriter Get() {
			// An empty pool yields a new writer; otherwise the popped writer is marked as out of
			// the pool so its next Dispose returns it again.
			if(cache.Count < 1) return new MemoryWriterOfCache();
			var result = cache.Pop() as MemoryWriterOfCache;
			result.inCache = false;
			return result;
		}
		#endregion

		/// <summary>
		/// The characters that are used to write new line.
		/// </summary>
		public string NewLine {
			get { return newLine; }
			set { newLine = value; }
		}
		#region TextWriter
		public int Write(bool value) {
			return Write(value ? "true" : "false");
		}
		public int Write(char value) {
			// Grows by doubling: with capacity 32 and size 32 the buffer becomes 64 before the
			// char is stored.
			if(capacity < this.size + 1) {
				char[] buffer = new char[capacity *= 2];
				if(size > 0) Array.Copy(this.data, 0, buffer, 0, size);
				this.data = buffer;
			}
			data[this.size++] = value;
			return 1;
		}
		public int Write(char value, int count) {
			// Rounds the needed length up by spreading its top bit into every lower bit and adding
			// one: size 30 plus count 5 needs 35, which spreads to 63 and gives 64; an exact 32
			// also becomes 64.
			if(capacity < this.size + count) {
				capacity = this.size + count;
				capacity |= capacity >> 1;
				capacity |= capacity >> 2;
				capacity |= capacity >> 4;
				capacity |= capacity >> 8;
				capacity |= capacity >> 16;
				capacity++;
				char[] buffer = new char[capacity];
				if(size > 0) Array.Copy(this.data, 0, buffer, 0, size);
				this.data = buffer;
			}
			int end = this.size + count;
			while(this.size < end)
				this.data[this.size++] = value;
			return count;
		}
		public int Write(int value) {
			// int.MinValue has no positive counterpart, so negating it would overflow; its text is
			// written literally instead.
			if(value == int.MinValue) return Write("-2147483648");
			int digits = 0;
			bool neg = value < 0; if (neg) value = -value;
			// Stores digits least significant first into RAW's tail: -42 puts '2' at 31, '4' at 30
			// and '-' at 29, then copies the three chars starting at index 29.
			do {
				RAW[RAW_CAPACITY - 1 - digits++] = (char)(ASCII_ZERO + value % 10);
				value /= 10;
			} while(value > 0);
			if(neg) RAW[RAW_CAPACITY - 1 - digits++] = '-';
			return Write(RAW, RAW_CAPACITY - digits, digits);
		}
		public int Write(int value, string format) {
			var text = value.ToString(format);
			return this.Write(text, 0, text.Length);
		}
		public int Write(uint value) {
			int result = 0;
			do {
				RAW[RAW_CAPACITY - 1 - result] = (char)(ASCII_ZERO + value % 10U);
				value /= 10U; result++;
			} while(value > 0U);
			return this.Write(RAW, RAW_CAPACITY - result, result);
		}
		public int Write(long value) {
			// Same reason as for int.MinValue: long.MinValue cannot be negated, so its text is
			// written directly.
			if(value == long.MinValue) return Write("-9223372036854775808");
			int result = 0;
			bool negative = value < 0; if (negative) value = -value;
			do {
				RAW[RAW_CAPACITY - 1 - result++] = (char)(ASCII_ZERO + value % 10L);
				value /= 10;
			} while(value > 0L);
			if(negative) RAW[RAW_CAPACITY - 1 - result++] = '-';
			return Write(RAW, RAW_CAPACITY - result, result);

		}
		public int Write(long value, string format) {
			var text = value.ToString(format);
			return this.Write(text, 0, text.Length);
		}
		public int Write(ulong value) {
			int result = 0;
			do {
				RAW[RAW_CAPACITY - 1 - result++] = (char)(ASCII_ZERO + value % 10UL);
				value /= 10UL; 
			} while(value > 0UL);
			return this.Write(RAW, RAW_CAPACITY - result, result);
		}
		public int Write(ulong value, string format) {
			var text = value.ToString(format);
			return this.Write(text, 0, text.Length);
		}
		public int Write(double value) {
			var text = value.ToString();
			return this.Write(text, 0, text.Length);
		}
		public int Write(double value, string format) {
			var text = value.ToString(format);
			return this.Write(text, 0, text.Length);
		}
		/// <summary>
		/// Writes the value's ToString text, so value must be non-null.
		/// </summary>
		public int Write(object value) {
			var text = value.ToString();
			return this.Write(text, 0, text.Length);
		}
		public int Write(string value) {
			// A null or empty string writes nothing and returns 0 without touching the buffer.
			var count = ((value != null) ? value.Length : 0);
			return (count > 0)? Write(value, 0, count) : 0;
		}
		public int Write(string value, int offset) {
			// Writes from offset to the end of the string; an offset at or past the end writes
			// nothing.
			var count = ((value != null) ? value.Length - offset : 0);
			return (count > 0)? Write(value, offset, count) : 0;
		}
		public int Write(string value, int offset, int count) {
			if(capacity < size + count) {
				capacity = size + count;
				capacity |= capacity >> 1;
				capacity |= capacity >> 2;
				capacity |= capacity >> 4;
				capacity |= capacity >> 8;
				capacity |= capacity >> 16;
				capacity++;
				var buffer = new char[capacity];
				if(size > 0) Array.Copy(data, 0, buffer, 0, size);
				data = buffer;
			}
			// Copies straight from the string into the buffer, and size advances only after the
			// copy completes.
			value.CopyTo(offset, data, size, count);
			size = size + count;
			return count;
		}
		public int Write(char[] array, int offset, int count) {
			if(capacity < size + count) {
				capacity = size + count;
				capacity |= capacity >> 1;
				capacity |= capacity >> 2;
				capacity |= capacity >> 4;
				capacity |= capacity >> 8;
				capacity |= capacity >> 16;
				capacity++;
				var buffer = new char[capacity + 1];
				if(size > 0) Array.Copy(data, 0, buffer, 0, size);
				data = buffer;
			}
			Array.Copy(array, offset, data, size, count);
			size = size + count;
			return count;
		}
		public int WriteLine() {
			return Write(newLine);
		}
		#endregion
		public void ToUpperCase() {
			for(int i = 0; i < size; i++) {
				// Chars below 128 go through the ASCII.Upper table indexed by char code; the
				// others use the cached culture's TextInfo.
				data[i] = data[i] >= 128 ? currentCultureTextInfo.ToUpper(data[i]) :  ASCII.Upper[(int)data[i]];
			}
		}
		public void ToLowerCase() {
			for(int i = 0; i < size; i++) {
				data[i] = data[i] >= 128 ? currentCultureTextInfo.ToLower(data[i]) :  ASCII.Lower[(int)data[i]];
			}
		}

		#region IndexOf

		public int IndexOf(char[] value, int num) {
			return IndexOf(0, size, value, num);
		}
		public int IndexOf(int offset, int count, char[] value, int num) {
			int o;
			// len is one past the last start that leaves room for num chars: with offset 0, count
			// 10 and num 3 the starts run from 0 to 7.
			int len = offset + count - num + 1;
			for(; offset < len; offset++) {
				// A cheap test on the first char comes before comparing the remaining num-1 chars.
				if(data[offset] == value[0]) {
					o = 1; var i = offset + o;
					while(o < num && data[i] == value[o]) { o++; i++; }
					if(o == num) {
						return offset;
					}
				}
			}
			return -1;
		}
		#endregion

		public void WriteTo(TextWriter output) {
			output.Write(data, 0, size);
		}
		/// <summary>
		/// Returns whatever FileUtils.Write reports for the written chars encoded with the given
		/// encoding.
		/// </summary>
		public Fact WriteTo(Stream output, Encoding encoding) {
			return FileUtils.Write(data, 0, size, output, encoding);
		}
		public Fact WriteTo(Stream output) {
			return FileUtils.Write(data, 0, size, output, Encoding.UTF8);
		}
		/// <summary>
		/// Returns null, not an empty string, when nothing has been written; otherwise it returns a
		/// new string copied from the buffer.
		/// </summary>
		public string AsText() {
			return size > 0 ? new String(data, 0, size) : null;
		}
		/// <summary>
		/// Resets only the length, and the buffer and its capacity are kept for reuse.
		/// </summary>
		public void Clear() {
			size = 0;
		}
		/// <summary>
		/// An empty writer returns the shared empty array, and the encoding defaults to UTF-8.
		/// </summary>
		public byte[] ToByteArray(Encoding encoding = null) {
			if(size < 1) return Arrays<byte>.Empty;
			return (encoding ?? Encoding.UTF8).GetBytes(data, 0, size);
		}
		public override string ToString() {
			return size > 0 ? new String(data, 0, size) : null;
		}
		#region IDisposable
		/// <summary>
		/// Restores the "\n" newline and empties the text; a plain MemoryWriter stays usable
		/// afterwards.
		/// </summary>
		public virtual void Dispose() {
			ToDefaults();
			Clear();
		}
		protected void ToDefaults() {
			newLine = "\n";
		}
		#endregion

		#region GrowPow2
		/// <summary>
		/// Same power-of-two rounding as the Write overloads, for callers that need room for next
		/// chars in total.
		/// </summary>
		protected void GrowPow2(int next) {
			if(capacity < next) {
				capacity = next;
				capacity |= capacity >> 1;
				capacity |= capacity >> 2;
				capacity |= capacity >> 4;
				capacity |= capacity >> 8;
				capacity |= capacity >> 16;
				capacity++;
				char[] buffer = new char[capacity];
				if(size > 0) Array.Copy(this.data, 0, buffer, 0, size);
				this.data = buffer;
			}
		}

		#endregion

		static uint NextPow2(uint x) {
			x |= (x >> 1);
			x |= (x >> 2);
			x |= (x >> 4);
			x |= (x >> 8);
			x |= (x >> 16);
			return x + 1;
		}

		/// <summary>
		/// Exposes the written part of the buffer as a range over data from index 0 to size.
		/// </summary>
		public static implicit operator ArrayRange<char>(MemoryWriter x) {
			return new ArrayRange<char>(x.data, 0, x.size);
		}
		/// <summary>
		/// Pooled variant handed out by Get; inCache keeps the same instance from being pushed
		/// twice when Dispose is called more than once.
		/// </summary>
		sealed class MemoryWriterOfCache : MemoryWriter {
			public bool inCache;
			public MemoryWriterOfCache() : base() {}
			#region IDisposable
			public override void Dispose() {
				base.Dispose();
				if(inCache) return;
				inCache = true;
				MemoryWriter.cache.Push(this);
			}
			#endregion
		}
	}
}
