/*
 * Sets up the game's dependency container when the context initializes. It sends Console output to
 * Unity's logger, initializes static tables, and binds services, controllers, store
 * implementations and event-to-command mappings. It also attaches open handlers to every uGUI
 * window as it initializes. OnInitialize runs these steps in a fixed sequence, and OnLaunch
 * separately starts the asset system. Writers created during setup go into a shared disposables
 * list, which is emptied through Disposer when the runtime reports quitting.
 */
using System;
using System.IO;
using Brineria.MVCS;
using BRARIMEX;
using Project.Game.Services;
using System.Collections.Generic;
using BRARIMEX.Collections;
using Brineria.ResourceSystem;
using Brineria.Game.IAP;
using Brineria.UI.uGUI;
using Brineria.Game.UI.uGUI;
using UnityEngine;
using Project.Game.UI.uGUI.Windows.Kakamora;
using BRARIMEX.ServiceLocation;
using BRARIMEX.ServiceLocation.Syntax;
using Brineria.Game.UI.uGUI.Windows.Achievements;
using Brineria.Game.UI.Windows.MauiChallenge;
using Project.Game.L10n;
using Brineria.Game.DLC;
using Project.Game.UI;
using Brineria.Game.UI;
using Project.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.Game.UI.uGUI.Windows.Store;
using Project.Game.UI.uGUI.Windows.HUD;
using Brineria.Game.UI.uGUI.Windows;
using Project.Game.UI.uGUI.Windows.HUD.CharWidgets;
using Project.Game.Commands;
using Brineria.Game.Commands;
using Brineria.Game.UI.uGUI.Windows.Collections;
using Project.Game.UI.uGUI.Windows.HUD.Events;
using Brineria.Game.Controllers;
using Project.Game.Automation;
namespace Brineria.Game
{
	public class GameContext : UnityContext
	{
		// Fields
		protected readonly IList<IDisposable> disposables = new DynamicArray<IDisposable>();

		// Constructors
		public GameContext()
		{
		}

		// Methods
		protected override void OnInitialize()
		{
			// Base context setup runs before any of the bindings below are added on top of it.
			base.OnInitialize();
			
			// Logging is redirected first, so Console writes made by the later setup steps reach
			// Unity's log during play.
			InitLogging();
			
			InitTypes();
			
			SetupExtensions();
			
			InitServices();
			
			InitControllers();
			
			BindCommands();
			
			InitiResourceTracker();
			
			// Ties the disposal of everything collected in disposables to application quit.
			Runtime.Main.OnQuiting += OnApplicationQuiting;
		}
		
		protected override void OnLaunch()
		{
			base.OnLaunch();
			
			// The asset system is initialized with a null argument at launch, not during
			// OnInitialize.
			ResourceProviderRouterScriptable.InitializeAssetSystem(null);
		}
		
		private void InitLogging()
		{
			// Outside play mode, Console is left as it was and nothing is added to disposables.
			if (Application.isPlaying == false) return;
			
			var output = new UnityLogWriter(LogType.Log);
			var error = new UnityLogWriter(LogType.Error);
			
			Console.SetOut(output);
			Console.SetError(error);
			
			// Both writers are kept so quit can dispose them, which detaches their logger and
			// turns later writes into no-ops.
			disposables.Add(output);
			disposables.Add(error);
		}
		
		private void InitTypes()
		{
			ResourceUtility.Initialize();
			
			GameConstants.Initialize();
		}
		
		private void InitServices()
		{
			(this as IContext).Bind<IDlcGameInfo>().To<DlcGameInfo>();
			// These two services are handed to Runtime as ready-made instances, unlike the type
			// bindings below.
			Runtime.Submit(new GameTimeEventService());
			Runtime.Submit(new CityEventService());
			
			// Store bindings depend on platform type choices made in GetStoreType and
			// GetStoreVerifierType.
			InitStoreServices();
			
			Bind(typeof(Brineria.MVCS.Routing.ITokenizationContext)).ToType(typeof(Brineria.Game.Routing.GameTokenizer)).AsSingleton();
			// Binding a concrete type to itself as a singleton makes every resolution of that type
			// share one instance.
			Bind(typeof(Project.Game.Services.NewsHubService)).ToType(typeof(Project.Game.Services.NewsHubService)).AsSingleton();
			Bind(typeof(UpdateGameContoller)).ToType(typeof(UpdateGameContoller)).AsSingleton();
			Bind(typeof(global::Brineria.Game.UI.uGUI.Windows.Achievements.AchievementsViewModel)).ToType(typeof(global::Brineria.Game.UI.uGUI.Windows.Achievements.AchievementsViewModel)).AsSingleton();
			Bind(typeof(global::Brineria.Game.UI.Windows.MauiChallenge.MauiChallengeViewModel)).ToType(typeof(global::Brineria.Game.UI.Windows.MauiChallenge.MauiChallengeViewModel)).AsSingleton();
			Bind(typeof(global::Project.Game.UI.uGUI.Windows.Kakamora.KakamoraViewModel)).ToType(typeof(global::Project.Game.UI.uGUI.Windows.Kakamora.KakamoraViewModel)).AsSingleton();
			Bind(typeof(ILocaleService)).ToType(typeof (LocaleService)).AsSingleton();
			Bind(typeof(ILocaleProvider)).ToType(typeof(PreciseLocaleProvider)).AsSingleton();
			
			this.Injection<PlayerStorageService>();
			this.Injection<GameSaveWorker>();
			this.Injection<JsonService>();
			this.Injection<ContractService>();
		}
		
