using System.Collections.Generic;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.MVCS;
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows.ResourcesWindow
{
	/// <summary>
	/// View of the windows that ask for resources: a title, the items wanted under a subtitle, and
	/// a confirm button priced in one currency. Confirm and close go out on its dispatcher.
	/// </summary>
	public class uGUIRequireResourcesWindowView : View<uGUIRequireResourcesWindowView.Links>
	{
		public enum State
		{
			Resources
		}

		public static readonly EventID CONFIRM = (EventID)"CONFIRM";

		public class Links : UILinksStore
		{
			public IUIText Title { get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); } }
			public IUIText SubTitle { get { return RequireCacheByObject<IUIText>("subtitle-text", UIFactory.GetTextFunc); } }
			public GameEntityCountDataGroup Items { get { return RequireView<GameEntityCountDataGroup>("items"); } }
			public AnimatedButton ConfirmButton { get { return RequireLinks<AnimatedButton>("confirm-button"); } }
			public AnimatedButton CloseButton { get { return RequireLinks<AnimatedButton>("close-button"); } }
			public UnityEngine.GameObject ResourcesState { get { return this["resources-state"]; } }
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			@_.ConfirmButton.SubscribeClick(() => Dispatcher.EmitID(CONFIRM));
			@_.CloseButton.SubscribeClick(NotifyClose);
		}

		public void SetState(State state)
		{
			var resources = @_.ResourcesState;
			if (resources != null)
			{
				resources.SetActive(state == State.Resources);
			}
		}

		public void SetupTitle(string text)
		{
			@_.Title.SetText(text);
		}

		public void SetupSubTitle(string text)
		{
			@_.SubTitle.SetText(text);
		}

		public void SetupItemsData(IList<GameEntityCount> items)
		{
			@_.Items.SetData(items);
		}

		/// <summary>
		/// The button shows the currency's icon and amount beside its label.
		/// </summary>
		public void SetupConfirmButton(GameEntityCount cost, string text)
		{
			var button = @_.ConfirmButton;
			button.Label.SetText(text);
			button.Value.SetText(TextService.Formatters.Numeric(cost.count));
			Brineria.ResourceSystem.GameResources.NextOverrideSprite(button.Icon, cost.entity.AsObject() as IHaveIcon);
		}
	}
}
