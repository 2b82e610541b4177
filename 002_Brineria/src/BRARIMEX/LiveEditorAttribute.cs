/*
 * Marker property attribute with no data; it only tags a field.
 */
using UnityEngine;





namespace BRARIMEX {
	public class LiveEditorAttribute : PropertyAttribute {
		public LiveEditorAttribute() {
		}
	}
}
