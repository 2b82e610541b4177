/*
 * A clickable scene object that stands in for a player building. Start subscribes to the uGUI
 * event listener on the same GameObject. Pointer clicks ask the focus service to focus this
 * object, and every other event type is passed to UIGenericEvents. Gaining focus opens the
 * contract window filled with a lazily created PlayerBuilding, and losing focus closes it.
 */
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;

namespace Brineria.Scripts
{
    public class FakeConstruction : MonoBehaviour, IFocusReceiver
    {
        public int constructionID;
        protected PlayerBuilding construction;

        /// <summary>
        /// Creates the placeholder building once, with id -1 and marked open. BuildingID is
        /// reassigned from constructionID on every read, so a changed constructionID is picked up
        /// on the next access.
        /// </summary>
        public PlayerBuilding LazyConstruction
        {
            get
            {
                if (construction == null)
                    construction = new PlayerBuilding(-1) { IsOpen = true };

                construction.BuildingID = constructionID;
                return construction;
            }
        }

        protected void Start()
        {
            uGUIEventListener.Get(gameObject).TrySubscribe(-1, OnEventTrace);
        }

        void OnEventTrace(uGUIEventListener source)
        {
            var eventType = source.EventType;
            switch (eventType)
            {
                case UnityEngine.EventSystems.EventTriggerType.PointerClick:
                    FocusService.Mono.UI.Focus(this, true);
                    break;
                default:
                    UIGenericEvents.ProcessEvent(source);
                    break;
            }
        }

        #region IFocusReceiver Implementation


        public void GotFocus(FocusScope scope)
        {
            var mAddContractContextWindow = WindowService.ContractWindow;
            if (mAddContractContextWindow == null)
                return;

            // The window receives the same cached instance on every focus.
            mAddContractContextWindow.Data.Construction = LazyConstruction;
            mAddContractContextWindow.Open(true);
        }

        public void LostFocus(FocusScope scope)
        {
            // Like GotFocus, this does nothing when no contract window is available.
            var mAddContractContextWindow = WindowService.ContractWindow;
            if (mAddContractContextWindow == null)
                return;

            mAddContractContextWindow.Close(true);
        }

        #endregion

    }
}
