/*
 * Shows a title and description hint for a game entity: Awake initializes the element, and the
 * required TitleDescriptionHintView on the same object receives the text through UpdateData.
 * UpdateHint unwraps a live value holding the entity, and GetHintTitle and GetHintDescription turn
 * the entity into strings. The description comes from a fixed priority chain that returns at the
 * first non-empty match. The chain checks resources first, then buildings, pets, locked recipes
 * and collection text, and finally looks up where the item can be obtained. The IHint members
 * forward to the element's own canvas and rect transform.
 */
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game.UI.uGUI.Controllers;
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Unity.Engine;
using BRARIMEX.Utility;
using Brineria.ResourceSystem;

namespace Brineria.Game.UI.uGUI.Elements
{
    public class GameEntityHint : uGUIElement, IVisibilitySwitch, IVisibleElement, IHint, IRectTransform
    {
        protected TitleDescriptionHintView view;

        protected override void Awake()
        {
            base.Awake();
            Initialize();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // RequireComponent makes sure the view exists before anything calls UpdateData, and
            // view.Initialize binds its child text links.
            view = UnityTools.RequireComponent<TitleDescriptionHintView>(gameObject);
            view.Initialize();
        }

        public virtual void UpdateHint(object data)
        {
            // data must be an ILiveValue<GameEntity>; its Value is read once, so later changes
            // show only when UpdateHint runs again.
            ILiveValue<GameEntity> model = data as ILiveValue<GameEntity>;
            GameEntity m = model.Value;

            string title = GetHintTitle(m);
            string description = GetHintDescription(m);

            view.UpdateData(title, description);
        }

        /// <summary>
        /// Uses the same text path as UpdateHint, for subclasses that already hold the entity.
        /// </summary>
        protected void SetHintData(GameEntity entity)
        {
            view.UpdateData(GetHintTitle(entity), GetHintDescription(entity));
        }

        protected static string GetHintTitle(GameEntity entity)
        {
            // XP gets its own title text; every other entity uses its localized name.
            if (entity == GameEntity.XP)
            {
                return TextService.Lookup.XPTitle;
            }
            return entity.Localize();
        }

