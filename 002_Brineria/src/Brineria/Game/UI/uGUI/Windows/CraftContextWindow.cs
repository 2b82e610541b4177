/*
 * Hosts the craft context popup for a construction. It wires the slot queue, process and inventory
 * panels, shows the panels the view model selects, and keeps the window fitted on screen.
 * OnInitialize must run first, because it creates the model, fit controller, drop zones and child
 * list that the other methods use. A repaint asks the model for the layout, toggles the panels and
 * refits, and once the window's own repaint is done, dirty and repaint calls pass to each child.
 * Dropping an inventory item on a drop zone launches a contract, and the automation methods choose
 * which panel control an automated actor uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brineria.Automation;
using Brineria.Game.Jobs;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.uGUI.Windows.Elements;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.Game.UI.uGUI.Windows {
    public class CraftContextWindow : uGUIWindow, IFitToScreenDataProvider, IConstructionContextDataProvider {
        /// <summary>
        /// Named child lookups, bound to this game object in OnInitialize before any panel is
        /// accessed.
        /// </summary>
        public readonly Links @_ = new Links();

        public ConstructionContextData Data {
            get { return GetLazyViewDataAs<ConstructionContextData>(); }
        }

        public bool saveY = true;
        public Vector2 maxZoneSize = new Vector2(0.4f, 0.4f);

        public RectTransform ViewZone {
            get { return @_.ViewZone; }
        }

        public Canvas CacheCanvas {
            get { return cacheCanvas; }
        }

        protected DynamicArray<GameObject> dropZones;
        protected DynamicArray<uGUIElement> childs;
        protected Vector2 sizeVelocity;

        /// <summary>
        /// Construction ID from the last layout update; a different ID resets the inventory scroll.
        /// </summary>
        protected int prevConstructionID;

        protected FitToScreenController fitToScreen;

        /// <summary>
        /// Computed afresh on every read from the view zone's current screen position.
        /// </summary>
        public ILiveValue<Vector2> viewPositionRef;
        /// <summary>
        /// Uses the slot queue's own drop target while the queue is active, and the view zone's
        /// screen position otherwise.
        /// </summary>
        public ILiveValue<Vector2> DropTarget;

        protected CraftContextViewModel model;

        /// <summary>
        /// Covers every zone gathered in InitZones, including each slot view's zone.
        /// </summary>
        public void ActivateZones(bool activate) {
            for (var i = 0; i < dropZones.size; i++) {
                UnityTools.Activate(dropZones.array[i], activate);
            }
        }

        protected override void OnInitialize() {
            base.OnInitialize();
            UILinks.InitLinks(@_, gameObject);

            // The fit controller reads back from this window through IFitToScreenDataProvider.
            fitToScreen = UnityTools.RequireComponent<FitToScreenController>(gameObject);
            fitToScreen.provider = this;

            model = new CraftContextViewModel {
                provider = this
            };

            dropZones = new DynamicArray<GameObject>();

            viewPositionRef = new FunctionValue<Vector2>(() => {
                return uGUITools.GetScreenPosition(@_.ViewZone.TryRectTransform(), true);
            });

            DropTarget = new FunctionValue<Vector2>(() => {
                return @_.SlotQueue.IsActive ? @_.SlotQueue.DropTarget.Value : uGUITools.GetScreenPosition(@_.ViewZone.TryRectTransform(), true);
            });

            @_.SlotQueue.window = this;
            @_.Process.window = this;
            @_.Inventory.window = this;

            InitZones();

            // When the player is a mock, a fixed player building is assigned so the panels have a
            // construction to read.
            var player = this.Data.GetPlayerOrMock();

            if (player.IsMock())
                this.Data.Construction = new PlayerBuilding(-1, 1044);

            @_.Clickout.EventListener.TrySubscribe(ClickOutHandler);

            // This list sets the order in which children receive Initialize, SetDirty, Repaint and
            // ReleaseResources, and GetRectOfActiveView walks it too.
            childs = new DynamicArray<uGUIElement> {
                @_.SlotQueue, @_.Process, @_.Inventory
            };
            foreach (var item in childs) {
                item.Initialize();
            }
            
            // Open and close only change item view visibility and capture state; the panel layout
            // itself comes from repaint.
            Events.AddEvent(EVENT_OPEN, OpenHandler);
            Events.AddEvent(EVENT_CLOSE, CloseHandler);
        }

        void OpenHandler(uGUIObject obj)
        {
            // The repaint runs first so each panel's active state is current before its item views
            // are shown.
            OnRepaint();
            
            @_.Inventory.Show(true);
            @_.SlotQueue.Show(true);
        }

        public bool IsTutorial
        {
            get { return GameService.ActivePlayer.Tutorial.IsPrimaryTutorial(); }
        }
        /// <summary>
        /// Hides item views, clears the slot capture highlight and releases resources of the
        /// children that implement IReleaseResource.
        /// </summary>
        void CloseHandler(uGUIObject obj)
        {
            @_.Inventory.Show(false);
            @_.SlotQueue.Show(false);

            SlotCapture(false);

            childs.Iterate<IReleaseResource, uGUIElement>(item => item.ReleaseResources());
        }

        /// <summary>
        /// Only the first slot view available to drop is brought to the front and animated; the
        /// loop stops there. The inventory scroll stays disabled while capturing and for the whole
        /// primary tutorial.
        /// </summary>
        public void SlotCapture(bool slotCapture) {
            if (@_.SlotQueue.Visible) {
                foreach (var slotView in @_.SlotQueue.slotViews) {
                    if (slotView != null && slotView.isAvailableToDrop) {
                        slotView.ToFront();
                        slotView.@_.Animator.SetBool("capture", slotCapture);
                        break;
                    }
                }
            }

            @_.Inventory.@_.Scroll.enabled = !slotCapture && !IsTutorial;
        }

        /// <summary>
        /// Merges the screen rects of the active views reported by enabled children that implement
        /// IHaveActiveView. The pooled buffer is returned before the rect is handed back.
        /// </summary>
        public Rect GetRectOfActiveView() {
            var activeViews = DynamicArray<RectTransform>.Lazy.Get();
            foreach (var item in childs) {
                if (!item.GetGameObject().GetActive())
                    continue;

                var activeViewProvider = item as IHaveActiveView;
                if (activeViewProvider == null)
                    continue;

                activeViewProvider.FillActiveViews(activeViews);
            }

            // Null entries are dropped so the total rect only counts live transforms.
            activeViews.RemoveNulls();

            var rect = uGUITools.GetTotalScreenRect(activeViews, true);

            DynamicArray<RectTransform>.Lazy.Return(ref activeViews);

            return rect;
        }

        /// <summary>
        /// The layout is updated first so panels are toggled before the construction rect, view
        /// zone and fit are recomputed.
        /// </summary>
        protected override void OnRepaint() {
            base.OnRepaint();

            UpdateLayout();

            fitToScreen.UpdateConstructionRect();
            fitToScreen.UpdateViewZone();
            fitToScreen.FitToScreen();
        }

        protected override void OnSetDirty() {
            base.OnSetDirty();
            // The children exist only after initialization, so an earlier dirty call stops here.
            if (!initialized) return;

            foreach (var item in childs) {
                item.SetDirty();
            }
        }

        protected override void OnRepaintDone() {
            base.OnRepaintDone();

            foreach (var item in childs) {
                item.Repaint();
            }
        }

        /// <summary>
        /// Outside the primary tutorial, a click blurs UI focus. In the tutorial, the click-out
        /// blocker is turned off, the same pointer event is executed again through the event
        /// system, and the blocker is turned back on. Other event types go to the generic UI
        /// handler.
        /// </summary>
        void ClickOutHandler(uGUIEventListener source) {
            var eventType = source.EventType;
            switch (eventType) {
                case EventTriggerType.PointerClick:
                    if (!this.Data.GetPlayerOrMock().Tutorial.IsPrimaryTutorial())
                        FocusService.Mono.UI.Blur();
                    else {
                        @_.Clickout.gameObject.SetActive(false);

                        EventSystemTools.ExecuteEvent(EventSystem.current, source.PointerData, source.EventType);

                        @_.Clickout.gameObject.SetActive(true);
                    }

                    break;
                default:
                    UIGenericEvents.Process(source);
                    break;
            }
        }

        /// <summary>
        /// The inventory panel is active for either the inventory or the harvest layout; its
        /// harvest flag tells it which items to list.
        /// </summary>
        void UpdateLayout() {
            var building = this.Data.Construction;

            if (building == null)
                return;

            var constructionID = building.ID;

            var layout = model.UpdateLayoutData();

            @_.SlotQueue.TrySetActive(layout.queue);
            @_.Process.TrySetActive(layout.process);
            @_.Inventory.TrySetActive(layout.inventory || layout.harvest);

            @_.Inventory.harvest = layout.harvest;

            // The scroll resets only when a different construction is shown, not on every repaint
            // of the same one.
            if (Property.Set(ref prevConstructionID, constructionID)) {
                @_.Inventory.ResetScroll();
            }
        }

        protected override void OnEnable() {
            base.OnEnable();

            fitToScreen.UpdateConstructionRect();
            fitToScreen.UpdateViewZone();
        }

        /// <summary>
        /// Dirty is captured before the base update. If the window goes from dirty to clean during
        /// that update it is refit, while the view zone is refreshed every frame.
        /// </summary>
        protected override void LateUpdate() {
            var wasDirty = Dirty;

            base.LateUpdate();

            fitToScreen.UpdateViewZone();

            if (wasDirty && !Dirty) {
                fitToScreen.FitToScreen();
            }
        }

        #region Zones

        /// <summary>
        /// Gathers the numbered drop zones and then each slot view's zone. OnDrop is subscribed on
        /// all of them, and they all start inactive until ActivateZones turns them on.
        /// </summary>
        void InitZones() {
            @_.GetDropZones(dropZones);

            @_.SlotQueue.Initialize();
            foreach (var slotView in @_.SlotQueue.slotViews) {
                slotView.Initialize();
                dropZones.Add(slotView.@_.DropZone);
            }

            for (var i = 0; i < dropZones.size; i++) {
                var dropZone = dropZones.array[i];

                uGUIEventListener.Get(dropZone).TrySubscribe(EventTriggerType.Drop, OnDrop);
                UnityTools.Activate(dropZone, false);
            }
        }

        void OnDrop(uGUIEventListener source) {
            var touch = CraftContextInventoryItemView.Touch;
            // Drops of 3D tools are ignored.
            if (touch != null && !touch.isTool3D) {
                LaunchCraftContract();
            }
        }

        /// <summary>
        /// Only items of type 4 launch; any other type falls through with no effect. The contract
        /// is created at the building's max contract level. Both the contract window and this
        /// window are set dirty even when the launch returns a negative error code.
        /// </summary>
        public void LaunchCraftContract() {
            if (CraftContextInventoryItemView.Touch == null)
                return;

            var building = this.Data.Construction;

            if (building == null) return;

            var item = CraftContextInventoryItemView.Touch.item;

            switch (item.type) {
                case 4:
                    var job = item.AsJob();

                    if (job == null) {
                        Debug.Log("Launch contract error: can't find job entity");
                        break;
                    }

                    var contract = ContextWindow.Mono.CreateContract(building, building.ContractMaxLevel, job);
                    var errorCode = ContextWindow.Mono.LaunchContract(building, contract);

                    if (errorCode < 0) {
                        Debug.Log("Launch contract error: " + errorCode);
                    }

                    WindowService.ContractWindow.SetDirty();
                    SetDirty();
                    break;
            }
        }

        /// <summary>
        /// Collection goes through the icon manager of the displayed construction's building
        /// object, and then the window is marked dirty.
        /// </summary>
        public void CollectContract(PlayerContract contract) {
            var buildingGroup = UIBuildingControl.ByEntity(this.Data.Construction).BuildingObject;
            buildingGroup.BuildingIconManager.CollectMoney(false);

            SetDirty();
        }

        /// <summary>
        /// True only while the window is visible and not in transition, and then only for an
        /// unfinished contract with an available slot queue, a visible process panel while a
        /// contract exists, or at least one available inventory item.
        /// </summary>
        public override bool IsAutomationAvailable() {
            if (!Visible)
                return false;

            if (IsVisibilityTransition)
                return false;
            
            if (Data.Construction != null && Data.Construction.HasContract()) {
                if (!Data.Construction.Contract.IsComplete() && @_.SlotQueue.IsAvailable) {
                    return true;
                }

                if (@_.Process.Visible) {
                    return true;
                }
            }

            if (@_.Inventory.Visible) {
                return ListUtils.Any(@_.Inventory.@_.DataGroup.itemViews, x => x.IsAvailable);
            }

            return false;
        }

        /// <summary>
        /// Order of preference: the slot queue for an unfinished contract that is not a
        /// construction contract, then the process panel's complete-now button, then the first
        /// available inventory item. Null means there is nothing to act on. An unfinished contract
        /// with neither available slots nor a visible process panel returns success without acting.
        /// </summary>
        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor) {
            var hasContract = Data.Construction.HasContract();

            if (hasContract && !Data.Construction.Contract.IsConstructionContract()) {
                var isComplete = Data.Construction.Contract.IsComplete();

                if (!isComplete) {
                    var slots = @_.SlotQueue;

                    if (slots != null && slots.IsAvailable) {
                        return slots.Resolve(actor);
                    }

                    if (@_.Process.Visible) {
                        return windowUnit.concreteButtonClick.UseButton(@_.Process.@_.CompleteNow.GameObject);
                    }
                    
                    return UnitAction.Success;
                }
                
                if (@_.Process.Visible) {
                    return windowUnit.concreteButtonClick.UseButton(@_.Process.@_.CompleteNow.GameObject);
                }
            }

            if (@_.Inventory.Visible) {
                var itemView = @_.Inventory.@_.DataGroup.itemViews.FirstOrDefault(x => x.IsAvailable);

                if (itemView != null) {
                    return itemView.Resolve(actor);
                }
            }

            return null;
        }

        #endregion

        #region Implements

        Canvas IFitToScreenDataProvider.Canvas {
            get { return this.Canvas; }
        }

        #endregion

        #region Links

        public class Links : UILinksStore {
            public View Clickout {
                get { return RequireView<View>("clickout"); }
            }

            public RectTransform ViewZone {
                get { return this["VIEW-ZONE"].TryRectTransform(); }
            }

            public CraftContextSlotQueue SlotQueue {
                get { return RequireComponentByObject<CraftContextSlotQueue>("CRAFT-QUEUE"); }
            }

            public CraftContextProcess Process {
                get { return RequireComponentByObject<CraftContextProcess>("CRAFT-PROCESS"); }
            }

            public CraftContextInventory Inventory {
                get { return RequireComponentByObject<CraftContextInventory>("CRAFT-INVENTORY"); }
            }

            /// <summary>
            /// Reads DROP-ZONE-1, DROP-ZONE-2 and so on, and stops at the first missing index.
            /// Zones 1, 2 and 4, for example, yield only the first two.
            /// </summary>
            public void GetDropZones(ICollection<GameObject> buffer) {
                var i = 1;
                while (true) {
                    var dropZone = this["DROP-ZONE-" + i];
                    if (dropZone) {
                        buffer.Add(dropZone);
                    } else {
                        break;
                    }

                    i++;
                }
            }
        }

        #endregion
    }
}
