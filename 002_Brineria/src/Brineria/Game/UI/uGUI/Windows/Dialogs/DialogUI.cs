/*
 * Shows a scripted dialog as a sequence of speeches. Each speech is drawn in the left or right
 * panel chosen by its alignment, with a character animation, text and an optional button.
 * StartDialog sets speechID to -1 and advances it to 0. Taps, back presses, buttons and automation
 * then advance it further, and passing the last speech closes the window and clears the 3D views.
 * While the window is open, HUD visibility tickets are raised, and each speech may focus on an
 * entity after the previous focus is released. ProfBubbleUI separately follows a professional on
 * screen and routes its trade button.
 */
#pragma warning disable 1591
namespace Brineria.Game.UI.uGUI.Windows.Dialogs {
	using System;

	
	using Brineria;
	using Brineria.UI;
	using Brineria.MVCS;
	using Brineria.Motion;

	using static Brineria.Motion.Tween;

	using Brineria.Game.UI.Windows;
	using Brineria.Game.UI.uGUI.Windows.Dialogs.Elements;
	using Brineria.Game.Controllers;
	using Brineria.Game.AI.Runtime;
	
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	using CityBuilder.Buildings;
	using CityBuilder.Buildings.Data;
	using Project.Game.UI.uGUI.Windows.HUD;

	using Brineria.UI.uGUI;
	using BRARIMEX;
	using BRARIMEX.Extensions;
	
	using Brineria.Game.Controllers.Focuses_Controllers;
	using Brineria.Automation;

	using Brineria.Game.Commands;


	/// <summary>
	/// data holds the dialog and the current speech index, and focusHandler holds the focus taken
	/// for the current speech. OpenHandler switches the three lazy tickets on and CloseHandler
	/// switches them off.
	/// </summary>
	public class DialogUI : uGUIWindow, IBackTouchReceiver, IState<SpeechView> {
		public readonly Links @_ = new Links();

		protected SpeechView data;
		protected IDisposable focusHandler;

		[ChildContainerState(typeof(DialogAlign))]
		protected DataViewCollection<SpeechEntity> states = new DataViewCollection<SpeechEntity>();

		protected Tickets.Ticket.Lazy notVisibleHud = GameTickets.NotVisibleHUD.GetLazy();
		protected Tickets.Ticket.Lazy notVisibleLeftWidgets = ContextWidgetHUD.NotVisibleLeftWidgets.GetLazy();
		protected Tickets.Ticket.Lazy notVisibleCharWidgets = ContextWidgetHUD.NotVisibleCharWidgets.GetLazy();

		/// <summary>
		/// ClearData runs first, so data holds a SpeechView with a null dialog before anything
		/// reads it.
		/// </summary>
		protected override void OnInitialize() {
			ClearData();

			base.OnInitialize();

			this.@_.InitLinks(this.gameObject);

			states.MapState(DialogAlign.Left, @_.LeftState);
			states.MapState(DialogAlign.Right, @_.RightState);

			@_.LeftState.onNextSpeach += NextSpeachHandler;
			@_.RightState.onNextSpeach += NextSpeachHandler;

			EventListener.AddEvent(EventTriggerType.PointerClick, AnyTochHandler);

			this.Events.AddEvent(EVENT_OPEN, OpenHandler);
			this.Events.AddEvent(EVENT_CLOSE, CloseHandler);
		}

		void CloseHandler(uGUIObject obj) {
			this.notVisibleHud.IsActive = false;
			this.notVisibleLeftWidgets.IsActive = false;
			this.notVisibleCharWidgets.IsActive = false;
		}

		protected override MotionComponent CreateDefaultVisibilityMotion() {
			var motion = base.CreateDefaultVisibilityMotion();
			motion.Playback.Options.Duration(0.01f);

			return motion;
		}

		void OpenHandler(uGUIObject obj) {
			this.notVisibleHud.IsActive = true;
			this.notVisibleLeftWidgets.IsActive = true;
			// Character widgets stay visible only when the dialog shows assist.
			this.notVisibleCharWidgets.IsActive = !data.dialog.ShowAssist;
		}

		/// <summary>
		/// Automation passes a null source. With no current speech the dialog is finished;
		/// otherwise the dialog advances unless the speech is waiting on its button.
		/// </summary>
		void AnyTochHandler(uGUIEventListener source) {
			var speech = GetCurrentSpeach();
			if(speech != null) {
				if(speech.showButton) {
					//we expect the user to click the button they intend to activate, so clicking anywhere else will NOT auto-activate
					return;
				}

				this.NextSpeachHandler();
			} else {
				this.FinishDialog();
			}
		}

