/*
 * Turns contract queue events into building view events. When a contract starts at the head of its
 * queue, CONTRACTS_START is emitted for that building's UI control. A building view that
 * initializes while a contract is active also gets CONTRACTS_START. When a contract becomes ready
 * and no active contract remains, CONTRACTS_DONE is emitted. Views are found by the contract's
 * construction ID, and nothing is emitted if no view is found.
 */
using Brineria.Game.UI;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game.Controllers {
  /// <summary>
  /// Играет звуки на:
  /// - Запуск/прерывание постройки
  /// - Завершение постройки
  /// </summary>
  public class GameSfxController : IEventInjection, IInjectable, IService {
    public GameSfxController() {
    }

    public void Inject(IContext context) {
    }

    public void InjectEvents(IEventDispatcher dispatcher) {
      dispatcher.Tie<PlayerContract>(
        PlayerContractQueue.EVENT_CONTRACT_START,
        OnContractStart);

      dispatcher.Tie<PlayerContract>(
        PlayerContractQueue.EVENT_CONTRACT_READY,
        OnContractReady);

      dispatcher.Tie<IStore<PlayerBuilding>>(
        BuildingViewEvent.INITIALIZED,
        OnConstructionViewInitialized);
    }

    void OnContractStart(PlayerContract contract) {
      PlayerBuilding building = contract.Construction;
      if(building == null) { return; }

      var queue = building.contractQueue;
      if(queue == null) { return; }

      // A start is announced only when the queue reports IsStartOfQueue.
      if(!queue.IsStartOfQueue) { return; }

      var view = GetBuildingView(contract);
      if(view == null) { return; }

      BuildingViewEvent.CONTRACTS_START.Emit<IStore<PlayerBuilding>>(view);
    }

    void OnConstructionViewInitialized(IStore<PlayerBuilding> store) {
      PlayerBuilding building = store.GetData();
      if(building == null) { return; }

      PlayerContractQueue queue = building.contractQueue;
      if(queue == null) { return; }

      // A view created while a contract is already running still gets the start event, so its
      // state matches the queue.
      PlayerContract activeContract = queue.GetActiveContract();
      if(activeContract == null) { return; }

      BuildingViewEvent.CONTRACTS_START.Emit<IStore<PlayerBuilding>>(store);
    }

    void OnContractReady(PlayerContract contract) {
      PlayerBuilding building = contract.Construction;
      if(building == null) { return; }

      PlayerContractQueue queue = building.contractQueue;
      if(queue == null) { return; }

      PlayerContract activeContract = queue.GetActiveContract();
      // A contract that finishes while another remains active in the queue emits nothing. The
      // event fires only once the queue has no active contract.
      if(activeContract != null) { return; }

      var view = GetBuildingView(contract);
      if(view == null) { return; }

      BuildingViewEvent.CONTRACTS_DONE.Emit<IStore<PlayerBuilding>>(view);
    }

    /// <summary>
    /// Returns null for a null contract. Otherwise it returns whatever UIBuildingControl.ByUID
    /// gives for the construction ID.
    /// </summary>
    UIBuildingControl GetBuildingView(PlayerContract contract) {
      if(contract == null) { return null; }

      int buildingID = contract.ConstructionID;
      return UIBuildingControl.ByUID(buildingID);
    }
  }
}
