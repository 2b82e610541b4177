/*
 * A two-state toggle row. Only one of its two animated buttons, off or on, is shown at a time. A
 * click on either button runs onClick; the owner changes the setting and then calls SetState to
 * show the result. RenderStatic writes the localized Off and On texts.
 */
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.UI.uGUI.Elements;

namespace Brineria.UI.uGUI.Elements
{
	public class SettingsSwitcher : View, IStaticRenderer
	{
		public readonly Links _ = new Links();

		/// <summary>
		/// Starts as an empty delegate, so a click before the owner adds a handler does nothing
		/// instead of failing.
		/// </summary>
		public System.Action onClick = () => { };

		protected override void OnInitialize()
		{
			base.OnInitialize();
			UILinks.InitLinks(_, gameObject);

			_.OffState.SubscribeClick(() => {
				onClick();
			});
			_.OnState.SubscribeClick(() => {
				onClick();
			});

		}

		public void SetState(bool isEnabled)
		{
			// Only one of the two buttons is active, so each click lands on the button that
			// matches the current state.
			_.OffState.GameObject.SetActive(!isEnabled);
			_.OnState.GameObject.SetActive(isEnabled);
		}

		public void RenderStatic()
		{
			_.OffState.Value.SetText(TextService.SettingsWindow.Off);
			_.OnState.Value.SetText(TextService.SettingsWindow.On);
		}

		public class Links : UILinksStore
		{
			public IUIText Label { get { return this.RequireCacheByObject<IUIText>("label", UIFactory.GetTextFunc); } }
			public Brineria.Game.UI.Symbols.AnimatedButton OffState { get { return this.RequireLinks<Brineria.Game.UI.Symbols.AnimatedButton>("off-state"); } }
			public Brineria.Game.UI.Symbols.AnimatedButton OnState { get { return this.RequireLinks<Brineria.Game.UI.Symbols.AnimatedButton>("on-state"); } }
		}
	}
}
