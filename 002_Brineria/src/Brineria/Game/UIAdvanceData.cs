/*
 * Carries a UI event to UIObjective: an entity, a UIAction and an integer value. For OpenWindow
 * the value holds the UIType of the window opened and the entity is a city. For the other actions
 * the value is 1 and the entity is the trader, creature or building involved.
 */
using UnityEngine;

namespace Brineria.Game
{
	public class UIAdvanceData : IAdvanceData
	{
		public int value;

		public UIAdvanceData(GameEntity city, UIAction action, int value = 1)
		{
			Entity = city;
			Action = action;
			this.value = value;
		}

		public GameEntity Entity { get; protected set;}

		public UIAction Action { get; protected set; }
		
        public static IAdvanceData OpenAchievements( GameEntity city )
		{
			return new UIAdvanceData( city, UIAction.OpenWindow, (int)UIType.Achievements );
		}

		public static IAdvanceData OpenMauiChallenge(GameEntity city)
		{
			return new UIAdvanceData(city, UIAction.OpenWindow, (int)UIType.MauiChallenge);
		}
        
        public static IAdvanceData OpenTradeCanoeWindow( GameEntity city)
        {
            return new UIAdvanceData( city, UIAction.OpenWindow, (int)UIType.TradeCanoe );
        }

        public static IAdvanceData OpenBazaar(GameEntity city)
        {
            return new UIAdvanceData(city, UIAction.OpenWindow, (int)UIType.Bazaar );
        }

		/// <summary>
		/// Uses its own action instead of OpenWindow, so the objective matches it by entity ID
		/// rather than by window type.
		/// </summary>
		public static IAdvanceData OpenCharTradeWindow(GameEntity creature)
		{
			return new UIAdvanceData(creature, UIAction.OpenCharTradeWindow, 1);
		}

		public static IAdvanceData OpenWorldTradeWindow(GameEntity city)
		{
			return new UIAdvanceData(city, UIAction.OpenWindow, (int)UIType.WorldTrade);
		}

		public static IAdvanceData OpenVisitTraderWindow(GameEntity trader)
		{
			return new UIAdvanceData(trader, UIAction.OpenVisitTraderWindow, 1);
		}

		public static IAdvanceData OpenTraderBoardWindow(GameEntity trader)
		{
			return new UIAdvanceData(trader, UIAction.OpenTraderBoardWindow, 1);
		}

        public static IAdvanceData ClickOnBuilding(GameEntity buildingEntity)
        {
            return new UIAdvanceData(buildingEntity, UIAction.ClickOnBuilding, 1);
        }
	}
}
