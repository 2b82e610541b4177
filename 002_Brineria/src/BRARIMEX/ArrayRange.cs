/*
 * Wraps a slice of an array as an offset plus a length and reads it through a cursor: Current
 * reads the element at offset, and MoveNext steps it forward.
 */
namespace BRARIMEX {
	public struct ArrayRange<T> {
		public T[] array;
		public int offset;
		public int size;

		public ArrayRange(T[] array) {
			this.array = array;
			this.offset = 0;
			this.size = array.Length;
		}

		public ArrayRange(T[] array, int offset) {
			this.array = array;
			this.offset = offset;
			this.size = array.Length - offset;
		}

		public ArrayRange(T[] array, int offset, int size) {
			this.array = array;
			this.offset = offset;
			this.size = size;
		}

		public T Current {
			get {
				return array[offset];
			}
		}

		/// <summary>
		/// Consumes the current element. For a size of 3, it returns true twice and then false.
		/// </summary>
		public bool MoveNext() {
			offset++;
			return --size > 0;
		}

		public static implicit operator ArrayRange<T>(T[] array) {
			return new ArrayRange<T>(array);
		}
	}
}
