/*
 * Gives typed access to the parts of a bottom progress panel. These parts are the title and info
 * texts, a container with a default item button, a container with ready, execute and complete-now
 * buttons, a progress slider and a size zone. Each accessor resolves its object by a string key
 * through the base linker. Initialize runs the base setup and then switches the default object on.
 */
using BRARIMEX.Utility;
using Brineria.UI.uGUI;
using Brineria.Game.UI.Symbols;
using UnityEngine.UI;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows
{
    public class BottomProgressLinker : uGUIElement.ElementLinker
    {
        #region Base

        public Text Title { get { return GetComponentByObject<Text>("TITLE_TEXT"); } }
        public Text Info { get { return GetComponentByObject<Text>("INFO_TEXT"); } }

        public GameObject ObjectContainer { get { return this["OBJECT_CONTAINER"]; } }
        public virtual AnimatedButton DefaultObject { get { return RequireLinks<AnimatedButton>("OBJECT_DEFAULT"); } }

        public GameObject ButtonContainer { get { return this["BUTTON_CONTAINER"]; } }
        public AnimatedButton Ready { get { return RequireLinks<AnimatedButton>("BUTTON_READY"); } }
        public AnimatedButton Execute { get { return RequireLinks<AnimatedButton>("BUTTON_EXECUTE"); } }
        public AnimatedButton CompleteNow { get { return RequireLinks<AnimatedButton>("BUTTON_COMPLETE_NOW"); } }

        public SliderLinks Progress { get { return RequireLinks<SliderLinks>("PROGRESS"); } }
        public RectTransform ZoneSize { get { return this["ZONE_SIZE"].TryRectTransform(); } }

        public override void Initialize()
        {
            base.Initialize();
            // The default object is activated only after base.Initialize has finished.
            DefaultObject.GameObject.Activate(true);
        }

        #endregion Base
    }
}
