/*
 * Stores a ButtonState and, when Property.Set reports a change, raises StateChanged with the new
 * state and then a "State" property notification.
 */
using BRARIMEX;

namespace Brineria.UI.Controls {
	public class Button : Control {
		protected ButtonState state;

		public event EventHandler<Button, ButtonState> StateChanged;
		
		public ButtonState State {
			get { return state; }
			set {
				if (Property.Set(ref state, value)) {
					OnStateChanged();
				}
			}
		}

		protected virtual void OnStateChanged() {
			if (StateChanged != null) {
				StateChanged(this, state);
			}
			OnPropertyChanged("State");
		}
	}
	
}
