/*
 * Answers every screen raycast with a hit on the receiver collider, without reading screenPos or
 * querying physics. The mirror struct is written into one member of an explicit-layout union and
 * read back through the overlapping RaycastHit member, so its collider field becomes the hit's
 * collider.
 */
using UnityEngine;

namespace Brineria.Game.FingerGestures {
	public class FGOverlayRaycaster : ScreenRaycaster {

		#region types
		private struct FakeRaycastHit {
			public Vector3 point;
			public Vector3 normal;
			public int faceID;
			public float distance;
			public Vector2 uv;
			public Collider collider;
		};
		
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
		private struct Converter {
			[System.Runtime.InteropServices.FieldOffset(0)]
			public FakeRaycastHit x;
			[System.Runtime.InteropServices.FieldOffset(0)]
			public RaycastHit y;
		}
		#endregion
		
		#region static 
		private static Converter _conv;
		#endregion
		
		#region objects
		public Collider receiver;
		#endregion
		
		#region public
		public override bool Raycast (Vector2 screenPos, out ScreenRaycastData hit) {
			hit = new ScreenRaycastData ();
			FakeRaycastHit fakeHit = new FakeRaycastHit ();
			
			fakeHit.collider = receiver;
			
			_conv.x = fakeHit;
			hit.Hit3D = _conv.y;
			return true;
		}


		#endregion
	}
	
}
