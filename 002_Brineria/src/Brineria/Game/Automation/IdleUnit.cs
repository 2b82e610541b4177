/*
 * Chooses an automation action for the current game state, or returns null. Resolve checks in
 * order whether the camera is still moving, whether the window system has queued items, and
 * whether a placed building's opening flow is waiting for user input. The first check that applies
 * decides the result, and null is returned when none gives an action. TakeNextQuest chooses
 * between pressing the HUD quests button and visiting the quest giver, depending on the actor's
 * known policy.
 */
using CityBuilder;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Brineria;
using Brineria.Automation;
using Brineria.Collections;
using Brineria.Game.AI;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.Automation
{
	public class IdleUnit : AutomationUnit
	{
		protected readonly ConcreteButtonClick buttonClick;
		protected readonly VisitQuestGiver visitQuestGiver;
		public IdleUnit()
			: base()
		{
			buttonClick = new ConcreteButtonClick();
			visitQuestGiver = new VisitQuestGiver();
		} // ctor

		public override IUnitAction Resolve( IAutomationActor actor )
		{
			// No action is returned until the camera motion completes.
			if( HasCameraMotion() )
				return null;

			// Queued windows take priority: the building flow check runs only when the queue is
			// empty.
			var queueAction = ResolveQueue( actor );
			if( queueAction != null )
				return queueAction;

			var flowAction = ResolveFlow( actor );
			if( flowAction != null )
				return flowAction;

			if( HasActiveTaskAsist() )
				return null;

			if( HasFlowBlock() )
				return null;

			if( HasFocusBlockOfUI() )
				return null;

			return null;
		} // Resolve

		protected IUnitAction ResolveQueue( IAutomationActor actor )
		{
			var queue = WindowSystem.Mono.Queue;
			if( queue.Count < 1 )
				return null;

			// Only the front of the queue is examined. A LevelUpManager context is dismissed with
			// a click at screen origin; any other queued item yields UnitAction.Success with no
			// input.
			var peek = queue.Peek();
			if( peek.Context is LevelUpManager )
			{
				return MouseAutomation.ClickAsync( Vector2.zero ).AsUnitAction();
			}

			return UnitAction.Success;
		} // ResolveQueue

		protected IUnitAction ResolveFlow( IAutomationActor actor )
		{
			//! NOTE: right now it applies only for accurate strategy because it involves a lot of UI supposed to 'open built building first'
			var knownPolicy = actor.GetKnownPolicy();
			// Only the Accurate policy drives building flows; other policies get null here.
			if( knownPolicy.type != KnownPolicy.Type.Accurate )
				return null;

			var mgrBuilding = Services.Get<IBuildingManager>();
			if( mgrBuilding == null )
				return null;

			var placedBuildings = mgrBuilding.PlacedBuildings;
			// Returns an action for the first placed building whose hiring flow is waiting for
			// input in a ribbon state; any other building is handled on a later call.
			for( int i = 0, n = placedBuildings.Count; i < n; ++i )
			{
				var building = placedBuildings[ i ];
				if( building == null )
					continue;

				var focusObject = building.FlowFocusObject;
				if( focusObject == null )
					continue;

				var hiringProfessionalFlow = focusObject as FlowHiringProfessional;
				if( hiringProfessionalFlow == null )
					continue;

				var state = hiringProfessionalFlow.FlowState;
				if( state != FlowState.WaitingForUserInput )
					continue;

				switch( hiringProfessionalFlow.flowLogicState )
				{
					case FlowHiringProfessional.FlowLogicState.SpawningRibbon:
					case FlowHiringProfessional.FlowLogicState.WaitingForGesture:
					case FlowHiringProfessional.FlowLogicState.CuttingRibbon:
						// The click lands at screen center, for example at (960, 540) on a
						// 1920x1080 screen.
						return MouseAutomation.ClickAsync( new Vector2( Screen.width * 0.5f, Screen.height * 0.5f ) ).AsUnitAction();
					default: break;
				} // switch
			} // foreach

			return null;
		} // ResolveFlow

		protected IUnitAction TakeNextQuest( IAutomationActor actor )
		{
			var knownPolicy = actor.GetKnownPolicy();
			// Non-Accurate policies always visit the quest giver; Accurate ones use the HUD quests
			// button when it can be pressed.
			if( knownPolicy.type != KnownPolicy.Type.Accurate )
				return visitQuestGiver;

			var hudWindow = WindowService.HUDWindow as uGUIHUDWindow;
			// UseButton retargets the shared buttonClick, so the same instance is reconfigured and
			// returned on every call.
			if( hudWindow != null && buttonClick.UseButton( hudWindow._.Quests.GameObject ).CanExecute( actor ) )
			{
				return buttonClick;
			}

			return visitQuestGiver;
		} // TakeNextQuest

		protected bool HasCameraMotion()
		{
			return !CameraControl.Mono.IsMotionComplete();
		} // HasCameraMotion

		protected bool HasFlowBlock()
		{
			var focusService = BuildingOpeningFlowService.Mono;
			if( focusService == null )
				return false;

			var placingBuilding = focusService.PlacingBuilding;
			if( placingBuilding == null )
				return false;

			var flowFocusObject = placingBuilding.FlowFocusObject;
			if( flowFocusObject == null )
				return false;

			// Blocks only while the placing building's flow is running and holds focus.
			switch( flowFocusObject.FlowState )
			{
				case FlowState.Running:
					return flowFocusObject.IsFocused;
				default: break;
			} // switch

			return false;
		} // HasFlowBlock

		protected bool HasActiveTaskAsist()
		{
			return PromiseHelpers.IsWorking( TaskService.AsyncTask );
		} // HasActiveTaskAsist

		/// <summary>
		/// A focused object other than this unit or the HUD blocks only when it is a window, a
		/// focus proxy or a focus receiver.
		/// </summary>
		protected bool HasFocusBlockOfUI()
		{
			var uiScope = FocusService.Mono.UI;
			var active = uiScope.GetActiveProxy();
			if( active == null ) //! NOTE: if there is no any focus blockage - it's definitely UI-scope-recourse-proxy
				return false;

			if( active == this ) //! NOTE: if unit itself tries to block focus - it's all right
				return false;

			if( active is IHUDWindow ) //! NOTE: FINALLY, hud window is active - never block
				return false;

			if( active is IUIWindow ) //! NOTE: window block is most common
				return true;

			if( active is IFocusProxy || active is IFocusReceiver ) //! NOTE: Other proxies or focus receivers
				return true;

			return false;
		} // HasFocusBlockOfUI
	} // class IdleUnit
} // namespace Brineria.Game.Automation
