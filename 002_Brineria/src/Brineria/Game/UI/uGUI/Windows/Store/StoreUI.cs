/*
 * Mediates the construction store window: it owns a StoreViewModel, feeds it the window data and
 * drives StoreUIView in response to category, item and close events. On opening it wires view
 * events, refreshes focus and may start a build assist. The assist points a tutorial finger at the
 * building named by the quest intent and, in the primary tutorial, limits clicks to that item and
 * the category tabs. Choosing an item closes the window and forwards the event to the game
 * context, and closing drops subscriptions, clears the build intent, restores the HUD and removes
 * the assist. An automation body selects the intent building by simulated clicks.
 */
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Store
{
    using System;
    using UnityEngine.UI;
    using System.Collections;
    using System.Collections.Generic;
    using Brineria.UI;
    using Brineria.MVCS;
    using Brineria.Game.UI.uGUI.Controllers;
    using Promises;
    using BRARIMEX;
    using BRARIMEX.Collections;
    using BRARIMEX.Data;
    using BRARIMEX.Extensions;
    using BRARIMEX.Utility;
    using Brineria.ResourceSystem;
    using Brineria.Game.Commands;
    using Brineria.Game.Controllers;
    using Brineria.UI.uGUI;
    using Brineria.Game.UI.Data;
    using Brineria.Game.UI.uGUI.Windows.HUD;
    using Brineria.Game.Automation;
    using Brineria.Automation;
    using uGUIEventListener = Brineria.UI.uGUI.uGUIEventListener;

    public class StoreUI : UIMediator<StoreUIView>,
        IBackTouchReceiver,
        IConstructionsWindow
    {
        /// <summary>
        /// Lazy ticket from the HUD's NotVisibleLeftWidgets; OnOpened switches it on and OnClosed
        /// switches it off.
        /// </summary>
        protected Tickets.Ticket.Lazy notVisibleHud = Project.Game.UI.uGUI.Windows.HUD.ContextWidgetHUD.NotVisibleLeftWidgets.GetLazy();
        public StoreViewModel model = new StoreViewModel();
        /// <summary>
        /// Makes the first category selection after opening rebuild its item list even if the
        /// category is unchanged; CategorySelectedHandler resets it after one use.
        /// </summary>
        protected bool forceUpdate = true;

        #region Properties

        public ConstructionsWindowData Data { get { return GetLazyViewDataAs<ConstructionsWindowData>(); } }

        public ConstructionsWindowTools.Layout ActiveLayout
        {
            get
            {
                return ConstructionsWindowTools.Layout.Main;
            }
        }

        public void SetLayout(ConstructionsWindowTools.Layout value)
        {
        }

        /// <summary>
        /// Only records the category; the next UpdateView applies it and then clears it.
        /// </summary>
        public bool FocusCategory(ConstructionsWindowTools.Category category)
        {
            model.focusedCategory = category;
            return true;
        }

        /// <summary>
        /// Returns false when the repository has no building with this ID. Otherwise it stores both
        /// the building and its category, so UpdateView can select the tab first and the item after
        /// it.
        /// </summary>
        public bool FocusConstruction(int constructionID)
        {
            var building = Data.Repository.GetByID(constructionID);
            if (building == null)
                return false;

            model.focusedBuilding = building;
            var category = Tools.GetCategory(building);
            model.focusedCategory = category;
            return true;
        }

        public ConstructionsWindowTools Tools
        {
            get
            {
                return WindowTools.constructions;
            }
        }

        #endregion Properties

        #region Events

        protected override void OnInitialize()
        {
            base.OnInitialize();

            model.Initialize(Data);

            var list = WindowTools.constructions.categories;
            DynamicArray<ConstructionsWindowTools.Category> categories = new DynamicArray<ConstructionsWindowTools.Category>(list);
            // Categories go to the view once per initialization, and Preinit fills the item list
            // with empty entries before any real data.
            view.SetCategories(categories);
            view.Preinit();
        }

        protected override void OnOpened()
        {
            base.OnOpened();

            // Subscriptions are collected in disposer so that OnClosed can drop them together;
            // each opening adds a fresh set.
            disposer.Add(view.Dispatcher.Tie<CategoryEvent>(CategorySelectedHandler));
            disposer.Add(view.Dispatcher.Tie<ConstructionSelectedEvent>(ItemSelectedHandler));
            disposer.Add(view.Dispatcher.Subscribe(UI.View.CLOSE).ToAction(CloseHandler));

            // Registered on every opening and removed in OnClosed, so the click handler does not
            // pile up.
            EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, OnClickOut);

            // Set before UpdateView so that the tab it selects reloads its items from current
            // data.
            forceUpdate = true;
            UpdateView();
            // Runs after UpdateView because ResolveAssist refocuses the view on the intent
            // building itself.
            UpdateBuildAssist();
            QuestService.HideQuestHint();

            notVisibleHud.IsActive = true;
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.PlayerValues);
        }

        /// <summary>
        /// Falls back to the first category when none is focused, force-selects that tab and then
        /// the focused item. It then clears the model's focus so a later call does not reapply it.
        /// Example: after FocusConstruction(id) the tab for that building's category is selected,
        /// followed by the item with that id.
        /// </summary>
        protected void UpdateView()
        {
            model.UpdateFocus();
            if (model.focusedCategory != ConstructionsWindowTools.Category.None)
            {
                view.FocusCatagory(model.focusedCategory, true);
            }

            if (model.focusedBuilding != null)
            {
                view.FocusItem(model.focusedBuilding.ID);
            }

            model.ClearFocus();
            view.UpdateCategoriyCounters();
        }

        void CloseHandler()
        {
            // During the HUD tutorial the window stays open, and the focus service's UI Blur is
            // called instead.
            if (HUDWindow.Mono.IsTutorial)
            {
                FocusService.Mono.UI.Blur(true);
                return;
            }

            this.Close(true);
        }

        protected override void OnClosed()
        {
            base.OnClosed();

            // A fresh CompositeDisposable replaces the disposed one, because a disposed composite
            // disposes anything added later at once; the next OnOpened adds to the new one.
            disposer.Dispose();
            disposer = new System.Reactive.Disposables.CompositeDisposable();

            EventListener.RemoveEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, OnClickOut);
            IntentService.BuildConstruction.Clear();
            Tools.HidePreviewNpcs();

            var hud = WindowService.HUDWindow;
            hud.Layout = HUDWindow.Layout.Main;
            (hud as uGUIElement).SetDirty();

            // Removes the tutorial finger and any click lock that the assist installed.
            ClenupAssist();

            notVisibleHud.IsActive = false;
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);
        }

        void ItemSelectedHandler(ConstructionSelectedEvent evt)
        {
            // Switched off before closing, so a later opening starts no assist unless the flag is
            // set again; the event is then re-emitted on the game context.
            CanRunBuildAssist = false;
            CloseHandler();
            Context.Game.Emit(evt);
        }

        void CategorySelectedHandler(CategoryEvent evt)
        {
            // Reuses the cached list when the category is unchanged and forceUpdate is clear;
            // SetItems then focuses the first entry.
            view.SetItems(model.GetItemsByCategory(evt.selected, forceUpdate));
            forceUpdate = false;
        }

        #endregion Events

        #region Focus

        /// <summary>
        /// A pointer-click reason always lets the window lose focus, and any other reason lets it
        /// lose focus only outside the primary tutorial.
        /// </summary>
        public override bool CanLoseFocus(FocusScope scope, object other)
        {
            var focusReason = scope.Reason as UIFocusReason;
            if (focusReason != null)
            {
                switch (focusReason.FocusEventID)
                {
                    case UIFocusEventType.PointerClick:
                        {
                            return true;
                        }
                }
            }

            var tutorial = GameService.ActivePlayer.Tutorial;
            var canLose = tutorial.IsPrimaryTutorial();
            return !canLose;
        }

        protected override void OnLostFocus(FocusScope scope)
        {
            base.OnLostFocus(scope);
            this.Close(!HUDWindow.Mono.IsTutorial);
        }

        protected override void OnGotFocus(FocusScope scope)
        {
            // Regaining focus reopens the window.
            this.Open(true);
        }

        #endregion Focus

        #region BuildAssist

        /// <summary>
        /// Gate for the build assist: it starts false and ItemSelectedHandler clears it, so it must
        /// be set true from outside before an opening can run the assist.
        /// </summary>
        public bool CanRunBuildAssist { get; set; }
        public IQuestTaskEntity assistedTask;

        void UpdateBuildAssist()
        {
            var isActive = ResolveAssist();
            if (!isActive)
            {
                ClenupAssist();
            }
        }

        /// <summary>
        /// Returns true only if the assist is allowed, the intent names a building, and after
        /// refocusing a view for that building is among the item views. In that case it attaches
        /// the finger and, in the primary tutorial, the click lock.
        /// </summary>
        bool ResolveAssist()
        {
            if (!CanRunBuildAssist)
                return false;

            assistedTask = IntentService.Task;
            int buildingId;
            if (!GetIntentBuilding(out buildingId))
                return false;

            FocusConstruction(buildingId);
            UpdateView();

            foreach (var itemView in view._.Constructions.itemViews)
            {
                // Null views come from Preinit's empty entries and are skipped.
                if (itemView == null || itemView.Data.ID != buildingId)
                    continue;

                MakeFingerAssist(itemView);
                if (GameService.IsPrimaryTutorial())
                    LockUi(itemView);

                return true;
            }

            return false;
        }

        uGUITutorialFinger tutorialFinger;
        BRARIMEX.FunctionValue<Vector2> tutorialFingerRef;
        BRARIMEX.FunctionValue<Vector2> tutorialFingerRefOffset;
        ExecuteEventValidation.Anonymous buildingClickBlock;

        /// <summary>
        /// Installs an event validation that returns true only for pointer events whose raycast hit
        /// lies under the tutorial finger, the given item view or the category tabs. Non-pointer
        /// events and hits on nothing return false. ClenupAssist disposes the validation.
        /// </summary>
        void LockUi(StoreItemView itemView)
        {
            this.buildingClickBlock = ExecuteEventsHooks.CreateValidation(null);
            this.buildingClickBlock.function =
                (x, eType) =>
                {
                    var eData = x as UnityEngine.EventSystems.PointerEventData;
                    if (eData == null)
                        return false;

                    var hit = eData.pointerCurrentRaycast;
                    var go = hit.gameObject;
                    if (go == null)
                        return false;

                    if (tutorialFinger != null)
                    {
                        var isMatch = go.transform.IsChildOf(tutorialFinger.gameObject.transform);
                        if (isMatch)
                            return true;
                    }

                    var t = itemView.gameObject.transform;
                    var isValid = go.transform.IsChildOf(t);
                    isValid = isValid || go.transform.IsChildOf(view._.Categories.transform);
                    return isValid;
                };
        }

        /// <summary>
        /// Moves the registered tutorial finger from the icon's screen center toward a point at 40%
        /// of screen width and 60% of screen height. Both ends are passed as functions, so the
        /// values are read through LiveValue. Example: on a 1920x1080 screen the target is (768,
        /// 648). Nothing happens when no finger is registered.
        /// </summary>
        void MakeFingerAssist(StoreItemView itemView)
        {
            tutorialFinger = uGUIRegistry.Get<uGUITutorialFinger>();
            if (tutorialFinger != null)
            {
                this.tutorialFingerRef = new FunctionValue<Vector2>(() => uGUITools.GetScreenRect(itemView._.Icon.TryRectTransform(), true).center);
                this.tutorialFingerRefOffset = new FunctionValue<Vector2>(() => new Vector2(Screen.width * 0.4f, Screen.height * 0.6f));
                tutorialFinger.SetRotation(90f);
                LiveValue.UseLive(tutorialFinger.moveMotion.from, this.tutorialFingerRef, false);
                LiveValue.UseLive(tutorialFinger.moveMotion.to, this.tutorialFingerRefOffset, false);
                tutorialFinger.SetFinger(FingerType.Tap);
                tutorialFinger.SetupGhostResource(itemView._.Icon);
                // Marks this window as owner, so ClenupAssist closes only a finger it owns or one
                // without an owner.
                tutorialFinger.owner = this;
                tutorialFinger.Open(true);
            }
        }

        void ClenupAssist()
        {
            if (tutorialFinger != null)
            {
                // The reference is dropped either way, even when another owner keeps the finger
                // open.
                var canClose = tutorialFinger.owner == null || tutorialFinger.owner.Equals(this);
                if (canClose)
                    tutorialFinger.Close();

                tutorialFinger = null;
            }

            // TryDispose is used because buildingClickBlock exists only if LockUi ran.
            buildingClickBlock.TryDispose();
        }

        #endregion BuildAssist

        #region Automation

        /// <summary>
        /// Yields the intent building ID when the intent task's objective is a construction
        /// objective with the Build or Open action and the player's intent task data exists and is
        /// incomplete. Otherwise it returns false with buildingId -1. It is static so that
        /// BuildingEntityExt.IsLocked can call it.
        /// </summary>
        public static bool GetIntentBuilding(out int buildingId)
        {
            buildingId = -1;

            var intenTask = IntentService.Task;
            if (intenTask == null)
                return false;

            var obj = intenTask.Objective;
            var constructionObj = obj as ConstructionObjective;
            if (constructionObj == null)
                return false;

            var taskData = GameService.ActivePlayer.Quests.FindIntentTaskData(null, false, false);
            if (taskData == null || taskData.IsComplete)
                return false;

            var isAllowedAction =
                constructionObj.Action == ConstractionAction.Build ||
                constructionObj.Action == ConstractionAction.Open;
            if (!isAllowedAction)
                return false;

            buildingId = constructionObj.Entity.ID;
            return true;
        }

        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
        {
            // The returned action completes when Resolver resolves this deferred.
            var promise = new Deferred();
            var resultAction = new PromiseUnitAction(promise);
            this.Resolver(actor, promise).AsPromise();
            return resultAction;
        }

        /// <summary>
        /// Only the Accurate policy acts. It finds the intent building and, if another tab is
        /// selected, clicks the category tab and waits until that click succeeds or fails. It then
        /// waits a frame and clicks the building's icon the same way. Every other policy and every
        /// failed lookup just resolves the promise.
        /// </summary>
        IEnumerator Resolver(IAutomationActor actor, Deferred promise)
        {
            var policy = actor.GetKnownPolicy();
            switch (policy.type)
            {
                case KnownPolicy.Type.Accurate:
                    {
                        var intenTask = IntentService.Task;
                        if (intenTask == null)
                            break;

                        var obj = intenTask.Objective;
                        var constructionObj = obj as ConstructionObjective;
                        if (constructionObj == null)
                            break;

                        var isAllowedAction =
                            constructionObj.Action == ConstractionAction.Build ||
                            constructionObj.Action == ConstractionAction.Open;
                        if (!isAllowedAction)
                            break;

                        var buildingId = constructionObj.Entity.ID;

                        BuildingEntity construction = Data.Repository.GetByID(buildingId);
                        if (construction == null)
                            break;

                        var category = Tools.GetCategory(construction);
                        var categoryView = view._.Categories.GetViewBy(category);

                        if (view._.Categories.tabs.SelectedTab != categoryView)
                        {
                            var selectCategory = windowUnit.concreteButtonClick.UseButton(categoryView.GameObject);
                            selectCategory.Execute(actor);
                            while (
                                selectCategory.State != UnitActionState.Success &&
                                selectCategory.State != UnitActionState.Failure)
                            {
                                yield return null;
                            }
                        }

                        // Waits one frame after the tab step, even when no click was needed,
                        // before reading the category's items.
                        yield return null;

                        var categoryItems = model.GetItemsByCategory(category);
                        var itemData = categoryItems.TryFind(item => item.ID == buildingId);
                        if (itemData == null)
                        {
                            promise.Resolve();
                            yield break;
                        }

                        var itemView = view._.Constructions.GetViewBy(itemData);
                        if (itemView == null)
                        {
                            promise.Resolve();
                            yield break;
                        }

                        // Removing all validations also lifts LockUi's click lock, so it cannot
                        // filter the simulated click.
                        ExecuteEventsHooks.RemoveAllValidations();
                        view.FocusItem(itemData.ID);
                        var selectItem = windowUnit.concreteButtonClick.UseButton(itemView._.Icon.gameObject);
                        selectItem.Execute(actor);
                        while (
                            selectItem.State != UnitActionState.Success &&
                            selectItem.State != UnitActionState.Failure)
                        {
                            yield return null;
                        }
                    }
                    break;
            }

            promise.Resolve();
        }

        #endregion Automation

        public void OnBackTouched()
        {
            // The back gesture takes the same path as the close button, including the tutorial
            // rule.
            CloseHandler();
        }
    }
}
