using UnityEngine;



namespace BRARIMEX {
	/// <summary>
	/// 씬 경로 뷰 어둡게 만듭니다.
	/// </summary>
	public class UnitySceneByPathViewAttribute : PropertyAttribute {
	}
}
