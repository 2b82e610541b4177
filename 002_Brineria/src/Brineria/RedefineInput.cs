/*
 * Stands in for Unity's input so that code can inject mouse and touch state. Each query first
 * looks at injected values and falls back to the real Input API only when none is set. A fake
 * touch at index 0 takes over the mouse: its position becomes the mouse position and its phase
 * drives left-button state. Fake touches keep their last phase until RemoveTouch, so a release
 * must be followed by RemoveTouch to hand control back.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BRARIMEX;
using UnityEngine;

namespace Brineria
{
	public class RedefineInput : IDeviceInput
	{
		public const int MAX_MOUSE_COUNT = 3;

		public static readonly RedefineInput Default = new RedefineInput();
        protected Vector3? mousePosition;
        /// <summary>
        /// Per button, null means no override, and a value replaces the real button state.
        /// </summary>
        protected MouseButtonState?[] mouseButtons = new MouseButtonState?[MAX_MOUSE_COUNT];
		protected Dictionary<int, FakeTouch> touches = new Dictionary<int, FakeTouch>();

		public Vector3 MousePosition
		{
			get
			{
				if(touches.TryGetValue(0, out FakeTouch touch))
				{
					return touch.position;
                }

				return mousePosition ?? Input.mousePosition;
			}
		}

		public Vector3 MouseScrollDelta
		{
			get
			{
				return Input.mouseScrollDelta;
			}
		}

		public bool GetMouseButton(int button)
		{
			if(button == 0)
			{
				// Any fake touch 0, even one already Ended, reports the left button as held until
				// it is removed.
				if(touches.TryGetValue(0, out FakeTouch touch))
				{
					return true;
				}
			}

			if(button >= 0 && button < MAX_MOUSE_COUNT)
			{
				if(mouseButtons[button] is MouseButtonState state)
				{
					return (state & MouseButtonState.Held) != 0;
				}
			}

			return Input.GetMouseButton(button);
		}

		public bool GetMouseButtonUp(int button)
		{
			if(button == 0)
			{
				if(touches.TryGetValue(0, out FakeTouch touch))
				{
					switch(touch.phase)
					{
						case TouchPhase.Ended:
						case TouchPhase.Canceled: return true;
						default: return false;
					}
				}
			}

			if(button >= 0 && button < MAX_MOUSE_COUNT)
			{
				if(mouseButtons[button] is MouseButtonState state)
				{
					// Single makes both GetMouseButtonDown and GetMouseButtonUp report true, as a
					// press and a release at once; GetMouseButton looks only at Held.
					return (state & (MouseButtonState.Up | MouseButtonState.Single)) != 0;
				}
			}

			return Input.GetMouseButtonUp(button);
		}

		public bool GetMouseButtonDown(int button)
		{
			if(button == 0)
			{
				if(touches.TryGetValue(0, out FakeTouch touch))
				{
					// While a fake touch 0 exists, only its phase decides, and mouse overrides for
					// button 0 are not consulted.
					switch(touch.phase)
					{
						case TouchPhase.Began: return true;
						default: return false;
					}
				}
			}

			if(button >= 0 && button < MAX_MOUSE_COUNT)
			{
				if(mouseButtons[button] is MouseButtonState state)
				{
					return (state & (MouseButtonState.Down | MouseButtonState.Single)) != 0;
				}
			}

			return Input.GetMouseButtonDown(button);
		}

		public void SetMousePosition(Vector3? value)
		{
			mousePosition = value;
        }

		/// <summary>
		/// button must be 0 to 2; other indexes throw because the array is indexed directly.
		/// </summary>
		public void SetMouseButton(int button, MouseButtonState? state)
		{
			mouseButtons[button] = state;
		}

		/// <summary>
		/// Only mouse position and button overrides count here; fake touches do not.
		/// </summary>
		public bool HasMouseOverride()
		{
			if(mousePosition != null)
			{
				return true;
			}

			for(int i = 0; i < MAX_MOUSE_COUNT; ++i)
			{
				if(mouseButtons[i] is MouseButtonState state)
				{
					return true;
				}
            }

			return false;
		}

		public int TouchCount
		{
			get
			{
				// Indexes are shared between fake and real touches, so two fake touches and one
				// real touch report two.
				return BRARIMEXMath.Max(touches.Count, Input.touchCount);
			}
		}

		public Touch GetTouch(int index)
		{
			// A fake entry at an index wins over the real touch there; an index beyond both gives
			// a default Touch.
			if(touches.TryGetValue(index, out FakeTouch touch))
			{
				return TouchUnion.Convert(touch);
			}

			if(Input.touchCount > index)
			{
				return Input.GetTouch(index);
			}

			return default(Touch);
		}

		public void PressTouch(int index, Vector2 position)
		{
			touches[index] = new FakeTouch
			{
				fingerID = index,
				position = position,
				rawPosition = position,
				phase = TouchPhase.Began,
				deltaTime = Time.unscaledDeltaTime
			};
		}

		public void StationaryTouch(int index)
		{
			if(!touches.TryGetValue(index, out FakeTouch touch))
			{
				// Without an entry, the fake touch starts as a copy of the real touch at that
				// index or, if there is none, at the mouse position.
				touch = Input.touchCount > index
					? new FakeTouch(Input.GetTouch(index))
					: new FakeTouch { fingerID = index, position = Input.mousePosition };
			}

			touch.phase = TouchPhase.Stationary;
			touch.deltaTime = Time.unscaledDeltaTime;
			touch.deltaPosition = default;

			touches[index] = touch;
		}

		public void MoveTouch(int index, Vector2 position)
		{
			if(!touches.TryGetValue(index, out FakeTouch touch))
			{
				if(Input.touchCount > index)
				{
					touch = new FakeTouch(Input.GetTouch(index));
				}
				else
				{
					// With nothing to copy, the touch is first pressed at the target, so
					// MoveTouch(1, (10,20)) with no touch 1 gives delta (0,0) and phase Moved.
					PressTouch(index, position);

					touch = touches[index];
				}
			}

			// Delta is measured from the previous fake position: moving from (10,20) to (15,20)
			// gives (5,0).
			touch.deltaPosition = position - touch.position;
			touch.position = touch.rawPosition = position;

			touch.deltaTime = Time.unscaledDeltaTime;
			touch.phase = TouchPhase.Moved;

			touches[index] = touch;
		}

		public void ReleaseTouch(int index)
		{
			if(!touches.TryGetValue(index, out FakeTouch touch))
			{
				touch = Input.touchCount > index
					? new FakeTouch(Input.GetTouch(index))
					: new FakeTouch { fingerID = index, position = Input.mousePosition };
			}

			touch.deltaTime = Time.unscaledDeltaTime;
			touch.deltaPosition = default;

			touch.phase = TouchPhase.Ended;

			touches[index] = touch;
		}

		public void RemoveTouch(int index)
		{
			touches.Remove(index);
		}

		protected struct FakeTouch
		{
			public int fingerID;
			public Vector2 position;

			public Vector2 rawPosition;
			public Vector2 deltaPosition;

			public float deltaTime;
			public int tapCount;

			public TouchPhase phase;

			public FakeTouch(Touch touch)
			{
				fingerID = touch.fingerId;
				position = touch.position;

				rawPosition = touch.rawPosition;
				deltaPosition = touch.deltaPosition;

				deltaTime = touch.deltaTime;
				tapCount = touch.tapCount;

				phase = touch.phase;
			}
		}

		/// <summary>
		/// Overlays both structs at offset 0 so a FakeTouch's bytes are read back as a Touch; the
		/// result is meaningful only while FakeTouch's fields match Touch's layout in order and
		/// type. One static instance is reused for every conversion.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		protected struct TouchUnion
		{
			static TouchUnion instance;

			[FieldOffset(0)]
			Touch unityTouch;
            
			[FieldOffset(0)]
			FakeTouch fakeTouch;

			public static Touch Convert(FakeTouch touch)
			{
				instance.fakeTouch = touch;

				return instance.unityTouch;
			}
		}
    }
}
