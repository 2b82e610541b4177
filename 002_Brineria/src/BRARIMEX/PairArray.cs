/*
 * Parallel key and value arrays sharing one count. Dispose zeroes the count and drops both array
 * references.
 */
using System;





namespace BRARIMEX {
	public struct PairArray<T1, T2> : IDisposable {
		public T1[] keys;
		public T2[] values;
		public int size;

		public void Dispose() {
			this.size = 0;
			this.keys = null;
			this.values = null;
		}
	}
}
