/*
 * Renders one entry of the craft context inventory list: a job or building paired with a tool
 * type. SetData stores the entry and marks it dirty, and OnRepaint then decides the icon, label,
 * count and lock state and whether the entry blinks. Pointer events come in through OnEventTrace.
 * A vertical pull past a threshold detaches the icon and hands it to a field tool, or emits a grab
 * event. Every entry shares two static values: the tutorial finger, which at most one entry owns
 * at a time through finger.owner, and Touch, the entry currently being dragged. Resolve lets
 * automation perform the same drag without a pointer.
 */
using System;
using System.Collections;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Automation;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.Game.AI;
using Brineria.Game.Jobs;
using Brineria.ResourceSystem;
using Brineria.Game.Analytics;
using Brineria.Serialization;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.Craft;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using Brineria.Motion;
using Promises;
using UnityEngine;
using System.Collections.Generic;
using Promises;

namespace Brineria.Game.UI.uGUI.Windows.Elements {
	//===============================================//
	//               CraftContextInventoryItemView   //
	//===============================================//
	public class CraftContextInventoryItemView : uGUIElement, ICloneable, IAutomationUnit, IAutomationBehavior, IHintable, IItemRenderer<ItemData> 
	//===============================================//
	{
		//===============================================//
		public class Links : AnimatedButton 
		//===============================================//
		{
			/// <summary>
			/// Each property looks up a child component by its object name every time it is read.
			/// </summary>
			public CanvasGroup					IconContainerCanvas			=> RequireComponentByObject<CanvasGroup>			("icon-container");
			public CraftContextHint				HintView					=> RequireComponentByObject<CraftContextHint>		("hint-view");

			public Image						NightWidget					=> GetComponentByObject<Image>						("night-icon");
			public Image						DayWidget					=> GetComponentByObject<Image>						("day-icon");
			public Animator						Animator					=> GetComponentByObject<Animator>					("animator");
			public CanvasGroup					DayNightContainer			=> RequireComponentByObject<CanvasGroup>			("daytime-icon-container");

			public override void Initialize() {
				base.Initialize();

				// These flags are set after base.Initialize; UpdateBlink later drives the blink
				// and burn through ColorMotion.
				RequireColorBurn					= true;
				RequireColorBlink					= true;
				RequireImageEffect					= true;
			}
		}
		//===============================================//

		public readonly Links @_							= new Links();

		/// <summary>
		/// Shared by all entries. Only the entry recorded in finger.owner closes it, and the other
		/// entries wait until the owner is cleared.
		/// </summary>
		protected static uGUITutorialFinger finger;
		/// <summary>
		/// Captured in OnInitialize. ToInitialState puts the icon back here after OnDragOut has
		/// reparented it to the window.
		/// </summary>
		protected Transform initIconParent;
		protected Vector3 initIconPosition;
		/// <summary>
		/// Gap between the pointer and the icon's screen position at BeginDrag, so the icon does
		/// not jump under the pointer while it is dragged.
		/// </summary>
		protected Vector2 pointerOffset;



		public int index;
		public GameEntity item;
		public ToolType toolType;
		public CraftContextWindow window;
		/// <summary>
		/// Entity whose icon, label and count are shown, which can differ from item. Harvest shows
		/// GameEntity.Hook, Destroy shows the job's main price entity, and a restoration job shows
		/// its first priced item.
		/// </summary>
		protected GameEntity view;

		/// <summary>
		/// Cached so that LateUpdate can detect a change in the day/night permission and trigger a
		/// repaint.
		/// </summary>
		protected bool isAvailableByDayTime = true;

		public bool isTool3D;
		protected bool unlocked;
		protected bool hasQuestForItem;
		/// <summary>
		/// Stays false until the vertical pull passes the threshold; after that the icon follows
		/// the pointer on both axes.
		/// </summary>
		protected bool freeMove;
		/// <summary>
		/// Both are live values read on demand, so the finger and the harvest gesture follow the
		/// icon's current position and image.
		/// </summary>
		protected ILiveValue<Vector2> iconPositionRef;
		protected ILiveValue<Image> iconSpriteRef;
		/// <summary>
		/// Reused buffer of the buildings that can run this job during the tutorial. It is null for
		/// building items and after the finger is released.
		/// </summary>
		protected DynamicArray<PlayerBuilding> allBuildings;

		protected HarvestGesture harvestGesture;


		/// <summary>
		/// Entry currently being dragged out, or null; at most one at a time.
		/// </summary>
		public static CraftContextInventoryItemView Touch {
			get;
			private set;
		}

		/// <summary>
		/// Switches on the window's zones before recording the entry. A null argument throws.
		/// </summary>
		protected static void SetActiveTouch(CraftContextInventoryItemView value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			value.window.ActivateZones(true);
			Touch = value;
		}

		/// <summary>
		/// Clears only when the given entry is the current one, so resetting some other entry
		/// leaves the active drag's zones switched on.
		/// </summary>
		protected static void CancelTouch(CraftContextInventoryItemView value) {
			if (Touch != value) {
				return;
			}
			value.window.ActivateZones(false);
			Touch = null;
		}

		protected override void OnInitialize() {

			// The lambdas read the icon only when they are evaluated, so they can be built before
			// InitLinks binds the links.
			iconPositionRef = new FunctionValue<Vector2>(() => BRARIMEX.Utility.uGUITools.GetScreenPosition(@_.Icon.TryRectTransform(), true));
			iconSpriteRef = new FunctionValue<Image>(() => @_.Icon);

			UILinks.InitLinks(@_, gameObject);
			base.OnInitialize();

			// Read after InitLinks so that the bound icon's original parent and position are
			// recorded.
			var iconRT = @_.Icon.TryRectTransform();
			initIconParent = iconRT.parent;
			initIconPosition = iconRT.anchoredPosition3D;

			EventListener.TrySubscribe(OnEventTrace);
			@_.Animator.Rebind();

			// The hint is anchored to the icon and shifted 120 units to the left.
			HintManager.Mono.RegisterHint(this, HintManager.CraftContextHint, this, new HintOptions { xOffset = -120 }, @_.Icon.TryRectTransform());

		}

		/// <summary>
		/// Determines whether is suitable time for this instance to work based on DayNight cycle.
		/// </summary>
		/// <returns><c>true</c> if this instance is suitable time or false; otherwise, <c>false</c>.</returns>
		private bool IsSuitableTime { get { return (item.AsJob().AllowedForThisTime() || toolType == ToolType.Harvest); } }


		protected override void OnEnable() {
			base.OnEnable();
			BlocksRaycasts = true;
			ToInitialState();
		}

		protected override void OnDisable() {
			base.OnDisable();
			ReleaseTutorialFinger();
		}

		/// <summary>
		/// Checks day/night availability on every visible frame; the tutorial is repainted here
		/// only by the entry that owns the finger.
		/// </summary>
		protected override void LateUpdate() {
			base.LateUpdate();
			if (Visible == false) {
				return;
			}

			UpdateDayNightItems();

			if (finger == null || this.Equals(finger.owner) == false) {
				return;
			}

			if (Visible) {
				RepaintTutorial();
			}
			else {
				ReleaseTutorialFinger();
			}
		}

		/// <summary>
		/// Marks the entry dirty only when the value flips. For example, a night job becomes
		/// allowed at dusk and triggers exactly one repaint.
		/// </summary>
		private void UpdateDayNightItems() {
			if (item.IsEmpty || item.IsUndefined) {
				return;
			}

			bool updatedByTime = IsSuitableTime;
			if (updatedByTime == isAvailableByDayTime) {
				return;
			}

			isAvailableByDayTime = updatedByTime;
			SetDirty();
		}

		/// <summary>
		/// Starts from unlocked with view equal to item, narrows both per tool type, then applies
		/// the time gate and the quest step limit. The label, count, icon, blink and tutorial are
		/// all derived from that result.
		/// </summary>
		protected override void OnRepaint() {
			if (initialized == false) {
				return;
			}
			base.OnRepaint();

			unlocked = true;
			view = item;

			bool showLabel = true;
			var player = window.Data.GetPlayerOrMock();
			var isMaintainance = false;
			JobEntity job = null;

			switch (toolType) {
				case ToolType.Plant: {
					switch (item.type) {
						case GameEntityType.JOB: {
								job = item.AsJob();

								// When the job can start without paying, the count shown below is
								// raised to at least the price.
								isMaintainance = FieldToolManager.AllowStartJobWithoutPaying(job);
								var hasHookMaintainance = job.HasTag(GameTags.RESTORATION);

								// Restoration jobs show the first priced item as "have/required"
								// and return early, so the label, blink and tutorial steps below
								// are skipped.
								if (hasHookMaintainance) {
									DynamicArray<GameEntityCount> possibleItems = DynamicArray<GameEntityCount>.Lazy.Get();

									var price = job.price;
									// Keeps only the price entries with a positive count. For
									// example, [A×0, B×3] leaves [B×3], so view becomes B.
									price.Filter(possibleItems, priceItem => priceItem.count > 0);
									if (possibleItems.Count > 0) {

										var firstItem = possibleItems[0];
										view = firstItem.entity;

										@_.Value.Activate(true);
										@_.Value.SetText(TextService.Formatters.ReqireHaveCount(firstItem.entity.HaveCount(), firstItem.count));

										GameResources.NextOverrideSprite(@_.Icon, view.AsObject() as IHaveIcon);
										return;
									}
									DynamicArray<GameEntityCount>.Lazy.Return(possibleItems);
								}

								view = job.GetIconView();
								unlocked = job.conditionEntities.SatisfyAll(player);
							}
							break;
						case GameEntityType.BUILDING: {

								view = item;

							}
							break;
					}
				}
				break;

				// Harvest shows the hook icon without a label and keeps unlocked true.
				case ToolType.Harvest:
					view = GameEntity.Hook;
					showLabel = false;
					break;
				// Destroy unlocks according to the job's conditions and shows the job's main price
				// entity.
				case ToolType.Destroy: {
						job = item.AsJob();
						unlocked = job.conditionEntities.SatisfyAll(player);
						
						view = job.GetMainPrice().entity;
						showLabel = false;
					}
					break;
			}

			isAvailableByDayTime = IsSuitableTime;
			// Uses unlocked before the time gate is applied, so the day/night icon stays visible
			// when time alone is what blocks the entry.
			@_.DayNightContainer.alpha = unlocked ? 1.0f : 0.03f;
			unlocked &= isAvailableByDayTime;
			if (job != null) {
				// Shows the night or day marker only for a job of that time of day that is not
				// allowed right now.
				@_.NightWidget.TrySetActive(job.timeOfDay == TimeOfDay.Night && isAvailableByDayTime == false);
				@_.DayWidget.TrySetActive(job.timeOfDay == TimeOfDay.Day && isAvailableByDayTime == false);

				@_.IconContainerCanvas.alpha = isAvailableByDayTime ? 1.0f : 0.3f;
			}


			int count;
			// The shown count is the larger of the inventory count and the price. For example,
			// price 5 with 2 in inventory shows 5.
			if (isMaintainance) {
				var price = job.GetMainPrice();
				count = player.Inventory.Count(view);
				if (count < price.count) {
					count = price.count;
				}
			}
			else {
				count = player.Inventory.Count(view);
			}


			// detect item for blink
			hasQuestForItem = ContextWindow.Mono.HasQuestForEntity(item);
			// Counts the queued slot contracts whose job is this item. Reaching the quest's
			// MaxSteps stops the blink and locks the entry; for example, MaxSteps 2 with the job
			// in two slots locks it.
			var quest = ContextWindow.Mono.GetQuestForEntity(item);
			if (quest != null) {
				int max = quest.MaxSteps;
				int matches = 0;

				var slots = window.@_.SlotQueue.slotViews;
				for (int i = 0; i < slots.size; ++i) {
					var slot = slots.array[i];
					// Slots with no queue, or with an empty queue head, are not counted.
					if (slot.queue == null) {
						continue;
					}
					PlayerContract contract = slot.queue.PeekContact;
					if (contract == null) {
						continue;
					}

					var queuedJob = contract.JobEntity;
					if (queuedJob != null && (GameEntity)queuedJob == item) {
						matches++;

						if (matches >= max) {
							hasQuestForItem = false;
							unlocked = false;
							break;
						}
					}
				}

			}

			// Label and count are shown only on unlocked entries.
			showLabel &= unlocked;
			@_.Label.Activate(showLabel);
			if (showLabel) {
				@_.Label.SetText(view.Localize());
			}

			var showCount = unlocked && job.CanShowCount();
			@_.Value.Activate(showCount);
			if (showCount) {
				@_.Value.SetText(count.ToString("N0"));
			}

			// Locked entries are drawn at alpha 0.25 with the DISABLED color state.
			GameResources.NextOverrideSprite(@_.Icon, view.AsObject() as IHaveIcon);
			@_.Icon.SetAlpha(unlocked ? 1.0f : 0.25f);
			@_.Style.SetState(unlocked ? ColorState.NORMAL : ColorState.DISABLED);


			// Run last because both calls read hasQuestForItem and unlocked as computed above.
			UpdateBlink();

			RepaintTutorial();
		}


		/// <summary>
		/// Without a quest, the motion is rewound, its override cleared and burn zeroed, so no
		/// blink tint is left behind.
		/// </summary>
		protected void UpdateBlink() {
			var blink = @_.ColorMotion;
			if (hasQuestForItem) {
				blink.UseOverrideByName(UICreationTools.BLINK);
				blink.Continue();
			}
			else {
				blink.AdvanceTo(0.0f);
				blink.ClearOverride();
				blink.LazyControl.Burn = 0.0f;
			}
		}

		/// <summary>
		/// Undoes a drag: releases Touch, restores the icon's parent, position and scale, and
		/// clears the capture flags. It returns early before initialization because initIconParent
		/// is not captured yet. OnEnable and EndDrag call it.
		/// </summary>
		[ContextMenu("To Initial State")]
		public void ToInitialState() {
			if (initialized == false) {
				return;
			}

			CancelTouch(this);
			freeMove = false;
			isTool3D = false;
			BlocksRaycasts = true;

			@_.Icon.raycastTarget = true;

			RectTransform rt = @_.Icon.TryRectTransform();
			rt.SetParent(initIconParent);
			rt.anchoredPosition3D = initIconPosition;
			if (@_.Animator.isInitialized) {
				@_.Animator.SetBool("capture", false);
			}
			window.SlotCapture(false);
			rt.localScale = Vector3.one;
			var boardContainerRT = @_.IconContainerCanvas.TryRectTransform(); 
			boardContainerRT.localScale = Vector3.one;

			Dispatcher.Emit(new HintEvent { target = this }, "HideHint");
		}


		/// <summary>
		/// The finger is driven only during the primary tutorial; otherwise any owned finger is
		/// released.
		/// </summary>
		private void RepaintTutorial() {
			var player = window.Data.GetPlayerOrMock();

			if (player.Tutorial.IsPrimaryTutorial()) {
				OnTutorialRepaint();
			}
			else {
				ReleaseTutorialFinger();
			}
		}


		/// <summary>
		/// Decides whether this entry should own the finger. A Plant-style entry without a quest
		/// releases it. Jobs gather their candidate buildings; building items clear allBuildings
		/// and take the single-target path.
		/// </summary>
		void OnTutorialRepaint() {
			switch (item.type) {

				case GameEntityType.JOB: {
                        if (allBuildings == null) {
                            allBuildings = new DynamicArray<PlayerBuilding>();
                        }
                        else {
                            allBuildings.Clear();
                        }

						// Fills allBuildings with the buildings able to run the job; the Harvest
						// flag changes the lookup.
						TaskService.GetJobBuildings(item.AsJob(), toolType == ToolType.Harvest, allBuildings, false);

						if (toolType == ToolType.Harvest) {
							// do nothing, this is standard behavior
						}
						else if (toolType == ToolType.Destroy) {
							// do nothing, this is standard behavior
						}
						else {
							unlocked = hasQuestForItem;
							if (unlocked == false) {
								// if we reach this part, we have no way to do anything
								// so be happy and finish the tutorial
								ReleaseTutorialFinger();
								return;
							}
						}

					} break;

				case GameEntityType.BUILDING: {

						if (toolType == ToolType.Harvest) {
							// do nothing
						}
						else if (toolType == ToolType.Destroy) {
							// do nothing
						}
						else {
							unlocked = hasQuestForItem;
							allBuildings = null;
							if (unlocked == false) {
								// If we reach this part, we have no way to do anything
								// therefore be happy and finish the tutorial
								ReleaseTutorialFinger();
								return;
							}
						}

					} break;
			}


			var player							= window.Data;
			PlayerBuilding pBuilding			= player.Construction;

            // The finger is fetched lazily from the registry. If none is registered, the tutorial
            // does nothing.
            if (finger == null) {
				
				finger							= uGUIRegistry.Get<uGUITutorialFinger>();
				if (finger == null) {
					return;
				}

			}

			// Another entry already owns the finger, so this one waits until that entry releases
			// it. The owner rechecks its contract slot and releases the finger once it is filled.
			if (finger.owner != null) {
				// For the owner with at most one building: a contract at this entry's index that
				// is incomplete, or an active slot queue, means the player already acted, so the
				// finger is released.
				if (this.Equals(finger.owner) && (allBuildings == null || allBuildings.size <= 1)) {
					PlayerContract ownedCon = pBuilding.contractQueue[index];
					if (ownedCon != null && (ownedCon.IsComplete() == false || window.@_.SlotQueue.IsActive)) {
						ReleaseTutorialFinger();
					}
				}
				return;
			}


            //If there are several buildings for the job, guide the player through all of them
            if ((allBuildings != null) && (allBuildings.size > 1)) {
                finger.owner								= this;

                // Rotates the list by moving popped elements to the front until the current
                // construction leads. The loop is bounded only because Contains confirmed that the
                // building is present.
                if (allBuildings.Contains(pBuilding)) {
                    while (allBuildings[0] != pBuilding) {
                        allBuildings.Insert(0, allBuildings.Pop());
                    }
                }

                // Reuses the gesture instance, stopping it before restarting it on the new
                // building list.
                if (harvestGesture != null) {
                    harvestGesture.Stop();
                }
                else {
                    harvestGesture = new HarvestGesture();
                }
                harvestGesture.Start(allBuildings, LiveValue.Convert<Vector2, Vector3>(iconPositionRef, pos => pos), iconSpriteRef.Value);
            }
            else {
				if (harvestGesture != null) {
					harvestGesture.Stop();
				}
                PlayerContract pCon         = pBuilding.contractQueue[index];
				// Starts only when the slot at this index is empty, or holds a completed contract
				// while the slot queue is idle.
				bool startTutorial			= (pCon == null || (pCon.IsComplete() && window.@_.SlotQueue.IsActive == false));

				if (startTutorial == false) {
					ReleaseTutorialFinger();
					return;
				}

                //Start the tutorial and overlay the finger
				finger.owner							= this;
				// Tap gesture with a ghost of the icon moving from the icon's live position to the
				// window's drop target.
				finger.SetRotation(0);
				finger.SetFinger(FingerType.Tap);
				finger.SetupGhostResource(iconSpriteRef.Value);
				finger.moveMotion.from					.UseLive(iconPositionRef);
				finger.moveMotion.to					.UseLive(window.DropTarget);
				finger.Open();
			}

		}



		/// <summary>
		/// Closes the finger only when this entry owns it, but always drops the building list and
		/// the gesture.
		/// </summary>
		private void ReleaseTutorialFinger() {
			if (finger != null && this.Equals(finger.owner)) {
				finger.owner = null;
				finger.Close();
			}

			allBuildings = null;
			harvestGesture.TryDispose();
			harvestGesture = null;
		}


		/// <summary>
		/// Forwards every event to the scroll-rect router first. Press and release toggle the
		/// capture animation and, for Plant, the hint. Drag handling runs only while the entry is
		/// unlocked.
		/// </summary>
		void OnEventTrace(uGUIEventListener source) {
			uGUIEventListener.RouteScrollRectEvent.Invoke(source);

			switch (source.EventType) {
				case EventTriggerType.EndDrag:
				ToInitialState();
				break;

				case EventTriggerType.PointerDown:
				if (toolType == ToolType.Plant) {
				    Dispatcher.Emit(new HintEvent { target = this }, "ShowHint");
				}
				if (unlocked) {
					@_.Animator.SetBool("capture", true);
				}
				window.SlotCapture(false);
				break;

				case EventTriggerType.PointerUp:
				if (toolType == ToolType.Plant) {
				    Dispatcher.Emit(new HintEvent { target = this }, "HideHint");
				}
				@_.Animator.SetBool("capture", false);
				break;
			}

			if (unlocked == false) {
				return;
			}

			OnEventTrace2D(source);
		}


		/// <summary>
		/// Before free movement the horizontal delta is zeroed and the icon is not moved. A total
		/// vertical drag beyond 40 units, for example -45, calls OnDragOut.
		/// </summary>
		void OnEventTrace2D(uGUIEventListener source) {
			var rt = @_.Icon.TryRectTransform();

			switch (source.EventType) {
				case EventTriggerType.BeginDrag: {
					pointerOffset = source.PointerData.position - (Vector2)BRARIMEX.Utility.uGUITools.GetScreenPosition(rt, true);
					freeMove = false;
					}
					break;

				case EventTriggerType.Drag: {
					var initialPosition = (Vector2)BRARIMEX.Utility.uGUITools.GetScreenPosition(rt, true);
					var screenPosition = source.PointerData.position - pointerOffset;
					var delta = screenPosition - initialPosition;

					if (freeMove == false) {

						delta.x = 0;
						var total = uGUITools.GetTotalDelta(source.PointerData);
						if (BRARIMEXMath.Abs(total.y) > 40) {
							OnDragOut();
						}

					}
					else {

						// In free movement, the screen point is converted to root-canvas
						// coordinates before the icon is placed there.
						var pos = BRARIMEX.Utility.uGUITools.ScreenToCanvasPosition(BRARIMEX.Utility.uGUITools.GetRootCanvas(rt), initialPosition + delta);
						BRARIMEX.Utility.uGUITools.SetPosition(rt, pos);
					}
				}
				break;
			}
		}

		/// <summary>
		/// Detaches the icon into the window while keeping its world position and registers the
		/// entry as Touch. It also turns off raycasts on the entry and the icon, so the icon no
		/// longer blocks raycasts while it is dragged.
		/// </summary>
		void OnDragOut() {

			window.SlotCapture(true);

			RectTransform rt		= @_.Icon.TryRectTransform();
			rt.SetParent(window.transform, true);
			SetActiveTouch(this);
			
			freeMove				= true;
			BlocksRaycasts = false;
			@_.Icon.raycastTarget = false;

			bool fakeTrack			= false;

			// Destroy and Harvest always start a 3D field tool. Plant does so only when IsPlant;
			// otherwise isTool3D stays false and GRAB_ITEM is emitted.
			switch (toolType) {

				case ToolType.Destroy: {

					isTool3D		= true;
					FieldToolManager.Mono.PlantItem(view, item, null);
					}
					break;

				case ToolType.Harvest: {

					isTool3D		= true;
					FieldToolManager.Mono.HarvestItem(view, item);
					}
					break;

				case ToolType.Plant: {

					fakeTrack		= IsPlant;
					if (fakeTrack == false) {
						break;
					}
					isTool3D		= true;
					FieldToolManager.Mono.PlantItem(view, item, window.Data.Construction);
					window.ActivateZones(true);
					}
					break;

				default: {
					isTool3D		= false;
					window.ActivateZones(true);
					}
					break;
			}

			// The hint stays visible only when Plant went to the field tool.
			if (fakeTrack == false) {
				Dispatcher.Emit(new HintEvent { target = this }, "HideHint");
			}

			if (isTool3D) {
				UIEvents.GRAB.Emit<IView>(this);
			}
			else {
				// Sends the entity from Data rather than the item field; SetData does not assign
				// Data.
				UIEvents.GRAB_ITEM.Emit<IView, GameEntity>(this, Data.item);
			}

		}




		#region Context Logic


		/// <summary>
		/// True when the construction's contract queue holds at most one contract. For example, a
		/// capacity of 1 gives true and 3 gives false.
		/// </summary>
		public bool IsPlant {
			get {
				PlayerBuilding building = window.Data.Construction;
				int max = building.contractQueue.MaxCapacity;
				return max <= 1;
			}
		}

		/// <summary>
		/// Requires unlocked and active. Plant additionally needs a quest for the item; Harvest and
		/// Destroy pass, and any other tool type fails.
		/// </summary>
		public bool IsAvailable {
			get {
				if (unlocked == false) {
					return false;
				}

				if (IsActive == false) {
					return false;
				}

				switch (toolType) {
					case ToolType.Plant: {
						return ContextWindow.Mono.HasQuestForEntity(item);
					}

					case ToolType.Harvest: {
						return true;
					}

					case ToolType.Destroy: {
						return true;
					}
				}

				return false;
			}
		}
        #endregion


        #region Mock
        /// <summary>
        /// Automation path. For a Plant job with no contract, it creates one; when payment is
        /// needed and cannot be withdrawn, it blurs or closes the window and fails. A completed
        /// contract is clicked at the building's centre. In every other case the drag is performed
        /// and the result waits on FinishDrag.
        /// </summary>
        public IUnitAction Resolve(IAutomationActor actor) {
            
            PlayerBuilding building = window.Data.Construction;

			switch (toolType) {
				case ToolType.Plant: {
					switch (item.type) {
						case GameEntityType.JOB: {
								if (building.Contract == null) {
									JobEntity currentJob = item.AsJob();
									var contract = ContextWindow.Mono.CreateContract(building, building.ContractMaxLevel, currentJob);

									if (contract != null && FieldToolManager.AllowStartJobWithoutPaying(currentJob) == false) {
										GameEntityCount failed;

										// A negative result means the player cannot cover the
										// contract.
										if (contract.CanWithdraw(GameService.ActivePlayer, out failed) < 0) {
											if (FocusService.Mono.UI.ActiveFocus == window.FocusObject) {
												FocusService.Mono.UI.Blur();
											}
											else {
												window.Close(true);
											}

											return UnitAction.Failure;
										}
									}
								}
								else if (building.Contract.IsComplete()) {
									// Projects the placed building's centre point to screen space
									// for the simulated click.
									var buildingUIPosition = CameraControl.Mono.camera.WorldToScreenPoint(building.GetPlacingBuilding().BuildingMovementResult.CenterPoint);
									MouseAutomation.ClickAsync(PointerEventData.InputButton.Left, (Vector2)buildingUIPosition);
									return UnitAction.Success;
								}
							}
							break;
					}
				}
				break;
			}

            OnDragOut();
			var promise = FinishDrag().AsPromise();
            return new Brineria.Automation.PromiseUnitAction(promise);
        }

		/// <summary>
		/// With a field tool active, it feeds a fake touch ray at the drop target, stops the drag a
		/// frame later and waits half a second. Otherwise it launches the craft contract directly.
		/// </summary>
		IEnumerator FinishDrag() {
			if (FieldToolManager.Mono.IsActive) {
				DragToolManager.Mono.fakeTouchEvent				= true;
				Vector2 dropTarget								= window.DropTarget.Value;

				Ray ray = CameraControl.Mono.camera.ScreenPointToRay(dropTarget);
				DragToolManager.Mono.SetRay(ray, false);
				// Gives DragToolManager one frame with the ray set before StopDrag is called.
				yield return null;

				DragToolManager.Mono.StopDrag();
				DragToolManager.Mono.fakeTouchEvent				= false;

				yield return new WaitForSeconds(0.5f);
			}
			else {
				window.LaunchCraftContract();
			}
		}


		public IAutomationBehavior Behavior {
			get { return this; }
		}

		/// <summary>
		/// Drives the animator's show flag once the animator is initialized. Hiding also releases
		/// any finger this entry owns.
		/// </summary>
		public void Show(bool isShowed) {
			var anim = @_.Animator;
			if (anim != null && anim.isInitialized) {
				@_.Animator.SetBool("show", isShowed);
			}

			if (isShowed == false) {
				ReleaseTutorialFinger();
			}
		}
		#endregion

		/// <summary>
		/// Clears the icon's override sprite; skipped before initialization, when the links are not
		/// bound.
		/// </summary>
		public void ReleaseResources() {
			if (initialized == false) {
				return;
			}
			GameResources.NextOverrideSprite(@_.Icon, null);
		}

		#region IItemRenderer<ItemData> implementation
		public ItemData Data { get; set; }

		/// <summary>
		/// Stores only the item and tool type and marks the entry dirty; the visuals update on the
		/// next repaint.
		/// </summary>
		public void SetData(ItemData data) {
			this.item			= data.item;
			this.toolType		= data.type;
			SetDirty();
		}

		public void SetVisible(bool isActive) {
			gameObject.Activate(isActive);
		}
		#endregion

		RectTransform IHintable.RectTransform {
			get { return RectTransform; }
		}
	}
}
