namespace Brineria.Game.AI
{
	public enum BuildingOpeningFlowStatus
	{
		None,
		WaitingToBePlaced,
		WaitingForPlacingFinish,
		SearchingForProfessional,
		WaitingForWorkerToArrive,
		WorkerArrivedOnChopper,
		ProfessionalBeforeJump,
		WaitingForConstructionFinish,
		SearchingForItems
	}
}
