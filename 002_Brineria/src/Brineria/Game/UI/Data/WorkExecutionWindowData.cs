/*
 * Window model in which a construction and a contract each stand in for the other when only one is
 * stored.
 */
namespace Brineria.Game.UI.Data
{
    public class WorkExecutionWindowData : UIViewData
    {
      public static readonly string ContractProperty = "Contract";
      public static readonly string ConstructionProperty = "Construction";

      public PlayerBuilding Construction
      {
        get
        {
          // An explicitly stored construction wins. Otherwise it comes from a stored contract, for
          // example contract.Construction when only Contract was set. With neither stored the
          // result is null.
          var construction = this[ConstructionProperty] as PlayerBuilding;
          if (construction != null)
            return construction;
          var contract = this[ContractProperty] as PlayerContract;
          return contract != null ? contract.Construction : null;
        }
        set { this[ConstructionProperty] = value; }
      }

      public PlayerContract Contract
      {
        get
        {
          // Mirrors Construction: uses the stored contract first, then the stored building's
          // Contract, otherwise null.
          var contract = this[ContractProperty] as PlayerContract;
          if (contract != null)
            return contract;
          var construction = this[ConstructionProperty] as PlayerBuilding;
          return construction != null ? construction.Contract : null;
        }
        set { this[ContractProperty] = value; }
      }
    }
}
