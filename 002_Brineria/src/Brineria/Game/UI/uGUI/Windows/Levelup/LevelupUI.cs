/*
 * Mediates the level-up window between its view and a LevelupViewModel. Each repaint rebuilds the
 * model from the active player and pushes level, unlocked items and rewards into the view, adding
 * a tutorial hint during the primary tutorial. The window closes from the view's continue signal,
 * a back touch or automation. Closing runs onSuccess once and shows the HUD elements again, which
 * were hidden while the window was open.
 */
namespace Brineria.Game.UI.uGUI.Windows.Levelup
{
	using Brineria.Game.UI.uGUI.Controllers;
	using Brineria.Automation;
	using Brineria.Game.Controllers;
	using BRARIMEX.Collections;
	using Brineria.Game.Jobs;
	using Brineria.Game.BehaveAutomation;
	using Brineria.UI;

	public class LevelupUI : UIMediator<LevelupUIView>, IBackTouchReceiver
	{
		/// <summary>
		/// Callback run when the window closes; it starts as a no-op so OnClosed can call it
		/// without a null check.
		/// </summary>
		public System.Action onSuccess = () => { };
		public LevelupViewModel model = new LevelupViewModel();

		protected override void OnInitialize()
		{
			base.OnInitialize();
			view.onComplete.Add(CompleteLevelupHandler);
		}

		void CompleteLevelupHandler()
		{
			this.Close(true);
		}

		protected override void OnRepaint()
		{
			model.Initialize();
			view.SetupLevelData(
				model.level,
				model.newItems,
				model.rewards);
			if (GameService.IsPrimaryTutorial())
				view.SetTutorialAssist();
		}

		protected override void OnClickOut(Brineria.UI.uGUI.uGUIEventListener source)
		{
			// A click outside the window does not close it during the primary tutorial.
			if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial()) return;
			base.OnClickOut(source);
		}

		protected override void OnOpened()
		{
			base.OnOpened();
			WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.None);
		}

		protected override void OnClosed()
		{
			base.OnClosed();
			onSuccess();
			// Resetting to a no-op makes each assigned callback run at most once, so a caller must
			// assign it again before each opening.
			onSuccess = () => { };
			WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);
		}

		protected override int AutomationPriority => -1001;

		public override bool IsAutomationAvailable()
		{
			// Automation can act on this window only while it is visible.
			return Visible;
		}

		/// <summary>
		/// Automation closes the window the same way the continue button does, then notifies
		/// SimpleBehaveAutomation.
		/// </summary>
		protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
		{
			CompleteLevelupHandler();
			SimpleBehaveAutomation.OnAfterLevelup();
			return UnitAction.Success;
		}

		public void OnBackTouched()
		{
			CompleteLevelupHandler();
		}
	}
}
