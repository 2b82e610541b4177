/*
 * Turns the window's current construction into visibility flags for the craft context panels. The
 * window acts as the data provider and calls UpdateLayoutData on each repaint. That method reuses
 * one layout instance and returns it, so every caller reads shared state that the next call
 * overwrites. When no construction is set, the previous flags are returned unchanged.
 */
using Brineria.Game.Jobs;
using BRARIMEX.Collections;

namespace Brineria.Game.UI.uGUI.Windows {
    public class CraftContextViewModel {
        public IConstructionContextDataProvider provider;

        public readonly DynamicArray<CraftContextInventoryData> inventory = new DynamicArray<CraftContextInventoryData>();
        public readonly CraftContextLayout layout = new CraftContextLayout();

        public void UpdateInventory() {
            // Only empties the list; nothing is added to it here.
            inventory.size = 0;

            if (provider.Data.Construction == null)
                return;
        }

        public CraftContextLayout UpdateLayoutData() {
            var construction = provider.Data.Construction;
            if (construction == null)
                return layout;

            // Worked case: a capacity of 3 sets queue and inventory to true, which makes harvest
            // false and process false.
            var maxCapacity = construction.contractQueue.MaxCapacity;
            var hasContract = construction.HasContract();

            // The shared layout helper is given the construction, and the calculator is pointed at
            // it, before Recalculate, because its layout type is read further down.
            var constructionLayout = ConstructionInfoLayout.Lazy.Get();
            constructionLayout.Construction = construction;
            provider.Data.BuildingCalculator.SetBuilding(construction);
            constructionLayout.Recalculate();

            var building = construction.Building;

            var buildingLayout = ConstructionInfoLayout.ResolveBuildingLayout(building);
            
            layout.queue = maxCapacity > 1;
            layout.inventory = maxCapacity > 1 || !hasContract;
            
            var activeContract = construction.contractQueue.HasReadyContract() ? construction.contractQueue.PeekContact : null;

            // Harvest applies only to single-slot buildings with a ready contract whose job is
            // absent or is not a destroy job. For example, with capacity 1, a contract in place
            // and a ready non-destroy job, harvest is true and inventory is false.
            layout.harvest = maxCapacity <=1 && activeContract != null && (activeContract.JobEntity == null || !activeContract.JobEntity.IsDestroyJob);
            // Process is the fallback when no other panel is on.
            layout.process = !layout.queue && !layout.inventory && !layout.harvest;
            
            // A trade port with a contract overrides the flags above: only the process panel
            // shows, and only while the contract's view state is not Ready.
            if (buildingLayout == ConstructionInfoLayout.LayoutType.TradePort && hasContract)
            {
                layout.process = construction.Contract.ViewState != ContractState.Ready;
                layout.queue = false;
                layout.inventory = false;
                layout.harvest = false;
            }
            
            // This check comes last, so a construction-contract layout overrides the trade port
            // case as well.
            if (constructionLayout.layout == ConstructionInfoLayout.LayoutType.ConstructionContract) {
                layout.process = true;

                layout.queue = false;
                layout.inventory = false;
                layout.harvest = false;
            }


            return layout;
        }
    }
}
