/*
 * Job events: start, the kinds of completion, collecting from trees, day and night.
 */
namespace Brineria.Game
{
	public enum JobAction
	{
		Start,
		Complete,
		CompleteTrade,
		CompleteVillageTrade,
		CompleteWorldTrade,
		CompleteWorldDecor,
		CompleteVisitTradeAtHome,
		CollectItemFromTree,
		CompleteDay,
		CompleteNight
	}
}
