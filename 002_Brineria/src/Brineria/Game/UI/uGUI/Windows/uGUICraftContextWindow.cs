/*
 * Drives the craft window for a selected construction. It picks which of three child panels
 * (queue, process, inventory) to show from the building's contract state, keeps a view-zone anchor
 * over the building on screen, and moves the camera so the visible panels stay inside the
 * workspace. Opening repaints and shows inventory and queue; closing hides them, clears slot
 * capture and releases their resources. Items dropped on a drop zone launch a contract, nested
 * commands buy queue slots and boost the active contract, and automation reads the same panel
 * visibility to choose the next clickable element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;

using UnityEngine;
using UnityEngine.EventSystems;

using Brineria.Automation;
using Brineria.Game.Commands;
using Brineria.Game.Jobs;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.uGUI.Windows.Elements;
using Brineria.UI;
using Brineria.UI.uGUI;

using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using Promises;

namespace Brineria.Game.UI.uGUI.Windows
{
	public class uGUICraftContextWindow : uGUIWindow
	{
		public readonly Links @_ = new Links();
		
		public class Links : UILinksStore
		{
			public View Clickout => this.RequireView<View>("clickout");
			public RectTransform ViewZone => UnityTools.TryRectTransform(this["VIEW-ZONE"]);
			
			public uGUICraftContextQueue Queue => this.RequireComponentByObject<uGUICraftContextQueue>("CRAFT-QUEUE");
			public uGUICraftContextProcess Process => this.RequireComponentByObject<uGUICraftContextProcess>("CRAFT-PROCESS");
			public uGUICraftContextInventory Inventory => this.RequireComponentByObject<uGUICraftContextInventory>("CRAFT-INVENTORY");

			/// <summary>
			/// Adds DROP-ZONE-1, DROP-ZONE-2 and so on in order and stops at the first missing
			/// name, so with zones 1, 2 and 4 present only 1 and 2 are collected.
			/// </summary>
			public void GetDropZones(ICollection<GameObject> buffer)
			{
				for(int i = 1; true; i++)
				{
					GameObject view = this["DROP-ZONE-" + i];
					if(view) buffer.Add(view); else break;
				}
			}
		}
		
		/// <summary>
		/// When true, FitToScreen strips the vertical part of the camera movement and keeps only
		/// its horizontal forward and right parts.
		/// </summary>
		public bool saveY = true;
		public Vector2 maxZoneSize = new Vector2(0.4f, 0.4f);

		/// <summary>
		/// Holds the named scene drop zones followed by one drop zone per queue slot; filled once
		/// in InitZones.
		/// </summary>
		protected DynamicArray<GameObject> dropZones = null;
		/// <summary>
		/// Stays null until OnInitialize runs, which is why OnSetDirty checks initialized before
		/// walking it.
		/// </summary>
		protected DynamicArray<uGUIElement> childs;

		protected Rect constructionScreenRect;
		protected Bounds constructionBounds;
		protected Vector2 sizeVelocity;
		protected Vector2 positionVelocity;

		protected int prevConstructionID;

		public ILiveValue<Vector2> viewPositionRef = null;
		public ILiveValue<Vector2> DropTarget = null;

		public ConstructionContextData Data
		{
			get => GetLazyViewDataAs<ConstructionContextData>();
		}

		public void ActivateZones(bool activate)
		{
			for(int i = 0; i < dropZones.size; i++)
				dropZones.array[i].Activate(activate);
		}

		protected override void OnInitialize()
		{
			dropZones = new DynamicArray<GameObject>();

			// These FunctionValue lambdas read the links only when evaluated, so they can be built
			// before the links are bound below.
			viewPositionRef = new FunctionValue<Vector2>(() => uGUITools.GetScreenPosition(@_.ViewZone.TryRectTransform(), true));
			DropTarget = new FunctionValue<Vector2>(() =>
			{
				// Drops aim at the queue's own target while the queue is active, otherwise at the
				// screen position of the view zone.
				return @_.Queue.IsActive ? @_.Queue.DropTarget.Value : (Vector2)uGUITools.GetScreenPosition(@_.ViewZone.TryRectTransform(), true);
			});

			// Links must be bound before any @_ property is read, and the three panels need their
			// window reference before they are initialized.
			UILinks.InitLinks(@_, gameObject);
			
			base.OnInitialize();

			@_.Queue.window = this;
			@_.Process.window = this;
			@_.Inventory.window = this;
			InitZones();

			var pc = Data.GetPlayerOrMock();
			// A mock player gets a new PlayerBuilding from fixed arguments, so the layout code has
			// a construction to read.
			if(pc.IsMock())
			{
				Data.Construction = new PlayerBuilding(-1, 1044);
			}

			@_.Clickout.EventListener.TrySubscribe(ClickOutHandler);

			childs = new DynamicArray<uGUIElement> {
				@_.Queue,
				@_.Process,
				@_.Inventory,
			};

			foreach(var child in childs)
				child.Initialize();

			Events.AddEvent(uGUIObject.EVENT_OPEN, OpenHandler);
			Events.AddEvent(uGUIObject.EVENT_CLOSE, CloseHandler);
		}

		private void OpenHandler(uGUIObject obj)
		{
			OnRepaint();
			
			@_.Inventory.Show(true);
			@_.Queue.Show(true);
		}

		public bool IsTutorial
		{
			get
			{
				return GameService.ActivePlayer.Tutorial.IsPrimaryTutorial();
			}
		}

		private void CloseHandler(uGUIObject obj)
		{
			@_.Inventory.Show(false);
			@_.Queue.Show(false);
			// Releasing capture also resets the slot animator and turns inventory scrolling back
			// on, unless the primary tutorial is running.
			SlotCapture(false);
			@_.Inventory.ReleaseResources();
			@_.Queue.ReleaseResources();
		}

		public void SlotCapture(bool slotCapture)
		{
			if(@_.Queue.Visible)
			{
				// Only the first non-null slot that accepts drops is brought to front and
				// animated; the loop stops after it.
				foreach(var slotView in @_.Queue.slotViews)
				{
					if(slotView == null) continue;
					if(!slotView.isAvailableToDrop) continue;
					slotView.ToFront();
					slotView.@_.Animator.SetBool("capture", slotCapture);
					break;
				}
			}
			// Scrolling is off while a slot is capturing and for the whole primary tutorial.
			@_.Inventory.@_.Scroll.enabled = !slotCapture && !IsTutorial;
		}

		protected override void OnRepaint()
		{
			base.OnRepaint();

			// Order matters: layout decides which panels are active, the construction bounds are
			// then refreshed, and FitToScreen measures those active panels against the workspace.
			UpdateLayout();
			UpdateConstructionRect();
			FitToScreen();
		}

		protected override void OnSetDirty()
		{
			base.OnSetDirty();

			if(!initialized) return;

			foreach(var child in childs)
				child.SetDirty();
		}

		protected override void OnRepaintDone()
		{
			base.OnRepaintDone();

			foreach(var child in childs)
				child.Repaint();
		}

		private void ClickOutHandler(uGUIEventListener source)
		{
			switch(source.EventType)
			{
				case EventTriggerType.PointerClick:
				{
					var pc = this.Data.GetPlayerOrMock();
					if(!pc.Tutorial.IsPrimaryTutorial())
					{
						FocusService.Mono.UI.Blur(false);
					}
					else
					{
						// During the primary tutorial the click is not used to blur focus. The
						// blocker is switched off for a moment and the same pointer event is sent
						// again, so it reaches whatever lies beneath.
						@_.Clickout.gameObject.SetActive(false);
						EventSystem.current.ExecuteEvent(source.PointerData, source.EventType);
						@_.Clickout.gameObject.SetActive(true);
					}
				} break;

				default:
					UIGenericEvents.Process.Invoke(source);
					break;
			}
		}

		private void UpdateLayout()
		{
			var building = Data.Construction;
			if(building == null) return;

			int buildingID = building.ID;
			int queueSize = building.contractQueue.MaxCapacity;
			bool hasContract = building.HasContract();

			var infoLayout = ConstructionInfoLayout.Lazy.Get();
			infoLayout.Construction = Data.Construction;
			Data.BuildingCalculator.SetBuilding(Data.Construction);
			infoLayout.Recalculate();

			var layout = ConstructionInfoLayout.ResolveBuildingLayout(building.Building);

			// Example: capacity 3 shows queue and inventory. Capacity 1 with a ready contract
			// shows only process, inventory runs in harvest mode, and Process stays off. Capacity
			// 1 with an unfinished contract shows none of them, so defaultLayout turns the Process
			// panel on.
			var showQueue = queueSize > 1;
			var showInventory = queueSize > 1 || !hasContract;
			var showProcess = queueSize <= 1 && building.contractQueue.HasReadyContract();

			var defaultLayout = !showQueue && !showInventory && !showProcess;

			// A trade port with a contract hides all three panels and shows Process only while its
			// contract is not Ready.
			if(layout == ConstructionInfoLayout.LayoutType.TradePort && hasContract)
			{
				defaultLayout = !(building.Contract.ViewState == ContractState.Ready);

				showQueue = false;
				showInventory = false;
				showProcess = false;
			}

			// A construction-contract layout overrides all earlier choices and shows only the
			// Process panel.
			if(infoLayout.layout == ConstructionInfoLayout.LayoutType.ConstructionContract)
			{
				defaultLayout = true;
				showQueue = false;
				showInventory = false;
				showProcess = false;
			}

			@_.Queue.TrySetActive(showQueue);
			@_.Process.TrySetActive(defaultLayout);
			
			var inventory = @_.Inventory;
			if(inventory != null)
			{
				inventory.SetDirty();

				inventory.harvest = showProcess;
				var destructionJob = building.GetDestructionJob();
				inventory.destroyBuilding = destructionJob != null;
				
				// The scroll is reset only when the building ID differs from the one seen on the
				// previous layout pass, so repainting the same building keeps its scroll position.
				if(Property.Set(ref prevConstructionID, buildingID))
				{
					inventory.ResetScroll(true);
				}
				
				bool active = showInventory || showProcess;
				inventory.TrySetActive(active);
			}
		}
		
		protected override void OnEnable()
		{
			base.OnEnable();

			UpdateConstructionRect();
			UpdateViewZone(false);
		}

		protected override void LateUpdate()
		{
			// The flag is read before base.LateUpdate can clear it. When a repaint cleared it this
			// frame, FitToScreen runs again after the view zone has moved.
			var dirty = Dirty;

			base.LateUpdate();

			UpdateViewZone(false);
			if(dirty && !Dirty) FitToScreen();
		}

		/// <summary>
		/// Every zone is subscribed to Drop and starts inactive; ActivateZones turns them on and
		/// off as a group.
		/// </summary>
		private void InitZones()
		{
			@_.GetDropZones(dropZones);
			
			@_.Queue.Initialize();
			foreach(var slotView in @_.Queue.slotViews)
			{
				slotView.Initialize();
				dropZones.Add(slotView.@_.DropZone);
			}

			for(int i = 0; i < dropZones.size; i++)
			{
				var zone = dropZones.array[i];
				uGUIEventListener.Get(zone).TrySubscribe(EventTriggerType.Drop, OnDrop);
				zone.Activate(false);
			}
		}

		private void OnDrop(uGUIEventListener source)
		{
			var itemView = uGUICraftContextItemView.Touch;
			// Items flagged isTool3D are ignored when dropped here.
			if(itemView != null && !itemView.isTool3D) LaunchCraftContract();
		}

		/// <summary>
		/// Only item type 4 is handled; a job item becomes a contract at the building's
		/// ContractMaxLevel. A negative launch result is only logged, and both windows are marked
		/// dirty either way.
		/// </summary>
		public void LaunchCraftContract()
		{
			if(uGUICraftContextItemView.Touch == null) return;

			var building = Data.Construction;
			if(building == null) return;

			var item = uGUICraftContextItemView.Touch.item;

			switch(item.type)
			{
				case 4:
				{
					var job = item.AsJob();
					if(job == null)
					{
						Debug.Log("Launch contract error: can't find job entity");
						break;
					}

					var contract = ContextWindow.Mono.CreateContract(building, building.ContractMaxLevel, job);

					int result = ContextWindow.Mono.LaunchContract(building, contract);
					if(result < 0)
					{
						Debug.Log("Launch contract error: " + result);
					}
					WindowService.ContractWindow.SetDirty();
					SetDirty();
				} break;
			}
		}

		private void UpdateConstructionRect()
		{
			// Bounds are reset first, so without a construction object or icon manager they stay
			// default and UpdateViewZone then returns early.
			constructionBounds = default(Bounds);

			constructionScreenRect = new Rect(0.5f, 0.5f, 0, 0).Normalize(ScreenWatch.size);

			var constructionObject = Data.ConstructionObject;
			if(constructionObject == null) return;

			var buildingControl = constructionObject.BuildingIconManager;
			if(buildingControl == null) return;

			buildingControl.GetBoundsForCamera(out constructionBounds);
		}

		private void UpdateViewZone(bool animate)
		{
			// Duration is used only when animating: 0.4 seconds, halved to 0.2 while a camera
			// tween is active. Every call in this class passes false, so the velocity is reset and
			// the zone snaps.
			var duration = 0.4f;

			if(animate)
			{
				var cameraControl = CameraControl.Mono;
				var hasTween = cameraControl != null && cameraControl.HasAnyActiveTween();
				if(hasTween) duration *= 0.5f;
			}

			var canvas = Canvas;
			var viewZone = @_.ViewZone;

			var mainCamera = Camera.main;
			var uguiCamera = canvas.GetCamera();
			if(constructionBounds == default(Bounds) || uguiCamera == null) return;

			constructionScreenRect = new Rect(mainCamera.WorldToScreenPoint(constructionBounds.center), Vector2.zero);
			var oldPosition = (Vector2)canvas.GetScreenPosition(viewZone, true);
			
			var target = constructionScreenRect.center;
			// A hover point reported by the placing building's icon manager takes priority over
			// the bounds center; both optional layers must hold a value.
			var window = Data.Construction.GetPlacingBuilding();
			if(window != null)
			{
				var hover = window.BuildingIconManager.WindowHover;
				if(hover.HasValue)
				{
					var pos = hover.Value;
					if(pos.HasValue)
					{
						target = (Vector2)mainCamera.WorldToScreenPoint(pos.Value);
					}
				}
			}

			if(animate)
			{
				target =
					BRARIMEXMath.SmoothDamp(oldPosition, target, ref positionVelocity, duration);
			}
			else
			{
				positionVelocity = default(Vector2);
			}

			// The target is worked out in screen space and converted to canvas space before the
			// zone is moved.
			target = (Vector2)cacheCanvas.ScreenToCanvasPosition((Vector3)target);
			
			viewZone.SetPosition(target);
		}
		
		private void FitToScreen()
		{
			var workspaceRect = uGUIRectZone.GetRect(UIZoneType.Workspace);
			var currentRect = GetRectOfActiveView();
			
			// A zero-length delta means the active panels already fit, so the camera is left
			// alone.
			var enclosure = ScreenView.EncloseRectDelta(workspaceRect, currentRect);
			if(enclosure.sqrMagnitude <= 0) return;

			// Refitting against 95% of the workspace leaves a margin; setting Rect.size keeps the
			// min corner, so a 1000x600 area becomes 950x570 from the same corner.
			workspaceRect.size *= 0.95f;
			enclosure = ScreenView.EncloseRectDelta(workspaceRect, currentRect);
			enclosure.y *= -1;
			
			var cameraControl = CameraControl.Mono;
			var startCamPosition = cameraControl.GetPosition();
			var depthPoint = constructionBounds.center;
			var distance = cameraControl.GetDistance(depthPoint);
			
			var startPoint = currentRect.center;
			var startRay = cameraControl.camera.ScreenPointToRay(startPoint);
			
			// The start screen point is taken at the depth of the construction center, and the
			// camera offset is projected onto the ray through the shifted point, so the building
			// appears to slide by the enclosure delta.
			var startPointAtDepth = startRay.GetPoint(distance);
			var targetPoint = startPoint + enclosure;
			
			var targetRay = cameraControl.camera.ScreenPointToRay(targetPoint);
			var movementVector = Vector3.Project(startPointAtDepth - startCamPosition, targetRay.direction);
			var finalPoint = startCamPosition + movementVector;
			var movementDelta = startPointAtDepth - finalPoint;

			if(saveY)
			{
				var normalPlane = Vector3.Normalize(startRay.GetPoint(1) - targetRay.GetPoint(1));
				var checkForward = cameraControl.camera.transform.forward;
				checkForward.y = 0;
				var checkRight = cameraControl.camera.transform.right;
				checkRight.y = 0;

				var projForward = movementDelta;
				projForward = Vector3.Project(projForward, normalPlane);
				projForward = Vector3.Project(projForward, checkForward);
				// The forward part is doubled, while the right part is kept as it is.
				projForward *= 2;

				var projRight = movementDelta;
				projRight = Vector3.Project(projRight, normalPlane);
				projRight = Vector3.Project(projRight, checkRight);

				movementDelta = projForward + projRight;
			}
	
			cameraControl.movementDelta = movementDelta;
		}

		private Rect GetRectOfActiveView()
		{
			var queue = @_.Queue;
			var process = @_.Process;
			var inventory = @_.Inventory;

			// The array comes from a pool and is returned after measuring; rects from inactive
			// panels are never added, and null rects are removed first.
			var rects = DynamicArray<RectTransform>.Lazy.Get();

			if(inventory != null && inventory.gameObject.activeInHierarchy)
			{
				rects.Add(inventory.TryRectTransform());
			}

			if(queue != null && queue.gameObject.activeInHierarchy)
			{
				rects.Add(queue.@_.SlotsPanel.TryRectTransform());
				var slot = queue.@_.SlotView;
				if(slot && slot.@_.CompleteNow != null && slot.@_.CompleteNow.GetGameObject().GetActive())
				{
					rects.Add(slot.@_.CompleteNow.GetGameObject().TryRectTransform());
				}
			}
			if(process.GetGameObject().GetActive())
			{
				rects.Add(process.@_.Progress.TryRectTransform());
			}

			rects.RemoveNulls();

			var screen = uGUITools.GetTotalScreenRect(rects, true);
			DynamicArray<RectTransform>.Lazy.Return(ref rects);

			return screen;
		}

		/// <summary>
		/// Mirrors the order used by ResolveAutomationBody: an available queue slot while the
		/// contract is unfinished, then a visible Process panel, then any available inventory item.
		/// </summary>
		public override bool IsAutomationAvailable()
		{
			if(!Visible) return false;

			var hasActiveQueue = Data.Construction != null && Data.Construction.HasContract();
			if(hasActiveQueue)
			{
				if(!Data.Construction.Contract.IsComplete())
				{
					var firstSlot = ListUtils.Any(@_.Queue.slotViews, it => it.IsAvailable);
					if(firstSlot) return true;
				}
				
				var haveNowBtn = @_.Process.Visible;
				if(haveNowBtn) return true;
			}

			var haveInventory = @_.Inventory.Visible;
			return haveInventory && ListUtils.Any(@_.Inventory.itemViews, x => x.IsAvailable);
		}

		protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
		{
			var isQueueMode = Data.Construction.HasContract();

			// Construction contracts skip the queue branch and fall through to the inventory.
			if(isQueueMode && !Data.Construction.Contract.IsConstructionContract())
			{
				var isCompleted = Data.Construction.Contract.IsComplete();
				if(!isCompleted)
				{
					var firstSlot = @_.Queue.slotViews.FirstOrDefault(it => it.IsAvailable);
					if(firstSlot != null) return firstSlot.Resolve(actor);

					if(@_.Process.Visible)
						return windowUnit.concreteButtonClick.UseButton(@_.Process.@_.CompleteNow.GameObject);

					// An unfinished contract with no free slot and no Process panel counts as
					// success, so automation does not fall through to the inventory.
					return UnitAction.Success;
				}
				else
				{
					if(@_.Process.Visible)
						return windowUnit.concreteButtonClick.UseButton(@_.Process.@_.CompleteNow.GameObject);
				}
			}

			if(@_.Inventory.Visible)
			{
				var firstItem = @_.Inventory.itemViews.FirstOrDefault(x => x.IsAvailable);
				if(firstItem != null) return firstItem.Resolve(actor);
			}

			// A null result means nothing in this window can be used.
			return null;
		}
		
		public void CollectContract(PlayerContract contract)
		{
			// Money is collected through the icon manager of the building object bound to the
			// current construction, and the window is then repainted.
			var placing = UIBuildingControl.ByEntity(Data.Construction).BuildingObject;
			placing.BuildingIconManager.CollectMoney(false);
			SetDirty();
		}
		
		public class BuySlotCommand : ReactiveCommand
		{
			public ILiveValue<int> indexRef;
			public ILiveValue<PlayerContractQueue> queueRef;
			public ILiveValue<uGUICraftContextWindow> mainRef;
			
			protected override void DoExecute()
			{
				var pc = GameService.ActivePlayer;
				// Buying is blocked during the primary tutorial.
				if(pc.Tutorial.IsPrimaryTutorial()) return;
				
				WindowService.InfoDialogWindow
					.SetTexts(
						TextService.InfoDialog.ConfirmBuySlot,
						TextService.InfoDialog.ConfirmBuySlotDescription
					)
					.SetButton(
						ButtonType.Orange,
						new InfoDialogWindow.ButtonData {
							label = TextService.InfoDialog.BuySlotButton,
							resource = queueRef.Value.GetUnlockCost()[0],
							handler = ConfirmBuySlot,
						}
					)
					.SetButton(ButtonType.Close, (string)null, (Action)null)

					.Build().Open().ToFront();
			}

			private void ConfirmBuySlot()
			{
				var unlockCost = queueRef.Value.GetUnlockCost();
				
				var deal = Deal.PriceOnly(unlockCost);
				new Exchange<Deal>()
					.Deal(deal)
					.Context(deal)
					
					.Success(context => {
						// The slot is unlocked only inside the exchange's Success callback; a
						// negative result is logged and the window is repainted anyway.
						int result = queueRef.Value.UnlockNext();
						if(result < 0)
						{
							Debug.LogError("Can't unlock next contract capacity, error: " + result);
						}
		
						mainRef.Value.SetDirty();
					})
					.ResolveNew();
			}

			public override bool CanExecute()
			{
				var queue = queueRef.GetValue(null);
				if(queue == null) return false;
				// Buying is possible only when a queue is bound and it has not reached maximum
				// capacity.
				return !queue.HasMaxCapacity;
			}
		}

		public class CompleteNowCommand : ReactiveCommand
		{
			public ILiveValue<int> indexRef;
			public ILiveValue<PlayerContractQueue> queueRef;
			
			protected override void DoExecute()
			{
				var queue = queueRef.GetValue(null);
				var index = indexRef.GetValue(0);
				var contract = queue[index];
				bool success = ContractService.BoostContract(contract);

				if(success)
				{
					// After a successful boost the coroutine runs as a promise and moves focus to
					// a similar building nearby.
					JumpToNextBuilding(contract.Construction).AsPromise();
				}
			}

			protected IEnumerator JumpToNextBuilding(PlayerBuilding playerBuilding)
			{
				BuildingEntity thisBuildingEntity = playerBuilding.GetBuilding();
				JobEntity thisJobEntityContract = playerBuilding.Contract.JobEntity;

				var parameters = new CellPositionSearchParameters();

				parameters.start = playerBuilding.GetPlacingBuilding().BuildingMovementResult.OccupiedCells.FirstOrDefault();
				
				// Matches another cell holding the same building entity whose income contract is
				// not force-expired, still has time left, and runs the same job.
				parameters.test = (GridCell cell) => {
					
					if(cell == parameters.start) return false;

					var queryPlacing = GridCellManager.Mono.confirmedBuildings.TryGet(cell);
					if(queryPlacing == null) return false;//no building

					if(queryPlacing.BuildingEntity != thisBuildingEntity) return false;

					var queryContract = queryPlacing.PlayerBuildingEntity.Contract;
					if(queryContract == null) return false;

					if(queryContract.Purpose != ContractType.Income) return false;
					if(queryContract.view.Data.HasForceExpiration) return false;
					if(queryContract.TimeLeft <= 0) return false;

					if(queryContract.JobEntity != thisJobEntityContract) return false;
					return true;
				};

			
				GridOperations.CellTestsPerFrame = 200;
				int tempLayer = GridOperations.MaxRadialSearchLayer;
				// The search radius is limited to 7 layers for both passes, and the old limit is
				// restored once they finish.
				GridOperations.MaxRadialSearchLayer = 7;
				yield return GridOperations.AsyncRadialCellFinderCoroutine(parameters);
				// The second pass drops only the job check, so any qualifying income contract on
				// the same building type can match.
				if(parameters.result == null)//first round failed, try without matching the job
				{
					parameters.test = (GridCell cell) => {
						
						if(cell == parameters.start) return false;
	
						var queryPlacing = GridCellManager.Mono.confirmedBuildings.TryGet(cell);
						if(queryPlacing == null) return false;
	
						if(queryPlacing.BuildingEntity != thisBuildingEntity) return false;
	
						var queryContract = queryPlacing.PlayerBuildingEntity.Contract;
						if(queryContract == null) return false;
	
						if(queryContract.Purpose != ContractType.Income) return false;
						if(queryContract.view.Data.HasForceExpiration) return false;
						if(queryContract.TimeLeft <= 0) return false;
						
						return true;
					};
					yield return GridOperations.AsyncRadialCellFinderCoroutine(parameters);
				}

				//restore previous setting
				GridOperations.MaxRadialSearchLayer = tempLayer;

				if(parameters.result == null) yield break;

				// The found cell is looked up again because the building may no longer be there by
				// the time the coroutine resumes.
				var nextPlacing = GridCellManager.Mono.confirmedBuildings.TryGet(parameters.result);
				if(nextPlacing == null) yield break;

                nextPlacing.Focuser().Focus();
			}

			public override bool CanExecute()
			{
				var queue = queueRef.GetValue(null);
				if(queue == null) return false;
				// A missing index defaults to -1 and disables the command.
				var index = indexRef.GetValue(-1);
				if(index < 0) return false;
				var contract = queue[index];
				if(contract == null) return false;
				// Only the queue's active contract can be boosted, and never one that is
				// force-expired or already complete.
				var slotContract = (queue.GetActiveContract() == contract);
				if(!slotContract) return false;
				if(contract.view.Data.HasForceExpiration) return false;
				
				if(contract.IsComplete()) return false;

				var construction = contract.Construction;
				if(construction == null) return false;
				
				var placing = BuildService.FindObject(construction);
				// A construction with no scene object still allows the command; only an object
				// whose interactions are blocked disables it.
				if(placing == null) return true;
				if(placing.InteractionsBlocked) return false;

				return true;
			}
		}
	}
}
