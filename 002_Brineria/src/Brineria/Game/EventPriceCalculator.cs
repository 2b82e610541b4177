using System;
using BRARIMEX;

namespace Brineria.Game
{
	/// <summary>
	/// Sums the money cost of every step needed to trigger a drop event, with coin costs converted
	/// to money. Inventory must be set, because DoCalculate reads its Player.
	/// </summary>
	public class EventPriceCalculator
	{
		#region поля

		protected PlayerInventory inventory;
		protected BuildSettingsEntity settings;

		#endregion

		#region свойства

		public PlayerInventory Inventory
		{
			get { return this.inventory; }
			set { this.inventory = value; }
		}

		#endregion

		#region методы

		/// <summary>
		/// Метод собирает цену всех действий, которые нужно проделать чтобы выполнить данный эвент.
		/// </summary>
		public long CalculatePrice(DropEvent eventType, BuildingEntity building, PlayerBuilding playerBuilding = null)
		{
			long price = 0;
			// The settings cache is per call, so each call starts from the current building.
			this.Clear();

			// Если нет постройки, то это значит что дроп не от постройки, а к примеру из таблицы moretek, тогда для подсчета цен нужно добавить дроп построение
			// это - если апгрейд..сбор.. то если ничего не построено, то значит цена ещё и за строительство тоже
			if (playerBuilding == null)
			{
				price += this.DoCalculate(DropEvent.Build, building);
			}

			switch (eventType)
			{
				case DropEvent.None:
					// None returns 0 even after the build cost has been added.
					return 0;
				case DropEvent.Build:
					break;
				case DropEvent.Finish:
					price += this.DoCalculate(DropEvent.Finish, building, playerBuilding);
					break;
				case DropEvent.Collect:
					// Collect and Upgrade need a finished building, so finishing is charged
					// whenever there is no base yet.
					if (playerBuilding == null || !playerBuilding.HasBase)
					{
						price += this.DoCalculate(DropEvent.Finish, building, playerBuilding);
					}
					price += this.DoCalculate(DropEvent.Collect, building, playerBuilding);

					break;
				case DropEvent.Upgrade:
					if (playerBuilding == null || !playerBuilding.HasBase)
					{
						price += this.DoCalculate(DropEvent.Finish, building, playerBuilding);
					}
					price += this.DoCalculate(DropEvent.Upgrade, building, playerBuilding);

					break;
				case DropEvent.BlessFriend:
					break;
				default:
					throw new ArgumentOutOfRangeException("eventType", eventType.ToString());
			}

			return price;
		}

		protected int DoCalculate(DropEvent eventType, BuildingEntity building, PlayerBuilding playerBuilding = null)
		{
			int price = 0;
			Player player = this.inventory.Player;
			switch (eventType)
			{
				case DropEvent.Build:
					if (this.settings == null)
					{
						this.settings = building.GetSettings();
					}

					if (building.OnlyCoinsPrice(player))
					{
						int coinsPrice = building.GetNextCoinsPrice(player);
						price += GameBalance.Mono.ExchangeCoinsToMoney(coinsPrice);
					}
					else
					{
						price += building.GetNextMoneyPrice(player);
					}
					break;

				case DropEvent.Finish:
					if (this.settings == null)
					{
						this.settings = building.GetSettings();
					}

					// Charges the floors still missing up to MinFloors, plus either the remaining
					// construction time or one more floor boost, plus the coin value of required
					// items not in the inventory.
					int floors = this.settings.MinFloors;
					if (playerBuilding != null)
					{
						floors -= playerBuilding.Floors;
					}
					if (floors > 0)
					{
						price += building.GetFloorBoostMoneyPrice(player) * floors;
					}
					if (playerBuilding != null && playerBuilding.IsUnderConstruction())
					{
						price += GetTimeMoneyPrice(playerBuilding.Contract.TimeLeft);
					}
					else
					{
						price += building.GetFloorBoostMoneyPrice(player);
					}
					// Проверяем список необходимых постройке предметов и смотрим, какие есть у игрока в инвентаре, а каких нет. Цену недостающих предметов домножаем на их стоимость в алмазах и добавляем к цене.
					if (building.RequireItems != null && building.RequireItems.Count > 0)
					{
						foreach (ItemCount requireItemEntity in building.RequireItems)
						{
							int neededCount = requireItemEntity.Count;
							if (this.inventory != null)
							{
								neededCount -= this.inventory.Count(requireItemEntity);
							}

							if (neededCount > 0)
							{
								int coinsPrice = requireItemEntity.Item.CoinsPrice * neededCount;
								price += GameBalance.Mono.ExchangeCoinsToMoney(coinsPrice);
							}
						}
					}
					break;

				case DropEvent.Collect:
					// Without an active contract this charges the level-1 contract price and its
					// full time; otherwise only the time left on an unready contract.
					if (playerBuilding == null || !playerBuilding.HasContract())
					{
						price += building.GetContractPrice(level: 1);
					}
					if (playerBuilding == null || !playerBuilding.HasContract())
					{
						price += GetTimeMoneyPrice(building.GetContractTime(level: 1));
					}
					else if (!playerBuilding.HasReadyContract())
					{
						price += GetTimeMoneyPrice(playerBuilding.Contract.TimeLeft);
					}
					break;

				case DropEvent.Upgrade:
					// апгрейд подразумевает что нельзя апгрейдить не закрытое
					if (playerBuilding != null && playerBuilding.HasBase && !playerBuilding.IsOpen)
					{
						price += GetTimeMoneyPrice(playerBuilding.Contract.TimeLeft);
					}
					else
					{
						if (this.settings == null)
						{
							this.settings = building.GetSettings();
						}
						price += building.GetFloorBoostMoneyPrice(player);
					}
					return price;
			}

			return price;
		}

		protected void Clear()
		{
			this.settings = null;
		}

		#region сервис

		protected static int GetTimeMoneyPrice(int seconds)
		{
			return GameBalance.Mono.GetTimeMoneyPrice(seconds);
		}

		#endregion

		#endregion
	}
}
