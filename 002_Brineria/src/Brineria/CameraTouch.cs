/*
 * Turns drag, pinch, twist and skew input into movement, rotation and shift deltas on a
 * CameraControl, and records which gestures happened as flags. Other CameraTouch handlers can take
 * over input through a redefine stack: while one is present, the topmost receives the call instead
 * of this object. Pinch is the exception, because it checks the move block before forwarding.
 */
namespace Brineria 
{
	using UnityEngine;
	using BRARIMEX;
	using BRARIMEX.Collections;
	using Brineria.Game;

	public class CameraTouch
	{
		#region Data

		public const int FINGER_2 = 1;
		public const int FINGER_1 = 1;
		public const int FINGER_0 = 0;

		/// <summary>
		/// Mouse buttons use negative IDs so they never collide with finger indices, which start at
		/// 0.
		/// </summary>
		public const int LEFT_MOUSE = -1;
		public const int RIGHT_MOUSE = -2;
		public const int MIDDLE_MOUSE = -3;

		protected CameraControl view;
		protected CameraGestureType touchGestureType;

		protected DynamicArray<CameraTouch> stackOfRedefines;

		#endregion

		#region Constructors

		public CameraTouch(CameraControl view)
		{
			this.view = view;
		}

		public CameraControl View { get { return view; } }

		#endregion
		#region ProtectedMethods

		protected void MoveBy(Vector2 delta)
		{
			SubmitGesture(CameraGestureType.Move);
			// Movement is doubled, and a game state flag records that the player moved the camera.
			view.movementDelta += view.CalculateDeltaMove(delta) * 2f;
			GameStateService.Mono.Union.SetValue(GameStateProperties.PLAYER_MOVE_CAMERA, true, null);
        }

        protected void RotateBy(Vector3 delta)
		{
			SubmitGesture(CameraGestureType.Rotate);

			// The gesture is recorded even when rotation is blocked, so HasRotate can be true
			// without any rotation applied.
			if (view.HasBlock(CameraBlockFlags.Rotate))
				return;
			
			view.rotationDelta += delta;
        }

		#endregion

		#region Controller Input Proxy

		public CameraTouch Redefine
		{
			get
			{
				// Reads the most recent redefine, or null when there is none.
				return HasRedefine ? stackOfRedefines.Peek() : null;
			}
		}

		public bool HasRedefine { get { return stackOfRedefines != null && stackOfRedefines.size > 0; } }

		/// <summary>
		/// Ignores null, itself and the current top. Any earlier entry of the value is removed
		/// first, so a handler appears once and moves to the top, and it is given this object's
		/// view.
		/// </summary>
		public void SubmitRedefine(CameraTouch value)
		{
			if (value == null)
				return;

			if (value == this)
				return;

			if (this.Redefine == value)
				return;

			if (stackOfRedefines == null)
				stackOfRedefines = new DynamicArray<CameraTouch>(1);
			else
				stackOfRedefines.RemoveAll(value);

			stackOfRedefines.Add(value);
			value.view = this.view;
		}

		/// <summary>
		/// Removes the last matching entry and clears that handler's view, so it cannot drive the
		/// camera until it is submitted again.
		/// </summary>
		public bool RemoveRedefine(CameraTouch value)
		{
			if (value == null)
				return false;

			if (stackOfRedefines == null)
				return false;

			if (!stackOfRedefines.RemoveLast(value))
				return false;

			value.view = null;
			return true;
		}

		public void ActivateRedefine(CameraTouch value, bool activate)
		{
			if (activate)
				SubmitRedefine(value);
			else
				RemoveRedefine(value);
		}

		/// <summary>
		/// Unlike RemoveRedefine, this leaves the view reference on each removed handler.
		/// </summary>
		public void ClearRedefines ()
		{
			if (stackOfRedefines != null)
				stackOfRedefines.Clear();
		}

		#endregion
		#region Controller Input

