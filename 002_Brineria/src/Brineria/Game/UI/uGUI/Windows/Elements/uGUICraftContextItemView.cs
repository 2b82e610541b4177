/*
 * Shows one entry of a craft context window (a job, an artifact, or a harvest or destroy tool) and
 * turns a drag on it into a field action or a queued contract. OnRepaint works out which entity to
 * show, whether the entry is unlocked (conditions, time of day, quest steps), the label, the count
 * and the blink, and then refreshes the tutorial hint. Pointer events go through OnEventTrace and
 * then OnEventTrace2D. A vertical drag of more than 40 pixels calls OnDragOut, which pulls the
 * icon loose and hands the item to the field or drag tool managers, and EndDrag or OnEnable puts
 * it back through ToInitialState. The static Touch and finger are shared by all instances, so only
 * one entry holds the drag and only one owns the tutorial finger. Resolve and FinishDrag replay
 * the same drag path for automation.
 */
using System;
using System.Collections;
using CityBuilder.Buildings.Data;
using Brineria.Automation;
using Brineria.Game.AI;
using Brineria.Game.Jobs;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows.Craft;
using Brineria.Motion;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Elements
{
	/// <summary>
	/// Represents single item with icon (job, artifact,tool etc...)
	/// </summary>
	public class uGUICraftContextItemView : uGUIElement, IAutomationUnit, IAutomationBehavior, IHintable
	{
		#region Links

		public class Links : ColorBurnButton
		{
			public CanvasGroup IconContainerCanvas { get { return RequireComponentByObject<CanvasGroup>("icon-container"); } }
			public CraftContextHint HintView { get { return this.RequireComponentByObject<CraftContextHint>("hint-view"); } }
			public Image NightWidget { get { return this.GetComponentByObject<Image>("night-icon"); } }
			public Image DayWidget { get { return this.GetComponentByObject<Image>("day-icon"); } }
			public Animator Animator { get { return this.GetComponentByObject<Animator>("animator"); } }
			public CanvasGroup DayNightContainer { get { return this.RequireComponentByObject<CanvasGroup>("daytime-icon-container"); } }

			public override void Initialize()
			{
				base.Initialize();
				RequireColorBurn = true;
				RequireColorBlink = true;
				RequireImageEffect = true;
			}
		}

		/// <summary>
		/// Named child references, bound to this game object in OnInitialize; the position and
		/// sprite lambdas only read them when their values are read.
		/// </summary>
		public readonly Links @_ = new Links();
		#endregion

		#region Static Data

		/// <summary>
		/// Reference to drag finger.
		/// (It is overrided tutorial finger)
		/// </summary>
		protected static uGUITutorialFinger finger;

		#endregion



		#region RunTime Data

		/// <summary>
		/// Initial icon local [parent]
		/// </summary>
		protected Transform initIconParent;

		/// <summary>
		/// Initial icon position
		/// </summary>
		protected Vector3 initIconPosition;

		/// <summary>
		/// Offset between: icon-origin and [drag point]
		/// </summary>
		protected Vector2 pointerOffset;

		/// <summary>
		/// queue slot index in hierarchy.
		/// </summary>
		public int index;

		/// <summary>
		/// The entity this entry stands for; view may differ from it, for example the hook for
		/// harvesting or the main price entity for destroying.
		/// </summary>
		public GameEntity item;

		/// <summary>
		/// Craft context windows action tool type.
		/// </summary>
		public ToolType toolType;

		/// <summary>
		/// Reference to the parent context window.
		/// </summary>
		public uGUICraftContextWindow window;

		/// <summary>
		/// Current visible item icon.
		/// It can be like product of jobs, or any tools like build and destroy :D
		/// </summary>
		protected GameEntity view;

		/// <summary>
		/// Set in OnDragOut when the item was handed to FieldToolManager, and cleared again in
		/// ToInitialState.
		/// </summary>
		public bool isTool3D;

		/// <summary>
		/// Recomputed on each repaint and possibly narrowed by the tutorial; it gates drag handling
		/// in OnEventTrace and the answer of IsAvailable.
		/// </summary>
		protected bool unlocked;

		/// <summary>
		/// Has some quest for this.
		/// </summary>
		protected bool hasQuestForItem;

		/// <summary>
		/// Free move? false means x axis is locked.
		/// </summary>
		protected bool freeMove;

		/// <summary>
		/// Reference to the icon position
		/// </summary>
		protected ILiveValue<Vector2> iconPositionRef;

		/// <summary>
		/// Yields the icon Image itself, which the tutorial finger and the harvest gesture use as
		/// their ghost sprite.
		/// </summary>
		protected ILiveValue<Image> iconSpriteRef;

		/// <summary>
		/// Last time-of-day result, so LateUpdate marks the view dirty only when availability
		/// actually flips.
		/// </summary>
		protected bool isAvailableByDayTime = true;

		#endregion


		#region GameEntity View API

		/// <summary>
		/// Reused buffer of the buildings that the tutorial gesture points at; it is null when no
		/// multi-building gesture applies.
		/// </summary>
		protected DynamicArray<PlayerBuilding> allBuildings;
		protected HarvestGesture harvestGesture;

		/// <summary>
		/// The single entry currently dragged out; the window's drop zones stay active while it is
		/// set.
		/// </summary>
		public static uGUICraftContextItemView Touch { get; private set; }

		protected static void SetActiveTouch(uGUICraftContextItemView value)
		{
			if (value == null) throw new ArgumentNullException("value");
			value.window.ActivateZones(true);
			Touch = value;
		}

		/// <summary>
		/// Does nothing unless the given entry holds the touch, so resetting an idle entry never
		/// turns off zones that another entry's drag needs.
		/// </summary>
		protected static void CancelTouch(uGUICraftContextItemView value)
		{
			if (Touch != value) return;
			value.window.ActivateZones(false);
			Touch = null;
		}
		#endregion

		#region Initialization

		/// <summary>
		/// Perform one time initialization
		/// </summary>
		protected override void OnInitialize()
		{
			// Evaluated lazily on every read, so anything bound to it follows the icon while it
			// moves.
			iconPositionRef = new FunctionValue<Vector2>(() => (Vector2)@_.Icon.TryRectTransform().GetScreenPosition(true));
			iconSpriteRef = new FunctionValue<Image>(() => @_.Icon);
			UILinks.InitLinks(@_, gameObject);
			base.OnInitialize();

			// Store starting position, so we can return it after drag/action away from craft window
			RectTransform iconTransform = @_.Icon.TryRectTransform();
			// Remember the icon's home, because OnDragOut reparents the icon to the window and
			// ToInitialState must restore it.
			initIconParent = iconTransform.parent;
			initIconPosition = iconTransform.anchoredPosition3D;

			// Listen event system/controller sent by unity to interact with this button
			// Subscribe to input events [touch actions]
			EventListener.TrySubscribe(OnEventTrace);
			// Initialize indicator
			@_.Animator.Rebind();

			HintManager.Mono.RegisterHint(this, HintManager.CraftContextHint, this, new HintOptions()
			{
				xOffset = -120
			}, @_.Icon.TryRectTransform());
		}
        #endregion


        #region View Update

        protected override void OnEnable()
        {
            base.OnEnable();
            // Resetting on enable returns an icon that was left dragged out when the view was
            // hidden.
            BlocksRaycasts = true;
            ToInitialState();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            ReleaseTutorialFinger();
        }

		protected override void LateUpdate()
		{
			base.LateUpdate();
            // The time-of-day check runs every frame only while visible, and only the entry owning
            // the finger repaints the tutorial each frame.
            if (!Visible) return;
			UpdateDayNightItems();
            if (finger == null || !Equals(finger.owner)) return;
	
			if (Visible) RepaintTutorial();
			else ReleaseTutorialFinger();
		}

		private void UpdateDayNightItems()
		{
			// Empty or undefined items have no job timing to track.
			if (item.IsEmpty || item.IsUndefined) return;
			bool isSuitable = IsSuitableTime;
			if (isSuitable != isAvailableByDayTime)
			{
				isAvailableByDayTime = isSuitable;
				SetDirty();
			}			
		}

		/// <summary>
		/// Entries that are not jobs, or that have no player, always count as suitable, and harvest
		/// tools stay usable whatever time the job needs.
		/// </summary>
		protected bool IsSuitableTime
		{
			get
			{
				JobEntity job = item.AsJob();
				if (job == null) return true;
				if (window.Data.Player == null) return true;

				TimeOfDay localTimeOfDay = window.Data.Player.City.LocalTimeOfDay;
				return job.CanExistByDayTime(localTimeOfDay) || toolType == ToolType.Harvest; // harvestable
			}
		}

		/// <summary>
		/// Example: a Plant job whose conditions hold but which needs night while it is day gives a
		/// day/night container at alpha 1, unlocked false, the night widget shown and the icon
		/// container at alpha 0.3; if its conditions failed, the container alpha would be 0.03.
		/// </summary>
		protected override void OnRepaint()
		{
			if (!initialized) return;
			base.OnRepaint();

			// Start as unlocked and showing the item itself; each tool case below may override
			// both.
			unlocked = true;
			view = item;

			bool switchAllowed = true;
			var player = window.Data.GetPlayerOrMock();
			bool showContractCount = false;
			JobEntity viewJob = null;
			
			switch (toolType)
			{
				case ToolType.Plant:
					switch (item.type)
					{
						case GameEntityType.JOB:
							viewJob = item.AsJob();
							// A job that may start without paying shows at least its price.
							// Example: an inventory of 2 against a main price of 5 shows 5.
							showContractCount = FieldToolManager.AllowStartJobWithoutPaying(viewJob);
							view = viewJob.GetIconView(); // maybe overrided by player...
							unlocked = viewJob.conditionEntities.SatisfyAll(player);
							break;

						case GameEntityType.ARTIFACT:
							view = item;
							break;
					}
					break;

				case ToolType.Harvest:
					// Harvest shows the hook icon and never shows a label.
					view = GameEntity.Hook;
					switchAllowed = false;
					break;

				case ToolType.Destroy:
					viewJob = item.AsJob();
					unlocked = viewJob.conditionEntities.SatisfyAll(player);
					// Destroy shows and counts the main price entity of the job instead of the job
					// itself.
					view = viewJob.GetMainPrice().entity;
					switchAllowed = false;
					break;
			}

			isAvailableByDayTime = IsSuitableTime;
			// The container alpha is set before the time-of-day check is folded into unlocked, so
			// it dims only for unmet conditions.
			@_.DayNightContainer.alpha = unlocked? 1f : 0.03f;
			unlocked &= isAvailableByDayTime;
			if (viewJob != null)
			{
				@_.NightWidget.TrySetActive(viewJob.timeOfDay == TimeOfDay.Night && !isAvailableByDayTime);
				@_.DayWidget.TrySetActive(viewJob.timeOfDay == TimeOfDay.Day && !isAvailableByDayTime);
				@_.IconContainerCanvas.alpha = isAvailableByDayTime? 1f : 0.3f;
			}
			int count = player.Inventory.Count(view);

			if (showContractCount)
			{
				GameEntityCount mainPrice = viewJob.GetMainPrice();
				if (count < mainPrice.count)
				{
					count = mainPrice.count;
				}
			}

			// Counts the queue slots whose front contract is this job; once that count reaches the
			// quest's MaxSteps, the blink stops and the entry locks. Example: MaxSteps 2 with two
			// slots already holding this job locks it.
			hasQuestForItem = ContextWindow.Mono.HasQuestForEntity(item);

			IQuestTaskEntity quest = ContextWindow.Mono.GetQuestForEntity(item);
			if (quest != null)
			{
				int questStepMax = quest.MaxSteps;
				int questStep = 0;
				for (int i = 0; i < window.@_.Queue.slotViews.size; ++i)
				{
					uGUICraftContextSlotView qt = window.@_.Queue.slotViews.array[i];
					if(qt.queue == null) continue;
					PlayerContract peek = qt.queue.PeekContact;
					if (peek == null) continue;
					JobEntity jobEntity = peek.JobEntity;
					if (jobEntity == null)continue;
					if(jobEntity != item) continue;
					
					questStep++;
					if (questStep >= questStepMax)
					{
						hasQuestForItem = false;
						unlocked = false;
						break;
					}
				}
			}

			// Only an unlocked Plant entry shows its label.
			switchAllowed &= unlocked;
			@_.Label.Activate(switchAllowed);
			if (switchAllowed)
			{
				@_.Label.SetText(view.Localize());
			}

			bool countable = CanShowCount(viewJob);
			@_.Value.Activate(countable);
			if (countable)
			{
				// The count is written with group separators and no decimals.
				@_.Value.SetText(count.ToString("N0"));
			}
			
			

			// Repaint icon
			IHaveIcon refObject = view.AsObject() as IHaveIcon;
			// The sprite comes from the view's object when that object implements IHaveIcon;
			// otherwise null is passed, as ReleaseResources also does.
			GameResources.NextOverrideSprite(@_.Icon, refObject);

			@_.Style.SetState(unlocked ? ColorState.NORMAL : ColorState.DISABLED);
			@_.Icon.SetAlpha(unlocked ? 1f : 0.25f);
			UpdateBlink();
			RepaintTutorial();
		}

	


		/// <summary>
		/// A count needs an unlocked job entry, and FORCE_HIDE_COUNTER overrides every reason to
		/// show it: the job's own counter, the Destroy tool and the FEEDING tag.
		/// </summary>
		private bool CanShowCount(JobEntity job)
		{
			if (!unlocked) return false;
			if (job == null)
			{
				return false;
			}
			if (job.HasTag(GameTags.FORCE_HIDE_COUNTER))
			{
				return false;
			}
			return job.ShowCounter() || toolType == ToolType.Destroy || job.HasTag(GameTags.FEEDING);
		}

		/// <summary>
		/// Blinks while a quest targets the item; otherwise it rewinds the motion to 0, drops the
		/// override and zeroes the burn so no tint is left behind.
		/// </summary>
		protected void UpdateBlink()
		{
			uGUIColorBurnMotion motion = @_.ColorMotion;
			if (hasQuestForItem)
			{
				motion.UseOverrideByName(UICreationTools.BLINK);
				motion.Continue();
			}
			else
			{
				motion.AdvanceTo(0f);
				motion.ClearOverride();
				motion.LazyControl.Burn = 0f;
			}
		}
		#endregion

		#region Reset

		/// <summary>
		/// Reset all unit data to initial state.
		/// </summary>
		[ContextMenu("To Initial State")]
		public void ToInitialState()
		{
			// Skipped before initialization, since the icon's home parent and position have not
			// been captured yet.
			if (!initialized) return;
			CancelTouch(this);
			freeMove = false;
			isTool3D = false;
			BlocksRaycasts = true;

			Image icon = @_.Icon;
			icon.raycastTarget = true;

			RectTransform transform = icon.TryRectTransform();
			transform.SetParent(initIconParent);
			transform.anchoredPosition3D = initIconPosition;

			// The capture flag is only written once the animator is initialized.
			if (@_.Animator.isInitialized)
			{
				@_.Animator.SetBool("capture", false);
			}

			window.SlotCapture(false);
			transform.localScale = Vector3.one;
			RectTransform container = @_.IconContainerCanvas.TryRectTransform();
            container.localScale = Vector3.one;
			Dispatcher.Emit(new HintEvent()
			{
				target = this
			}, "HideHint");
        }
		#endregion


		#region  Tutorial 

		/// <summary>
		/// The finger is used only during the primary tutorial; otherwise any finger this entry
		/// owns is released.
		/// </summary>
		private void RepaintTutorial()
		{
			var player = window.Data.GetPlayerOrMock();
			if (player.Tutorial.IsPrimaryTutorial())
			{
				OnTutorialRepaint();
			}
			else
			{
				ReleaseTutorialFinger();
			}
		}

        /// <summary>
        /// For Plant entries, only an item with a quest stays unlocked here; without one, the
        /// finger is released. Jobs also collect the buildings the job relates to, and these decide
        /// the hint: a gesture across buildings, or a single tap.
        /// </summary>
        private void OnTutorialRepaint()
        {
			switch (item.type)
			{
				case GameEntityType.JOB:
					if (allBuildings == null)
					{
						allBuildings = new DynamicArray<PlayerBuilding>();
					}
					else
					{
						allBuildings.Clear();
					}

					TaskService.GetJobBuildings(item.AsJob(), toolType == ToolType.Harvest, allBuildings);
					if (toolType == ToolType.Harvest) break;
					if (toolType == ToolType.Destroy) break;
					unlocked = hasQuestForItem;
					if (!unlocked) goto stop;
					break;
				case GameEntityType.ARTIFACT:
					if (toolType == ToolType.Harvest) break;
					if (toolType == ToolType.Destroy) break;
					unlocked = hasQuestForItem;
					allBuildings = null;
					if (!unlocked) goto stop;
					break;
				
			}
            PlayerBuilding builder = window.Data.Construction;

			if (finger == null)
            {
                finger = uGUIRegistry.Get<uGUITutorialFinger>();
				if (finger == null) return;
			}
            // Another entry already owns the shared finger, so this one leaves it alone.
            if (finger != null && finger.owner != null)
            {
	
                return;
            }

	
            if (allBuildings != null && allBuildings.size > 1)
            {
	            finger.owner = this;
				// Rotates the list until the construction building comes first. Example: [A, B,
				// builder] becomes [builder, A, B], assuming Pop takes the last element.
				if (allBuildings.Contains(builder))
				{
					while (allBuildings[0] != builder)
				        allBuildings.Insert(0, allBuildings.Pop());
				}

				if (harvestGesture != null)
				{
					harvestGesture.Stop();
				}
				else
				{
					harvestGesture = new HarvestGesture();
				}
				harvestGesture.Start(allBuildings, LiveValue.Convert<Vector2, Vector3>(iconPositionRef, pos => pos), iconSpriteRef.Value);
            }
            else
            {
	            if (harvestGesture != null)
	            {
		            harvestGesture.Stop();
	            }
                PlayerContract contract = builder.contractQueue[index];
                // Taps only when this slot has no contract, or has a complete one while the queue
                // view is inactive.
                if (!(contract == null || contract.IsComplete() && !window.@_.Queue.IsActive)) goto stop;
	            finger.owner = this;
	            finger.SetRotation(0f);
	            finger.SetFinger(FingerType.Tap);
                finger.SetupGhostResource(iconSpriteRef.Value);
                // Both ends are live values, so the finger follows the icon and the drop target as
                // they move.
                finger.moveMotion.from.UseLive(iconPositionRef);
                finger.moveMotion.to.UseLive(window.DropTarget);
                finger.Open();
            }
			return;
			stop:
			ReleaseTutorialFinger();
        }

        /// <summary>
        /// Only the owner may release the finger, and releasing also disposes the harvest gesture.
        /// </summary>
        private void ReleaseTutorialFinger()
		{
			if (finger == null || !Equals(finger.owner))
				return;

			finger.owner = null;
			finger.Close();
			allBuildings = null;
			harvestGesture.TryDispose();
			harvestGesture = null;
		}
		#endregion

		#region Input Handling

		/// <summary>
		/// Scroll events are routed first so the list still scrolls under the item. Locked entries
		/// still show hints and reset, but never reach drag handling.
		/// </summary>
		private void OnEventTrace(uGUIEventListener source)
		{
			uGUIEventListener.RouteScrollRectEvent(source);
			switch (source.EventType)
			{
				case EventTriggerType.EndDrag:
					ToInitialState();
					break;

				case EventTriggerType.PointerDown:
					if (toolType == ToolType.Plant)
					{
						Dispatcher.Emit(new HintEvent()
						{
							target = this
						}, "ShowHint");
					}
					if (unlocked)
					{
						@_.Animator.SetBool("capture", true);
					}
					window.SlotCapture(false);
					break;

				case EventTriggerType.PointerUp:
					if (toolType == ToolType.Plant)
					{
						Dispatcher.Emit(new HintEvent()
						{
							target = this
						}, "HideHint");
					}
					@_.Animator.SetBool("capture", false);
					break;
			}

			if (!unlocked) return;

			OnEventTrace2D(source);
		}

		/// <summary>
		/// Until the drag-out, the icon stays put and only the total vertical drag is watched.
		/// After it, the icon follows the pointer, minus the grab offset. Example: a pointer at
		/// (300,200) with an offset of (10,-5) puts the icon at screen (290,205).
		/// </summary>
		private void OnEventTrace2D(uGUIEventListener source)
		{
			RectTransform icon = @_.Icon.TryRectTransform();

			switch (source.EventType)
			{
				case EventTriggerType.PointerClick:
					break;
				case EventTriggerType.Drag:
					Vector2 iconScreenPosition = (Vector2)icon.GetScreenPosition(true);
					Vector2 dragPoint = source.PointerData.position - pointerOffset;
					Vector2 delta = dragPoint - iconScreenPosition;
					if (!freeMove)
					{
						delta.x = 0;
						Vector2 total = source.PointerData.GetTotalDelta();
						if (BRARIMEXMath.Abs(total.y) > 40f)
						{
							OnDragOut();
						}
					}
					else
					{
						Vector3 position = icon.GetRootCanvas().ScreenToCanvasPosition(iconScreenPosition + delta);
						icon.SetPosition(position);
					}
					break;

				case EventTriggerType.BeginDrag:
					// Each drag starts locked, with the grab offset taken relative to the icon.
					pointerOffset = source.PointerData.position - (Vector2)icon.GetScreenPosition(true);
					freeMove = false;
					break;
			}
		}

		/// <summary>
		/// The icon is reparented to the window, keeping its world position, and it stops taking
		/// raycasts, so drop targets under it receive the pointer. A Plant entry whose queue holds
		/// more than one contract returns before the hint is hidden and leaves isTool3D false; the
		/// zones stay on through SetActiveTouch.
		/// </summary>
		private void OnDragOut()
		{
			window.SlotCapture(true);
			RectTransform icon = @_.Icon.TryRectTransform();
			icon.SetParent(window.transform, true);
			SetActiveTouch(this);
			freeMove = true;
			BlocksRaycasts = false;
			@_.Icon.raycastTarget = false;
			switch (toolType)
			{
				case ToolType.Destroy:
					isTool3D = true;
					FieldToolManager.Mono.PlantItem(view, item, null);
					break;

				case ToolType.Harvest:
					isTool3D = true;
					FieldToolManager.Mono.HarvestItem(view, item);
					break;

				case ToolType.Plant:
					if (!IsPlant) return;
					isTool3D = true;
					FieldToolManager.Mono.PlantItem(view, item, window.Data.Construction);
					window.ActivateZones(true);
					break;

				default:
					isTool3D = false;
					window.ActivateZones(true);
					break;
			}
			Dispatcher.Emit(new HintEvent()
			{
				target = this
			}, "HideHint");
		}
		#endregion
		
		/// <summary>
		/// True when the construction building's queue holds at most one contract, so the item is
		/// planted directly rather than queued.
		/// </summary>
		public bool IsPlant
		{
			get
			{
				var building = window.Data.Construction;
				int max = building.contractQueue.MaxCapacity;
				return max <= 1;
			}
		}

		/// <summary>
		/// Used by automation: the entry must be unlocked and active, and a Plant entry also needs
		/// a quest for its item.
		/// </summary>
		public bool IsAvailable
		{
			get
			{
				if (!unlocked)
				{
					return false;
				}
				if (!IsActive)
				{
					return false;
				}

				switch (toolType)
				{
					case ToolType.Plant:
						return ContextWindow.Mono.HasQuestForEntity(item);

					case ToolType.Harvest:
						return true;

					case ToolType.Destroy:
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// For a Plant job: with no current contract, a contract is created at the building's
		/// maximum level, and the action fails when payment is needed and the withdraw check is
		/// negative. A complete contract is instead finished by clicking the placed building's
		/// centre on screen. Every other path drags the item out and finishes the drag.
		/// </summary>
		public IUnitAction Resolve(IAutomationActor actor)
		{


			PlayerBuilding builder = window.Data.Construction;
			switch (toolType)
			{
				case ToolType.Plant:
					switch (item.type)
					{
						case GameEntityType.JOB:
							if (builder.Contract == null)
							{
								JobEntity job = item.AsJob();
								PlayerContract contract = ContextWindow.Mono.CreateContract(builder, builder.ContractMaxLevel, job);
								if (contract != null && !FieldToolManager.AllowStartJobWithoutPaying(job) &&
								    contract.CanWithdraw(GameService.ActivePlayer, out var missing) < 0)
								{
									return UnitAction.Failure;
								}
							}
							else if(builder.Contract.IsComplete())
							{
								Vector3 point = CameraControl.Mono.camera.WorldToScreenPoint(builder.GetPlacingBuilding().BuildingMovementResult.CenterPoint);
								MouseAutomation.ClickAsync(PointerEventData.InputButton.Left, point);
								return UnitAction.Success;
							}
							break;
					}
					break;
				
			}

			OnDragOut();

			IPromise complexDragAction = FinishDrag().AsPromise();
			return new PromiseUnitAction(complexDragAction);
		}

		/// <summary>
		/// Emulate player behavior how he/she click icon, drag, and launch a contract.
		/// This is so fast than normal human.
		/// </summary>
		private IEnumerator FinishDrag()
		{
			// With the field tool active, a fake touch casts a ray at the drop target for one
			// frame, stops the drag, and waits half a second; otherwise the contract is launched
			// on the window directly.
			if (FieldToolManager.Mono.IsActive)
			{
				DragToolManager.Mono.fakeTouchEvent = true;
				Vector2 dropTarget = window.DropTarget.Value;
				Ray ray = CameraControl.Mono.camera.ScreenPointToRay(dropTarget);
				DragToolManager.Mono.SetRay(ray, false);
				yield return null;
				DragToolManager.Mono.StopDrag();
				DragToolManager.Mono.fakeTouchEvent = false;

				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				window.LaunchCraftContract();
			}
		}

		/// <summary>
		/// <see cref="IAutomationUnit"/>
		/// </summary>
		public IAutomationBehavior Behavior { get { return this; } }

		/// <summary>
		/// Hiding also gives up the tutorial finger, so a hidden entry keeps no hint running.
		/// </summary>
		public void Show(bool isShowed)
		{
			Animator animator = @_.Animator;
			if (animator != null && animator.isInitialized)
			{
				@_.Animator.SetBool("show", isShowed);
			}

			if (!isShowed)
			{
                ReleaseTutorialFinger();
            }
        }

		/// <summary>
		/// Clears the icon's sprite override by passing a null source.
		/// </summary>
		public void ReleaseResources()
		{
			if (!initialized) return;
			GameResources.NextOverrideSprite(@_.Icon, null);
		}

		RectTransform IHintable.RectTransform => this.RectTransform;
	}
}
