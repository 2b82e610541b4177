/*
 * Tracks which RadioControl child is on. It subscribes to each child's ActiveChanged as children
 * arrive through list events and unsubscribes as they leave. When the active child switches off
 * and no other child is on, Default takes over.
 */
using BRARIMEX;

using System.Linq;
using System.Collections.Generic;

namespace Brineria.UI.Controls {
	public class RadioBox : Control {
		protected RadioControl active;

		public RadioBox() : base() {
		}

		public RadioControl Active {
			get { return active; }
			set {
				// A null value is replaced by Default when one is set, and the chosen control is
				// switched on, which switches its siblings off.
				if (!Property.Set(ref active, value)) { return; }
				
				if (value == null && Default != null) {
					active = Default;
				}
				
				if (active != null) {
					active.Active = true;
				}
			}
		}
		
		public RadioControl Default { get; set; }
		
		protected override void OnControlsAdded(IEnumerable<Control> objects) {
			// Materialized once because the elements are enumerated twice; each one is cast to
			// RadioControl.
			var list = objects as ICollection<Control> ?? objects.ToList ();
			
			base.OnControlsAdded(list);
			
			foreach (RadioControl control in list) {
				if (control == null) { return; }
				
				control.ActiveChanged += ControlOnActiveChanged;
			}
			
		}

		protected override void OnControlsRemoved(IEnumerable<Control> objects) {
			var list = objects as ICollection<Control> ?? objects.ToList ();
			
			base.OnControlsRemoved(list);
			
			foreach (RadioControl control in list) {
				if (control == null) { return; }
				
				control.ActiveChanged -= ControlOnActiveChanged;
			}
		}
		
		void ControlOnActiveChanged(RadioControl source, bool isActive) {
			if (isActive) {
				this.active = source;
			}
			else {
				if (this.active != source) { return; }
				// Another control that turned on switches this one off first; it keeps the selection.
				if (this.controls.Exists(c => c != null && ((RadioControl)c).Active)) { return; }
				
				if (Default != null) {
					Active = Default;
				}
			}
		}
	}
}
