/*
 * Lists the origins a game transfer can carry; None is the zero value, so a default field reads
 * None.
 */
namespace Brineria.Game
{
	public enum GameTransferGenesis
	{
		None,
		Default,
		Generic,
		Game,
		Payment,
		Cheats,
		Compensation,
		Reward,
		Quest,
		Bank,
		Contract,
		Chest,
		JobReward,
		JobConclusion,
		GatheredFromWorld,
		AdminOrTutorial,
		Dropping
	}
}
