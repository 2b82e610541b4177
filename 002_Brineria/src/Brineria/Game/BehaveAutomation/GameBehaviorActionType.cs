namespace Brineria.Game.BehaveAutomation
{
	/// <summary>
	/// Implicit values from 0, so Build is 0 and the default.
	/// </summary>
	public enum GameBehaviorActionType
	{
		Build,
		OpenBuilding,
		WaitForConstructionTimeEnd,
		StartContract,
		WaitToStartContract,
		CollectContract,
		WaitForContractEndToCollect,
		WaitForContractEndToStartNeeded,
		CollectContractToStartNeeded,
		UnableToStartByResources
	}
}
