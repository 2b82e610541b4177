/*
 * An on/off control that, when it turns on, switches off every RadioControl sibling under the same
 * parent before announcing its own change.
 */
using System;

using BRARIMEX;

namespace Brineria.UI.Controls {
	public class RadioControl : Control {
		protected bool active;
		
		public event BRARIMEX.EventHandler<RadioControl, bool> ActiveChanged;
		
		public RadioControl() : base() {
		}

		public bool Active {
			get { return active; }
			set {
				if (active == value) { return; }
				
				OnActiveChanging();
				active = value;
				OnActiveChanged();
			}
		}

		protected virtual void OnActiveChanging() {
		}
		
		protected virtual void OnActiveChanged() {
			if (active && parent != null) {
				foreach (RadioControl control in parent.Controls) {
					if (control == null)   { continue; }
					if (control == this) { continue; }
					
					// Turning a sibling off raises its ActiveChanged(false) before this control's
					// true, and the off branch does not loop back.
					control.Active = false;
				}
			}
			
			if (ActiveChanged != null) {
				ActiveChanged (this, active);
			}
			OnPropertyChanged("Active");
		}
		
		protected virtual void OnEnable() {
		}
		
		protected virtual void OnDisable() {
		}
	}
}
