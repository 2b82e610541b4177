/*
 * Both methods have empty bodies and are Conditional on UNITY_EDITOR, so calls and their argument
 * evaluation vanish from builds without that symbol.
 */
using System;
using System.Diagnostics;
using UnityEngine;



namespace BRARIMEX {
	public struct ReorderableListView {
		[Conditional("UNITY_EDITOR")]
		public static void Create<T>(ref ReorderableListView instance, Func<T> property) {
		}

		[Conditional("UNITY_EDITOR")]
		public void Name<T>(Func<T> property) {
		}
	}
}
