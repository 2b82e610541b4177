/*
 * Abstract component whose CanBegin decides, from the gesture and touches, whether a gesture may
 * begin.
 */
using UnityEngine;

public abstract class GestureRecognizerDelegate : MonoBehaviour {

	public abstract bool CanBegin(Gesture gesture, FingerGestures.IFingerList touches);
}
