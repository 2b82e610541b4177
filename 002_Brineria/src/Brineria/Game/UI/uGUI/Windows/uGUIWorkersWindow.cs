/*
 * Runs a modal window with five worker slots, a slider counting hired workers and a close button.
 * OnInitialize binds the named links, wires the close button and sets up the slider, then clones
 * the panel's first child into slots numbered 1 to 5. Clicking a slot whose worker occupies a
 * building closes the window and, half a second later, opens a contract window or focuses that
 * building. A buy event checks coins, asks the player's staff to buy, and marks the window dirty
 * so OnRepaint refreshes the count. Closing through the X button or a click outside runs the
 * WindowClosed callback and then clears it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Brineria.Automation;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.Elements;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Brineria.Game.UI.uGUI.Windows
{
    public class uGUIWorkersWindow : uGUIWindow
    {
        #region Linker

        /// <summary>
        /// Each property looks up its key in the store on every access, so the store must be filled
        /// by UILinks.InitLinks in OnInitialize first.
        /// </summary>
        public class Linker : UILinksStore
        {
            public Text TitleText
            {
                get { return GetComponentByObject<Text>("TITLE_TEXT"); }
            }

            public Text DescriptionText
            {
                get { return GetComponentByObject<Text>("DESCRIPTION_TEXT"); }
            }

            public SliderLinks Progress
            {
                get { return RequireLinks<SliderLinks>("PROGRESS", null); }
            }

            public GameObject XButton
            {
                get { return this["X_BUTTON"]; }
            }

            public GameObject WorkersPanel
            {
                get { return this["WORKERS_PANEL"]; }
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Sets both the number of slots created and the slider maximum, and appears as the "Max"
        /// value in the progress text.
        /// </summary>
        private const int MaxWorkersCount = 5;

        protected readonly Linker _ = new Linker();

        /// <summary>
        /// Slots in creation order; the slot at list index i gets WorkerID i + 1.
        /// </summary>
        protected List<uGUIWorkerEntry> workers = new List<uGUIWorkerEntry>();

        #endregion

        #region Properties

        public WorkersWindowData Data
        {
            get { return GetLazyViewDataAs<WorkersWindowData>(); }
        }

        #endregion

        #region Methods

        protected override void OnInitialize()
        {
            base.OnInitialize();

            windowType = WindowType.Modal;
            // Must run before any use of _, because every Linker property reads from the links
            // filled here.
            UILinks.InitLinks(_, gameObject);

            UICreationTools.SetupButtonWithColorBurn(_.XButton, true);
            _.XButton.RequireComponent<uGUIEventListener>().TrySubscribe(uGUIEventListener.CLICK_EVENT, OnXClick);

            // Whole-number slider from 0 to MaxWorkersCount, so it steps once per hired worker.
            _.Progress.Slider.value = 0;
            _.Progress.Slider.maxValue = MaxWorkersCount;
            _.Progress.Slider.wholeNumbers = true;


            InitializeWorkers(MaxWorkersCount);
        }

        /// <summary>
        /// The panel's first child is the template and becomes the first slot; clones of it are
        /// added until the list holds count entries. For count 5 that is the template plus four
        /// clones, named worker_01 to worker_05.
        /// </summary>
        protected void InitializeWorkers(int count)
        {
            if (_.WorkersPanel == null)
                return;

            var workerObject = _.WorkersPanel.transform.GetChild(0);
            if (workerObject == null)
                return;

            var defaultWorker = workerObject.RequireComponent<uGUIWorkerEntry>();
            InitializeWorker(defaultWorker);
            while (workers.Count < count)
            {
                var worker = defaultWorker.CloneAsIs();
                InitializeWorker(worker);
            }

            for (int i = 0; i < workers.Count; i++)
            {
                var worker = workers[i];
                // IDs start at 1; OnWorkerClick subtracts 1 to index the staff list, and
                // OnBuyWorker uses the ID directly to look up GameData.Workers.
                worker.Data.WorkerID = i + 1;
                worker.name = $"worker_{i + 1:00}";
            }
        }

        /// <summary>
        /// Each slot is initialized, added to the list and subscribed to both its buy event and its
        /// click, so one handler pair serves all slots.
        /// </summary>
        protected void InitializeWorker(uGUIWorkerEntry instance)
        {
            if (instance == null)
                return;

            instance.Initialize();
            workers.Add(instance);
            instance.Events.AddEvent(uGUIWorkerEntry.WORKER_BUY_EVENT, OnBuyWorker);
            instance.Click += OnWorkerClick;
        }


        private void OnWorkerClick(uGUIElement obj)
        {
            uGUIWorkerEntry worker = obj as uGUIWorkerEntry;

            if (worker == null)
            {
                return;
            }


            // WorkerID 1 maps to index 0 in the player's Staff.Workers list.
            var index = worker.Data.WorkerID - 1;
            var npcManager = Services.Get<NpcManager>(null);
            if (npcManager == null)
            {
                return;
            }

            var player = Data.GetPlayer();
            var staff = player?.Staff;
            if (staff == null)
            {
                return;
            }

            var workerModel = staff.Workers.GetByIndex(index);
            if (workerModel == null)
                return;


            // Slots whose worker has no occupied building stop here, so the window stays open.
            bool hasBuilding = workerModel.OccupiedBuilding != null;
            if (!hasBuilding)
            {
                return;
            }

            // The window closes first, and the delayed callback then acts on the captured
            // workerModel.
            this.Close(true);
            PromiseHelpers.Delay(0.5f).Done(() =>
            {
                if (hasBuilding)
                {
                    var building = workerModel.OccupiedBuilding;
                    var underConstruction = building.IsUnderConstruction();
                    var requiredEntityID =BuildingOpeningFlowService.HasFlowRequiredItem(building.GetBuilding());
                    // A finished building whose flow has a required item opens the contract
                    // window; a building still under construction, or one without that item, is
                    // focused through its placing building's icon focuser.
                    if (!underConstruction && requiredEntityID)
                    {
                        AITools.OpenIntentContractWindow(building);
                    }
                    else
                    {
                        var placingBuilding = building.GetPlacingBuilding();
                        var focuser = placingBuilding.BuildingIconManager.Focuser;
                        focuser.Focus();
                    }
                }
                else
                {
                    npcManager.UpdateRuntimeFromModel();
                    var runtimeWorker = npcManager.GetWorker(workerModel);
                    if (runtimeWorker == null)
                        return;

                    runtimeWorker.TrySpawnView();
                    if (!runtimeWorker.HasView)
                    {
                        return;
                    }

                    var workerFocuser = runtimeWorker.Focuser;
                    workerFocuser.Focus();
                }
            });
        }

        protected override void OnSetDirty()
        {
            base.OnSetDirty();

            // Passes the dirty flag on to each slot so they repaint along with the window.
            this.workers.ForEach(x => { x.SetDirty(); });
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            // Stays 0 when there is no player or staff. With 3 workers the text reads "Number of
            // workers: 3. Max: 5".
            var staffCount = 0;
            var staff = Data.GetPlayer()?.Staff;
            if (staff != null)
            {
                staffCount = staff.WorkersCount;
            }

            _.Progress.Slider.value = staffCount;
            _.Progress.ValueText.SetText(string.Format("Number of workers: {0:D}. Max: {1:D}", staffCount, MaxWorkersCount));
        }

        private void OnXClick(uGUIEventListener source)
        {
            this.Close(true);
            // Closes the window first, then notifies listeners through CloseWindow.
            CloseWindow();
        }

        /// <summary>
        /// The callback is cleared after it runs, so later closes do not run it again unless a new
        /// one is assigned.
        /// </summary>
        private void CloseWindow()
        {
            if (Data.WindowClosed != null)
            {
                Data.WindowClosed();
            }

            Data.WindowClosed = null;
        }


        private void OnBuyWorker(uGUIObject source)
        {
            uGUIWorkerEntry worker = source as uGUIWorkerEntry;

            if (worker == null)
            {
                return;
            }

            var id = worker.Data.WorkerID;

            // The slot's WorkerID doubles as the game-data ID of the worker type being bought; an
            // unknown ID ends the handler without marking the window dirty.
            var entity = GameData.Workers.GetByID(id);
            if (entity == null)
                return;

            var price = entity.CoinsPrice;

            // Coins are checked on the active player, while the purchase goes through the player
            // held in Data.
            var playerHasCoins = GameService.ActivePlayer.CanWithdraw(price, CurrencyType.Coins);
            if (playerHasCoins)
            {
                var errCode = Data.GetPlayer().Staff.BuyWorker(id);
                // A nonzero code is logged, and WorkerAcquired runs only when the purchase reports
                // None.
                if (errCode != (int)PlayerStaff.ErrorCode.None)
                {
                    Debug.LogError($"Can't buy worker with ID: {id} ErrorCode:{errCode}");
                }
                else
                {
                    if (Data.WorkerAcquired != null)
                    {
                        Data.WorkerAcquired();
                    }
                }
            }
            else
            {
                var coins = GameService.ActivePlayer.GetCurrency(CurrencyType.Coins);
                var targetCoinsLeft = price - coins;
            }

            // The window is marked dirty whenever the entity exists and the coin check ran,
            // whatever its result, so the next repaint shows the current count.
            SetDirty();
        }

        protected override void OnClickOut(uGUIEventListener source)
        {
            base.OnClickOut(source);

            // Dismissing the window by clicking outside also runs the WindowClosed callback.
            CloseWindow();
        }

        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
        {
            return base.ResolveAutomationBody(actor);
        }

        #endregion
    }
}