		public virtual void Drag(int buttonID, Vector2 delta)
		{
			var redefine = this.Redefine;
			if (redefine != null)
			{
				redefine.Drag(buttonID, delta);
				return;
			}

			switch (buttonID)
			{
				case MIDDLE_MOUSE:
				case LEFT_MOUSE:
				case 0: MoveBy(delta); break;
				// Vertical drag becomes pitch and horizontal drag becomes yaw, both at a quarter
				// scale; a delta of (8,4) gives (-1,2,0).
				case RIGHT_MOUSE: RotateBy(new Vector3(-delta.y * 0.25f, delta.x * 0.25f, 0)); break;
			}
        }

		/// <summary>
		/// Only forwards to a redefine; with none, twisting has no effect here.
		/// </summary>
		public virtual void Twist(float deltaRotation)
		{
			var redefine = this.Redefine;
			if (redefine != null)
			{
				redefine.Twist(deltaRotation);
				return;
			}
		}

		public virtual void Pinch(float deltaDistance)
		{
			if(view.HasBlock(CameraBlockFlags.Move))//This doesnt really prevent the scaling to occur, just prevent the input from being pushed into DeltaFieldChange()
			{
				return;
			}
			// Because the move block is checked above, a blocked move also drops pinches that a
			// redefine would have handled.
			var redefine = this.Redefine;
			if (redefine != null)
			{
				redefine.Pinch(deltaDistance);
				return;
			}

			view.shiftDelta += GetPitchSensetivity(deltaDistance);
            GameStateService.Mono.Union.SetValue(GameStateProperties.PLAYER_SCALE_CAMERA, true, null);
        }

        /// <summary>
        /// Only forwards to a redefine; with none, skew has no effect here.
        /// </summary>
        public virtual void Skew(float delta)
		{
			var redefine = this.Redefine;
			if (redefine != null)
			{
				redefine.Skew(delta);
				return;
			}
		}

		#endregion

		#region Gesture

		/// <summary>
		/// Действия Move и Rotate.
		/// </summary>
		/// <value>The type of the touch gesture.</value>
		public CameraGestureType GestureType { get { return touchGestureType; } }

		/// <summary>
		/// Показывает, были ли движения.
		/// </summary>
		/// <returns></returns>
		public bool HasAnyGesture()
		{
			return !(touchGestureType == CameraGestureType.None);
		}
		/// <summary>
		/// Показывает, было ли движение камеры.
		/// </summary>
		/// <returns></returns>
		public bool HasMove()
		{
			return (touchGestureType & CameraGestureType.Move) == CameraGestureType.Move;
		}
		/// <summary>
		/// Показывает, был ли поворот камеры.
		/// </summary>
		/// <returns></returns>
		public bool HasRotate()
		{
			return (touchGestureType & CameraGestureType.Rotate) == CameraGestureType.Rotate;
		}

		/// <summary>
		/// Добавить жест.
		/// </summary>
		/// <param name="value"></param>
		public void SubmitGesture (CameraGestureType value)
		{
			// Flags accumulate across calls; only RevokeGesture clears them in this class.
			touchGestureType |= value;
		}

		/// <summary>
		/// Удалить жест.
		/// </summary>
		/// <param name="value"></param>
		public void RevokeGesture (CameraGestureType value)
		{
			touchGestureType &= ~value;
		}

		#endregion

		/// <summary>
		/// Only positive deltas are scaled, by the squared orthographic size or squared view
		/// distance times about 1/15000, clamped to 0.05..1.5. At a distance of 100 the factor is
		/// about 0.667; at 20 it is 0.05.
		/// </summary>
		private float GetPitchSensetivity(float deltaDistance)
		{
			if (view == null)
				return deltaDistance;

			if (deltaDistance < 0)
				return deltaDistance;

			var sqr =
				view.camera.orthographic ?
					view.camera.orthographicSize.Pow2()
						:
					view.GetSqrDistance(view.GetViewPoint());

			var sens = BRARIMEXMath.Clamp(sqr * 6.666667e-05f, 0.05f, 1.5f);

			return deltaDistance * sens;
		}
	}
}
