/*
 * A CameraTouch that swaps the left and right mouse buttons for drags; the shared Default instance
 * is installed or removed as a redefine through UseAsRedefine.
 */
using UnityEngine;

namespace Brineria
{
	public class RotateByLeftMouse : CameraTouch
	{
		public RotateByLeftMouse() : base(null) { }
		public static readonly RotateByLeftMouse Default = new RotateByLeftMouse();

		protected static bool useAsRedefine = false;
		public static bool UseAsRedefine
		{
			get { return useAsRedefine; }
			set
			{
				CameraControl view = CameraControl.Mono;
				// With no CameraControl.Mono, the setter returns before storing anything, so the
				// flag keeps its old value.
				if(view == null) return;

				useAsRedefine = value;
				if(value) view.Touch.SubmitRedefine(Default);
				else view.Touch.RemoveRedefine(Default);
			}
		}

		public override void Drag(int buttonID, Vector2 delta)
		{
			switch(buttonID)
			{
				case LEFT_MOUSE:
				// Because case 0 sits beside LEFT_MOUSE, that constant cannot be 0, since
				// duplicate labels would not compile; button 0 is treated as left.
				case 0:
					base.Drag(RIGHT_MOUSE, delta);
					break;
				
				case RIGHT_MOUSE:
					base.Drag(LEFT_MOUSE, delta);
					break;

				default:
					base.Drag(buttonID, delta);
					break;
			}
		}
	}
}
