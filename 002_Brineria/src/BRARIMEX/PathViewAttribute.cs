/*
 * Property attribute with four path options set by initializer; backslash starts true and useLower
 * starts false.
 */
using UnityEngine;





namespace BRARIMEX {
	// 경로 에디터 추가
	public class PathViewAttribute : PropertyAttribute {
		public bool isFile;
		public string defaultPath;
		public bool backslash = true;
		public bool useLower = false;
	}
}
