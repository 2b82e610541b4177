/*
 * Three event commands, each registering a creation delegate with BRARIMEX.Factory in its static
 * constructor. StartBuildingCommand previews the chosen building. When the spot is valid, it loads
 * rotate, reject and confirm commands into the move context window. Execute stores the event, its
 * data and the building in fields that these later callbacks read. Confirm runs an Exchange whose
 * success handler places the preview and then cancels, previews the same building again, returns
 * to the store or hands off to build assist. SwitchLanguageCommand changes the locale and
 * invalidates news, and SwitchTimeOfDayCommand charges a price before switching time.
 */
using System;

using UnityEngine;

using Brineria;
using Brineria.Game.Commands;
using Brineria.Game.Components;
using Brineria.Game.Config;
using Brineria.Game.Data;
using Brineria.Game.UI;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Store;
using Brineria.IO;
using Brineria.MVCS;
using Brineria.UI;

using Promises;

using CityBuilder;
using CityBuilder.Buildings.Data;
using CityBuilder.Building.Editing;
using CityBuilder.Managers;

using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;

using Percentage = System.UInt32;

using Project.Game.Commands;

namespace Brineria.Game.Commands
{
	//	All request to place or edit building ends up here
	//	Building it self is done as a scene object
	//	Launching Building Editor done in BuildingEditor
	public class StartBuildingCommand : EventCommand<ConstructionSelectedEvent>
	{
		/// <summary>
		/// Filled by Execute and read later by the context window callbacks; ResourceChceckSuccess
		/// passes cmdEvent and evtData back into Execute to start another preview.
		/// </summary>
		protected BuildingEntity		building;
		protected ConstructionSelectedEvent	evtData;
		protected IEvent					cmdEvent;

		/// <summary>
		/// One-shot flag: checked only after BuildPreview succeeds, then reset to false, and
		/// editing is cancelled instead of continuing.
		/// </summary>
		public static bool RejectNextBuilding;

		static StartBuildingCommand()
		{
			BRARIMEX.Factory.Initialize(
				type: typeof(StartBuildingCommand),
				req: delegate
				{
					return new StartBuildingCommand();
				});
		}

		public override void Execute(IEvent evt, ConstructionSelectedEvent data)
		{
			cmdEvent = evt;
			evtData = data;

			building = data.item;

			WindowService.StoreUI.Data.DragOut = data.isDraggedOut;

			var contextMove = WindowService.MoveContextWindow;

			// A non-negative result shows the preview and wires the commands, -1 asks for
			// territory expansion, and any other negative value leaves everything unchanged.
			var validLocation = Tools.PreviewConstruction(data.item);

			if (validLocation >= 0)
			{
				// The lambda adapts Reject, whose optional parameter keeps it from matching a
				// parameterless delegate the way Rotate and Confirm do.
				var rejectComand = Command.Create(() => Reject(), CanReject);
				var rotateCommand = Command.Create(Rotate, CanRotate);
				var confirmCommand = Command.Create(Confirm, CanConfirm);

				GameStateService.Mono.Union.SetValue(GameStateProperties.BUILDING_PREVIEW, true);

				var contextData = contextMove.Data;
				contextData.Construction = BuildService.Active.PlayerBuilding;
				contextData.ConstructionObject = BuildService.Active.Construction;
				// Commands from an earlier preview are cleared first, so each key holds only the
				// delegates bound to this command instance.
				contextData.ClearCommands();

				contextData.SubmitCommand(uGUIMoveContextWindow.ROTATE_COMMAND, rotateCommand);
				contextData.SubmitCommand(uGUIMoveContextWindow.REJECT_COMMAND, rejectComand);
				contextData.SubmitCommand(uGUIMoveContextWindow.CONFIRM_COMMAND, confirmCommand);

				contextMove.FocusObject.Attach(FocusService.ContextWindowKey);
			}
			else if (validLocation == -1)
			{
				Context.Game.Emit(new ShowTerritoryExpansionEvent{ building = building });
			}
		}

		public ConstructionsWindowTools Tools { get { return WindowTools.constructions; } }

		/// <summary>
		/// True once the HUD is no longer in tutorial mode; it gates rejecting and picks the branch
		/// taken after a successful placement.
		/// </summary>
		bool HasCompleteTutorial()
		{
			return !Brineria.Game.UI.uGUI.Windows.HUDWindow.Mono.IsTutorial;
		}

