/*
 * Drives a panel for a work contract held in WorkExecutionWindowData. OnRepaint uses the
 * contract's view state to choose which of the Ready, Execute and CompleteNow buttons is visible,
 * and fills in the title, icon and progress. UpdateDynamicValues runs every LateUpdate, and also
 * during Pending repaints; it tracks the state and the ability to speed up in prevState and
 * canCompleteNow, calling SetDirty when either changes. Clicks and focus loss are forwarded with
 * Data to the shared WorkExecutionWindowTools instance, and the window closes after a successful
 * collection or a click outside.
 */
using System;
using CityBuilder.Buildings.Data;
using Fabric;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;
using Brineria.Motion;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Unity;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.Game.UI.uGUI.Windows
{
	public class uGUIWorkExecutionWindow : uGUIWindow
	{
		#region Linker

		/// <summary>
		/// Once the base links are set up, color blinking is turned on for all three action
		/// buttons, plus an image effect on CompleteNow.
		/// </summary>
		public class Linker : BottomProgressLinker
		{
			public override void Initialize()
			{
				base.Initialize();
				Ready.RequireColorBlink = true;
				Execute.RequireColorBlink = true;
				CompleteNow.RequireColorBlink = true;
				CompleteNow.RequireImageEffect = true;
			}
		}
		public readonly Linker _ = new Linker();
		#endregion

		#region Fields (protected)
		/// <summary>
		/// Holds the last view state seen; a change calls SetDirty so OnRepaint chooses the visible
		/// button again.
		/// </summary>
		protected ContractState prevState = ContractState.None;
		protected ITicket workersClockTicket = null;
		protected bool canCompleteNow = false;
		protected readonly Reference iconRef;
		#endregion

		#region Props
		public WorkExecutionWindowData Data            { get { return GetLazyViewDataAs<WorkExecutionWindowData>(); } }
		public WorkExecutionWindowTools Tools          { get { return WorkExecutionWindowTools.Mono; } }
		#endregion

		#region Constructors
		protected uGUIWorkExecutionWindow()
			: base()
		{
			retryEventsWhenClickOut = true;

			iconRef = Reference.Create(x =>
			{
				_.DefaultObject.Icon.SetOverrideSprite(x.AsSprite());
			});
		}
		#endregion

		#region Overrides
		protected override void OnVisibleChanged()
		{
			base.OnVisibleChanged();

			if (workersClockTicket != null)
			{
				workersClockTicket.IsActive = Visible;
			}
		}
		protected override MotionComponent CreateDefaultVisibilityMotion()
		{
			MotionComponent result = base.CreateDefaultVisibilityMotion();
			result.Playback.Options.Duration(0.5f);

			return result;
		}
		protected override void OnInitialize()
		{
			windowType = WindowType.Unknown;

			_.InitLinks(gameObject);
			base.OnInitialize();

			// The hide ticket is created only once UIService is available, which is why
			// OnVisibleChanged checks it for null.
			BRARIMEX.ServiceLocation.Services.Wait(typeof(UIService), (locator, service) =>
			{
				workersClockTicket = (service as UIService).CreateHideTicket(GameHoverType.CreatureWorkClock);
				workersClockTicket.IsActive = Visible;
			});

			_.Ready.Events.TrySubscribe(EventTriggerType.PointerClick, OnReadyClick);
			_.Execute.Events.TrySubscribe(EventTriggerType.PointerClick, OnExecuteClick);
			_.CompleteNow.Events.TrySubscribe(EventTriggerType.PointerClick, OnCompleteNowClick);
		}
		protected override void InitializeVisibilityMotion()
		{
			base.InitializeVisibilityMotion();

			TransformMoveMotion move = _.GameObject.RequireComponent<TransformMoveMotion>(x =>
			{
				// The window starts one zone height below LocalPosition and eases back up over 0.5
				// s; for example, a 250-unit zone starts at y = -250.
				x.from.UseConstant(new Vector3(0.0f, -(_.ZoneSize ?? RectTransform).GetLocalSize().y, 0.0f));
				x.to.UseConstant(LocalPosition);
				x.Playback.Ease.UseBackEase(0.3f, EasingMode.EaseOut);

				x.Playback.Options.Duration(0.5f);
			});

			visibilityMotions.Add(move);
			move.AdvanceTo(0.0f);
		}
		protected override void OnRepaint()
		{
			base.OnRepaint();

			PlayerContract contract = Data.Contract;
			ContractState state = contract != null ? contract.ViewState : ContractState.None;
			ItemEntity item = contract == null ? null : contract.ProductionItem;
			// With no contract or no production item, the icon path falls back to the default
			// AssetUri.
			AssetUri itemIcon = item == null ? default(AssetUri) : item.GetIconPath();

			//		BUTTONS
			_.Ready.CanvasGroup.SetVisible(state == ContractState.Ready);
			// Ready, Pending and Working each show their one matching button, and every other
			// state shows none.
			_.Execute.CanvasGroup.SetVisible(state == ContractState.Pending);
			_.CompleteNow.CanvasGroup.SetVisible(state == ContractState.Working);

			_.Title.SetText(GetTitleText());
			GameResources.NextSprite(iconRef, itemIcon);

			switch (state)
			{
				case ContractState.None:
					{
						_.Progress.Slider.SetValue(0);
						_.Progress.ValueText.SetText(null);
						break;
					}
				case ContractState.Pending:
					{
						if (contract == null)
						{
							break;
						}

						_.Execute.Label.SetText("Do!");
						_.Progress.ValueText.SetText(TextService.Formatters.GetTime(contract.GetContractDuration()));
						_.Progress.Slider.SetValue(contract.GetProgress());

						// Calling UpdateDynamicValues here can flip prevState or canCompleteNow
						// and so mark the window dirty again.
						UpdateDynamicValues();
						break;
					}
				case ContractState.Working:
					{
						if (contract == null)
						{
							break;
						}

						_.CompleteNow.Label.SetText("Speed Up!");
						_.CompleteNow.Value.SetText(contract.GetCoinsPriceToForce().ToString("N0"));
						_.CompleteNow.Style.SetState(canCompleteNow ? ColorState.NORMAL : ColorState.DISABLED);
						break;
					}
				case ContractState.Ready:
					{
						_.Ready.Label.SetText("Collect!");
						_.Progress.Slider.SetValue(1);
						_.Progress.ValueText.SetText(TextService.Common.Complete);
						break;
					}
			}
		}
		protected override void LateUpdate()
		{
			base.LateUpdate();
			UpdateDynamicValues();
		}

		protected override void OnClickOut(uGUIEventListener source)
		{
			// A click outside notifies Tools as a focus loss would, then closes the window.
			Tools.OnLostFocus(Data);
			this.Close(true);
		}
		protected override void OnLostFocus(FocusScope scope)
		{
			base.OnLostFocus(scope);
			Tools.OnLostFocus(Data);
		}

		/// <summary>
		/// After the placement and interaction checks, this calls ContractService.InitContract on
		/// the building before reading FinishedByBoosting, and it does so on every LateUpdate
		/// through UpdateDynamicValues.
		/// </summary>
		protected bool CanCompleteNow()
		{
			PlayerContract contract = Data.Contract;
			if (contract == null)
			{
				return false;
			}

			PlayerBuilding building = contract.Construction;
			IPlacingBuilding placingBuilding = BuildService.FindObject(building);
			if (placingBuilding == null || placingBuilding.InteractionsBlocked)
			{
				return false;
			}

			ContractService.InitContract(building);
			if (contract.FinishedByBoosting)
			{
				return false;
			}

			return true;
		}
		private void UpdateDynamicValues()
		{
			PlayerContract contract = Data.Contract;
			ContractState state = contract != null ? contract.ViewState : ContractState.None;

			if (Property.Set(ref prevState, state))
			{
				SetDirty();
			}

			if (Property.Set(ref canCompleteNow, CanCompleteNow()))
			{
				SetDirty();
			}

			switch (state)
			{
				case ContractState.Working:
				case ContractState.Ready:
					{
						// Time left is truncated to whole seconds, and a value of zero or below
						// shows the Complete text instead of a time.
						int timeLeftSeconds = (int)contract.view.ViewTimeLeft().TotalSeconds;
						_.Progress.ValueText.SetText(timeLeftSeconds > 0 ? TextService.Formatters.GetTime(timeLeftSeconds) : TextService.Common.Complete);
						_.Progress.Slider.SetValue(contract.view.ViewProgress);
						break;
					}
			}

			// The style is applied every frame so the CompleteNow button follows canCompleteNow
			// between repaints.
			_.CompleteNow.Style.SetState(canCompleteNow ? ColorState.NORMAL : ColorState.DISABLED);
		}
		private string GetTitleText()
		{
			PlayerContract contract = Data.Contract;
			ItemEntity item = contract == null ? null : contract.ProductionItem;
			if (item != null)
			{
				return Lang.GetText(item.Name);
			}
			// The title is empty when there is no contract or no production item.
			return string.Empty;
		}

		private void OnExecuteClick(uGUIEventListener source)
		{
			Tools.OnExecuteClick(Data);
		}
		private void OnReadyClick(uGUIEventListener source)
		{
			// A result of zero or more from Tools.OnReadyClick counts as collected and closes the
			// window, while a negative result keeps it open.
			bool collected = (Tools.OnReadyClick(Data) >= 0);
			if (collected)
			{
				this.Close(true);
			}
		}
		private void OnCompleteNowClick(uGUIEventListener source)
		{
			// Clicks are ignored while the button is styled as disabled.
			if (!canCompleteNow)
			{
				return;
			}

			Tools.OnCompleteNowClick(Data);
		}
		#endregion
	}
}
