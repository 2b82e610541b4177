/*
 * Feeds a pet through the feeding job of the building the active player keeps it in. It finds that
 * building, picks the building's first pet-feeding contract job and checks that the player holds
 * the job's main price. Short of snacks, it opens the pet food shop; otherwise it builds a
 * contract at the building's ContractMaxLevel and pays for it through an exchange. On success it
 * launches the contract and emits the feeding event with the contract's rewards.
 */
using Brineria;
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.Game.Jobs;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI;
using Brineria.MVCS;
using Brineria.UI;
using Project.Game.UI.uGUI.Windows.PetInfo;
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;


namespace Assets.Project.Game.Commands
{
	public class FeedPetBySnackCommand : EventCommand<PlayerPet>
	{
		static FeedPetBySnackCommand() {
			Factory.Initialize(typeof(FeedPetBySnackCommand), () => { return new FeedPetBySnackCommand(); });
		}

		protected PlayerPet pet;
		protected PlayerBuilding building;

		public FeedPetBySnackCommand() : base() {}

		public override void Execute(IEvent evt, PlayerPet playerPet)
		{
			pet = playerPet;
			building = pet.GetBuilding(GameService.ActivePlayer);

			if (building == null)
				return;

			JobEntity snackJob = GetSnackJob();

			if (snackJob == null)
				return;
			
			GameEntityCount price = snackJob.GetMainPrice();
			int playerSnackCount = GameService.ActivePlayer.Inventory.Count(price.entity);

			// With a price of 3 snacks and 2 in inventory, 2 < 3 sends the player to the shop
			// window instead of starting an exchange.
			if (playerSnackCount < price.count)
			{
				AddPetFeedingHandler();
				return;
			}


			PlayerContract contract = Brineria.Game.UI.ContextWindow.Mono.CreateContract(building, building.ContractMaxLevel, snackJob);

			new Brineria.Game.Commands.Exchange< PlayerContract >().ContextAsDeal(contract)
			.AllowOverflow( contract.AllowOverflowStorage )
			.Success( (PlayerContract ctx) => {

				int retCode = Brineria.Game.UI.ContextWindow.Mono.LaunchContract(building, ctx);
				if (retCode < 0)
				{
					Debug.Log("Launch contract error: " + retCode);
					return;
				}

				// The reward list is disposed at the end of this block, so it lives only for the
				// emit.
				using(var rewards = DynamicArray< GameEntityTransfer >.Lazy.Get())
				{
					contract.GetReward( rewards );
					PetInfoEvents.PET_FEEDED_BY_SNACK.Emit( playerPet, rewards );
				}
			}).ResolveNew();
		}



		JobEntity GetSnackJob()
		{
			using (var jobs = DynamicArray<JobEntity>.Lazy.Get())
			{
				building.Building.GetContractJobs(jobs);

				// The first contract job flagged for pet feeding wins; null means the building
				// offers none, and Execute stops without any message.
				foreach (JobEntity job in jobs)
					if (job.IsHCPetFeeding)
						return job;
			}

			return null;
		}

		void AddPetFeedingHandler()
		{
			WindowService.BuyPetFoodWindow
				.Open()
				.ToFront();
		}
	}
}
