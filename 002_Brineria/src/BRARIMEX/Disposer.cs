/*
 * Null-tolerant helpers that dispose single objects, list elements and dictionary values. The
 * single-object overloads return false only for null input and true otherwise, even when the
 * object is not IDisposable; the ref overloads also null out the caller's variable. The collection
 * helpers dispose each IDisposable element, then dispose the collection itself if it is
 * disposable, and otherwise clear it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;





namespace BRARIMEX {
	public static class Disposer {
		public static bool Dispose(object instance) {
			if (instance == null) { return false; }

			var disposable = instance as IDisposable;
			if (disposable != null) {
				disposable.Dispose();
			}

			return true;
		}

		public static bool Dispose(IDisposable instance) {
			if (instance == null) { return false; }

			instance.Dispose();
			return true;
		}

		public static bool Dispose(ref object instance) {
			if (instance == null) { return false; }

			var disposable = instance as IDisposable;
			if (disposable != null) {
				disposable.Dispose();
			}

			instance = null;
			return true;
		}

		public static bool Dispose(ref IDisposable instance) {
			if (instance == null) { return false; }

			instance.Dispose();
			instance = null;
			return true;
		}

		public static void DisposeList<T>(IList<T> items) {
			if (items == null) { return; }

			IDisposable disposableList;
			// Count is read once, so the list must not grow or shrink while its elements are being
			// disposed.
			for (int i = 0, max = items.Count; i < max; i++) {
				disposableList = items[i] as IDisposable;
				if (disposableList == null) { continue; }
				disposableList.Dispose();
			}

			// Non-IDisposable elements are skipped. The list is cleared only when it is not
			// disposable itself, so for a disposable list any emptying is left to its own Dispose.
			disposableList = items as IDisposable;
			if (disposableList != null) {
				disposableList.Dispose();
			}else {
				items.Clear();
			}
		}

		public static void DisposeDictValues(IDictionary dictionary) {
			if (dictionary == null) { return; }

			IDisposable disposable;

			// The Count check avoids enumerating the values of an empty dictionary.
			if (dictionary.Count > 0) {
				foreach (var item in dictionary.Values) {
					disposable = item as IDisposable;
					if (disposable == null) { continue; }
					disposable.Dispose();
				}
			}

			disposable = dictionary as IDisposable;
			if (disposable != null) {
				disposable.Dispose();
			} else {
				dictionary.Clear();
			}
		}
	}
}
