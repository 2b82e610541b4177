/*
 * When jobs are generated: always, by time, or when a contract finishes.
 */
namespace Brineria.Game.Jobs
{
	public enum JobGenerationType
	{
		Always,
		Time,
		OnContractFinish
	}
}
