/*
 * Raises ScreenSizeUpdate whenever the late-update check finds Screen.width or Screen.height
 * different from the last recorded values, storing the new size in the static width, height and
 * size first. The single instance is created on the first subscription, and because width and
 * height start at 0, its first late update reports the current size.
 */
using UnityEngine;
using BRARIMEX;

namespace Brineria {
	public class ScreenWatch : RuntimeComponent, System.IDisposable, ILateUpdateComponent {
		
		#region objects
		protected static ScreenWatch instance;
		protected static EventList<System.Action> onScreenSizeUpdate;
		#endregion

		#region static
		public static event System.Action ScreenSizeUpdate {
			add { 
			    if (instance == null) {
			        instance = new ScreenWatch();
			    }
			    
			    onScreenSizeUpdate += value; 
			}
			remove { onScreenSizeUpdate -= value; }
		}
		#endregion
		#region objects

		
		public static int width;
		public static int height;
		public static Vector2 size;
		#endregion
		
		#region constructor
		private ScreenWatch () : base(true) {
		}
		#endregion
		
		#region public
		public void OnLateUpdate() {
			int w = Screen.width;
			int h = Screen.height;
			
			if (w == width && h == height) { return; }
			
			size.x = width = w;
			size.y = height = h;
			onScreenSizeUpdate.Execute();
		}
		#endregion
	}
}
