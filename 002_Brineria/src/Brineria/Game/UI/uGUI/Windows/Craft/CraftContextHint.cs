/*
 * Shows a hover hint for a craft or job entry in the construction context window: the title,
 * either a player-level lock message or the job's duration and price list, and a "free" label when
 * nothing is required. UpdateHint takes the hovered inventory item view, stores the item, its job
 * and whether the building is a garden bed. UpdateView then fills the title and hands off to
 * UpdateContent, which picks between the lock text and the time and price widgets. The kind field
 * chosen in UpdateHint decides both which price entries GetVisiblePrice keeps and how
 * ItemFormatter prints each one.
 */
namespace Brineria.Game.UI.uGUI.Windows.Craft {
    using Brineria.Game;
    using Brineria.Game.Jobs;
    using Brineria.Game.UI.Symbols;
    using Brineria.Game.UI.uGUI.Controllers;
    using Brineria.Game.UI.uGUI.Elements;
    using Brineria.Game.UI.uGUI.Windows.Elements;
    using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
    using Brineria.Game.UI.Windows;
    using Brineria.UI;
    using Brineria.UI.uGUI;
    using System;
    using BRARIMEX.Collections;
    using BRARIMEX.Unity.Engine;
    using UnityEngine;

    public class CraftContextHint : uGUIElement, IHint {
        /// <summary>
        /// Child widgets are looked up by object name on first access and cached, so the names here
        /// must match the objects in the hint's hierarchy.
        /// </summary>
        public class Links : UILinksStore {
            public IUIText Title {
                get {
                    return this.RequireCacheByObject<IUIText>("name-txt", UIFactory.GetTextFunc);
                }
            }

            public IUIText Description {
                get {
                    return this.RequireCacheByObject<IUIText>("description-text", UIFactory.GetTextFunc);
                }
            }

            public IUIText FreeLabel {
                get {
                    return this.RequireCacheByObject<IUIText>("free-label", UIFactory.GetTextFunc);
                }
            }

            public ButtonLinks TimeWidget {
                get {
                    return this.RequireLinks<ButtonLinks>("time-view", null);
                }
            }

            public GameEntityCountDataGroup Requirements {
                get {
                    return this.RequireView<GameEntityCountDataGroup>("requirements-data-group", null);
                }
            }
        }

        public enum HintType {
            Plant,
            Other,
        }

        /// <summary>
        /// Links are bound in OnInitialize; reading any of them before initialization has nothing
        /// to resolve.
        /// </summary>
        public readonly Links _ = new Links();

        protected GameEntity item;
        protected JobEntity job;

        /// <summary>
        /// Rewritten on every UpdateHint: Plant when the building has the garden bed tag, otherwise
        /// Other.
        /// </summary>
        public HintType kind;

        public bool isGardenBed;

        #region Event handlers
        protected override void Awake()
        {
            base.Awake();
            // Initializes as soon as the component wakes, so the links and the requirement
            // formatter exist before the first UpdateHint.
            Initialize();
        }
        #endregion

        #region Initialization
        protected override void OnInitialize()
        {
            base.OnInitialize();

            UILinks.InitLinks(_, this.gameObject);
            // Every item view the requirements group creates gets this hint's formatter, so the
            // text shown per price entry follows the current kind.
            _.Requirements.RegisterItemViewHandler += (GameEntityCountItemView view) => {
                view.formatter = ItemFormatter;
            };
        }

        /// <summary>
        /// For Other hints the text is built from the player's held count of the entity and the
        /// required count; for Plant hints only the entry's count is shown, which
        /// CreatePlantPriceEntity has already replaced with the held amount.
        /// </summary>
        private string ItemFormatter(GameEntityCount entityCount)
        {
            if (this.kind == HintType.Other)
                return TextService.Formatters.ReqireHaveCount(entityCount.entity.HaveCount(), entityCount.count);
            
            return TextService.Formatters.xNumber(entityCount.count);
        }

        #endregion

        #region Functional
        public override void RenderStatic()
        {
            base.RenderStatic();
            _.FreeLabel.SetText(TextService.CraftContext.Free);
        }

        /// <summary>
        /// Input that is not a CraftContextInventoryItemView is ignored and leaves the previous
        /// hint content in place.
        /// </summary>
        public void UpdateHint(object data)
        {
            var craftItemView = data as CraftContextInventoryItemView;
            if (craftItemView == null)
                return;

            this.item = craftItemView.item;
            this.job = this.item.AsJob();
            var construction = craftItemView.window.Data.Construction;
            // Garden bed status comes from the tags of the building the context window is open on,
            // not from the item.
            this.isGardenBed = TagUtility.HasTag(construction.Building, GameTags.GARDEN_BED);
            this.kind = this.isGardenBed ? HintType.Plant : HintType.Other;

            UpdateView();
        }

