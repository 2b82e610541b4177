// Stand-in for FingerGestures (core), gestures recognized only from fed touch input.
using UnityEngine;

/// <summary>
/// Reports the mouse as finger 0 while its left button is held.
/// </summary>
public class FGMouseInputProvider : MonoBehaviour
{
	public virtual int MaxSimultaneousFingers
	{
		get { return 1; }
	}

	public virtual void GetInputState(int fingerIndex, out bool down, out Vector2 position)
	{
		down = fingerIndex == 0 && Input.GetMouseButton(0);
		position = Input.mousePosition;
	}
}