		/// <summary>
		/// Shows the current speech in the panel matching its alignment. DIALOG_SHOW fires only for
		/// speech 0, and SPEECH_SHOW fires for every speech. In assist mode a construction target
		/// lets the character widgets show. If FocusOnEntity returns no handler, they are hidden
		/// again.
		/// </summary>
		protected void ProcessDialog() {
			var curSpeach = GetCurrentSpeach();
			if (curSpeach == null) {
				Clear3DViews();
				return;
			}

			states.SetState(curSpeach.align, curSpeach);
			// Releases the previous speech's focus before this speech takes a new one below.
			UnfocusHandler();

			if (data.speechID == 0) {
				SpeechView.DIALOG_SHOW.Emit(this.data.dialog);
			}
			SpeechView.SPEECH_SHOW.Emit(this.data);

			if (data.dialog.ShowAssist && curSpeach.focusTarget.type == GameEntity.CONSTRUCTION) {
				this.notVisibleCharWidgets.IsActive = false;
			}

			this.focusHandler = TaskService.FocusOnEntity(curSpeach.focusTarget, data.dialog.ShowAssist);

			if (this.focusHandler == null) {
				this.notVisibleCharWidgets.IsActive = true;
			}
		}

		/// <summary>
		/// Disabling resets data to an empty dialog and drops any focus, so the next dialog must be
		/// started through StartDialog.
		/// </summary>
		protected override void OnDisable() {
			base.OnDisable();
			ClearData();
			UnfocusHandler();
		}

		private void NextSpeachHandler() {
			UnfocusHandler();

			var hasRemaining = TryShowNextSpeach();
			if (!hasRemaining) {
				this.FinishDialog();
			}
		}

		private void UnfocusHandler() {
			this.focusHandler.TryDispose();
			this.focusHandler = null;
		}

		/// <summary>
		/// speechID is advanced before the bounds check. With 3 speeches the IDs go -1, 0, 1, 2,
		/// and the call that moves the ID to 3 returns false, so the caller finishes the dialog. A
		/// null dialog also returns false.
		/// </summary>
		private bool TryShowNextSpeach() {
			var dialog = data.dialog;
			if (dialog == null) {
				return false;
			}

			data.speechID += 1;

			var speachCount = dialog.speeches.Count;
			if (data.speechID >= speachCount) {
				return false;
			}

			this.ProcessDialog();
			QuestService.HideQuestHint();

			return true;
		}

		private void ClearData() {
			SetData(new SpeechView(null));
		}

		private SpeechEntity GetCurrentSpeach() {
			var curDialog = data.dialog;
			if (curDialog == null) {
				return null;
			}

			return curDialog.speeches.GetByIndex(data.speechID);
		}

		/// <summary>
		/// Closes the window, then empties the 3D views of both panels.
		/// </summary>
		private void FinishDialog() {
			this.Close(true);
			Clear3DViews();
		}

		private void Clear3DViews() {
			@_.LeftState.Clean();
			@_.RightState.Clean();
		}

		#region DialogUI API methods

		/// <summary>
		/// Initialize runs first so the links and panel states exist. TryShowNextSpeach moves from
		/// -1 to speech 0 and shows it. If the dialog has no speeches, nothing is shown and the
		/// window is not closed here.
		/// </summary>
		public void StartDialog(DialogEntity dialog) {
			this.Initialize();
			ClearData();
			SetData(new SpeechView(dialog));

			TryShowNextSpeach();
		}

		#endregion


		public SpeechView GetData() {
			return data;
		}

		public void SetData(SpeechView value) {
			data = value;
		}

		public override bool IsAutomationAvailable() {
			return Visible;
		}

		/// <summary>
		/// Automation acts like a tap anywhere, so a speech waiting on its button is not advanced,
		/// and the action still reports success.
		/// </summary>
		protected override IUnitAction ResolveAutomationBody(IAutomationActor actor) {
			AnyTochHandler(null);
			return UnitAction.Success;
		}

		/// <summary>
		/// The dialog keeps focus while the HUD is in tutorial mode.
		/// </summary>
		public override bool CanLoseFocus(FocusScope scope, object other) {
			if(!base.CanLoseFocus(scope, other)) {
				return false;
			}

			if(HUDWindow.Mono.IsTutorial) {
				return false;
			}

			return true;
		}

