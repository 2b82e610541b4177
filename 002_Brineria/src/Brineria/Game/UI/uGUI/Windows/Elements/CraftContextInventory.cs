/*
 * Lists the jobs that can be dragged out of the craft context window for the current construction,
 * and sizes the panel to fit them. On repaint it rebuilds the item list: a single harvest job, a
 * single destruction job, or the building's contract jobs that pass the recipe check. It then
 * hands the list to the data group and records a size request. That request is applied in
 * OnRepaintDone, after the item views have repainted. The owning window sets the window and
 * harvest fields, and disabling the panel clears the items and marks the window dirty.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.Jobs;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Elements;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Elements {
    public class CraftContextInventory : uGUIElement,  IReleaseResource, IHaveActiveView, IComparer<ItemData>
    {
        public readonly Links @_ = new Links();

        public CraftContextWindow window;

        /// <summary>
        /// Set by the window from the layout; when true, only the current contract's job is listed
        /// and the panel uses the fitted width.
        /// </summary>
        public bool harvest;

        /// <summary>
        /// When true, the panel also uses the fitted width.
        /// </summary>
        public bool destroyBuilding;

        protected Vector2 defaultSize;

        /// <summary>
        /// Pending size requests; each setter clears the other one, and OnRepaintDone applies
        /// whichever is set.
        /// </summary>
        protected bool lazyFitSize;

        protected bool lazyResetScroll;

        protected bool lazyDefaultSize;

        protected readonly DynamicArray<ItemData> items = new DynamicArray<ItemData>();

        protected override void OnInitialize() {
            base.OnInitialize();

            UILinks.InitLinks(@_, gameObject);

            // Taken from the panel's size at initialization and restored by ToDefaultSize.
            defaultSize = RectTransform.GetLocalSize();

            // Each item view registered by the data group is given the owning window.
            @_.DataGroup.RegisterItemViewHandler += item => { item.window = window; };
        }

        /// <summary>
        /// A lazy call only records the request. A direct call keeps the default height, sets the
        /// width to twice the container's preferred size on axis 0 (a preferred 150 gives 300) and
        /// resets the scroll.
        /// </summary>
        protected void ToFitSize(bool lazy = true) {
            lazyFitSize = lazy;
            lazyDefaultSize = false;

            if (lazy) return;

            var size = defaultSize;
            size.x = @_.ItemsContainer.GetPreferredSize(0) * 2f;
            RectTransform.SetLocalSize(size);

            ResetScroll();
        }

        protected void ToDefaultSize(bool lazy = true) {
            lazyFitSize = false;
            lazyDefaultSize = lazy;

            if (lazy) return;

            RectTransform.SetLocalSize(defaultSize);

            ResetScroll();
        }

        /// <summary>
        /// Inactive or disabled panels skip repaint.
        /// </summary>
        public override bool CanRepaint() {
            return base.isActiveAndEnabled;
        }

        protected override void OnRepaint() {
            base.OnRepaint();

            UpdateItemViewsData();

            @_.DataGroup.SetData(items);

            if (harvest || destroyBuilding) {
                ToFitSize();
            } else {
                ToDefaultSize();
            }

            // The title stays empty when there is no building or the building carries the
            // hide-name tag.
            var title = string.Empty;

            var construction = window.Data.Construction;

            if (construction != null && construction.Building != null && !construction.Building.HasTag(GameTags.HIDE_BUILDING_NAME)) {
                title = construction.Building.Localize();
            }

            @_.Title.SetText(title);
        }

        protected override void OnRepaintDone() {
            base.OnRepaintDone();

            foreach (var itemView in @_.DataGroup.itemViews) {
                itemView.Repaint();
            }

            // Pending size requests run here, after the item views repaint, and each flag is
            // cleared so the request applies once.
            if (Property.Set(ref lazyFitSize, false)) {
                ToFitSize(lazy: false);
            }

            if (Property.Set(ref lazyDefaultSize, false)) {
                ToDefaultSize(lazy: false);
            }
        }

        protected override void OnEnable() {
            base.OnEnable();

            ResetScroll();
        }

        protected override void OnDisable() {
            base.OnDisable();

            // OnDisable can run before initialization, when window and the links are not yet set.
            if (!initialized) return;

            items.Clear();

            window.SetDirty();
        }

        /// <summary>
        /// Harvest takes precedence over a destruction job, which takes precedence over the
        /// building's normal contract jobs.
        /// </summary>
        void UpdateItemViewsData() {
            items.size = 0;
            var construction = window.Data.Construction;

            if (construction == null)
                return;

            var destructionJob = construction.GetDestructionJob();
            if (harvest) {
                var contract = construction.contractQueue.PeekContact;
                var job = contract != null ? contract.JobEntity : null;

                if (job != null) {
                    items.Add(new ItemData {
                        item = job,
                        type = ToolType.Harvest
                    });
                }
            }
            else if (destructionJob != null) {
                var entityJob = GameEntity.Job(destructionJob.ID);

                items.Add(new ItemData {
                    item = entityJob,
                    type = ToolType.Destroy
                });
            }
            else {
                var jobs = DynamicArray<GameEntity>.Lazy.Get();

                construction.Building.GetContractJobs(jobs);
                var player = GameService.ActivePlayer;
                var notSatisfied = false;

                // Jobs that fail the recipe check are dropped. Among jobs that fail their other
                // conditions, only the first is kept; jobs A passing, B failing and C failing list
                // A and B.
                for (var i = 0; i < jobs.size; i++) {
                    var job = jobs.array[i];
                    var jobEntity = job.AsJob();

                    if (jobEntity == null)
                        continue;

                    if (!IsAvailableByRecipe(jobEntity, player)) continue;

                    var satisfy = jobEntity.conditionEntities.SatisfyAll(player);
                    if (!satisfy) {
                        if (notSatisfied) continue;
                        notSatisfied = true;
                    }

                    items.Add(new ItemData {
                        item = job, type = jobEntity.IsDestroyJob ? ToolType.Destroy : ToolType.Create
                    });
                }
                
                // The pooled buffer goes back to the pool once the jobs are copied into items.
                DynamicArray<GameEntity>.Lazy.Return(ref jobs);
            }

            items.Sort(this);
        }

        bool IsAvailableByRecipe(JobEntity jobEntity, Player player) {
            if (jobEntity == null) 
                return false;
            
            var receptCondition = jobEntity.GetReceptCondition();
            if (receptCondition == null)
                return true;

            return receptCondition.Satisfy(player);
        }

        /// <summary>
        /// Only a pair of Plant items is ordered, by level condition ascending; any pair involving
        /// another type compares as equal.
        /// </summary>
        public int Compare(ItemData x, ItemData y) {
            if (x.type != ToolType.Plant || y.type != ToolType.Plant)
                return 0;

            return x.item.AsJob().LevelCondition - y.item.AsJob().LevelCondition;
        }

        public void Show(bool isShowed) {
            foreach (var itemView in @_.DataGroup.itemViews) {
                itemView.Show(isShowed);
            }
        }

        public void ReleaseResources() {
            foreach (var itemView in @_.DataGroup.itemViews) {
                itemView.ReleaseResources();
            }
        }

        public void ResetScroll() {
            @_.ScrollPos.HorizontalNormalizedPosition = 0f;
        }

        /// <summary>
        /// The whole panel counts as its active view when the window merges screen rects.
        /// </summary>
        public void FillActiveViews(DynamicArray<RectTransform> buffer) {
            buffer.Add(RectTransform);
        }

        #region Links

        public class Links : UILinksStore {
            public Text Title {
                get { return GetComponentByObject<Text>("TITLE-TXT"); }
            }

            /// <summary>
            /// Scroll and ScrollPos are two components on the same scroll object.
            /// </summary>
            public ScrollRect Scroll {
                get { return RequireComponentByObject<ScrollRect>("scroll"); }
            }

            public ScrollRectPos ScrollPos {
                get { return RequireComponentByObject<ScrollRectPos>("scroll"); }
            }

            public CraftContextInventoryItemView InventoryItemView {
                get { return RequireComponentByObject<CraftContextInventoryItemView>("ITEM-VIEW"); }
            }

            public RectTransform ItemsContainer {
                get { return this["items-container"].TryRectTransform(); }
            }

            public CraftContextInventoryDataGroup DataGroup {
                // Resolves the same object as ItemsContainer.
                get { return RequireView<CraftContextInventoryDataGroup>("items-container"); }
            }

        }

        #endregion

        public class CraftContextInventoryDataGroup : DataGroup<CraftContextInventoryItemView, ItemData> {
        }
    }
}
