/*
 * Button for a running feed contract. It shows the coin price to finish the contract and the time
 * left, and switches between a free background and a coins background when both exist.
 */
using Brineria.Game.UI.uGUI.Elements;
using Brineria.UI;

namespace Project.Game.UI.uGUI.Windows.PetInfo
{
	using Brineria;
	using Brineria.Game;
	using Brineria.Game.UI.Symbols;
	using BRARIMEX.Utility;
	using UnityEngine;
	
	public class RushButton : AnimatedButton
	{
		protected bool isSwapBacksSupported;
		
		public GameEntityCountItemView Item
		{
			get
			{
				return RequireView<GameEntityCountItemView>("item");
			}
		}
		
		public IUIText RushText
		{
			get
			{
				return RequireCacheByObject<IUIText>("rush-label");
			}
		}
		
		public GameObject FreeBack
		{
			get
			{
				return this["free-back"];
			}
		}
		
		public GameObject CoinsBack
		{
			get
			{
				return this["coins-back"];
			}
		}
		
		public override void Initialize()
		{
			base.Initialize();
			// Checked once here. UnityEngine objects convert to false when missing, so the swap is
			// skipped unless both backgrounds exist.
			isSwapBacksSupported = FreeBack && CoinsBack;
		}
		
		public void UpdateData(PlayerContract buildingContract)
		{
			var coinsPrice = buildingContract.GetCoinsPriceToForce();
			
			// Example: a price of 0 hides the item and activates the free background, while a
			// price of 15 shows 15 coins on the coins background.
			bool valueShow = coinsPrice > 0;
			
			if(valueShow)
			{
				Item.SetData(new GameEntityCount(GameEntity.Coins, coinsPrice));
			}
			
			Item.SetVisible(valueShow);
			
			Value.SetText(TextService.Formatters.GetTimeLeft(buildingContract.TimeLeft, true));
			
			if(isSwapBacksSupported)
			{
				CoinsBack.Activate(valueShow);
				FreeBack.Activate(!valueShow);
			}
		}
	}
}
