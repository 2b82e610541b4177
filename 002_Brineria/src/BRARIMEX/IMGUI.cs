using System;
using System.Collections.Generic;

using UnityEngine;

namespace BRARIMEX {
	/// <summary> Helper class by the IMGUI. </summary>
	public static class IMGUI {
		
		/// <summary>
		/// Sets the GUI.enabled configuration to the given value until disposal of the returned object.
		/// </summary>
		/// <param name="value"></param>
		public static IDisposable Enable(bool value = true) {
			// The previous value goes on a single static stack. Scopes must be disposed in reverse
			// order, each exactly once, or the wrong value is restored.
			GUIEnabled.Stack.Push(GUI.enabled);
			GUI.enabled = value;
			// One shared instance is returned, so no scope allocates. Disposing it extra times
			// pops other scopes' values, or throws when the stack is empty.
			return GUIEnabled.Default;
		}

		/// <summary> The layout class. </summary>
		public static class Layout {
			
			/// <summary> Gets a disposable layout that ended the horizontal layout at the end. </summary>
			/// <param name="options"></param>
			/// <returns></returns>
			public static IDisposable Horizontal(params GUILayoutOption[] options) {
				// Begin and End must pair within the same GUI pass, so dispose the result before
				// the pass ends, typically with using.
				GUILayout.BeginHorizontal(options);
				return HorizontalLayout.Default;
			}
			
			/// <summary> Gets a disposable layout that ended the vertical layout at the end. </summary>
			/// <param name="options"></param>
			/// <returns></returns>
			public static IDisposable Vertical(params GUILayoutOption[] options) {
				GUILayout.BeginVertical(options);
				return VerticalLayout.Default;
			}

			#region Layouts...
			/// <summary> The horizontal layout that ends the BeginHorizontal. </summary>
			class HorizontalLayout: IDisposable {
				public static readonly HorizontalLayout Default = new HorizontalLayout();
				public void Dispose() {
					GUILayout.EndHorizontal();
				}
			}

			/// <summary> The vertical layout that ends the BeginVertical. </summary>
			class VerticalLayout: IDisposable {
				public static readonly VerticalLayout Default = new VerticalLayout();
				public void Dispose() {
					GUILayout.EndVertical();
				}
			}
			#endregion
		}

		#region Helper...
		/// <summary> Modifies the GUI.enabled value until completion. </summary>
		class GUIEnabled: IDisposable {
			/// <summary> Gets the current stack of enabled filters. </summary>
			public static readonly Stack<bool> Stack = new Stack<bool>();
			public static readonly GUIEnabled Default = new GUIEnabled();

			public void Dispose() {
				// Stack.Pop throws InvalidOperationException when more scopes are disposed than
				// were opened.
				GUI.enabled = Stack.Pop();
			}
		} 
		#endregion
	}
}
