/*
 * Player properties a condition can test, from level and currencies to age group.
 */
namespace Brineria.Game
{
	public enum PlayerConditionType
	{
		Level,
		XP,
		Money,
		Coins,
		City,
		Session,
		HasPayments,
		IsKid,
		IsAdult
	}
}