		/// <summary>
		/// Rotation needs the preview tool to allow it, an active construction whose interactions
		/// are not blocked, and no movement promise still pending.
		/// </summary>
		private bool CanRotate()
		{
			// Check preview state
			if(!WindowTools.constructions.CanRotate())
				return false;

			IPlacingBuilding placingBuilding = BuildService.Active.Construction;
			if(placingBuilding == null)
				return false;

			if(placingBuilding.InteractionsBlocked)
				return false;

			if(placingBuilding.PlacingWrapper != null && PromiseInProgress(placingBuilding.PlacingWrapper.movementTicket))
				return false;

			return true;
		}

		private void Rotate()
		{
			WindowTools.constructions.RotatePreview ();
		}

		bool CanReject() { return HasCompleteTutorial(); }

		/// <summary>
		/// Cancels editing, then gives focus back to the store; refocusOnLastBuilding false is used
		/// after a finished placement so the store does not jump to this building.
		/// </summary>
		void Reject(bool refocusOnLastBuilding = true)
		{
			CancelEditing();

			FocusService.Mono.UI.Blur();

			WindowService.StoreUI.Focus(); 
			if (refocusOnLastBuilding)
				WindowService.StoreUI.FocusConstruction(building.ID);
		}

		/// <summary>
		/// Static so flows outside this command can abort a preview too. It clears the build
		/// intent, cancels the scene editor if one is registered, removes the preview, restores the
		/// Main HUD layout and releases the construction focus. blurIt false keeps the current UI
		/// focus.
		/// </summary>
		public static void CancelEditing(bool blurIt = true)
		{
			if (IntentService.BuildConstruction != null)
				IntentService.BuildConstruction.Clear();

			var sceneEditor = Services.Get<ISceneEditorSfAdaptor>();
			if (sceneEditor != null)
				sceneEditor.CancelEditing();

			WindowTools.constructions.ClearPreview();
			WindowService.HUDWindow.Layout = HUDWindow.Layout.Main;

			FocusService.Mono.UI.Detach(FocusService.ConstructionKey);

			if (blurIt)
				FocusService.Mono.UI.Blur();
		}

		/// <summary>
		/// Confirming needs a grid without errors, a scene editor that can accept, an unblocked
		/// active construction, and neither a movement nor a rotation promise still running.
		/// </summary>
		bool CanConfirm()
		{
			var gridManager = Services.Get<GridManager> ();
			if (gridManager.ErrorsInGrid)
				return false;

			INewSceneBuildingEditor sceneEditor = Services.Get<INewSceneBuildingEditor>();
			if (!sceneEditor.CanAccept)
				return false;

			// Check placing buildings state
			IPlacingBuilding placingBuilding = BuildService.Active.Construction;
			if(placingBuilding == null)
				return false;

			if(placingBuilding.InteractionsBlocked)
				return false;

			if(placingBuilding.PlacingWrapper != null) {
				if(PromiseInProgress(placingBuilding.PlacingWrapper.movementTicket))
					return false;
				if(PromiseInProgress(placingBuilding.PlacingWrapper.rotationTicket))
					return false;
			}

			return true;
		}

		/// <summary>
		/// A null or cancelled promise counts as finished; otherwise the result depends on
		/// Promise.IsPending.
		/// </summary>
		bool PromiseInProgress(ICancelablePromise promise)
		{
			return 	promise != null
						&& !promise.IsCanceled
						&& Promise.IsPending(promise);
		}

		void Confirm()
		{
			// Builds an Exchange with the building as the deal context, registers
			// ResourceChceckSuccess as the success handler and Reject as the cancel handler, then
			// resolves it.
			new Exchange<BuildingEntity> ()
					.ContextAsDeal (building)
					.Success(ResourceChceckSuccess)
					.Cancel((ctx) => { Reject(); })
					.ResolveNew ();
		}

