/*
 * Runs a context window for a construction that has a pet. On open it reads the construction from
 * view data and resolves the player's pet. It shows the feeding inventory when no contract is
 * running, or the process view when one is. Dropping a dragged job on the drop zone creates and
 * launches a contract. A watcher collects money once the contract is ready. FitToScreenController
 * places the window using the combined rect of the active child views.
 */
using System;
using Brineria;
using Brineria.Game;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Jobs;
using Brineria.Game.UI;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Project.Game.UI.uGUI.Windows.PetInfo;
using Project.Game.UI.uGUI.Windows.PetJournal;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Reactive;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Project.Game.UI.uGUI.Windows.PetContext
{
	public class PetContextWindow : uGUIWindow, IFitToScreenDataProvider, IConstructionContextDataProvider
	{
		public Links @_ = new Links();
		protected PlayerPet playerPet;
		protected PlayerBuilding construction;
		/// <summary>
		/// At most one watcher exists; it is created in UpdateState and disposed when the contract
		/// is ready or the window closes.
		/// </summary>
		protected PropertyWatch contractReadyWatch;

		/// <summary>
		/// Set by the inventory's ENABLE_DRAG event, read by OnDrop, and cleared by UpdateState and
		/// OnClosed.
		/// </summary>
		protected JobEntity draggedItem;
		protected DynamicArray<View> childs;
		protected FitToScreenController fitToScreen;
		protected DynamicArray<GameObject> dropZones;

		public ConstructionContextData Data
		{
			get { return GetLazyViewDataAs<ConstructionContextData>(); }
		}

		private void InitZones()
		{
			uGUIEventListener.Get(@_.DropZone).TrySubscribe(EventTriggerType.Drop, OnDrop);
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// Links have to be bound before InitZones and anything else reads @_.
			@_.InitLinks(gameObject);
			InitZones();

			InitFitToContent();
			// Evaluated on each read, so the drop target follows the view zone as it moves.
			var dropPosition = new FunctionValue<Vector2>(() => 
				(Vector2)@_.ViewZone.TryRectTransform().GetScreenPosition(true));
			@_.Inventory.SetDropTarget(dropPosition);
			@_.Clickout.EventListener.TrySubscribe(ClickOutHandler);

			Events.AddEvent(EVENT_OPEN,(uGUIObject evt) => { OnOpened(); });
			Events.AddEvent(EVENT_CLOSE, (uGUIObject evt) => { OnClosed(); });

			@_.Inventory.Dispatcher.Tie<AvailablePet>(PetCardsEvents.PET_INFO, ShowPetInfoHandler);
			@_.Process.onSpeedup.AddListener(ProcessSpeedupHandler);

			@_.Inventory.Dispatcher.Tie<bool>(PetContextViewEvents.ACTIVATE_VIEW_ZONES, ActivateZonesHandler);
			@_.Inventory.Dispatcher.Tie<JobEntity, bool>(PetContextViewEvents.ENABLE_DRAG, EnableDragHandler);
		}

		private void EnableDragHandler(JobEntity job, bool isEnabled)
		{
			draggedItem = job;
			// The inventory assist is removed while dragging and restored when the drag ends.
			if (isEnabled) @_.Inventory.CleanAssist();
			else @_.Inventory.TryMakeAssist();
		}

		private void ActivateZonesHandler(bool isEnabled)
		{
			@_.DropZone.TrySetActive(isEnabled);
		}

		private void ContractReadyHandler()
		{
			// Disposing first stops the watcher from firing again; SetDirty then leads to a
			// repaint that calls UpdateState.
			DestroyWatcher();
			UIBuildingControl.ByEntity(construction).CollectMoney(false);
			SetDirty();
		}

		private void DestroyWatcher()
		{
			if (contractReadyWatch != null)
			{
				contractReadyWatch.Dispose();
				contractReadyWatch = null;
			}
		}

		private void ProcessSpeedupHandler()
		{
			var contract = construction.Contract;
			if (contract == null) return;
			// Boosting is skipped for contracts with a forced expiration and for ones already
			// complete.
			if (contract.view.Data.HasForceExpiration) return;
			if (contract.IsComplete()) return;
			ContractService.BoostContract(contract);
		}

		protected void OnOpened()
		{
			fitToScreen.UpdateConstructionRect();
			fitToScreen.UpdateViewZone();
			construction = Data.Construction;
			var building = construction.Building;
			var indirectPet = building.GetPet();
			var boundPet = construction.GetBoundPet();
			// The bound pet's model comes first; otherwise the building's pet is looked up in the
			// player's staff; otherwise null.
			playerPet = boundPet != null ? boundPet.model : indirectPet != null
				? GameService.ActivePlayer.Staff.GetPet(indirectPet) : null;

			UpdateState();
		}

		private void UpdateState()
		{
			draggedItem = null;
			if (construction == null) return;
			// A completed contract counts as no contract here, so the inventory shows, but the
			// watcher below is still created for it.
			bool hasContract = construction.HasContract() && !construction.Contract.IsComplete();
			
			UpdateElement(!hasContract, @_.Inventory);
			UpdateElement(hasContract, @_.Process);
			
			if (contractReadyWatch == null && construction.HasContract())
			{
				contractReadyWatch = construction.Contract.view.IsReady((a, b) => ContractReadyHandler());
			}
		}

		private void UpdateElement(bool isVisible, IPetFeedingElement element)
		{
			var visual = element as IVisibilitySwitch;
			if (visual != null) visual.SetVisible(isVisible);
			// Only the visible element gets fresh data.
			if (isVisible) element.SetData(construction, playerPet);
		}

		public void OnDrop(uGUIEventListener obj)
		{
			var job = draggedItem;
			if (job == null) return;
			// The contract uses the construction's maximum level. A negative launch result is only
			// logged, and state is still refreshed.
			PlayerContract contract = ContextWindow.Mono.CreateContract(construction, construction.ContractMaxLevel, job);
			int result = ContextWindow.Mono.LaunchContract(construction, contract);
			if (result < 0) Debug.Log("Launch contract error: " + result);
			@_.Inventory.ReleaseResources();
			UpdateState();

			SetDirty();
		}

		private void ShowPetInfoHandler(AvailablePet pet)
		{
			FocusService.Mono.UI.Blur(true);
			WindowService.PetInfoWindow
				.SetPet(pet,playerPet)
				.SetMode(PetInfoMode.Single)
				.ToFront()
				.Open();
		}

		private void ClickOutHandler(uGUIEventListener source)
		{
			var type = source.EventType;
			switch (type)
			{
				case EventTriggerType.PointerClick:
					// Outside the primary tutorial a click removes the blur. In the tutorial the
					// blocker is briefly turned off so the click reaches whatever is beneath it.
					if (!Data.GetPlayerOrMock().Tutorial.IsPrimaryTutorial())
						FocusService.Mono.UI.Blur(false);
					else
					{
						@_.Clickout.gameObject.SetActive(false);
						EventSystem.current.ExecuteEvent(source.PointerData, source.EventType);
						@_.Clickout.gameObject.SetActive(true);
					}
					break;
				default:
					UIGenericEvents.Process(source);
					break;
			}
		}

		private void OnClosed()
		{
			DestroyWatcher();
			draggedItem = null;
			@_.Inventory.ReleaseResources();
		}

		#region IFitToScreenDataProvider
		public Canvas CacheCanvas
		{
			get { return cacheCanvas; }
		}

		public RectTransform ViewZone
		{
			get { return @_.ViewZone; }
		}

		private void InitFitToContent()
		{
			childs = new DynamicArray<View>{ @_.Process, @_.Inventory};
			fitToScreen = gameObject.RequireComponent<FitToScreenController>();
			fitToScreen.provider = this;
		}

		public void ActivateZones(bool activate)
		{
			@_.DropZone.Activate(activate);
		}

		public Rect GetRectOfActiveView()
		{
			// Borrows a pooled list and returns it before leaving.
			var rectList = DynamicArray<RectTransform>.Lazy.Get();

			foreach (View child in childs)
			{
				GameObject childObject = child.GetGameObject();
				// Inactive children are skipped, so the rect covers only the element on show.
				if (!childObject.GetActive()) continue;
				rectList.Add(child.RectTransform);
			}

			rectList.RemoveNulls();
			Rect totalScreenRect = rectList.GetTotalScreenRect();
			DynamicArray<RectTransform>.Lazy.Return(ref rectList);
			return totalScreenRect;
		}

		protected override void OnRepaint()
		{
			base.OnRepaint();

			fitToScreen.UpdateConstructionRect();
			fitToScreen.UpdateViewZone();
			fitToScreen.FitToScreen();
			UpdateState();
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			bool dirty = Dirty;
			fitToScreen.UpdateViewZone();
			// Refits only when Dirty was true before UpdateViewZone and false after it.
			if (dirty && !Dirty)
				fitToScreen.FitToScreen();
		}

		/// <summary>
		/// The explicit interface member returns Canvas, while the public CacheCanvas returns
		/// cacheCanvas.
		/// </summary>
		Canvas IFitToScreenDataProvider.Canvas
		{
			get { return Canvas; }
		}
		#endregion

		public class Links : UILinksStore
		{
			public PetFeedingInventory Inventory
			{
				get { return RequireView<PetFeedingInventory>("inventory"); }
			}

			public PetFeedingProcess Process
			{
				get { return RequireView<PetFeedingProcess>("process"); }
			}

			public RectTransform ViewZone
			{
				get { return this["view-zone"].TryRectTransform(); }
			}

			public View Clickout
			{
				get { return RequireView<View>("clickout"); }
			}

			public GameObject DropZone
			{
				get { return this["view-drop-zone"]; }
			}

		}
	}
}
