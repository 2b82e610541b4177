/*
 * Builds the list of jobs offered for the window's current construction, shows one item view per
 * entry and resizes the panel to fit. On each repaint, UpdateItemViewsData fills `items` from
 * `window.Data.Construction`, using the `harvest` and `destroyBuilding` flags to pick the source.
 * UpdateItemViewsLayout then clones views until there is one per entry and hides the rest.
 * Resizing is only requested during the repaint and is applied in OnRepaintDone, after the item
 * views have repainted. Scroll resets are deferred to a per-frame coroutine started in OnEnable.
 * Disabling the element clears the entries and marks the window dirty so they are rebuilt later.
 */
using Brineria.Game.Jobs;
using Brineria.UI;
using Brineria.UI.uGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Elements
{
    public class uGUICraftContextInventory : uGUIElement, IComparer<uGUICraftContextInventory.ItemData>
    {
        public class ItemData
        {
            public GameEntity item;
            public ToolType type;
        }

        /// <summary>
        /// Reused across repaints: UpdateItemViewsData sets its size to 0 and refills it rather
        /// than allocating a new array.
        /// </summary>
        protected DynamicArray<ItemData> items;
        /// <summary>
        /// Pool of views that only grows; entry i of `items` is shown by view i, and surplus views
        /// are hidden rather than destroyed.
        /// </summary>
        public DynamicArray<uGUICraftContextItemView> itemViews;
        public uGUICraftContextWindow window;

        public bool
            harvest,
            destroyBuilding;

        protected Vector2 defaultSize;
        /// <summary>
        /// Pending-work flags: a lazy call only sets the flag, and a later OnRepaintDone or
        /// coroutine tick performs the real work.
        /// </summary>
        protected bool
            lazyFitSize,
            lazyResetScroll,
            lazyDefaultSize;

        public readonly Links @_ = new Links();

        public void ResetScroll(bool lazy = true)
        {
            // With lazy=false the flag is cleared here, so a missing ScrollRect also drops the
            // pending reset.
            this.lazyResetScroll = lazy;
            if (lazy)
            {
                return;
            }
            ScrollRect scroll = this.@_.Scroll;
            if (!scroll)
            {
                return;
            }
            scroll.horizontalNormalizedPosition = 0f;
            this.lazyResetScroll = false;
        }

        protected void ToFitSize(bool lazy = true)
        {
            // The fit and default flags exclude each other, so whichever of ToFitSize or
            // ToDefaultSize was requested last is the one that OnRepaintDone applies.
            this.lazyFitSize = lazy;
            this.lazyDefaultSize = false;
            if (lazy)
            {
                return;
            }

            Vector2 size = this.defaultSize;
            // Only the width is measured from the items container; the height stays at the size
            // captured in OnInitialize.
            size.x = uGUITools.GetPreferredSize(this.@_.ItemsContainer, 0, 0f);
            uGUITools.SetLocalSize(RectTransform, size);
            // A size change can leave the content scrolled past its start, so a lazy reset back to
            // the left edge follows.
            ResetScroll(true);
        }

        protected void ToDefaultSize(bool lazy = true)
        {
            this.lazyFitSize = false;
            this.lazyDefaultSize = lazy;
            if (lazy)
            {
                return;
            }
            uGUITools.SetLocalSize(RectTransform, this.defaultSize);
            ResetScroll(true);
        }

        protected override void OnInitialize()
        {
            items = new DynamicArray<ItemData>();
            itemViews = new DynamicArray<uGUICraftContextItemView>();
            // Links are bound before base initialization and before the template view is
            // registered, because both read objects through `@_`.
            UILinks.InitLinks(this.@_, this.gameObject);
            base.OnInitialize();
            // The view placed in the layout becomes pool entry 0 and the template for every later
            // clone. It copies `window` when registered, so `window` needs to be assigned before
            // initialization.
            this.InitItemView(this.@_.ItemView);

            // Captured once, so the layout's authored size is both the fallback size and the
            // height used by ToFitSize.
            this.defaultSize = uGUITools.GetLocalSize(this.RectTransform);
        }

        public override bool CanRepaint() { return base.isActiveAndEnabled; }

        protected override void OnRepaint()
        {
            base.OnRepaint();
            this.UpdateItemViewsData();
            this.UpdateItemViewsLayout();

            string title = string.Empty;
            PlayerBuilding b = window.Data.Construction;
            if (b != null)
            {
                title = b.Building.Localize();
            }
            this.@_.Title.SetText(title);
        }

        protected override void OnRepaintDone()
        {
            base.OnRepaintDone();
            foreach (uGUICraftContextItemView view in itemViews)
            {
                view.Repaint();
            }

            // Lazy resizes requested in OnRepaint are carried out here, after every item view has
            // repainted.
            if (Property.Set(ref this.lazyFitSize, false)) ToFitSize(false);
            if (Property.Set(ref this.lazyDefaultSize, false)) ToDefaultSize(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            StartCoroutine(this.OnEndOfFrame());
        }

        private IEnumerator OnEndOfFrame()
        {
            // Runs for as long as the object stays enabled, checking once per frame for a scroll
            // reset requested with lazy=true.
            while (true)
            {
                if (Property.Set(ref this.lazyResetScroll, false)) ResetScroll(false);
                yield return null;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (!initialized)
            {
                return;
            }

            this.items.Clear();
            // The window is marked dirty so the cleared list is rebuilt on its next repaint.
            window.SetDirty();
        }

        private void InitItemView(uGUICraftContextItemView view)
        {
            if (!view)
            {
                return;
            }
            view.window = window;
            // Indices follow registration order; for example, the template gets index 0 and the
            // name "item-view-1", and the first clone gets index 1 and "item-view-2".
            view.index = this.itemViews.size;
            view.name = string.Format("item-view-{0:0}", view.index + 1);
            this.itemViews.Add(view);
        }

        private void UpdateItemViewsData()
        {
            // Resetting the size keeps the backing storage, so a construction that is null leaves
            // an empty list and every view hidden.
            this.items.size = 0;
            PlayerBuilding construction = window.Data.Construction;
            if (construction == null)
            {
                return;
            }
            if (harvest)
            {
                // Harvest mode shows at most one entry: the job of the contract at the head of the
                // construction's queue, if there is one.
                JobEntity job = construction.contractQueue.PeekContact?.JobEntity;
                if (job != null)
                {
                    items.Add(new ItemData
                    {
                        item = (GameEntity)job,
                        type = ToolType.Harvest,
                    });
                }
            }
            else if (destroyBuilding)
            {
                JobEntity job = construction.GetDestructionJob();
                GameEntity item = GameEntity.Job(job.ID);
                items.Add(new ItemData
                {
                    item = item,
                    type = ToolType.Destroy,
                });
            }
            else
            {
                // Borrowed temporary buffer; it is handed back with Return after the loop.
                DynamicArray<GameEntity> inventory = DynamicArray<GameEntity>.Lazy.Get();
                construction.Building.GetContractJobs(inventory);
                Player activePlayer = GameService.ActivePlayer;
                bool hasLockedItem = false;
                for (int i = 0; i < inventory.size; i++)
                {
                    GameEntity gameEntity = inventory.array[i];
                    bool isShowed = true;
                    JobEntity jobEntity = gameEntity.AsJob();
                    if (jobEntity == null)
                    {
                        continue;
                    }
                    // Any unsatisfied InventoryCondition hides the job completely; other condition
                    // types are not checked here.
                    foreach (IGameConditionEntity condition in jobEntity.conditionEntities)
                    {
                        InventoryCondition c = condition as InventoryCondition;
                        if (c != null && !c.Satisfy(activePlayer))
                        {
                            isShowed = false;
                            break;
                        }
                    }
                    if (!isShowed)
                    {
                        continue;
                    }

                    // Jobs whose conditions are all satisfied are always added. Of the jobs that
                    // fail some non-inventory condition, only the first one met is kept. For
                    // example, jobs A(satisfied), B(failing) and C(failing) give the entries A and
                    // B.
                    bool isLocked = jobEntity.conditionEntities.SatisfyAll(activePlayer);
                    if (!isLocked)
                    {
                        if (hasLockedItem)
                        {
                            continue;
                        }
                        hasLockedItem = true;
                    }
                    items.Add(new ItemData
                    {
                        item = gameEntity,
                        type = jobEntity.IsDestroyJob ? ToolType.Destroy : ToolType.Build,
                    });
                }
                DynamicArray<GameEntity>.Lazy.Return(ref inventory);
            }
            items.Sort(this);
        }

        /// <summary>
        /// Comparer used by `items.Sort`: it orders two entries by their job's LevelCondition only
        /// when both have ToolType.Plant, and reports every other pair as equal.
        /// </summary>
        public int Compare(ItemData x, ItemData y)
        {
            if (x.type != ToolType.Plant || y.type != ToolType.Plant)
            {
                return 0;
            }
            return x.item.AsJob().LevelCondition - y.item.AsJob().LevelCondition;
        }

        private void UpdateItemViewsLayout()
        {
            // Each missing view is cloned from the current last view. With 3 entries and only the
            // template, two clones are made, named item-view-2 and item-view-3. The loop stops
            // early if the pool is empty.
            while (this.itemViews.size < items.size)
            {
                uGUICraftContextItemView lastItem = this.itemViews.Peek(null);
                if (lastItem == null)
                {
                    break;
                }
                this.InitItemView(lastItem.CloneAsIs());
            }

            for (int i = 0; i < items.size; i++)
            {
                uGUICraftContextItemView view = this.itemViews.array[i];
                ItemData item = this.items.array[i];
                // Views are reused, so state left from their previous item is reset before the new
                // item and tool type are set.
                view.ToInitialState();
                view.item = item.item;
                view.toolType = item.type;
                view.SetDirty();
                view.SetActive(true);
            }

            for (int i = items.size; i < this.itemViews.size; i++)
            {
                uGUICraftContextItemView view = this.itemViews.array[i];
                // Surplus views are emptied and deactivated, not destroyed, so a later, longer
                // list can reuse them.
                view.item = GameEntity.Void;
                view.SetDirty();
                view.SetActiveSelf(false);
            }

            // Harvest and destroy lists hold a single entry and shrink the panel to its content;
            // the contract-job list keeps the default size.
            if (harvest || destroyBuilding)
            {
                ToFitSize(true);
            }
            else
            {
                ToDefaultSize();
            }
        }

        public void Show(bool isShowed)
        {
            foreach (uGUICraftContextItemView view in itemViews)
            {
                if (view != null)
                {
                    view.Show(isShowed);
                }
            }
        }

        public void ReleaseResources()
        {
            foreach (uGUICraftContextItemView view in itemViews)
            {
                view.ReleaseResources();
            }
        }

        public class Links : UILinksStore
        {
            /// <summary>
            /// Each property looks up its component by child object name each time it is read.
            /// </summary>
            public Text Title { get { return this.GetComponentByObject<Text>("TITLE-TXT"); } }
            public ScrollRect Scroll { get { return this.RequireComponentByObject<ScrollRect>("scroll"); } }
            public uGUICraftContextItemView ItemView { get { return this.RequireComponentByObject<uGUICraftContextItemView>("ITEM-VIEW"); } }
            public RectTransform ItemsContainer { get { return UnityTools.TryRectTransform(this["items-container"]); } }
        }
    }
}