		void ResourceChceckSuccess(BuildingEntity relatedBulding)
		{
			// Any coin price above zero selects Coins as the payment type, otherwise Money.
			bool coinsBuilding = BuildingCalc.GetPrice(relatedBulding, GameService.ActivePlayer, CurrencyType.Coins) > 0;
			var paynemtType = coinsBuilding ? CurrencyType.Coins : CurrencyType.Money;

			// Reserve resources
			var placeResult = Tools.BuildPreview(paynemtType);
			// On a negative result the error code is logged and the method returns without
			// cancelling editing.
			if (placeResult < 0)
			{
				Debug.LogError("Can't build construction here! err: " + placeResult);
				return;
			}

			// Some commands can drag out building, but decide to cancel it after that.
			if (RejectNextBuilding)
			{
				RejectNextBuilding = false;
				CancelEditing ();
				return;
			}

			var placedCategory = Tools.GetCategory(relatedBulding);
			var isBusiness = placedCategory == ConstructionsWindowTools.Category.Business;

			var userLevel = GameService.ActivePlayer.Level;
			var autoplaceLevel = GameData.DynamicConfig.locks.buildingsAutoplaceLevel;
			// Automatic re-placement unlocks by level: with buildingsAutoplaceLevel 7, a level 6
			// player gets false and a level 7 player gets true.
			var isAvaliebleAutoplace = userLevel >= autoplaceLevel;

			var canPlaceMore = isAvaliebleAutoplace && GameService.ActivePlayer.City.CanPlaceMore(relatedBulding, 1);

			//needed for incrementetly build task
			var activePlayerQuestLog = GameService.ActivePlayer.Quests;
			// Looks for the quest task whose entity is the one the store is currently assisting;
			// the store window is cast to the concrete StoreUI to read assistedTask.
			var assistedTask = activePlayerQuestLog.FindTaskData(it => it.TaskEntity == (WindowService.StoreUI as Brineria.Game.UI.uGUI.Windows.Store.StoreUI).assistedTask);

			// True only during the tutorial when there is no assisted task or it is already
			// complete.
			var isLastTask = (assistedTask == null || assistedTask.IsComplete) && !HasCompleteTutorial();

			// Branch order matters: a finished tutorial task ends editing; a Business building
			// with autoplace and room for one more starts a new preview of the same building
			// through Execute; after the tutorial the player returns to the store; otherwise
			// editing ends and build assist is allowed to run.
			if (isLastTask)
			{
				CancelEditing();
			}
			else if(isBusiness && canPlaceMore)
			{
				// The repeated preview is marked as not dragged out, and Execute copies that value
				// to the store's DragOut.
				evtData.isDraggedOut = false;
				Execute(cmdEvent, evtData);
			}
			else if (HasCompleteTutorial())
			{
				Reject(false);
			}
			else
			{
				CancelEditing ();
				WindowService.HUDWindow.CanRunBuildAssist = true;
			}
		}
	}
}

namespace Brineria.Game.Commands
{
	using Project.Game.Services;

	public class SwitchLanguageCommand : EventCommand<SwitchLanguageEvent>
	{
		static SwitchLanguageCommand()
		{
			Factory.Initialize(
				type: typeof(SwitchLanguageCommand),
				req: delegate { return new SwitchLanguageCommand(); });
		}

		public override void Execute(IEvent evt, SwitchLanguageEvent data)
		{
			var svc = Context.Game.Get<LanguageService>();

			// FullyRenderElements is tapped onto the locale switch promise, while the news
			// invalidation below runs at once without waiting for it.
			Promise.Tap(svc.SwitchLocale(data.languageId), uGUIRegistry.Mono.FullyRenderElements);
			try
			{
				Context.Game.Get<NewsHubService>().Invalidate();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}
	}

	public class SwitchTimeOfDayCommand : EventCommand<TimeOfDayEvent>
	{
		static SwitchTimeOfDayCommand()
		{
			BRARIMEX.Factory.Initialize(
				type: typeof(SwitchTimeOfDayCommand),
				req: delegate
				{
					return new SwitchTimeOfDayCommand();
				});
		}

		public override void Execute(IEvent evt, TimeOfDayEvent data)
		{
			// The player's current switch cost becomes a price-only deal; MakeSwitch is registered
			// as the success handler of the exchange.
			GameEntityCount price = GameService.ActivePlayerService.GetSwitchTimeCost();
			Deal deal = Deal.PriceOnly(price);

			new Exchange<TimeOfDayEvent>()
					.Context(data)
					.Deal(deal)
					.Success(MakeSwitch)
					.ResolveNew();
		}

		void MakeSwitch(TimeOfDayEvent data)
		{
			var result = GameService.ActivePlayerService.SwitchTime(data.timeOfDay, data.force);
			// A negative result from SwitchTime is treated as an error code and only logged.
			if (result < 0)
			{
				Debug.LogError("Can't switch time, error: "+result);
				return;
			}
		}
	}
}
