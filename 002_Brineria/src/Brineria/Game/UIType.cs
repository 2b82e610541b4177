/*
 * Kinds of UI, with None first as the default value.
 */
namespace Brineria.Game
{
	public enum UIType
	{
		None,
		TradeCanoe,
		MauiChestAltar,
		MauiChallenge,
		Achievements,
		WorldTrade,
		Bazaar
	}
}