        /// <summary>
        /// Only job items update the view; for any other item type the title and content keep
        /// whatever they showed before.
        /// </summary>
        protected void UpdateView()
        {
            if (item.type == GameEntityType.Job) {
                string restorationBuildingName = null;

                // A restoration job is titled after the building it gives back: the first reward
                // whose entity resolves to a construction building supplies the name and the loop
                // stops there.
                if (job.IsRestorationJob) {
                    using (var rewards = DynamicArray<GameEntityTransfer>.Get()) {
                        job.GetReward(rewards);
                        for (int i = 0; i < rewards.Count; i++) {
                            BuildingEntity building;
                            if (rewards.array[i].item.entity.AsConstruction(out building) && building != null) {
                                restorationBuildingName = building.Localize();
                                break;
                            }
                        }
                    }
                }

                // Falls back to the job prefab's localized name when the job is not a restoration
                // job or no reward is a building.
                _.Title.SetText(restorationBuildingName ?? this.job.GetPrefabView().Localize());
                UpdateContent();
            }
        }

        private void UpdateContent()
        {
            int levelLock = GetLevelLock();
            // GetLevelLock returns -1 when nothing locks the job, so any other value is the level
            // to show.
            bool showLock = levelLock != -1;

            _.Description.Activate(showLock);
            _.TimeWidget.SetVisible(!showLock);
            _.Requirements.SetVisible(!showLock);
            // Hidden up front in both branches; only UpdateRequirements turns it back on, and only
            // when the price list comes out empty.
            _.FreeLabel.Activate(false);

            if (showLock)
                _.Description.SetText(TextService.CraftContext.LockedByLevel(levelLock));
            else {
                UpdateRequirements();
                UpdateRequiredeTime();
            }
        }

        private void UpdateRequiredeTime()
        {
            // With no job the widget shows a duration of 0.
            int time = 0;
            if (this.job != null) {
                time = GameBalance.Mono.GetJobContractDuration(this.job);
            }

            _.TimeWidget.Value.SetText(TextService.Formatters.GetTime(time));
        }

        private void UpdateRequirements()
        {
            // The buffer is borrowed from a shared pool and handed back at the end of this method.
            var requirements = DynamicArray<GameEntityCount>.Lazy.Get();

            if (this.job != null) {
                GetVisiblePrice(requirements);
            }
            _.Requirements.SetData(requirements);
            // An empty list, from a missing job or from every price entry being filtered out,
            // shows the free label instead.
            _.FreeLabel.Activate(requirements.Count == 0);

            DynamicArray<GameEntityCount>.Lazy.Return(requirements);
        }

        private void GetVisiblePrice(DynamicArray<GameEntityCount> buffer)
        {
            var allPrice = this.job.price;
            // Plant keeps every price entry, rewritten to held amounts; Other keeps only entries
            // with a positive count, so price lines of 0 are dropped.
            switch (kind) {
                case HintType.Plant: {
                    allPrice.Map(buffer, CreatePlantPriceEntity);
                }
                break;
                case HintType.Other: {
                    allPrice.Filter(buffer, (priceItem) => priceItem.count > 0);
                }
                break;
                
            }
        }

        private GameEntityCount CreatePlantPriceEntity(GameEntityCount priceItem)
        {
            GameEntity entity = priceItem.entity;
            // On a garden bed the held count is raised to at least 1: held 0 shows 1, held 3 shows
            // 3. Elsewhere the held count is used as is.
            int haveCount = isGardenBed ? Math.Max(entity.HaveCount(), 1) : entity.HaveCount();
            
            return new GameEntityCount(entity, haveCount);
        }

        private int GetLevelLock()
        {
            if (this.job == null)
                return -1;

            var player = GameService.ActivePlayer;
            // The job's required player level; the job is locked only while it is above the active
            // player's level. Example: required 12 with player level 10 returns 12, with player
            // level 12 returns -1.
            int levelQuest = job.conditionEntities.PlayerLevelCondition();
            return levelQuest > player.Level ? levelQuest : -1;
        }

        /// <summary>
        /// Explicit IHint members expose the element's own canvas and rect transform to the hint
        /// system.
        /// </summary>
        Canvas IHint.Canvas {
            get {
                return this.Canvas;
            }
        }

        RectTransform IHint.RectTransform {
            get {
                return this.RectTransform;
            }
        }
        #endregion
    }
}
