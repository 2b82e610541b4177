/*
 * Whether a trigger fires when something starts or when it completes.
 */
namespace Brineria.Game
{
	public enum TriggerType
	{
		OnStart,
		OnComplete
	}
}
