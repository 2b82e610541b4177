/*
 * One shared zero-length array per element type, to reuse instead of allocating a new one.
 */
namespace BRARIMEX {
	public static class Arrays<T> {
		public static readonly T[] Empty = new T[0];
	}
}
