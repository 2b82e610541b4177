/*
 * Node in a tree of UI elements with a visibility flag and change hooks that run in the order
 * changing, store, changed, then gained or lost.
 */
using System.Collections;
using System.Collections.Generic;

using BRARIMEX;

namespace Brineria.UI {
	public class UIElement : UIObject, IUIElement {
		
		#region objects
		protected bool visible;
		#endregion
		
		#region constructor
		public UIElement() : base() {
			Elements = new List<IUIElement> ();
		}
		#endregion
		
		#region public
		public IList<IUIElement> Elements {
			get; 
			private set; 
		}


		public bool Visible {
			get { return visible;  }
			set {
				if (visible == value) { return; }
				
				OnVisibleChanging();
				visible = value;
				OnVisibleChanged ();

				if (value) {
					OnGetVisible();
				}
				else {
					OnGetInvisible();
				}
			}
		}
		
		public void Repaint(bool force = false) {
			// A hidden element stops the walk for its whole subtree unless force is set, which
			// then reaches every descendant.
			if (!Visible && !force)  { return; }

			OnRepaint();
			
			if (Elements == null) { return; }
			
			// Children repaint after the element's own OnRepaint.
			foreach (var element in Elements) {
				element.Repaint(force);
			}
		}
		#endregion
		
		#region virtual 
		protected virtual void OnGetVisible() {
		}
		
		protected virtual void OnGetInvisible() {
		}
		
		protected virtual void OnVisibleChanging() {
		}
		
		protected virtual void OnVisibleChanged() {
		}
		
		protected virtual void OnRepaint() {
		}
		#endregion
	}
}
