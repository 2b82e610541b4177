/*
 * Occupation states: None, Free or Busy.
 */
namespace Brineria.Game
{
	public enum OccupationStatus
	{
		None,
		Free,
		Busy
	}
}
