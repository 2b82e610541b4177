/*
 * Shows the About window with its text set on static repaint. Its autoscroll is set to run
 * vertically and stay at the end when it finishes, and it is reset on each open.
 */
namespace Project.Game.UI.uGUI.Windows
{
	using Brineria.UI;
	using Brineria.UI.uGUI;
	using Brineria.Game.Data;
	using Brineria.Game.UI.Symbols;
	using Assets.Project.Game.UI.uGUI.Elements;

	public class AboutUI : uGUIWindow
	{
		public class Links : Brineria.UI.UILinksStore
		{
			public AnimatedButton XButton => RequireLinks<AnimatedButton>("x-button");

			public Brineria.UI.IUIText AboutText => RequireCacheByObject<Brineria.UI.IUIText>("about-text", Brineria.UI.UIFactory.GetTextFunc);

			public AutoscrollElement AutoscrollElement => RequireView<AutoscrollElement>("items-scroll");
		}

		protected Links _ = new Links();
		protected bool animationEnabled = true;
		
		protected override void OnInitialize()
		{
			base.OnInitialize();
			_.InitLinks(gameObject);
			// The button handler closes the window and clears animationEnabled; the EVENT_CLOSE
			// handler below only clears the flag.
			_.XButton.SubscribeClick(CloseHandler);

			Events.AddEvent(uGUIObject.EVENT_OPEN, OpenHandler);
			Events.AddEvent(uGUIObject.EVENT_CLOSE, CloseHandler);

			_.AutoscrollElement.orientation = Assets.Project.Game.UI.uGUI.Elements.AutoscrollElement.Orientation.Vertical;
			_.AutoscrollElement.completeStrategy = Assets.Project.Game.UI.uGUI.Elements.AutoscrollElement.CompleteStrategy.StayOnEnd;
		}

		protected override void OnRepaintStatic()
		{
			base.OnRepaintStatic();

			_.AboutText.SetText(Brineria.Game.TextService.AboutUI.ContentText);
		}

		void CloseHandler()
		{
			this.Close();
			animationEnabled = false;
		}

		void OpenHandler(Brineria.UI.uGUI.uGUIObject obj)
		{
			// Runs on every EVENT_OPEN, so each opening resets the scroll.
			_.AutoscrollElement.Reset();	
		}

		void CloseHandler(Brineria.UI.uGUI.uGUIObject obj)
		{
			animationEnabled = false;
		}
	}
}
