/*
 * Turns pinch, twist and vertical drag gestures into zoom, rotation and skew on the player
 * camera's touch input, and forwards swipes to the current hiring flow. The current field records
 * the active gesture. With exclusive on, zoom and rotate lock each other out, and skew runs only
 * from the None, Drag or Skew states. Each gesture sets current back to None and revokes a camera
 * gesture type when it ends or fails.
 */
using System;

using Brineria;

using UnityEngine;

public class CameraGestures : MonoBehaviour
{
	[Flags]
	public enum State
	{
		None = 0,
		Drag = 1 << 0,
		Zoom = 1 << 1,
		Rotate = 1 << 2,
		Skew = 1 << 3,
	}

	protected State flag;
	public State current;

	public Collider overlaySF;

	public float rotateSensitivity = 0.5f;
	public float zoomSensitivity = 0.25f;
	public float screenScrollArea = 0.075f;
	public float screenScrollSpeed = 200.0f;
	public float skewSensetivity = 0.15f;

	public bool exclusive = true;
	protected static CameraControl PlayerCamera { get { return CameraControl.Mono; } }

	public void Awake()
	{
	}

	public void Update()
	{
		if (PlayerCamera == null)
			return;

		if (overlaySF != null)
		{
			// Once the overlay collider is enabled, useOnce is cleared; because of the &=, a
			// disabled overlay never sets it back to true.
			PlayerCamera.scrollSettings.useOnce &= !overlaySF.enabled;
		}
	}

	public void OnPinch(PinchGesture gesture)
	{
		if (!CanProcess())
			return;

		if (exclusive && current == State.Rotate)
			return;

		current = State.Zoom;

		if (PlayerCamera != null)
		{
			// The delta is applied on every callback, including the one that ends the gesture.
			PlayerCamera.Touch.Pinch(gesture.Delta * zoomSensitivity);
		}

		switch (gesture.State)
		{
			case GestureRecognitionState.Failed:
			case GestureRecognitionState.Ended:
				current = State.None;
				if (PlayerCamera != null)
					PlayerCamera.Touch.RevokeGesture(CameraGestureType.Move);
				break;
		}
	}

	public void OnTwist(TwistGesture gesture)
	{
		if (!CanProcess())
			return;

		if (exclusive && current == State.Zoom)
			return;

		current = State.Rotate;

		if (PlayerCamera != null)
		{
			PlayerCamera.Touch.Twist(gesture.DeltaRotation * rotateSensitivity);
		}

		switch (gesture.State)
		{
			case GestureRecognitionState.Failed:
			case GestureRecognitionState.Ended:
				current = State.None;
				if (PlayerCamera != null)
					PlayerCamera.Touch.RevokeGesture(CameraGestureType.Rotate);
				break;
		}
	}

	public void OnSkew(DragGesture gesture)
	{
		if (!CanProcess())
			return;

		if (exclusive)
		{
			switch (current)
			{
				case State.None:
				case State.Drag:
				case State.Skew:
					break;
				default:
					return;
			}
		}

		switch (gesture.State)
		{
			case GestureRecognitionState.Ready:
			case GestureRecognitionState.Started:
				current = State.Skew;
				break;
			case GestureRecognitionState.InProgress:
				current = State.Skew;

				if (PlayerCamera != null)
				{
					// The vertical drag is negated and scaled: a DeltaMove.y of 10 with the
					// default sensitivity of 0.15 gives Skew(-1.5).
					PlayerCamera.Touch.Skew(-gesture.DeltaMove.y * skewSensetivity);
				}

				break;
			case GestureRecognitionState.Failed:
			case GestureRecognitionState.Ended:
				current = State.None;

				if (PlayerCamera != null)
				{
					PlayerCamera.Touch.RevokeGesture(CameraGestureType.Rotate);
				}

				break;
		}
	}

	public void OnSwipe(SwipeGesture gesture)
	{
		var currentFlow = Brineria.Game.AI.BuildingOpeningFlowService.Mono;
		// If the service is null or the focus object is of another type, the pattern match fails
		// and the swipe is ignored.
		if (currentFlow?.PlacingBuilding.FlowFocusObject is Brineria.Game.AI.FlowHiringProfessional realFlow)
			realFlow.OnSwipe(gesture);
	}

	/// <summary>
	/// Always true, so the checks that call it never stop processing.
	/// </summary>
	protected bool CanProcess()
	{
		return true;
	}
}
