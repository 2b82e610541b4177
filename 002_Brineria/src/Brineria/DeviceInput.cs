/*
 * Static facade that forwards mouse and touch queries to whichever IDeviceInput is stored in the
 * public input field, so replacing that field redirects every caller at once. Only touchSupported
 * skips the field and reads UnityEngine.Input directly, so a replaced input source cannot change
 * it.
 */
using UnityEngine;

namespace Brineria
{
    public static class DeviceInput
    {
        /// <summary>
        /// Setting this to null makes every forwarded member throw NullReferenceException, while
        /// touchSupported keeps working.
        /// </summary>
        public static IDeviceInput input = RedefineInput.Default;

        public static Vector3 mousePosition {
            get {
                return input.MousePosition;
            }
        }

        public static Vector3 mouseScrollDelta {
            get {
                return input.MouseScrollDelta;
            }
        }

        public static bool GetMouseButton(int button) {
            return input.GetMouseButton(button);
        }

        public static bool GetMouseButtonUp(int button) {
            return input.GetMouseButtonUp(button);
        }

        public static bool GetMouseButtonDown(int button) {
            return input.GetMouseButtonDown(button);
        }

        public static bool touchSupported {
            get {
                return UnityEngine.Input.touchSupported;
            }
        }

        public static int touchCount {
            get {
                return input.TouchCount;
            }
        }

        public static Touch GetTouch(int index) {
            return input.GetTouch(index);
        }
    }
}
