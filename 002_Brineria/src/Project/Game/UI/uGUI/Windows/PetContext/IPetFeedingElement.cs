/*
 * UI element filled through SetData with a player building and a player pet.
 */
using Brineria.Game;
using Brineria.Game.DLC;
using Brineria.Game.AI;


namespace Project.Game.UI.uGUI.Windows.PetContext
{
	public interface IPetFeedingElement
	{
		void SetData(PlayerBuilding construction, PlayerPet pet);
	}
}