        /// <summary>
        /// Resources with a fixed text are answered before any lookup, so they never reach the
        /// building or collection searches below.
        /// </summary>
        protected string GetHintDescription(GameEntity itemData)
        {
            //Без формул
            if (itemData == GameEntity.XP)
            {
                return TextService.Lookup.XPDescription;
            }
            else if (itemData == GameEntity.Coins)
            {
                return TextService.Lookup.CoinsDescription;
            }
            else if (itemData == GameEntity.Money)
            {
                return TextService.Lookup.MoneyDescription;
            }
            else if (itemData == GameEntity.KakamoraReputation)
            {
                return TextService.Lookup.KakamoraReputationDescription;
            }

            string description;

            //Константное описание для постройки
            BuildingEntity bData;
            // A building or pet description wins only when the text service returns non-empty
            // text; otherwise the chain continues with the same entity.
            if (itemData.AsConstruction(out bData))
            {
                description = TextService.Lookup.BuildingHintDescription(bData);
                if (!string.IsNullOrEmpty(description))
                {
                    return description;
                }
            }

            //Константное описание для питомца
            PetEntity petEntity;
            if (itemData.AsPet(out petEntity))
            {
                description = TextService.Lookup.PetItemDescription(petEntity);
                if (!string.IsNullOrEmpty(description))
                {
                    return description;
                }
            }

            //Условное описание для предмета
            ItemEntity iData;
            // Only items made by a job that has a recipe condition can get the recipe notice; if
            // the active player already satisfies the recipe, the chain continues to the
            // collection text.
            if (itemData.AsItem(out iData))
            {
                Jobs.JobEntity job = iData.ProduceJob;

                if (job != null)
                {
                    InventoryCondition c = job.GetReceptCondition();
                    if (c != null)
                    {
                        if (!c.Satisfy(GameService.ActivePlayer))
                        {
                            return Lang.GetText("WORLD_MARKET_NEED_A_RECIPE");
                        }
                    }
                }
            }

            //Константное описание из описания коллекции
            description = TextService.Lookup.CollectionItemDescription(itemData.ID);
            if (!string.IsNullOrEmpty(description))
            {
                return description;
            }

            // responseArray is pooled and disposed by the using block, and the same array serves
            // both lookups below.
            using (DynamicArray<ItemResponse> responseArray = DynamicArray<ItemResponse>.Get())
            {
                ItemRequest request = new ItemRequest();
                request.mode = ItemMode.Collect;
                request.delivery = GameEntityTransfer.Player(itemData, 1);
                request.findInJobs = true;

                // The first pass searches only jobs that deliver one unit of the item to the
                // player.
                CollectionItemTools.Mono.LookupItem(request, responseArray);

                using (DynamicArray<BuildingEntity> buildings = DynamicArray<BuildingEntity>.Get())
                {
                    // The first response whose first building is non-null decides the text, which
                    // names that building; responses without a building are skipped.
                    for (int i=0; i<responseArray.Count; ++i)
                    {
                        ItemResponse response = responseArray[i];

                        buildings.Clear();
                        response.GetBuildings(buildings);

                        var building = buildings.Get(0);
                        if (building == null)
                            continue;

                        var data = TextService.Lookup.LookupInBuildingHintDescription(
                            building.ID,
                            building.Localize()
                            );
                        return data;
                    }
                }

                // The second pass searches chests and collections instead of jobs.
                request.findInJobs = false;
                request.findInChests = true;
                request.findInCollections = true;

                // Responses from the first pass go back to their pool before the array is cleared,
                // so the second lookup starts empty without dropping those objects.
                ItemResponse.Lazy.ReturnManyNotNull(responseArray);
                responseArray.Clear();

                CollectionItemTools.Mono.LookupItem(request, responseArray);

                // The backing array is read up to size; the first chest or collection in lookup
                // order picks the text, and a chest without an item passes an empty name.
                for (int i = 0; i < responseArray.size; ++i)
                {
                    ItemResponse it = responseArray.array[i];

                    if (it.IsChest)
                    {
                        ChestEntity chest = it.chest;
                        ItemEntity item = chest.Item;
                        return TextService.Lookup.ChestHintDescription(
                            chest.ID,
                            item != null ? item.Localize() : string.Empty);
                    }
                    if (it.IsCollection)
                    {
                        ItemCollectionEntity coll = it.collection;
                        return TextService.Lookup.CollectionHintDescription(
                            coll.ID,
                            coll.Localize());
                    }
                }

                // Reached only when no source above produced text.
                return TextService.Lookup.CollectionItemCommonDescription(itemData.ID);
            }
        }

        /// <summary>
        /// Explicit IHint members forward to the base element's Canvas and RectTransform.
        /// </summary>
        Canvas IHint.Canvas
        {
            get
            {
                return this.Canvas;
            }
        }

        RectTransform IHint.RectTransform
        {
            get
            {
                return this.RectTransform;
            }
        }
    }

    /// <summary>
    /// Passive view that holds the last title and description; UpdateData stores both and repaints
    /// at once.
    /// </summary>
    public class TitleDescriptionHintView : View
    {
        public string title;
        public string description;

        public Links _ = new Links();

        protected override void OnInitialize()
        {
            // The links must be bound to this GameObject before OnRepaint reads TitleText or
            // DescriptionText.
            UILinks.InitLinks(_, gameObject);

            base.OnInitialize();
        }

        protected void OnRepaint()
        {
            _.TitleText.SetText(title);
            _.DescriptionText.SetText(description);
        }

        public void UpdateData(string title, string description)
        {
            this.title = title;
            this.description = description;
            OnRepaint();
        }

        #region Nested Classes

        public class Links : UILinksStore
        {
            /// <summary>
            /// Each property resolves its named child through RequireCacheByObject and converts it
            /// with UIFactory.GetTextFunc.
            /// </summary>
            public IUIText TitleText { get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); } }
            public IUIText DescriptionText { get { return RequireCacheByObject<IUIText>("description-text", UIFactory.GetTextFunc); } }
            public IUIText LockText { get { return RequireCacheByObject<IUIText>("lock-text", UIFactory.GetTextFunc); } }
        }

        #endregion
    }
}
