/*
 * Launches player contracts in a fixed order. CanLaunchContract asks the commerce model whether
 * the contract may launch and can be paid for. PayToLaunchContract then withdraws the price
 * through the payment service, and only after that does the commerce model launch the contract.
 * Results are integer codes, with 0 for success and negative values for failures; exceptions are
 * logged and mapped to -2.
 */
using System;
using CityBuilder;
using CityBuilder.Buildings.Data;
using Brineria.Game.Events;
using Brineria.Game.Jobs;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Reactive;
using UnityEngine;
using Component = Brineria.Game.Player.Component;

namespace Brineria.Game
{
	public class PlayerCommerceService : PlayerAwareService
	{
		protected PlayerPaymentService payments;

		public PlayerCommerce Commerce
		{
			get { return player.Commerce; }
		}

		public override void Inject(IContext context)
		{
			base.Inject(context);
			context.AutoWire(ref payments);
		}

		public int LaunchContract(PlayerContract contract)
		{
			int error = CanLaunchContract(contract);
			if (error < 0)
			{
				return error;
			}

			try
			{
				// Payment comes before the commerce launch, so a failed withdrawal returns -1 and
				// nothing is launched.
				if (!PayToLaunchContract(contract))
				{
					return -1;
				}

				error = Commerce.LaunchContract(contract);
				if (error < 0)
				{
					return error;
				}

				return 0;
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
				return -2;
			}
		}

		public int LaunchContract(PlayerBuilding construction, JobEntity job)
		{
			Player contractor = player;
			Player registrator = GameService.Active.View.ActiveView.Player;
			PlayerContract contract = Commerce.CreateContract(contractor, registrator, construction, 0, job);

			return LaunchContract(contract);
		}

		public int LaunchContract(PlayerBuilding construction, GameEntity contract)
		{
			switch (contract.type)
			{
				// Only entities of type 4 go to the job overload, through AsJob; any other type
				// returns -11.
				case 4:
					return LaunchContract(construction, contract.AsJob());
				default:
					return -11;
			}
		}

		public bool PayToLaunchContract(PlayerContract contract)
		{
			// Borrows a pooled array for the price list and returns it to the pool before
			// reporting. Withdraw signals failure with a negative value.
			DynamicArray<GameEntityCount> arr = DynamicArray<GameEntityCount>.Lazy.Get();
			contract.GetPrice(arr);
			bool pay = payments.Withdraw(arr) >= 0;
			DynamicArray<GameEntityCount>.Lazy.Return(ref arr);

			return pay;
		}

		public int CanLaunchContract(PlayerContract contract)
		{
			try
			{
				int error = Commerce.CanLaunchContract(contract);
				if (error < 0)
				{
					return error;
				}

				if (!Commerce.CanPayToLaunchContract(contract))
				{
					// -997 marks a contract that passes the launch check but cannot be paid for.
					return -997;
				}

				return 0;
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
				return -2;
			}
		}

		public PlayerContract CreateContract(PlayerBuilding entity, int level)
		{
			Player contractor = GameService.Active.Player;
			Player registrator = GameService.Active.View.ActiveView.Player;

			return Commerce.CreateContract(contractor, registrator, entity, level);
		}
	}
}
