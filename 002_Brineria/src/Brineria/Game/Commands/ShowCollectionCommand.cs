/*
 * Opens the collections screen on a given collection. A collection tagged as a pet collection uses
 * the pet collections window and the pet-collections building layout; any other collection uses
 * the regular collections window and layout. After the collection is selected in the window, the
 * command looks for an unlocked placing building of that layout and simulates a click on its icon.
 * If no such building or icon exists, only the selection is made.
 */
using CityBuilder.Buildings.Data;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows.Collections;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX;
using BRARIMEX.Data;

namespace Brineria.Game.Commands
{
    public class ShowCollectionCommand : EventCommand<ShowCollectionEvent>
    {
        static ShowCollectionCommand()
        {
            #region Command Factory
            BRARIMEX.Factory.Initialize(typeof(ShowCollectionCommand), () => new ShowCollectionCommand());
            #endregion
        }

        public override void Execute(IEvent evt, ShowCollectionEvent data)
        {
            var collection = GameData.Collections.GetByID(data.collectionId);
            // isTui is true for pet-tagged collections and picks the pet window and pet layout
            // below.
            var isTui = collection.HasTag(GameTags.PET_COLLECTION);

            TuiCollectionsUI collectionUi = isTui ? Game.WindowService.PetCollectionsUi : Game.WindowService.TuiCollectionsUi;

            collectionUi.SelectCollection(data.collectionId);
            ConstructionInfoLayout.LayoutType layoutType = isTui
                ? ConstructionInfoLayout.LayoutType.PetCollections
                : ConstructionInfoLayout.LayoutType.Collections;
            IPlacingBuilding building = BuildingManager.GetUnlockedPlacing(layoutType);
            var buildingIcon = building != null ? building.BuildingIconManager : null;
            if (buildingIcon != null)
                buildingIcon.OnUIClick();
        }
    }

    public struct ShowCollectionEvent
    {
        /// <summary>
        /// Id passed to GameData.Collections.GetByID and to SelectCollection.
        /// </summary>
        public int collectionId;

        public ShowCollectionEvent(int collectionId)
        {
            this.collectionId = collectionId;
        }
    }

    public class ShowCollectionReadyCommand : EventCommand<ItemCollectionEntity>
    {
        static ShowCollectionReadyCommand()
        {
            #region Command Factory
            BRARIMEX.Factory.Initialize(typeof(ShowCollectionReadyCommand), () => new ShowCollectionReadyCommand());
            #endregion
        }

        public override void Execute(IEvent evt, ItemCollectionEntity collection)
        {
        }

    }
}
