namespace Brineria.Game.AI
{
	/// <summary>
	/// The steps of a building's opening flow, in order. A save keeps 5 for the steps that wait
	/// for the worker, so a load resumes them at WaitingForConstructionFinish.
	/// </summary>
	public enum BuildingOpeningFlowStatus
	{
		None = 0,
		WaitingToBePlaced = 1,
		WaitingForPlacingFinish = 2,
		SearchingForProfessional = 3,
		WaitingForWorkerToArrive = 4,
		WaitingForConstructionFinish = 5,
		WorkerArrivedOnChopper = 6,
		ProfessionalBeforeJump = 7,
		SearchingForItems = 8
	}
}