		#region IBackTouchReceiver

		/// <summary>
		/// A back press advances the speech even when a button is showing, unlike a tap.
		/// </summary>
		public void OnBackTouched() {
			NextSpeachHandler();
		}

		#endregion



		public class Links : UILinksStore {
			public DialogViewState LeftState { get { return RequireView<DialogViewState>("left-state"); } }
			public DialogViewState RightState { get { return RequireView<DialogViewState>("right-state"); } }
		}
	}
}

namespace Brineria.Game.UI.uGUI.Windows.Dialogs.Elements {
	using System;
	using System.Linq;


	using Brineria;
	using Brineria.UI;
	using Brineria.MVCS;
	using Brineria.Motion;
	
	using UnityEngine;

	using Project.Game.UI.uGUI.Controllers;
	using Brineria.Game.AI.Runtime;
	using Brineria.Game.UI.Symbols;
	using BRARIMEX;
	using BRARIMEX.Utility;

	/// <summary>
	/// One side panel of the dialog, filled from the current SpeechEntity by UpdateState. Button
	/// taps are forwarded through onNextSpeach, which DialogUI subscribes to.
	/// </summary>
	public class DialogViewState : State<SpeechEntity> {
		public const string DEFAULT_ANIMATION = "calm_pose";

		public Action onNextSpeach;

		public readonly Links @_ = new Links();

		protected override void OnInitialize() {
			base.OnInitialize();

			@_.InitLinks(this.gameObject);

			@_.Buttons.onButtonTap += () => { this.onNextSpeach(); };

			@_.ReactionView.TryGameObject().SetActive(true);
		}

		/// <summary>
		/// The button data is set only when the speech shows a button. The text and the continue
		/// prompt come from TextService keys, and the prompt has a fallback string.
		/// </summary>
		public override void UpdateState() {
			@_.Buttons.SetVisible(this.Data.showButton);
			if (this.Data.showButton) {
				@_.Buttons.SetData(this.Data.buttonType, this.Data.buttonKey);
			}
			
			@_.DialogText.SetText(TextService.GetText(this.Data.textKey));
			@_.ContinueText.SetText(TextService.GetText("DIALOG_TAP_TO_CONTINUE", "Tap to continue"));

			var profData = GameData.GetProfessionalById(this.Data.profID);
			@_.CharName.Label.SetText(profData.Localize());

			this.UpdateProfReaction();
		}

		private void UpdateProfReaction() {
			@_.ReactionView.SetupProfAnimation(this.Data.profID, this.Data.reaction, DEFAULT_ANIMATION);
		}

		/// <summary>
		/// Clears the 3D character view by giving it no next view.
		/// </summary>
		public void Clean() {
			@_.ReactionView.SetNextView(null);
		}

		public class Links : UILinksStore {
			public RectView3D ReactionView { get { return GetComponentByObject<RectView3D>("3d-view"); } }
			public IUIText DialogText { get { return RequireCacheByObject<IUIText>("dialog-text", UIFactory.GetTextFunc); } }
			public IUIText ContinueText { get { return RequireCacheByObject<IUIText>("continue-text", UIFactory.GetTextFunc); } }
			public ButtonsView Buttons { get { return RequireView<ButtonsView>("buttons"); } }
			public ButtonLinks CharName { get { return RequireLinks<ButtonLinks>("char-name"); } }
		}
	}

	/// <summary>
	/// Shows the blue or the green button, chosen by DialogButtonType, with the given label key.
	/// Both buttons raise the same onButtonTap.
	/// </summary>
	public class ButtonsView: View {
		public readonly Links @_ = new Links();
		
		public Action onButtonTap;
		
		[Veil.SelectStateAttribute(typeof(DialogButtonType))]
		protected DataViewCollection<string> states = new DataViewCollection<string>();

		protected override void OnInitialize() {
			base.OnInitialize();
			@_.InitLinks(this.gameObject);
			states.MapState(DialogButtonType.Blue, @_.BlueActionButton);
			states.MapState(DialogButtonType.Green, @_.GreenActionButton);
			@_.BlueActionButton.onTap += () => { onButtonTap(); };
			@_.GreenActionButton.onTap += () => { onButtonTap(); };
		}

