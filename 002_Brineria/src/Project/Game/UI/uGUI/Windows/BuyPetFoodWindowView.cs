/*
 * View for the pet-food window. Links finds its title, close button, offer data group and food
 * widget by name. Initialize sets cross-number formatting and routes the close click to
 * NotifyClose. For each item view the data group registers, it forwards the item's
 * BankItemSelectedEvent to this view's dispatcher, where BuyPetFoodWindow listens, and turns off
 * count cropping. ReleaseResources also releases the data group.
 */
using Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements;
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Project.Game.UI.uGUI.Elements;
using Project.Game.UI.uGUI.Windows.BankWindow;
using Project.Game.UI.uGUI.Windows.PetJournal;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI;

namespace Project.Game.UI.uGUI.Windows
{
	public class BuyPetFoodWindowView : View<BuyPetFoodWindowView.Links>, IStaticRenderer
	{
		public class Links : UILinksStore
		{
			public IUIText TitileText
			{
				get
				{
					return RequireCacheByObject("titile-text", UIFactory.GetTextFunc);
				}
			}

			public AnimatedButton CloseButton
			{
				get
				{
					return RequireLinks<AnimatedButton>("close-button", null);
				}
			}

			public BankWindowBountiesDataGroup ItemsDataGroup
			{
				get
				{
					return RequireView<BankWindowBountiesDataGroup>("items-data-group", null);
				}
			}

			public FoodWidgetLinks FoodWidget
			{
				get
				{
					return RequireView<FoodWidgetLinks>("food-widget", null);
				}
			}
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			@_.FoodWidget.valueFormat = ValueFormat.CrossNumber;
			@_.CloseButton.SubscribeClick(new System.Action(NotifyClose));
			// Runs for each item view the data group registers, so every list entry gets the same
			// forwarding and formatting.
			@_.ItemsDataGroup.RegisterItemViewHandler += delegate(BankWindowBountyItemView item)
			{
				// Without this forwarding, item clicks would not reach the mediator's
				// ItemClickHandler.
				item.Dispatcher.Subscribe<BankItemSelectedEvent>().To(Dispatcher);
				item.valueFormat = ValueFormat.CrossNumber;
				item.cropCount = false;
			};
		}

		public void UpdatePetFeeding(GameEntityCount entityCount)
		{
			@_.FoodWidget.SetData(entityCount);
		}

		public void RenderStatic()
		{
			@_.TitileText.SetText(GameLang.PET_FOOD_WINDOW_TITLE);
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();
			@_.ItemsDataGroup.ReleaseResources();
		}
	}
}
