/*
 * One worker slot in a staff list, shown in one of three states. A locked worker shows only the
 * plus button. An available worker shows the coin price button and a disabled-style icon. A hired
 * worker shows the icon in normal style and the status time panel. OnRepaint reads WorkerID from
 * lazy view data, resolves the player's staff, the runtime worker and the static worker entity,
 * and derives the locked and hired flags. Clicks on the buy button raise WORKER_BUY with this
 * entry. Clicks on the plus button and the icon use Bubble routing.
 */
using UnityEngine;
using UnityEngine.UI;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game.UI.Symbols;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Windows.Elements
{
    public class uGUIWorkerEntry : uGUIElement
    {
        /// <summary>
        /// Gives typed access to child objects found by fixed link names.
        /// </summary>
        public class Linker : UILinksStore
        {
            public Text 				TimeText 			{ get { return GetComponentByObject<Text>("TIME_TEXT"); } }
            public GameObject 			TimePanel 			{ get { return this["TIME_PANEL"]; } }
            public Image 				ActiveIcon 			{ get { return GetComponentByObject<Image>("WORKER_ACTIVE_ICON"); } }
            public Image 				PassiveIcon 		{ get { return GetComponentByObject<Image>("WORKER_PASSIVE_ICON"); } }
            public ButtonLinks 			BuyButton			{ get { return RequireLinks<ButtonLinks>("COINS_BUTTON"); } }
            public GameObject 			PlusButton			{ get { return this["PLUS_BUTTON"]; } }
        }

        public class WorkerEntryData : Data.PlayerDisplayData
        {
            public int WorkerID
            {
                // Reads -1 when no WorkerID has been stored.
                get { return this.GetValue("WorkerID", -1); }
                set { this["WorkerID"] = value; }
            }
        }
        public static readonly string WORKER_BUY_EVENT = "WORKER_BUY";
        public static readonly string WORKER_CLICK_EVENT = "WORKER_CLICK";

        protected string				iconName;

        protected readonly Linker 		_ = new Linker();
        protected readonly StyleComponentCache		iconStyle = new StyleComponentCache();

        public WorkerEntryData Data { get { return this.GetLazyViewDataAs<WorkerEntryData>(); } }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            this._.InitLinks();

            UICreationTools.SetupButtonWithColorBurn(_.PlusButton, true);
            UICreationTools.SetupButtonWithColorBurn(_.ActiveIcon.gameObject, true);
            UICreationTools.SetupButtonWithColorBurn(_.BuyButton.GetGameObject(), true);

            _.ActiveIcon.gameObject.RequireComponent<uGUIMaterialImageEffect>();

            // Makes sure the entry itself has an event listener, so the Bubble-routed clicks from
            // the plus button and the icon have one to reach.
            uGUIEventListener.Get(this);
            uGUIEventListener.Get(_.BuyButton.GetGameObject()).TrySubscribe(Brineria.UI.uGUI.uGUIEventListener.CLICK_EVENT, this.OnBuyClick);
            uGUIEventListener.Get(_.PlusButton).EventRoute = EventRouting.Bubble;
            uGUIEventListener.Get(_.ActiveIcon.gameObject).EventRoute = EventRouting.Bubble;

            // The style cache works on the active icon; OnRepaint sets its state.
            this.iconStyle.Root = _.ActiveIcon;

            // The passive icon is hidden here and never shown again in this class.
            _.PassiveIcon.Activate(false);
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();
            var workerID = Data.WorkerID;
            var coins = 0;
            var isLocked = false;
            var isHired = false;
            // With no player or staff, both flags stay false: the buy button is shown with the
            // entity's price, and the icon uses the disabled style.
            var player = Data.GetPlayer(true);
            var staff = player != null ? player.Staff : null;
            var worker = staff != null ? staff.FindWorker(workerID) : null;
            var workerEntity = GameData.Workers.GetByID(workerID);
            // The price is 0 when the worker ID has no static entity.
            coins = workerEntity != null ? workerEntity.CoinsPrice : 0;
            if(staff != null)
            {
                isLocked = staff.IsWorkerLocked(workerID);
                isHired = staff.HasEmployedWorker(workerID);
            }
            _.PlusButton.TrySetActive(isLocked);
            _.BuyButton.GetGameObject().TrySetActive(!isHired && !isLocked);

            _.ActiveIcon.Activate(!isLocked);

            _.TimePanel.TrySetActive(isHired);

            _.BuyButton.Value.SetText(coins.ToString("D"));

            if(!isLocked)
            {
                // The sprite is reloaded from Resources only when the icon name differs from the
                // last one used.
                if (Property.Set(ref iconName, workerEntity != null ? workerEntity.WindowIcon : null))
                    _.ActiveIcon.SetSprite(UnityEngine.Resources.Load<Sprite>(iconName));
                this.iconStyle.SetState(isHired ? ColorState.NORMAL : ColorState.DISABLED);
            }

            // The worker's status is written as text into the time panel, which is shown only for
            // a hired worker.
            if(isHired)
                _.TimeText.SetText(worker.Status.ToString());
        }

        private void OnBuyClick(uGUIEventListener source)
        {
            // Passes this entry as the event source, so handlers can reach its Data.
            Events.Execute(WORKER_BUY_EVENT, this);
        }
    }
}