		public void SetData(DialogButtonType buttonType, string buttonKey) {
			states.SetState(buttonType, buttonKey);
		}


		public class Links : UILinksStore {
			public ButtonViewState BlueActionButton { get { return RequireView<ButtonViewState>("blue-action-button"); } }
			public ButtonViewState GreenActionButton { get { return RequireView<ButtonViewState>("green-action-button"); } }
		}
	}

	/// <summary>
	/// Data is a text key, and UpdateState sets the button label from it.
	/// </summary>
	public class ButtonViewState : State<string> {
		public Action onTap;
		protected AnimatedButton button = new AnimatedButton(); 

		protected override void OnInitialize() {
			base.OnInitialize();
			button.InitLinks(this.gameObject);

			button.SubscribeClick(() => { onTap(); });
		}

		public override void UpdateState() {
			button.Label.SetText(TextService.GetText(this.Data));
		}

	}
}

namespace Brineria.Game.UI.uGUI.Windows.Dialogs {
	using System;
	
	using Brineria;
	using Brineria.UI;
	using Brineria.MVCS;
	using Brineria.Game.AI.Runtime;

	/// <summary>
	/// SpeechView is a value type, so GetData returns a copy, while DialogUI changes speechID on
	/// its own field. The constructor sets speechID to -1 so that the first advance lands on speech
	/// 0.
	/// </summary>
	public struct SpeechView {

		public DialogEntity dialog;
		public int speechID;

		/// <summary>
		/// Event routes for showing dialogs and speeches, shared by all values of this type.
		/// </summary>
		private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(SpeechView), "ui/dialog");
		public static readonly EventTemplate<DialogEntity> DIALOG_SHOW = (EventTemplate<DialogEntity>)routes.Require("/show");
		public static readonly EventTemplate<SpeechView> SPEECH_SHOW = (EventTemplate<SpeechView>)routes.Require("/speech/show");

		public SpeechView(DialogEntity dialog) {
			this.dialog = dialog;
			this.speechID = -1;
		}
	}
}

namespace Brineria.Game.UI.uGUI.Windows.Dialogs {
	using System;

	using Brineria;
	using Brineria.UI;
	using Brineria.MVCS;
	using Brineria.Motion;

	using static Brineria.Motion.Tween;

	using Brineria.Game.UI.Windows;
	using Brineria.Game.UI.uGUI.Windows.Dialogs.Elements;
	using Brineria.Game.Controllers;
	using Brineria.Game.AI.Runtime;
	
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	using CityBuilder.Buildings;
	using CityBuilder.Buildings.Data;
	using Project.Game.UI.uGUI.Windows.HUD;

	using Brineria.UI.uGUI;
	using BRARIMEX;
	
	using Brineria.Game.Controllers.Focuses_Controllers;
	using Brineria.Game.Commands;
	using BRARIMEX.Utility;

	/// <summary>
	/// Data for a professional's speech bubble. The trade properties are computed from game state
	/// on every read, not stored.
	/// </summary>
	public struct ProfBubbleData {
		public string speech;

		public PlayerProf prof;
		public RuntimeProfessional profView;

		public bool HasTradeButton {
			get { return this.HasChallengeTrade || this.HasTradeQuest || this.HasIslandTrade; }
		}

		public bool HasTradeQuest {
			get {
				return this.profView != null && this.profView.HasQuest();
			}
		}

		/// <summary>
		/// Location already returns only available locations, so this comes down to whether the
		/// trader lives here.
		/// </summary>
		public bool HasIslandTrade {
			get {
				var location = this.Location;
				if (location != null && location.IsAvailable) {
					return location.LivesHere;
				}

				return false;
			}
		}

		/// <summary>
		/// Finds the trader by the professional's id, then that trader's location in the active
		/// player's city. Returns null when any step finds nothing or the location is unavailable.
		/// </summary>
		public PlayerTraderPresence Location {
			get {
				var visit = GameData.Traders.GetByKey2(this.prof.ProfId);
				var trader = visit != null ? GameService.ActivePlayer.Traders.GetTrader(visit) : null;
				if (trader != null) {
					var location = trader.GetTraderLocation(GameService.ActivePlayer.City.ID);
					if (location != null && location.IsAvailable) return location;
				}

				return null;
			}
		}

		public bool HasChallengeTrade {
			get {
				return NpcCityManager.Mono.IsChallengeHost(this.prof);
			}
		}
	}

