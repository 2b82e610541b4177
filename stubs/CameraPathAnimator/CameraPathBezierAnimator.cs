// Stand-in for Camera Path Animator (CameraPathBezierAnimator), plain: keeps its target, moves nothing.
using UnityEngine;

public class CameraPathBezierAnimator : MonoBehaviour
{
	public Transform animationTarget;
}
