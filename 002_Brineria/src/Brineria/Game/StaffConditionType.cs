/*
 * Staff checks a condition can make: owning a prof, or its level.
 */
namespace Brineria.Game
{
	public enum StaffConditionType
	{
		HasProf,
		ProfLevel
	}
}
