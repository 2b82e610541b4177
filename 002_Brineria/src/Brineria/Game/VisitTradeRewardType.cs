/*
 * Kinds of extra reward a visit trade can give, starting with Empty.
 */
namespace Brineria.Game
{
	public enum VisitTradeRewardType
	{
		Empty,
		HardCurrency,
		CollectionItem,
		StarPattern,
		Tools,
		ExpansionItems,
		BazaarItem
	}
}
