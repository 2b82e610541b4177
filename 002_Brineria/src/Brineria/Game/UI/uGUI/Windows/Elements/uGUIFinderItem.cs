/*
 * Shows one required item in the finder window: its icon, an owned/needed count, a done mark and,
 * while the item is short but in production, the time left on its nearest contract. OnRepaint
 * recomputes the count, the done state and the contract from player data and stores the contract
 * in the view data. LateUpdate's UpdateDynamic reads that contract every frame to drive the time
 * slider. A property watch on the main player's inventory marks the element dirty on changes and
 * is rebound when the main player switches. Blink and StopBlink swap a blink playback in and out
 * of the color motion.
 */
using System;
using Brineria.ResourceSystem;
using Brineria.Motion;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Reactive;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;
using System.Collections.Generic;

namespace Brineria.Game.UI.uGUI.Windows.Elements
{
    public class uGUIFinderItem : uGUIElement
    {
        #region Constants

        /// <summary>
        /// Name of the blink playback registered in OnInitialize and selected by Blink and
        /// IsBlinking.
        /// </summary>
        protected static readonly string BLINK2 = UICreationTools.BLINK + "2";

        #endregion

        #region Variables
        public event Action<uGUIElement> Buy;

        /// <summary>
        /// Bit 0 holds IsDone.
        /// </summary>
        protected Bit8 state;
        protected uGUIFinderWindow window;
        protected PropertyWatch inventoryPropertyWatch;

        /// <summary>
        /// The callback applies a loaded asset as the icon's override sprite;
        /// GameResources.NextSprite feeds it.
        /// </summary>
        protected readonly Reference iconRef;

        public readonly Linker _ = new Linker();

        #endregion

        public uGUIFinderItem()
        {
            iconRef = Reference.Create(x => _.ItemIcon.SetOverrideSprite(x.AsSprite()));
        }

        #region Properties

        public uGUIFinderWindow Window
        {
            get { return window; }
            set { window = value; }
        }

        public PlayerDisplayData Data
        {
            get
            {
                return GetLazyViewDataAs<PlayerDisplayData>();
            }
        }

        protected PlayerContract Contract
        {
            get { return viewData.GetObject("Contract") as PlayerContract; }
            set { ViewData["Contract"] = value; }
        }

        public ItemCount ItemCount
        {
            get { return ViewData["ItemCount"] as ItemCount; }
            set { ViewData["ItemCount"] = value; }
        }

        public bool IsDone
        {
            get { return state[0]; }
            set { state[0] = value; }
        }

        #endregion

        #region Methods

        public void Blink()
        {
            var motion = _.ColorMotion;

            if (motion == null)
                return;

            motion.Stop();
            // The blink playback replaces the current one, any pending wait is dropped, and the
            // motion starts or continues.
            motion.UseOverrideByName(BLINK2);
            motion.RejectWait();
            motion.ContinueOrPlay(true);
        }

        public bool IsBlinking()
        {
            var motion = _.ColorMotion;

            if (motion == null)
                return false;

            if (!motion.IsPlaying)
                return false;

            // True only while the active playback is the blink one.
            return (motion.GetPlaybackByName(BLINK2) == motion.GetActivePlayback());
        }

        #endregion

        #region Event's Methods

