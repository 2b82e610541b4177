/*
 * Drives the panel for a building under construction. It reads the PlayerBuilding stored in
 * ViewData and mirrors its contract's view state into activeContractState. From that state it
 * shows a floor counter, a progress bar, and either a Ready button or two paid speed-up buttons
 * for coins and money. UpdateContractState and UpdateDynamicValues run every LateUpdate unless the
 * window is frozen, and they call SetDirty when the state or the ability to boost changes, so
 * OnRepaint rebuilds texts, button visibility and styles. Speed-up clicks go through CompleteNow
 * to ContractService.BoostConstruction, while the Ready click hands off to the building's icon
 * manager and closes the window.
 */
using System;
using CityBuilder.Buildings.Data;
using Fabric;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Unity;
using BRARIMEX.Utility;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;
using Brineria.Motion;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
	public class uGUIUnderConstructionWindow : uGUIWindow, IHaveZoneUI
	{
		#region Linker

		/// <summary>
		/// Resolves child UI elements by string key each time a property is read, so OnInitialize
		/// binds it with InitLinks before the rest of that method touches any of these getters.
		/// </summary>
		public class Linker : uGUIElement.ElementLinker
		{
			#region Links (get properties)
			public Text Title                                         { get { return GetComponentByObject<Text>("TITLE_TEXT"); } }
			public Text Info                                          { get { return GetComponentByObject<Text>("INFO_TEXT"); } }
			public Text Step                                          { get { return GetComponentByObject<Text>("STEP_TEXT"); } }
			public GameObject ObjectContainer                         { get { return this["OBJECT_CONTAINER"]; } }
			public AnimatedButton DefaultObject                       { get { return RequireLinks<AnimatedButton>("OBJECT_CONSTRUCTION", null); } }
			public ButtonBox Button                                   { get { return RequireLinks<ButtonBox>("BUTTON", null); } }
			public SliderLinks Progress                               { get { return RequireLinks<SliderLinks>("PROGRESS", null); } }
			public RectTransform ZoneSize                             { get { return this["ZONE_SIZE"].TryRectTransform(); } }
			#endregion

			public override void Initialize()
			{
				base.Initialize();
				// The template construction object is switched on as soon as the links are set up,
				// so the icon that iconRef later assigns is visible.
				DefaultObject.GameObject.Activate(true);
			}
		}
		public readonly Linker _ = new Linker();
		#endregion

		#region Constructors
		public uGUIUnderConstructionWindow()
			: base()
		{
			// This callback runs when GameResources.NextSprite in OnRepaint resolves the building
			// icon, and it puts the loaded sprite on the template object's icon image.
			iconRef = Reference.Create(x =>
			{
				_.DefaultObject.Icon.SetOverrideSprite(x.AsSprite());
			});
		}
		#endregion
		#region Fields
		/// <summary>
		/// Holds the last contract state seen and starts at None, so the first different state that
		/// UpdateContractState reads marks the window dirty.
		/// </summary>
		protected ContractState activeContractState = ContractState.None;
		/// <summary>
		/// Created asynchronously once UIService is available, so it stays null until then; this is
		/// why OnVisibleChanged checks for null.
		/// </summary>
		protected ITicket workersClockTicket = null;
		/// <summary>
		/// Holds the cached result of CanCompleteNow, refreshed each frame in UpdateDynamicValues;
		/// it gates CompleteNow and the enabled style of the speed-up buttons.
		/// </summary>
		protected bool canCompleteNow = false;
		protected readonly Reference iconRef;
		#endregion

		/// <summary>
		/// Kept in ViewData under ConstructionProperty rather than in a field, so the getter yields
		/// null when nothing is stored or the stored value is not a PlayerBuilding.
		/// </summary>
		public PlayerBuilding Construction
		{
			set { ViewData[ConstructionContextData.ConstructionProperty] = value; }
			get { return ViewData[ConstructionContextData.ConstructionProperty] as PlayerBuilding; }
		}

		#region Overrides
		#region Implementation of IHaveZoneUI
		public IRectZone ZoneUI { get { return uGUIController.Safely(this)._.ZoneUI; } }
		#endregion

		public override void AnimateVisibility(bool setVisible)
		{
			// The state is refreshed before the show or hide animation starts, so the content
			// matches the current contract as it appears.
			UpdateContractState();
			base.AnimateVisibility(setVisible);
		}
		protected override MotionComponent CreateDefaultVisibilityMotion()
		{
			MotionComponent result = base.CreateDefaultVisibilityMotion();
			result.Playback.Options.Duration(0.5f);

			return result;
		}
		protected override void InitializeVisibilityMotion()
		{
			base.InitializeVisibilityMotion();

			TransformMoveMotion move = _.GameObject.RequireComponent<TransformMoveMotion>(x =>
			{
				// The window slides up from one zone height below its resting LocalPosition, using
				// its own height when ZoneSize is missing; for example, a 300-unit-tall zone
				// starts the move at y = -300.
				x.from.UseConstant(new Vector3(0.0f, -(_.ZoneSize ?? RectTransform).GetLocalSize().y, 0.0f));
				x.to.UseConstant(LocalPosition);
				x.Playback.Ease.UseBackEase(0.3f, EasingMode.EaseOut);

				x.Playback.Options.Duration(0.5f);
			});

			visibilityMotions.Add(move);
			// Snaps the motion to its start so the window begins in the offset, hidden position.
			move.AdvanceTo(0.0f);
		}
		protected override void OnVisibleChanged()
		{
			base.OnVisibleChanged();

			if (workersClockTicket != null)
			{
				// The hide ticket follows visibility, so the creature work-clock hover is
				// suppressed only while this window is shown.
				workersClockTicket.IsActive = Visible;
			}
		}
		protected override void OnInitialize()
		{
			// Links are bound first because the rest of this method reads ZoneUI, GameObject and
			// Button through them.
			_.InitLinks(gameObject);
			base.OnInitialize();

			// Wait defers the callback until UIService is available; the new ticket then takes the
			// window's current visibility at once.
			BRARIMEX.ServiceLocation.Services.Wait(typeof(UIService), (locator, service) =>
			{
				workersClockTicket = (service as UIService).CreateHideTicket(GameHoverType.CreatureWorkClock);
				workersClockTicket.IsActive = Visible;
			});

			(_.ZoneUI as UnityEngine.Component).TryTransform().AttachTo(transform, true);
			// When the root carries a resize-by-content component, its container is pointed at
			// this window's own RectTransform.
			uGUIResizeByContent resize = _.GameObject.TryComponent<uGUIResizeByContent>();
			if (resize != null)
			{
				resize.Container = gameObject.TryRectTransform();
			}

			_.Button.Ready.Events.TrySubscribe(EventTriggerType.PointerClick, OnReadyClick);
			_.Button.Coins.Events.TrySubscribe(EventTriggerType.PointerClick, OnCoinsClick);
			_.Button.Money.Events.TrySubscribe(EventTriggerType.PointerClick, OnMoneyClick);
		}
		protected override void OnRepaint()
		{
			base.OnRepaint();
			// The state is refreshed first so that readyState, workingState and the switch below
			// all see the contract's current view state.
			UpdateContractState();

			PropertyCollection cache = ViewData;
			PlayerBuilding constraction = Construction;
			BuildingEntity building = constraction.GetBuilding();
			PlayerContract contract = constraction == null ? null : constraction.Contract;

			string mainText = ViewTools.construction.GetDisplayName(constraction);

			// A layout's floor count replaces the settings maximum; for example, MaxFloors 10 with
			// a 6-floor layout and 3 floors built gives "3 / 6", which is then placed into the
			// localized Floors format.
			int buildingMaxFloors = constraction.Building.Settings.MaxFloors;
			PlayerBuildingLayout layout = constraction.Layout;
			if (layout != null)
			{
				buildingMaxFloors = layout.GetFloors();
			}

			string constructionStep = string.Format("{0} / {1}", constraction.Floors, buildingMaxFloors);
			constructionStep = string.Format(ConstructinsWindowLang.Floors, constructionStep);

			int coinsPrice = 0;
			int moneyPrice = 0;

			bool readyState = activeContractState == ContractState.Ready;
			bool workingState = activeContractState == ContractState.Working;

			// A contract with forced expiration hides Ready and shows the speed-up buttons even
			// outside Working, as long as their price is above zero.
			bool forceExpired = contract != null && contract.view.Data.HasForceExpiration;

			if (contract != null)
			{
				coinsPrice = contract.GetCoinsPriceToForce();
				moneyPrice = contract.GetMoneyPriceToForce();
			}
			
			// For example, Working with a coin price of 50 and a money price of 0 shows only the
			// Coins button, and Ready without forced expiration shows only the Ready button.
			_.Button.Ready.GameObject.Activate(readyState && !forceExpired);
			_.Button.Coins.GameObject.Activate((forceExpired || workingState) && coinsPrice > 0);
			_.Button.Money.GameObject.Activate((forceExpired || workingState) && moneyPrice > 0);

			_.Title.SetText(mainText);
			_.Step.SetText(constructionStep);
			GameResources.NextSprite(iconRef, building.GetIconPath());

			switch (activeContractState)
			{
				case ContractState.Working:
					// Coin boosting is enabled only when the building can be interacted with now
					// and the contract was not already finished by boosting; money additionally
					// requires the tutorial to be off, the same rule that CompleteNow enforces.
					bool canCompleteWorkers = true;
					canCompleteWorkers &= canCompleteNow;
					canCompleteWorkers &= contract != null && !contract.FinishedByBoosting;

					AnimatedButton coinsButton = _.Button.Coins;
					coinsButton.Label.SetText("Speed Up!");
					if (contract != null)
					{
						coinsButton.Value.SetText(coinsPrice.ToString("N0"));
					}
					coinsButton.Style.SetState(canCompleteWorkers ? ColorState.NORMAL : ColorState.DISABLED);

					bool canCompleteMoney = canCompleteWorkers && !HUDWindow.Mono.IsTutorial;

					AnimatedButton moneyButton = _.Button.Money;
					moneyButton.Label.SetText("Speed Up!");
					if (contract != null)
					{
						string price = LackWindowTools.Mono.PretifyValue(moneyPrice);
						moneyButton.Value.SetText(price);
					}
					moneyButton.Style.SetState(canCompleteMoney ? ColorState.NORMAL : ColorState.DISABLED);
					break;
				case ContractState.Ready:
					_.Button.Ready.Label.SetText(TextService.BaseConstructionWindow.Open);
					break;
			}

			UpdateDynamicValues();
			// Button visibility and texts may have changed, so layouts are rebuilt right away,
			// first the button box and then the window, so that the outer size includes the
			// buttons.
			LayoutRebuilder.ForceRebuildLayoutImmediate(_.Button.GameObject.TryRectTransform());
			LayoutRebuilder.ForceRebuildLayoutImmediate(_.GameObject.TryRectTransform());
		}

		/// <summary>
		/// Returns true only when BuildService finds a placed object for the construction and that
		/// object's interactions are not blocked.
		/// </summary>
		protected bool CanCompleteNow()
		{
			PlayerBuilding construction = Construction;

			IPlacingBuilding building = BuildService.FindObject(construction);
			if (building == null)
			{
				return false;
			}
			if (building.InteractionsBlocked)
			{
				return false;
			}

			return true;
		}

		private void UpdateDynamicValues()
		{
			// SetDirty is requested only when Property.Set reports that the stored flag changed,
			// so a repaint does not happen every frame.
			if (Property.Set(ref canCompleteNow, CanCompleteNow()))
			{
				SetDirty();
			}

			PlayerBuilding construction = Construction;
			PlayerContract contract = construction == null ? null : construction.Contract;

			switch (activeContractState)
			{
				case ContractState.Pending:
					{
						// Pending shows the full contract duration with an empty bar.
						_.Progress.ValueText.SetText(TextService.Formatters.GetTime(contract.GetContractDuration()));
						_.Progress.Slider.SetValue(0);
						break;
					}
				case ContractState.Working:
					{
						// Time left is truncated to whole seconds; for example, 0.7 s left becomes
						// 0, so the label shows the Complete text.
						int timeLeftSeconds = contract != null ? (int)contract.view.ViewTimeLeft().TotalSeconds : 0;

						_.Progress.ValueText.SetText(timeLeftSeconds > 0 ? TextService.Formatters.GetTime(timeLeftSeconds) : TextService.Common.Complete);
						_.Progress.Slider.SetValue(contract.GetProgress());
						break;
					}
				case ContractState.Complete:
				case ContractState.Ready:
				case ContractState.None:
					{
						// Finished states, and the case with no contract, show a full bar with the
						// Complete text.
						_.Progress.Slider.SetValue(1);
						_.Progress.ValueText.SetText(TextService.Common.Complete);
						break;
					}
			}
		}
		private void UpdateContractState()
		{
			PlayerBuilding construction = Construction;
			PlayerContract contract = construction == null ? null : construction.Contract;
			// A missing building or a missing contract both map to None.
			ContractState cs = contract == null ? ContractState.None : contract.ViewState;

			if (Property.Set(ref activeContractState, cs))
			{
				SetDirty();
			}
		}
		/// <summary>
		/// Returns false without boosting when completion is not possible now, a visibility
		/// animation is running, or money is spent during the tutorial; otherwise it returns
		/// ContractService's result.
		/// </summary>
		private bool CompleteNow(CurrencyType currency)
		{
			if (!canCompleteNow)
			{
				return false;
			}
			if (IsVisibilityTransition)
			{
				return false;
			}

			if (currency == CurrencyType.Money && HUDWindow.Mono.IsTutorial)
			{
				return false;
			}

			// The window is marked dirty before the boost call, so it repaints even when the boost
			// returns false.
			SetDirty();

			PlayerBuilding construction = Construction;
			if (!ContractService.BoostConstruction(construction, currency))
			{
				return false;
			}

			return true;
		}

		protected override void Start()
		{
			base.Start();
			LayoutRebuilder.ForceRebuildLayoutImmediate(_.Button.GameObject.TryRectTransform());
			LayoutRebuilder.ForceRebuildLayoutImmediate(_.GameObject.TryRectTransform());
		}
		protected override void LateUpdate()
		{
			base.LateUpdate();

			// The Ready click sets a frozen window, and such a window skips these per-frame state
			// and progress updates.
			if (Frozen)
			{
				return;
			}

			UpdateContractState();
			UpdateDynamicValues();
		}
		#endregion Overrides

		#region Callbacks
		private void OnCoinsClick(uGUIEventListener source)
		{
			CompleteNow(CurrencyType.Coins);
		}
		private void OnMoneyClick(uGUIEventListener source)
		{
			CompleteNow(CurrencyType.Money);
		}
		private void OnReadyClick(uGUIEventListener source)
		{
			PlayerBuilding building = Construction;

			IPlacingBuilding target = BuildService.FindObject(building);
			if (target == null)
			{
				return;
			}

			UIBuildingControl buildingIconManager = target.BuildingIconManager;
			if (buildingIconManager != null)
			{
				buildingIconManager.OnOpenClick();
			}

			// Freezing stops LateUpdate from refreshing state while the close animation plays.
			Freeze();
			this.Close(true);
		}
		#endregion

		#region Embedded
		/// <summary>
		/// Groups the bottom action buttons; Initialize enables color blinking on Ready, Coins and
		/// Money, and the image effect on the two paid buttons.
		/// </summary>
		public class ButtonBox : UILinksStore
		{
			public AnimatedButton Ready   { get { return RequireLinks<AnimatedButton>("READY", null); } }
			public AnimatedButton Execute { get { return RequireLinks<AnimatedButton>("EXECUTE", null); } }
			public AnimatedButton Coins   { get { return RequireLinks<AnimatedButton>("COINS", null); } }
			public AnimatedButton Money   { get { return RequireLinks<AnimatedButton>("MONEY", null); } }

			public override void Initialize()
			{
				base.Initialize();
				Ready.RequireColorBlink = true;
				Coins.RequireColorBlink = true;
				Coins.RequireImageEffect = true;
				Money.RequireColorBlink = true;
				Money.RequireImageEffect = true;
			}
		}
		#endregion
	}
}
