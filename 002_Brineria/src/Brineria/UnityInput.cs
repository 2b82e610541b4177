/*
 * IDeviceInput implementation that passes every mouse and touch query straight to
 * UnityEngine.Input and keeps no state of its own, so one shared Default instance serves all
 * callers.
 */
using UnityEngine;

namespace Brineria
{
    public class UnityInput : IDeviceInput
    {
        public static readonly UnityInput Default = new UnityInput();



        public Vector3 MousePosition { get { return UnityEngine.Input.mousePosition; } }
        public Vector3 MouseScrollDelta { get { return UnityEngine.Input.mouseScrollDelta; } }

        public bool GetMouseButton(int button) {
            return UnityEngine.Input.GetMouseButton(button);
        }

        public bool GetMouseButtonUp(int button) {
            return UnityEngine.Input.GetMouseButtonUp(button);
        }

        public bool GetMouseButtonDown(int button) {
            return UnityEngine.Input.GetMouseButtonDown(button);
        }

        public int TouchCount {
            get { return UnityEngine.Input.touchCount; }
        }

        /// <summary>
        /// Valid indices run from 0 to TouchCount - 1.
        /// </summary>
        public Touch GetTouch(int index) {
            return UnityEngine.Input.GetTouch(index);
        }
    }
}
