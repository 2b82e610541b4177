using System.IO;

namespace BRARIMEX.IO {
	/// <summary>
	/// Represent a single-threaded TextReader exempt from synchronization overhead delegating to a string.
	/// </summary>
	public class StringReader : System.IDisposable {
		/// <summary>
		/// The length of the underlying string.
		/// </summary>
		protected int size;
		/// <summary>
		/// The current offset in the underlying string.
		/// </summary>
		protected int offset;
		/// <summary>
		/// The underlying string
		/// </summary>
		protected string text;
		/// <summary>
		/// Initializes a new instance of the <see cref="BRARIMEX.IO.StringReader"/> class with the specified string.
		/// </summary>
		/// <param name="text">String that this TextReader should use. If null, defaults to an empty string.</param>
		public StringReader(string text) {
			this.text = text;
			// A null string gives Length 0, and ReadLine then returns null at once.
			size = text != null ? text.Length : 0;
		}
		/// <summary>
		/// Gets the length of this data source.
		/// </summary>
		/// <value>The length of this data source.</value>
		public long Length {
			get { return size; }
		}
		/// <summary>
		/// Gets or sets the position of this data source.
		/// </summary>
		/// <value>
		/// The offset of this data source.
		/// Seting the value outside <see cref="BRARIMEX.IO.StringReader.Length"/> is a unspecified result.
		/// </value>
		/// <remarks>: Unlike TextReader, this is a settable property. Otherwise this works identical.</remarks>
		public long Position {
			get { return offset; }
			// The long is cast to int with no range check.
			set {offset = (int)value;}
		}
		/// <summary>
		/// Gets the read progression of this reader.
		/// </summary>
		/// <value>The progress of this data source.</value>
		public double Progress {
			// With size 0 this divides zero by zero and yields NaN.
			get {return (double)offset/ (double)size;}
		}
		/// <summary>
		/// Reads a line of text from the string.
		/// </summary>
		/// <returns>A string containing the next line of text from the string, or null if all of the characters have been read.</returns>
		/// <exception cref="System.OutOfMemoryException">There is insufficient memory to allocate a buffer for returned line.</exception>
		/// <remarks>A line is defined as a sequence of characters followed by a carriage return ('\r'), a line feed ('\n'),
		/// or a carriage return immediately followed by a line feed ("\r\n"). The string that is returned does not contain the terminating carriage return or line feed.</remarks>
		public string ReadLine() {
			// Covers both a null string and a disposed reader.
			if(text == null) return null;
			int i = offset;
			for(; i < size; i++) {
				char ch = text[i];
				// A lone '\r', a lone '\n' or "\r\n" each end one line. For example, "a\r\nb\n\nc"
				// yields "a", "b", "", "c", then null.
				if(ch == '\r' || ch == '\n') {
					string result = text.Substring(offset, i - offset);
					offset = i + 1;
					if(ch == '\r' && offset < size && text[offset] == '\n') offset++;
					return result;
				}
			}
			// Returns trailing text that has no terminator. A string ending in a terminator gives
			// no extra empty line, so "a\n" yields "a" then null.
			if(i > offset) {
				var result = text.Substring(offset, i - offset);
				offset = i;
				return result;
			}
			return null;
		}

		#region Dispose
		/// <summary>
		/// Releases all resource used by the <see cref="BRARIMEX.IO.StringReader"/> object.
		/// </summary>
		/// <remarks>Call <see cref="BRARIMEX.IO.StringReader.Dispose()"/> when you are finished using the <see cref="BRARIMEX.IO.StringReader"/>. The
		/// <see cref="BRARIMEX.IO.StringReader.Dispose()"/> method leaves the <see cref="BRARIMEX.IO.StringReader"/> in an unusable state.
		/// After calling <see cref="BRARIMEX.IO.StringReader.Dispose()"/>, you must release all references to the <see cref="BRARIMEX.IO.StringReader"/> so
		/// the garbage collector can reclaim the memory that the <see cref="BRARIMEX.IO.StringReader"/> was occupying.</remarks>
		public void Dispose() {
			size = 0;
			offset = 0;
			text = null;
		}
		#endregion
	}
}
