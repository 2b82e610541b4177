/*
 * View of the store window: it binds its category tabs, construction list and close button by
 * name. Their category and selection events, plus a close ID, are re-emitted on its own dispatcher
 * for the mediator. It offers calls to focus a category or item and to set data. On initialization
 * it stores its transform in a static field, so the last initialized store view's transform is
 * reachable from anywhere.
 */
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Store
{
    using UnityEngine.UI;
    using Brineria.UI;
    using Brineria.MVCS;
    using BRARIMEX.Collections;
    using Brineria.UI.uGUI;
    using Brineria.Game.UI.Symbols;
    using Brineria.Game;

    public class StoreUIView : View
    {
        public readonly Links _ = new Links();
        public static Transform mainTransform = null;

        #region Links 

        public class Links : UILinksStore
        {
            public StoreItemsDataGroup Constructions { get { return RequireView<StoreItemsDataGroup>("constructions"); } }
            public StoreCategoriesTabGroup Categories { get { return RequireView<StoreCategoriesTabGroup>("categories"); } }
            public AnimatedButton CloseButton { get { return RequireLinks<AnimatedButton>("close-button"); } }
        }

        #endregion Links

        #region Events

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Brineria.UI.UILinks.InitLinks(_, gameObject);

            // Re-emitting child events on this view's dispatcher lets StoreUI subscribe in one
            // place.
            _.Categories.Dispatcher.Subscribe<CategoryEvent>().To(Dispatcher);
            _.Constructions.Dispatcher.Subscribe<ConstructionSelectedEvent>().To(Dispatcher);
            _.CloseButton.SubscribeClick(() => Dispatcher.EmitID(View.CLOSE));

            mainTransform = this.transform;
        }

        #endregion Events

        /// <summary>
        /// With force set, the tab is selected even when it is already the selected one.
        /// </summary>
        public void FocusCatagory(ConstructionsWindowTools.Category category, bool force = false)
        {
            var categoryView = _.Categories.GetViewBy(category);
            _.Categories.tabs.SelectTab(categoryView, force);
        }

        public void FocusItem(int constructionId)
        {
            _.Constructions.FocusItem(constructionId);
        }

        #region Update

        public void SetCategories(DynamicArray<ConstructionsWindowTools.Category> categories)
        {
            _.Categories.SetData(categories);
        }

        /// <summary>
        /// Focuses the first entry after setting the data, so items needs at least one element.
        /// </summary>
        public void SetItems(DynamicArray<BuildingEntity> items)
        {
            _.Constructions.SetData(items);
            _.Constructions.FocusItem(items[0].ID);
        }

        public void UpdateCategoriyCounters()
        {
            foreach (var item in _.Categories.itemViews)
            {
                item.UpdateCounter();
            }
        }

        public override void ReleaseResources()
        {
            foreach (var item in _.Constructions.itemViews)
            {
                item.ReleaseResources();
            }
        }

        /// <summary>
        /// Passes the list 15 null entries from a pooled array, then returns the array to the pool.
        /// StoreUI.ResolveAssist skips the null views this produces.
        /// </summary>
        public void Preinit()
        {
            var dataArray = DynamicArray<BuildingEntity>.Lazy.Get();
            for (int i = 0; i < 15; i++)
            {
                dataArray.Add(null);
            }
            _.Constructions.SetData(dataArray);
            DynamicArray<BuildingEntity>.Lazy.Return(ref dataArray);
        }

        #endregion Update
    }
}
