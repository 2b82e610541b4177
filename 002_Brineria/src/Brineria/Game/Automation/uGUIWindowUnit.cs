/*
 * Drives one uGUI window during automation. Each Resolve first presses the window's next
 * automation button. If there is none, it tries a goofy click inside the window while no
 * visibility transition runs. Otherwise it waits for the transition to end, and as a last resort
 * it clicks at screen origin. The click actions are created once and retargeted on each call.
 */
using Brineria.Automation;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.Game.Automation
{
	public class uGUIWindowUnit : AutomationUnit
	{
		protected IUnitAction waitVisibilityTransition;

		public readonly GoofyClick goofy;
		public readonly ConcreteButtonClick concreteButtonClick;
		public readonly AnyAvailableButtonClick availableButtonClick;
		public readonly uGUIWindow window;
		public readonly LiveValueProxy<bool> canUseGoofyClicks;
		//-------------------------------------------

		protected uGUIWindowUnit() : base() // ctor
		{
			canUseGoofyClicks = new LiveValueProxy<bool>();
			// The function is evaluated on each read, so goofy clicks are allowed only while the
			// window is not changing visibility.
			canUseGoofyClicks.UseFunction( () => !window.IsVisibilityTransition, false );

			goofy = new GoofyClick();
			concreteButtonClick = new ConcreteButtonClick();
			availableButtonClick = new AnyAvailableButtonClick();
		} // ctor

		public uGUIWindowUnit( uGUIWindow window )
			: this()
		{
			this.window = window;
		} // ctor

		public IUnitAction WaitVisibilityTransition
		{
			get
			{
				// Created on first use and then cached; it reports Running during the transition
				// and Success once the transition ends.
				if( waitVisibilityTransition != null )
					return waitVisibilityTransition;

				var action = new UnitAction.Live();
				action.UseFunction( GetVisibilityTransitionState, false );
				return waitVisibilityTransition = action;
			} // get
		} // WaitVisibilityTransition

		public IUnitAction Click( Vector2 position, PointerEventData.InputButton button = PointerEventData.InputButton.Left )
		{
			return new PromiseUnitAction( MouseAutomation.ClickAsync( button, position ) );
		} // Click

		public override IUnitAction Resolve( IAutomationActor actor )
		{
			var button = availableButtonClick.UseButtons( window.GetAutomationButtons( actor ) ).GetNextButton();
			if( button )
				return concreteButtonClick.UseButton( button );

			if( canUseGoofyClicks )
			{
				goofy.UseRoot( window.TryGameObject() );
				if( goofy.CanExecute( actor ) )
				{
					return goofy;
				}
			}

			if( window.IsVisibilityTransition )
				return WaitVisibilityTransition;

			// Fallback for when no button or goofy click applies and the window is not in a
			// transition.
			return Click( Vector2.zero );
		} // Resolve

		//-------------------------------------------
		private UnitActionState GetVisibilityTransitionState()
		{
			return window.IsVisibilityTransition ? UnitActionState.Running : UnitActionState.Success;
		} // GetVisibilityTransitionState
	} // class uGUIWindowUnit
} // namespace Brineria.Game.Automation
