/*
 * Defines a UI objective that checks UIAdvanceData events and returns 1 on a match and 0
 * otherwise. Window-opening objectives compare the window type value and, when their target ID is
 * positive, the player's current city. The other actions compare the event's entity ID against the
 * target.
 */
using UnityEngine;

namespace Brineria.Game
{
	public sealed class UIObjective : AdvanceableBase
	{
		public int value;
		public int extra;

		public UIAction Action { get; protected set; }

		private UIObjective( GameEntity entity, UIAction action, int value = 1 )
		{
			Entity = entity;
			Action = action;
			this.value = value;
		}

		public override int Advance( IAdvanceData advanceData, Player player, int currentStep = 0 )
		{
			UIAdvanceData data = advanceData as UIAdvanceData;

			if( data == null )
			{
				return 0;
			}

			if( data.Action != Action )
			{
				return 0;
			}

			switch(data.Action)
			{
				case UIAction.OpenWindow:
				{
					if( Entity.ID > 0 )
					{
						// Compares the player's current city with the target, and does not consult
						// the entity stored in the event.
						if( player.City.ID != Entity.ID )
						{
							return 0;
						}
					}

					// Example: OpenBazaar matches only an event whose value is (int)UIType.Bazaar,
					// so a WorldTrade window event returns 0.
					return data.value == value ? 1 : 0;
				}

				default:
				{
					// A target ID of zero or less matches any trader, building or creature.
					if( Entity.ID > 0 )
					{
						if( advanceData.Entity.ID != Entity.ID )
						{
							return 0;
						}
					}

					return 1;
				}
			}

		}
		
		public static UIObjective OpenTradeCanoeWindow( GameEntity city )
		{
			return new UIObjective( city, UIAction.OpenWindow, (int)UIType.TradeCanoe );
		}

		public static UIObjective OpenMauiChallenge( GameEntity city )
		{
			return new UIObjective( city, UIAction.OpenWindow, (int)UIType.MauiChallenge );
		}

		public static UIObjective OpenMauiChestAltar( GameEntity city )
		{
			return new UIObjective( city, UIAction.OpenWindow, (int)UIType.MauiChestAltar );
		}

		public static UIObjective OpenAchievements( GameEntity city )
		{
			return new UIObjective( city, UIAction.OpenWindow, (int)UIType.Achievements );
		}
		
		public static UIObjective OpenBazaar( GameEntity city )
		{
			return new UIObjective( city, UIAction.OpenWindow, (int)UIType.Bazaar );
		}

		public static UIObjective OpenWorldTradeWindow( GameEntity city )
		{
			return new UIObjective( city, UIAction.OpenWindow, (int)UIType.WorldTrade);
		}	

		public static UIObjective OpenVisitTraderWindow(GameEntity trader)
		{
			return new UIObjective(trader, UIAction.OpenVisitTraderWindow, 1);
		}

		public static UIObjective OpenTraderBoardWindow(GameEntity trader)
		{
			return new UIObjective(trader, UIAction.OpenTraderBoardWindow, 1);
		}

        public static UIObjective ClickOnBuilding(GameEntity building)
        {
            return new UIObjective(building, UIAction.ClickOnBuilding, 1);
        }

		public static UIObjective OpenCharTradeWindow(GameEntity item)
		{
			return new UIObjective(item, UIAction.OpenCharTradeWindow, 1);
		}
	}
}