        protected override void OnInitialize()
        {
            base.OnInitialize();

            UILinks.InitLinks(_, gameObject);

            UICreationTools.SetupButtonWithColorBurn(gameObject);
            // The blink playback must be registered here before Blink can select it by name.
            _.ColorMotion.ReplacePlaybackByName(BLINK2, UICreationTools.CreateBlinkPlayback(0.3f));

            // The watch is bound to the current player now and follows later main-player switches;
            // OnDestroy removes the subscription.
            OnPlayerSwitch(GameService.Active);
            GameService.SystemEvents.AddEvent(GameService.GameServiceEvent.MainPlayerSwitch, OnPlayerSwitch);
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            // Nothing is drawn until the owning window is assigned.
            if (window == null)
                return;

            Player player = Data.GetPlayer();
            ItemCount Item = this.ItemCount;
            ItemEntity item = Item?.GetItem();
            int need = Item != null ? Item.Count : 0;
            // The owned count comes from the window's player inventory; with no ItemCount both
            // numbers are 0, so IsDone is true (0 >= 0).
            int имеется = Item != null ? window.Data.Player.Inventory.Count(Item) : 0;

            IsDone = (имеется >= need);
            PlayerContract contract;
            if (Item != null)
            {
                List<PlayerContract> contracts = ListPool<PlayerContract>.Lazy.Get();
                player.Commerce.GetContractsByProductionID(Item.ItemID, contracts);
                // Of the player's contracts that produce this item, the one with the least time
                // left is kept; the pooled list is returned right after.
                Contract = contract = contracts.GetMin(ByTimeLeft);
                ListPool<PlayerContract>.Lazy.Return(contracts);
            }
            else
            {
                contract = null;
                Contract = null;
            }

            // The count and the time slider never show together: the count shows when the item is
            // done or nothing is in production, otherwise UpdateDynamic shows the slider.
            _.Count.TrySetActive(IsDone || contract == null);

            // Example: 3 owned of 5 needed gives "3/5", full icon alpha and not done; 0 owned dims
            // the icon to 0.5.
            _.CountText.SetText($"{имеется}/{need}");
            _.CountText.FitSizeToText();

            _.ItemIcon.SetAlpha(имеется > 0 ? 1f : 0.5f);

            _.DoneIcon.Activate(IsDone);
            _.Style.SetState(IsDone ? ColorState.ACTIVE : ColorState.NORMAL);

            // A null item passes a default URI.
            GameResources.NextSprite(iconRef, item?.GetIconPath() ?? default(AssetUri));

            if (IsDone)
            {
                // Any blink stops once enough is owned.
                StopBlink();
            }
        }

        /// <summary>
        /// Comparison for GetMin: the smaller TimeLeft sorts first.
        /// </summary>
        private static int ByTimeLeft(PlayerContract x, PlayerContract y)
        {
            return x.TimeLeft.CompareTo(y.TimeLeft);
        }

        protected void UpdateDynamic()
        {
            var slider = _.Time;
            var contract = Contract;
            bool isDyn = contract != null && !IsDone;
            int timeLeft = contract?.TimeLeft ?? 0;

            slider.GameObject.Activate(isDyn);
            if (isDyn)
            {
                slider.Slider.SetValue(contract.GetProgress());
                // A contract with no time left shows the common complete text instead of a time.
                slider.ValueText.SetText(timeLeft > 0 ? TextService.Formatters.GetTime(timeLeft) : TextService.Common.Complete);
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            UpdateDynamic();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            GameService.SystemEvents.RemoveEvent(GameService.GameServiceEvent.MainPlayerSwitch, OnPlayerSwitch);
        }

        private void OnPlayerSwitch(GameService service)
        {
            Player player = service?.Player;
            if (inventoryPropertyWatch == null)
            {
                // Created once and reused; only its subject changes between players, and a null
                // player leaves it with no subject.
                inventoryPropertyWatch = new PropertyWatch(null, null, true, OnPlayerInventoryUpdate);
            }
            inventoryPropertyWatch.Subject = player?.Inventory;
        }

        private void OnPlayerInventoryUpdate(object source, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SetDirty();
        }
        
        private void OnBuyClick(uGUIEventListener source)
        {
            if (Buy != null)
                Buy(this);
        }

        public void StopBlink()
        {
            var motion = _.ColorMotion;

            if (motion == null)
                return;
            
            motion.Stop();
            motion.ClearOverride();
            // The motion is rewound to its start so the element shows its normal color.
            motion.AdvanceMotionTo(0f);
        }

        #endregion

        #region Nested Classes

        /// <summary>
        /// Child objects are found by fixed names; Time resolves a nested slider link set.
        /// </summary>
        public class Linker : AnimatedButton
        {
            public GameObject Count { get { return this["COUNT"]; } }
            public Text CountText { get { return GetComponentByObject<Text>("COUNT_TEXT"); } }
            public Image ItemIcon { get { return GetComponentByObject<Image>("ITEM_ICON"); } }
            public Image DoneIcon { get { return GetComponentByObject<Image>("DONE_ICON"); } }

            public SliderLinks Time { get { return RequireLinks<SliderLinks>("Time"); } }
        }

        #endregion
    }
}
