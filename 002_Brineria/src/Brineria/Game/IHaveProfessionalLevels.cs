/*
 * Contract for objects that carry a readable and writable ProfessionalLevels value.
 */
namespace Brineria.Game
{
	public interface IHaveProfessionalLevels
	{
		Levels ProfessionalLevels { get; set; }
	}
}