	/// <summary>
	/// A bubble window placed over the professional in every LateUpdate. It closes when it loses
	/// focus.
	/// </summary>
	public class ProfBubbleUI : uGUIWindow, IState<ProfBubbleData>, IBackTouchReceiver, IWindow<ProfBubbleData> {
		protected ProfBubbleData data;
		protected IState<ProfBubbleData> view;

		protected override void OnInitialize() {
			base.OnInitialize();
			this.view = this.gameObject.RequireRemoteComponent<ProfBubbleView>();
			this.view.Dispatcher.Tie(ProfBubbleView.TradeClicked, this.TradeClickHandler);
		}

		#region IState<PorfBubbleData> implementation

		public ProfBubbleData GetData() {
			return data;
		}

		/// <summary>
		/// Initialize ensures view exists before the data is passed on and the window is marked
		/// dirty.
		/// </summary>
		public void SetData(ProfBubbleData value) {
			this.Initialize();
			this.data = value;
			view.SetData(value);
			this.SetDirty();
		}

		#endregion

		/// <summary>
		/// Checked in a fixed order: island trader first, then trade quest, then challenge trade.
		/// At most one of them is opened.
		/// </summary>
		private void TradeClickHandler() {
			StartBuildingCommand.CancelEditing(false);
			if (data.HasIslandTrade) {
				this.ShowIslandTrader();
			} else if (this.data.HasTradeQuest) {
				this.ShowQuestAssist();
			} else if (this.data.HasChallengeTrade) {
				this.ShowChallengeTrade();
			}
		}

		private void ShowChallengeTrade() {
			// Picks an event window by the name of the current behavior's flow entity; any other
			// name opens nothing.
			var currentBehavtiors = this.data.profView.BehaviorController.CurrentBehavior as IHaveFlowEntity;
			uGUIWindow window = null;
			switch (currentBehavtiors.FlowEntity.name) {
				case "OCEAN_TRADE_EVENT_START":
					window = WindowService.OceanFestWindow;
					break;
				case "KAKAMORA_EVENT_START":
					window = WindowService.KakamoraEventWindow;
					break;
			}
			if (window != null) {
				window.FocusObject.Focus();
				window.Open(true);
			}
		}

		private void ShowIslandTrader() {
			FocusService.Mono.UI.Blur(false);

			var window = WindowService.IslandTraderUI;
			if (window == null) {
				return;
			}

			var location = data.Location;
			if (location == null) {
				return;
			}

			// Location is computed again here from game state.
			window.presenceData = data.Location;
			window.Open(true);
		}

		/// <summary>
		/// Assists only when the quest is a static trade quest line and the player has it. A
		/// negative assist result is logged.
		/// </summary>
		public void ShowQuestAssist() {
			var currentQuest = this.data.profView.QuestEntity;
			var staticQuest = currentQuest as StaticQuestEntity;
			var playerQuest = GameService.ActivePlayer.Quests.GetPlayerQuest(currentQuest, true);
			if (staticQuest != null && staticQuest.IsTradeQuestLine && playerQuest != null) {
				var trader = playerQuest.NextTask();
				if (TaskService.TaskAssist(trader) < 0) {
					Debug.LogError("Can't assist NPC trade task");
				}
			}
		}

		protected override void OnLostFocus(FocusScope scope) {
			base.OnLostFocus(scope);
			this.Close(true);
		}

		protected override void LateUpdate() {
			base.LateUpdate();
			this.UpdateFollowPoint();
		}

		/// <summary>
		/// Without an attach point the bubble sits at the center of the canvas pixel rect.
		/// </summary>
		protected void UpdateFollowPoint() {
			if (this.data.profView == null) {
				return;
			}

			var attachPoint = this.data.profView.peopleView.bubbleAttachPoint;
			var targetPoint = attachPoint != null ? (Vector2)uGUITools.WorldToCanvasPosition(this.Canvas, attachPoint.position) : this.Canvas.pixelRect.center;
			uGUITools.SetPosition(this.RectTransform, targetPoint);
		}

		/// <summary>
		/// With a professional present, its focus is blurred instead of closing this window
		/// directly.
		/// </summary>
		public void OnBackTouched() {
			StartBuildingCommand.CancelEditing(false);
			if (this.data.profView != null) {
				this.data.profView.Focuser.Blur(true);
			} else {
				this.Close(true);
			}
		}
	}
}