		private void InitControllers()
		{
			(this as IContext).TieType<PlayerProf, ProfController>();
			
			// Controllers are registered in this sequence, each through the same Injection call
			// used for services.
			this.Injection<LoadingController>();
			this.Injection<AnalyticsController>();
			this.Injection<DateOfBirthController>();
			this.Injection<SessionController>();
			this.Injection<SessionStatsController>();
			this.Injection<AppMessageController>();
			this.Injection<LocalNotificationsController>();
			this.Injection<global::Project.Game.Controllers.SettingsController>();
			this.Injection<HardwareInputContoller>();
			this.Injection<ABTestingController>();
			this.Injection<GameSfxService>();

			this.Injection<ChallengeViewController>();
			this.Injection<global::Project.Game.Automation.AutomationAnalyticsController>();
			this.Injection<GameSfxController>();
			this.Injection<PlayerCollectionsWatcher>();
			
			this.Injection<PlayerStatsController>();
			this.Injection<SaveController>();
			this.Injection<PlayerController>();
			this.Injection<SfxFabricController>();
			this.Injection<DlcController>();
			
			(this as IEventContainer).Tie<Brineria.Game.UI.IView>(ViewEvent.INITIALIZE, SubscribeWindow);
		}

		private void BindCommands()
		{
			// Each typed event is mapped to a command type, so emitting the event runs that
			// command.
			this.BindEvent<DoCompleteTradeTaskEvent>().To<CompleteTradeTaskCommand>();
			this.BindEvent<DoCompleteWorldTradeEvent>().To<CompleteWorldTradeCommand>();
			this.BindEvent<ShowExpandTerritoryEvent>().To<ShowTerritoryExpandCommand>();
			this.BindEvent<ShowExpandStorageEvent>().To<ShowExpandStorageCommand>();
			// Here an event ID, not an event type, selects the command.
			this.BindEvent(CollectionEvent.READY).To<ShowCollectionReadyCommand>();
			this.BindEvent<ShowCollectionEvent>().To<ShowCollectionCommand>();
			
			
			(this as IContext).TieType<TimeOfDayEvent, SwitchTimeOfDayCommand>(TimeOfDayEvent.BUY_SHIFT);
			(this as IContext).TieType<ShowQuestHintEvent, ShowQuestHintCommand>();
			(this as IContext).TieType<HideQuestHintEvent, HideQuestHintCommand>();
			
			// The same event type feeds two commands, chosen by its LAUNCHED or READY_TO_OPEN ID.
			this.BindEvent<PlayerChestEvent>(PlayerChestEvent.LAUNCHED).To<ChestLaunchedCommand>();
			this.BindEvent<PlayerChestEvent>(PlayerChestEvent.READY_TO_OPEN).To<ChestReadyToOpenOpennedCommand>();
			(this as IContext).TieType<PlayerChest, ChestInstantlyOpenedCommand>(PlayerChest.OPEN_INSTANTLY);
			
			(this as IContext).TieType<OfferRewardsEvent, ShowOfferRewardsCommand>(OfferRewardsEvent.SHOW_REWARDS);
			(this as IContext).TieType<PaymentRewardEvent, ShowPaymentRewardCommand>(PaymentRewardEvent.SHOW_PAYMENT_REWARDS);

			this.BindEvent<ConstructionSelectedEvent>().To<StartBuildingCommand>();
			
			this.BindEvent<ShowTerritoryExpansionEvent>().To<ShowTerritoryExpansionCommand>();
			
			(this as IContext).TieType<PlayerProf, ProfLevelUpCommand>(ProfEvent.TRY_LEVEL_UP);
			this.BindEvent(Project.Game.UI.uGUI.Windows.PetInfo.PetInfoEvents.FEED_PET_BY_PET_SNACK).To<Assets.Project.Game.Commands.FeedPetBySnackCommand>();
			this.BindEvent(OfferEvent.BUY_INVOKE).To<AcceptSpecialOfferCommand>();
			(this as IContext).TieType<OfferEvent, OpenOfferCommand>();

			(this as IEventContainer).Subscribe(DateOfBirthEvent.VERIFY_SUCCESS).To(() =>
			{
				// Once the date of birth is verified, quest assistance moves on to its next step.
				QuestService.NextQuestAssist();
			});
			
			this.BindEvent(PaymentEvents.DO_PURCHASE).To<PurchasePayment>();
			this.BindEvent<PaymentErrorEvent>().To<HandlerPaymentErrorCommand>();
			this.BindEvent<SwitchLanguageEvent>().To<SwitchLanguageCommand>();
			
			// The discount start, session start and done IDs each route to their own handler
			// command.
			this.BindEvent(DiscountViewEvents.SHOW_DISCOUNT_BANNER).To<ShowDiscountBanner>();
			this.BindEvent(PlayerDiscount.START).To<HandleDiscoutStartCommand>();
			this.BindEvent(PlayerDiscount.SESSTION_START).To<HandleDiscoutSessionStartCommand>();
			this.BindEvent(PlayerDiscount.DONE).To<HandleDiscoutDoneCommand>();
		}

