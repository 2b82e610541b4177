/*
 * Reactive view model with an Active flag. Setting it goes through SetProperty, and when photo
 * mode switches on, the building selection is cleared and every open window except HUD windows is
 * closed without animation.
 */
using BRARIMEX.Reactive;
using Brineria.UI;
using UnityEngine;

namespace Brineria {
    public class PhotoModeView : ReactiveObject {
        public PhotoModeView() : base () {}

        protected bool active;
        public static readonly string ActiveProperty = "Active";
        public bool Active {
            get {
                return this.active;
            }

            set {
                // OnActivePropertyUpdate runs only when SetProperty returns true.
                if (this.SetProperty(ref this.active, value, ActiveProperty)) {
                    this.OnActivePropertyUpdate();
                }
            }
        }
        protected void OnActivePropertyUpdate() {
            // Switching Active off does nothing here, and closed windows are not reopened.
            if (this.active) {
                Game.UI.UIBuildingControl.SetSelection(null);

                foreach (var element in Brineria.UI.WindowRegistry.Mono.GetWindows()) {
                    if (element == null) {
                        continue;
                    }

                    // HUD windows stay open; null entries in the registry are skipped.
                    if (element is Game.UI.IHUDWindow) {
                        continue;
                    }

                    element.Close(animate: false);
                }
            }
        }
    }
}
