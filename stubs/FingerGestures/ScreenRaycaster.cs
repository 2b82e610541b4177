// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.
using UnityEngine;

public class ScreenRaycaster : MonoBehaviour
{
	public virtual bool Raycast(Vector2 screenPos, out ScreenRaycastData hit)
	{
		hit = new ScreenRaycastData();
		Camera camera = Camera.main;
		return camera != null && Physics.Raycast(camera.ScreenPointToRay(screenPos), out hit.Hit3D);
	}
}