		private void SubscribeWindow(Brineria.Game.UI.IView view)
		{
			// Views that are not uGUIWindow get no handlers; each window gets three separate
			// EVENT_OPEN callbacks.
			var window = view as uGUIWindow;
			if (window != null)
			{
				// Any window opening asks quest hints to re-check their restrictions.
				window.Events.AddEvent(uGUIObject.EVENT_OPEN, (element) => Context.Game.EmitID(ShowQuestHintCommand.UPDATE_HINT_RESTRICTIONS));
				window.Events.AddEvent(uGUIObject.EVENT_OPEN, (element) =>
				{
					// Store, bank, not-enough-resources and loading windows may open without
					// disturbing an active move edit.
					if(element is StoreUI)
						return;
					if (element is IBankWindow)
						return;

					if (element is uGUINotEnoughResourcesWindow)
						return;

					if (element is InGameLoading)
						return;

					var moveWindow = element is uGUIMoveContextWindow;
					var storeWindow = WindowService.MoveContextWindow;
					
					// For example, when a quest window opens while the move-context window is
					// active, editing is cancelled with false. Opening the move window itself
					// never cancels.
					if (moveWindow == false && storeWindow != null && storeWindow.GetActive())
					{
						StartBuildingCommand.CancelEditing(false);
					}
				});
				window.Events.AddEvent(uGUIObject.EVENT_OPEN, (element) =>
				{
					// While the primary tutorial is running, window opens do not refresh character
					// widgets.
					if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial()) return;
					
					// HUD parts and the widgets themselves are skipped, so their own opening does
					// not trigger another widget update.
					if (element is ICharWidget) return;
					if (element is TaskHintUI) return;
					if (element is uGUIHUDWindow) return;
					if (element is PlayerPropertiesHUD) return;
					if (element is ContextWidgetHUD) return;
					
					CharWidgetsEvent.UPDATE.Emit();
				});
			}
		}
		
		private void InitStoreServices()
		{
			// A null type skips the binding. The getters below return fixed Google Play types, so
			// both bindings are made.
			var storeType = GetStoreType();
			
			if(storeType != null)
				Bind(typeof(Brineria.Game.IAP.IStoreService)).ToType(storeType).AsSingleton();

			var storeVerifierType = GetStoreVerifierType();
			
			if(storeVerifierType != null)
				Bind(typeof(IStoreVerifier)).ToType(storeVerifierType).AsSingleton();
				
		}
		
		private void InitiResourceTracker()
		{
		}

		private void SetupExtensions()
		{
			SetupNativeActivity(this);
		}
		
		private static void SetupNativeActivity(IContext context)
		{
			// Native activity requests resolve to one shared Android implementation.
			context.Bind(typeof(INativeActivity)).ToType(typeof(AndroidActivity)).AsSingleton();
		}

		private static Type GetStoreType()
		{
			return typeof(Brineria.Game.IAP.GooglePlayStore);
		}
		
		private static Type GetStoreVerifierType()
		{
			return typeof (GooglePlayCyteraVerifier);
		}

		private void OnApplicationQuiting()
		{
			// Disposes every collected writer in one pass.
			Disposer.DisposeList(disposables);
		}

		/// <summary>
		/// A TextWriter that turns Console Write and WriteLine calls into Unity log entries of a
		/// fixed LogType, each tagged "Console:".
		/// </summary>
		private class UnityLogWriter : TextWriter
		{
			// Fields
			private ILogger _logger;
			private readonly LogType _logType;

			// Constructors
			public UnityLogWriter(LogType logType)
			{
				_logType = logType;
				// The logger is captured once at construction and kept until disposal.
				_logger = Debug.logger;
			}

			// Properties
			public override System.Text.Encoding Encoding => System.Text.Encoding.Unicode;

			// Methods
			public override void Write(string value)
			{
				// Each Write call becomes its own log entry, so partial writes are not joined into
				// a single line.
				if (_logger != null) _logger.Log(_logType, "Console:", value);
			}

			public override void WriteLine(string value)
			{
				if (_logger != null) _logger.Log(_logType, "Console:", value);
			}

			protected override void Dispose(bool disposing)
			{
				// Clearing the logger makes writes after disposal silently do nothing.
				_logger = null;
				base.Dispose(disposing);
			}
		}
	}
}
