/*
 * Shows a pet's level-up in the pet info window. The window receives the level-up first and is
 * opened in single mode and brought forward only when it is not already active, so an open window
 * keeps its mode.
 */
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI;
using Brineria.MVCS;
using Brineria.UI;
using Project.Game.UI.uGUI.Windows.PetInfo;
using System;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Project.Game.Commands
{
	public class ShowLevelupPetCommand : EventCommand<PlayerPet>
	{
		static ShowLevelupPetCommand() {
			Factory.Initialize(typeof(ShowLevelupPetCommand), () => { return new ShowLevelupPetCommand(); });
		}

		public ShowLevelupPetCommand() : base() { }

		public override void Execute(IEvent e, PlayerPet pet)
		{
			PetInfoWindow win = WindowService.PetInfoWindow;
			win.Levelup( pet );
			if(!win.IsActive)
			{
				win.SetMode(PetInfoMode.Single).Open().ToFront();
			}
		}
	}
}
