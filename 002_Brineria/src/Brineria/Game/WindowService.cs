/*
 * Gives game code one static place to reach its windows, HUD widgets and canvas layers, each
 * resolved on first use and then reused. Most properties read a static field and, only when it is
 * null, ask WindowRegistry.Mono.GetWindow<T>() for the instance (or uGUIRegistry.Get<T>() for
 * several overlay widgets) and store it, so the cache is shared by every caller for the life of
 * the process. A lookup that returns null is not remembered, so the next read asks the registry
 * again; first access should therefore come after the registries hold the windows. A few static
 * methods build on these properties: picking a canvas layer, opening the bank on a tab, testing
 * for windows that block play, and reacting when a transfer has no room in the player's storage.
 */
using System;
using UnityEngine;
using Brineria.UI;
using Brineria.MVCS;
using Brineria.UI.uGUI;
using Brineria.Game.UI;
using Brineria.Game.Commands;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.Game.UI.uGUI.Windows.Achievements;
using Brineria.Game.UI.uGUI.Windows.AgeVerify;
using Brineria.Game.UI.uGUI.Windows.Chests;
using Brineria.Game.UI.uGUI.Windows.Collections;
using Brineria.Game.UI.uGUI.Windows.Expand.Territory;
using Brineria.Game.UI.uGUI.Windows.ForeignTraders;
using Brineria.Game.UI.uGUI.Windows.IslandTrader;
using Brineria.Game.UI.uGUI.Windows.Levelup;
using Brineria.Game.UI.uGUI.Windows.Offers;
using Brineria.Game.UI.uGUI.Windows.Territory;
using Brineria.Game.UI.uGUI.Windows.TradingTasks;
using Brineria.Game.UI.uGUI.Windows.Trading.World;
using Brineria.Game.UI.uGUI.Windows.WorldMap;
using Brineria.Game.UI.Windows.TimeControl;
using Brineria.Game.UI.Windows.MauiChallenge;
using Project.Game.UI.Windows.Loading;
using Project.Game.UI.uGUI.Windows;
using Project.Game.UI.uGUI.Windows.HUD;
using Project.Game.UI.uGUI.Windows.InfoBanner;
using Project.Game.UI.uGUI.Windows.Kakamora;
using Project.Game.UI.uGUI.Windows.News;
using Project.Game.UI.uGUI.Windows.OceanFest;
using Project.Game.UI.uGUI.Windows.PetInfo;
using Project.Game.UI.uGUI.Windows.PetJournal;
using Project.Game.UI.uGUI.Windows.RewardSplash;
using Brineria.Game.UI.uGUI.Windows.Bazaar;
using Brineria.Game.UI.uGUI.Windows.Dialogs;
using Brineria.Game.UI.uGUI.Windows.Trading.Canoe;
using BankWindow = Brineria.Game.UI.uGUI.Windows.BankWindow;

namespace Brineria.Game
{
	/// <summary>
	/// Only static members are declared, so the class is used without creating an instance, and
	/// every field below acts as a cache slot shared across the whole game.
	/// </summary>
	public class WindowService
	{
        /// <summary>
        /// Cache slots filled by the matching properties below; none of them is reset anywhere in
        /// this class, so once a lookup succeeds the same reference is handed out on every later
        /// read.
        /// </summary>
        protected static IHUDWindow							cacheHUDWindow;
        protected static IConstructionContextWindow			cacheContractWindow;
        protected static IBaseConstructionWindow				cacheBaseConstructionWindow;
        protected static BankWindow.BankWindow				        cacheBankWindow;
        protected static IProfsWindow							cacheCollectionsWindow;
        protected static IConstructionsWindow				cacheStoreUI;
        protected static IQuestWindow						cacheQuestWindow;
        protected static ILevelUpWindow						cacheLevelUpWindow;
        protected static IQuestCompleteWindow				cacheQuestCompleteWindow;
        protected static IPeopleDialogWindow					cachePeopleTalkWindow;
        protected static INextTierWindow						cacheNextTierWindow;
        protected static ILackWindow							cacheLackWindow;
        protected static IFinderWindow						cacheFinderWindow;
        /// <summary>
        /// Declared as the general IUIWindow, but the WorkersWindow property fills it by asking the
        /// registry for the concrete uGUIWorkersWindow type.
        /// </summary>
        protected static IUIWindow							cacheWorkersWindow;
        protected static uGUIProfContextWindow				cacheProfContextWindow;
        protected static uGUIWorkExecutionWindow				cacheWorkExecutionWindow;
        protected static uGUIUnderConstructionWindow			cacheUnderConstructionWindow;
        protected static uGUINotifyBottomWindow				notifyBottomWindow;
        protected static uGUIFlyingResources					flyResources;
        protected static uGUIObjectNamesController			objectNames;
        protected static uGUILoadingWindow					loadingWindow;
        protected static uGUITextEmitter						textEmitter;
        protected static ITutorialCompleteWindow				tutorialCompleteWindow;
        protected static uGUICreatureContextWindow			creatureContextWindow;
        protected static TradingCanoeUI						tradingCanoeUI;
        protected static uGUIMoveContextWindow				moveContextWindow;
        protected static uGUIExpandStorageWindow				expandStorageWindow;
        protected static uGUINotEnoughResourcesWindow		    notEnoughResourcesWindow;
        protected static VillageTradesUI						tradeTasksUI;
        protected static LockedBuildingInfoWindow            lockedBuildingInfoWindow;
        protected static PlayerPropertiesHUD				    playerPropertiesHUD;
        protected static WorldMarketUI						worldMarket;
        protected static CommunityFaleWindow 				bazaarWindow;
        protected static LevelupUI							levelupUI;
        protected static TuiCollectionsUI					tuiCollectionsUi;
        protected static PetCollectionsUI					petCollectionsUi;
        protected static WorldMapUI							worldMapUI;
        protected static ChestsUI							chestsUI;
        protected static TaskHintUI							taskHintUI;
        protected static ForeignTradersWindow				foreignTradersWindow;
        protected static DialogUI							dialogUI;
        protected static SettingsWindow						settingsWindow;
        protected static InfoDialogWindow					infoDialog;
        protected static TimeControlUI						timeControlUI;
        protected static IslandTraderUI						islandTraderUI;
        protected static AchievementsUI						achievementsUI;
        protected static MauiChallengeUI					mauiChallengeUI;
        protected static OfferWindow                         offerWindow;
        protected static uGUIInventoryWindow                 inventoryWindow;
        protected static ReputationLevelupUI                 reputationLevelupUI;
        protected static AgeVerifyUI                         ageVerifyUI;
        protected static ProfBubbleUI                        profBubble;
        protected static LockedTerritoryWindow               lockedTerritoryWindow;
        protected static TimeWidget                          timeWidget;

        protected static AboutUI                             aboutUi;
        protected static InGameLoading                       inGameLoading;
        protected static ContextWidgetHUD                    contextWidgetHUD;
        protected static NewsHubWindow                       newsHubWindow;
        protected static OceanFestWindow                     oceanFestWindow;
        protected static KakamoraEventWindow                 kakamoraEventWindow;
        protected static KakamoraRewardInfoWindow            kakamoraRewardInfoWindow;
        protected static KakamoraRewardsWindow               kakamoraRewardsWindow;
        protected static SplashUI                            splashUI;
        protected static InfoBannerWindow                    infoBannerWindow;
        protected static RewardsSplash                       rewardsSplash;
        protected static PetInfoWindow                       petInfoWindow;
        protected static PetJournalWindow                    petJournalWindow;
        protected static BuyPetFoodWindow                    buyPetFoodWindow;
        protected static CraftContextWindow                  craftWindow;

        /// <summary>
        /// Filled by HintLayer from GetLayer(CanvasLayer.Hints); stays null, and the scan is
        /// repeated on the next read, while no matching layer is registered.
        /// </summary>
        protected static Layer hintLayer;
        static Action hdc;

        /// <summary>
        /// The outer ?? skips the call once the field is set; on a miss GetWindow checks the same
        /// field again, queries the registry and writes the result back through the ref.
        /// </summary>
        public static PetInfoWindow PetInfoWindow{
	        get{
		        return petInfoWindow ?? GetWindow(ref petInfoWindow);
	        }
        }
        public static PetJournalWindow PetJournalWindow{
	        get{
		        return petJournalWindow ?? GetWindow(ref petJournalWindow);
	        }
        }
        public static CraftContextWindow CraftWindow{
	        get{
		        return craftWindow ?? GetWindow(ref craftWindow);
	        }
        }
        public static BuyPetFoodWindow BuyPetFoodWindow{
	        get{
		        return buyPetFoodWindow ?? GetWindow(ref buyPetFoodWindow);
	        }
        }
        /// <summary>
        /// Same lazy pattern written out inline: the assignment expression both stores the registry
        /// result in the field and returns it.
        /// </summary>
        public static RewardsSplash RewardsSplash{
	        get{
		        return rewardsSplash ?? (rewardsSplash = WindowRegistry.Mono.GetWindow<RewardsSplash>());
	        }
        }
        public static InfoBannerWindow InfoBannerWindow{
	        get{
		        return infoBannerWindow ?? (infoBannerWindow = WindowRegistry.Mono.GetWindow<InfoBannerWindow>());
	        }
        }
        public static KakamoraRewardsWindow KakamoraRewardsWindow{
	        get{
		        return kakamoraRewardsWindow ?? (kakamoraRewardsWindow = WindowRegistry.Mono.GetWindow<KakamoraRewardsWindow>());
	        }
        }
        public static KakamoraRewardInfoWindow KakamoraRewardInfoWindow{
	        get{
		        return kakamoraRewardInfoWindow ?? (kakamoraRewardInfoWindow = WindowRegistry.Mono.GetWindow<KakamoraRewardInfoWindow>());
	        }
        }
        public static KakamoraEventWindow KakamoraEventWindow{
	        get{
		        return kakamoraEventWindow ?? (kakamoraEventWindow = WindowRegistry.Mono.GetWindow<KakamoraEventWindow>());
	        }
        }
        public static OceanFestWindow OceanFestWindow{
	        get{
		        return oceanFestWindow ?? (oceanFestWindow = WindowRegistry.Mono.GetWindow<OceanFestWindow>());
	        }
        }
        public static NewsHubWindow NewsHubWindow{
	        get{
		        return newsHubWindow ?? (newsHubWindow = WindowRegistry.Mono.GetWindow<NewsHubWindow>());
	        }
        }
        public static ContextWidgetHUD ContextWidgetHUD{
	        get{
		        return contextWidgetHUD ?? (contextWidgetHUD = WindowRegistry.Mono.GetWindow<ContextWidgetHUD>());
	        }
        }
        public static InGameLoading InGameLoading{
	        get{
		        return inGameLoading ?? (inGameLoading = WindowRegistry.Mono.GetWindow<InGameLoading>());
	        }
        }
        public static AboutUI AboutUI{
	        get{
		        return aboutUi ?? (aboutUi = WindowRegistry.Mono.GetWindow<AboutUI>());
	        }
        }
        public static LockedTerritoryWindow LockedTerritoryWindow{
	        get{
		        return lockedTerritoryWindow ?? (lockedTerritoryWindow = WindowRegistry.Mono.GetWindow<LockedTerritoryWindow>());
	        }
        }
        public static LockedBuildingInfoWindow LockedBuildingInfoWindow{
	        get{
		        return lockedBuildingInfoWindow ?? (lockedBuildingInfoWindow = WindowRegistry.Mono.GetWindow<LockedBuildingInfoWindow>());
	        }
        }
        public static OfferWindow OfferWindow{
	        get{
		        return offerWindow ?? (offerWindow = WindowRegistry.Mono.GetWindow<OfferWindow>());
	        }
        }
        public static ReputationLevelupUI ReputationLevelupUI{
	        get{
		        return reputationLevelupUI ?? (reputationLevelupUI = WindowRegistry.Mono.GetWindow<ReputationLevelupUI>());
	        }
        }
        public static AchievementsUI AchievementsUI{
	        get{
		        return achievementsUI ?? (achievementsUI = WindowRegistry.Mono.GetWindow<AchievementsUI>());
	        }
        }
        public static InfoDialogWindow InfoDialogWindow {
	        get {
		        return infoDialog ?? (infoDialog = WindowRegistry.Mono.GetWindow<InfoDialogWindow>());
	        }
        }
        public static SettingsWindow SettingsWindow {
            get {
                return settingsWindow ?? (settingsWindow = WindowRegistry.Mono.GetWindow<SettingsWindow>());
            }
        }
        public static ForeignTradersWindow ForeignTradersWindow {
            get {
                return foreignTradersWindow ?? (foreignTradersWindow = WindowRegistry.Mono.GetWindow<ForeignTradersWindow>());
            }
        }
        public static IslandTraderUI IslandTraderUI {
            get {
                return islandTraderUI ?? (islandTraderUI = WindowRegistry.Mono.GetWindow<IslandTraderUI>());
            }
        }
        public static WorldMapUI WorldMapUI {
            get {
                return worldMapUI ?? (worldMapUI = WindowRegistry.Mono.GetWindow<WorldMapUI>());
            }
        }
        public static ChestsUI ChestsUI {
            get {
                return chestsUI ?? (chestsUI = WindowRegistry.Mono.GetWindow<ChestsUI>());
            }
        }
        public static TaskHintUI TaskHintUI {
            get {
                return taskHintUI ?? (taskHintUI = WindowRegistry.Mono.GetWindow<TaskHintUI>());
            }
        }
        public static DialogUI DialogUI {
            get {
                return dialogUI ?? (dialogUI = WindowRegistry.Mono.GetWindow<DialogUI>());
            }
        }
	    public static TuiCollectionsUI TuiCollectionsUi {
		    get{
                // Uses the GetWindow overload that also takes the string "tui-collections" rather
                // than the type-only lookup the other properties use.
                return tuiCollectionsUi ?? (tuiCollectionsUi = WindowRegistry.Mono.GetWindow<TuiCollectionsUI>("tui-collections"));
            }
		}
	    public static PetCollectionsUI PetCollectionsUi {
		    get{
                return petCollectionsUi ?? (petCollectionsUi = WindowRegistry.Mono.GetWindow<PetCollectionsUI>());
            }
		}

	    public static WorldMarketUI WorldMarket {
            get {
                return worldMarket ?? (worldMarket = WindowRegistry.Mono.GetWindow<WorldMarketUI>());
            }
        }

	    public static LevelupUI LevelupUI {
		    get {
			    return levelupUI ?? (levelupUI = WindowRegistry.Mono.GetWindow<LevelupUI>());
		    }
	    }

        /// <summary>
        /// The lookup is by interface type, so the registry has to be able to match a registered
        /// window against IHUDWindow rather than a concrete class.
        /// </summary>
        public static IHUDWindow HUDWindow {
            get {
				return cacheHUDWindow ?? (cacheHUDWindow = WindowRegistry.Mono.GetWindow<IHUDWindow>());
			}	
		}

        public static PlayerPropertiesHUD	PlayerPropertiesHUD {
            get {
				return playerPropertiesHUD ?? (playerPropertiesHUD = WindowRegistry.Mono.GetWindow<PlayerPropertiesHUD>());
			}	
		}

        public static IConstructionContextWindow ContractWindow {
            get {
				return cacheContractWindow ?? (cacheContractWindow = WindowRegistry.Mono.GetWindow<IConstructionContextWindow>());
			}
		}
        public static IBaseConstructionWindow BaseConstructionWindow {
            get {
                return cacheBaseConstructionWindow ?? (cacheBaseConstructionWindow = WindowRegistry.Mono.GetWindow<IBaseConstructionWindow>());
            }
        }

        public static BankWindow.BankWindow		BankWindow {
            get {
				return cacheBankWindow ?? (cacheBankWindow = WindowRegistry.Mono.GetWindow<BankWindow.BankWindow>());
			}
		}
        public static IProfsWindow CollectionsWindow {
            get {
				return cacheCollectionsWindow ?? (cacheCollectionsWindow = WindowRegistry.Mono.GetWindow<IProfsWindow>());
			}
		}
        public static IConstructionsWindow	StoreUI {
            get {
				return cacheStoreUI ?? (cacheStoreUI = WindowRegistry.Mono.GetWindow<IConstructionsWindow>());
			}
		}
        public static IQuestWindow		QuestWindow {
            get {
				return cacheQuestWindow ?? (cacheQuestWindow = WindowRegistry.Mono.GetWindow<IQuestWindow>());
			}
		}
        public static ILevelUpWindow		LevelUpWindow {
            get {
				return cacheLevelUpWindow ?? (cacheLevelUpWindow = WindowRegistry.Mono.GetWindow<ILevelUpWindow>());
			}
		}
        public static IQuestCompleteWindow		QuestCompleteWindow {
            get {
				return cacheQuestCompleteWindow ?? (cacheQuestCompleteWindow = WindowRegistry.Mono.GetWindow<IQuestCompleteWindow>());
			}
		}
        public static IPeopleDialogWindow		PeopleTalkWindow {
            get {
				return cachePeopleTalkWindow ?? (cachePeopleTalkWindow = WindowRegistry.Mono.GetWindow<IPeopleDialogWindow>());
			}
		}
        public static INextTierWindow		NextTierWindow {
            get {
				return cacheNextTierWindow ?? (cacheNextTierWindow = WindowRegistry.Mono.GetWindow<INextTierWindow>());
			}
		}
        public static ILackWindow		LackWindow {
            get {
				return cacheLackWindow ?? (cacheLackWindow = WindowRegistry.Mono.GetWindow<ILackWindow>());
			}
		}


		/// <summary>
		/// Marked obsolete with error set to true, so any code that reads this property fails to
		/// compile and callers are steered to FinderController.
		/// </summary>
		[Obsolete("Use FinderController", true)]
        public static IFinderWindow		FinderWindow {
            get {
				return cacheFinderWindow ?? (cacheFinderWindow = WindowRegistry.Mono.GetWindow<IFinderWindow>());
			}
		}
        /// <summary>
        /// Requests the concrete uGUIWorkersWindow and keeps it only under its IUIWindow interface,
        /// so callers get just the general window members.
        /// </summary>
        public static IUIWindow			WorkersWindow {
            get {
				return cacheWorkersWindow ?? (cacheWorkersWindow = WindowRegistry.Mono.GetWindow<uGUIWorkersWindow>());
			}
		}
        /// <summary>
        /// Not cached: each read performs a fresh registry lookup, which BlockerWindowVisible also
        /// pays on every call.
        /// </summary>
        public static uGUIFinderController		FinderController {
            get {
                return WindowRegistry.Mono.GetWindow<uGUIFinderController>();
			}
		}
        public static uGUIProfContextWindow		ProfContextWindow {
            get {
				return cacheProfContextWindow ?? (cacheProfContextWindow = WindowRegistry.Mono.GetWindow<uGUIProfContextWindow>());
			}
		}

        /// <summary>
        /// Also obsolete as a compile error; the work-execution view is reached through
        /// FinderController.WorkExecution instead.
        /// </summary>
        [Obsolete("Use FinderController", true)]
        public static uGUIWorkExecutionWindow		WorkExecutionWindow {
            get {
				return cacheWorkExecutionWindow ?? (cacheWorkExecutionWindow = WindowRegistry.Mono.GetWindow<uGUIWorkExecutionWindow>());
			}
		}
        public static uGUIUnderConstructionWindow	UnderConstructionWindow {
            get {
				return cacheUnderConstructionWindow ?? (cacheUnderConstructionWindow = WindowRegistry.Mono.GetWindow<uGUIUnderConstructionWindow>());
			}
		}
        public static uGUINotifyBottomWindow	NotifyBottomWindow {
            get {
				return notifyBottomWindow ?? (notifyBottomWindow = WindowRegistry.Mono.GetWindow<uGUINotifyBottomWindow>());
			}
		}
	    /// <summary>
	    /// TimeWidget and the overlay helpers below come from uGUIRegistry.Get&lt;T&gt;() rather
	    /// than WindowRegistry.Mono, so they are found in a separate registry from the windows.
	    /// </summary>
	    public static TimeWidget TimeWidget {
			get {
				return timeWidget ?? (timeWidget = uGUIRegistry.Get<TimeWidget>());
			}
	    }

	    public static uGUIFlyingResources	    FlyResources {
            get {
				return flyResources ?? (flyResources = uGUIRegistry.Get<uGUIFlyingResources>());
			}
		}

        public static uGUIObjectNamesController ObjectNames {
            get {
				return objectNames ?? (objectNames = uGUIRegistry.Get<uGUIObjectNamesController>());
			}
		}
        public static uGUILoadingWindow		LoadingWindow {
            get {
				return loadingWindow ?? (loadingWindow = uGUIRegistry.Get<uGUILoadingWindow>());
			}
		}
        public static uGUITextEmitter		FlyText {
            get {
                return textEmitter ?? (textEmitter = uGUIRegistry.Get<uGUITextEmitter>());
			}
		}
        public static ITutorialCompleteWindow TutorialComplete {
            get {
				return tutorialCompleteWindow ?? (tutorialCompleteWindow = WindowRegistry.Mono.GetWindow<ITutorialCompleteWindow>());
			}
		}

        /// <summary>
        /// Delegates straight to GetWindow, which checks the ref field, fills it on a miss and
        /// returns it.
        /// </summary>
        public static uGUIExpandStorageWindow ExpandStorageWindow{
	        get {
	            return GetWindow(ref expandStorageWindow);
	        }
        }

        public static uGUINotEnoughResourcesWindow NotEnoughResourcesWindow{
            get {
                return GetWindow(ref notEnoughResourcesWindow);
            }
        }

		public static uGUICreatureContextWindow CreatureContextWindow {
        	get{
		        return GetWindow(ref creatureContextWindow);
            }
		}

		/// <summary>
		/// GetWindow already writes the field through the ref; the outer assignment stores the same
		/// value again and returns it.
		/// </summary>
		public static TradingCanoeUI     TradingCanoeUI {
           		get{
		            return tradingCanoeUI ??  (tradingCanoeUI = GetWindow(ref tradingCanoeUI));
            }
		}

		public static uGUIMoveContextWindow     MoveContextWindow {
           		get{
		            return GetWindow(ref moveContextWindow);
            }
		}

		public static VillageTradesUI	TradeTasksUI{
            get{
                return GetWindow(ref tradeTasksUI);
            }
         }

        public static CommunityFaleWindow	BazaarWindow{
            get{
                return GetWindow(ref bazaarWindow);
            }
         }

        public static TimeControlUI TimeControlUI{
            get{
                return GetWindow(ref timeControlUI);
            }
         }

	    public static MauiChallengeUI  MauiChallengeUI{
	    	get{
	    		return GetWindow(ref mauiChallengeUI);
	    	}
	    }

        public static uGUIInventoryWindow InventoryWindow{
        	get{
        		return GetWindow(ref inventoryWindow);
        	}
        }

      
        public static AgeVerifyUI AgeVerify{
        	get{
                return ageVerifyUI ?? GetWindow(ref ageVerifyUI);
        	}
        }

        /// <summary>
        /// The field is a ProfBubbleUI but callers receive it as IWindow&lt;ProfBubbleData&gt;,
        /// which only compiles because ProfBubbleUI implements that interface.
        /// </summary>
        public static IWindow<ProfBubbleData> ProfBubble{
        	get{
        		return profBubble ?? GetWindow(ref profBubble);
        	}
        }

        public static SplashUI	Splash{
        	get{
                return splashUI ?? GetWindow(ref splashUI);
        	}
        }
        /// <summary>
        /// Caches the first registered Layer whose canvasLayer is Hints; a null result is not
        /// cached.
        /// </summary>
        public static Layer HintLayer{
            get{
                return hintLayer ?? (hintLayer = GetLayer(CanvasLayer.Hints));
        	}
        }

        /// <summary>
        /// Scans every object uGUIRegistry.Mono reports for the Layer type and returns the first
        /// whose canvasLayer equals the requested one, in whatever order the registry yields them.
        /// Entries that do not cast to Layer are skipped. Returns null when nothing matches. Each
        /// call scans again, so callers that need a layer often should keep it, as HintLayer does.
        /// </summary>
        public static Layer GetLayer(CanvasLayer layer)
		{
            var layers = uGUIRegistry.Mono.GetObjects(typeof (Layer));
            foreach (var uGUIObject in layers) {
                var temp = uGUIObject as Layer;
                if (temp == null || temp.canvasLayer != layer)
                    continue;

                return temp;
            }

            return null;
		}
        /// <summary>
        /// Maps a currency to a bank tab index: CurrencyType.Coins gives (BankTabId)0 and every
        /// other currency gives (BankTabId)1, then opens through the tab overload.
        /// </summary>
        public static void OpenBankWindow(CurrencyType currency){
            var tab = (BankWindow.BankTabId)(currency == CurrencyType.Coins ? 0 : 1);
            OpenBankWindow(tab);
        }
        /// <summary>
        /// Writes the requested tab into BankWindow.TabToSelect before Clenup and Open run, then
        /// opens the window and calls ToFront on what Open(true) returns so it sits above other
        /// windows.
        /// </summary>
        public static void OpenBankWindow(BankWindow.BankTabId tabId){
            BankWindow.TabToSelect = tabId;
            BankWindow.Clenup();
			BankWindow.Open(true).ToFront();
        }
		/// <summary>
		/// Reports whether any one of three windows that take over the screen is visible: the
		/// construction store, the finder's work-execution view, or the under-construction window.
		/// Checks run in that order and stop at the first visible one; false means none of the
		/// three is shown.
		/// </summary>
		public static bool BlockerWindowVisible ()
		{
			if (StoreUI.GetVisible())
				return true;

			if (FinderController.WorkExecution.GetVisible()) 
				return true;

			if (UnderConstructionWindow.GetVisible())
				return true;
			
			return false;
		}
        /// <summary>
        /// Shared lazy-lookup helper: because the field is passed by ref, it writes the registry
        /// result straight into the caller's static slot. The class constraint allows the ?? test,
        /// and IUIWindow limits it to window types. When the registry returns null, the slot stays
        /// null and the next call tries again.
        /// </summary>
        static T GetWindow<T>(ref T cache)
            where T:class, IUIWindow{
        	return cache ?? (cache = WindowRegistry.Mono.GetWindow<T>());
        }

        /// <summary>
        /// Reacts when a transfer cannot place an item in the player's storage, and reports the
        /// outcome as a code. It returns -1 when the content is not a player actor or the player
        /// has no storage for the item's entity, 0 once a response has been shown, and -2 for
        /// storage types it does not handle. For example, a fish item whose storage type is
        /// FishStorage returns 0, and an item whose storage is ChestStorage also returns 0 but
        /// shows a dialog instead.
        /// </summary>
        public static int ShowDepositMoreItemsWindow(Player player, ICommerceAgent transfer, GameEntityTransfer content)
        {
	        if (!content.IsPlayerActor)
		        return -1;

	        // The storage is chosen by the item's entity, so the inventory decides which storage
	        // type the item belongs to.
	        var finalEntity = content.item.entity;
	        var storage = player.Inventory.GetStorage( finalEntity );
	        if( storage == null)
		        return -1;
        		
	        switch( storage.type ){
		        // Resource and fish storages share one path: an expand offer is emitted only when
		        // a higher storage level exists, but the storage widget in the player properties
		        // HUD is shown in both cases.
		        case StorageType.ResourceStorage:
		        case StorageType.FishStorage:
			        bool hasNext = GameService.ActivePlayerService.HasNextStorageLevel( storage.type );
			        if( hasNext )
				        Context.Game.Emit( new ShowExpandStorageEvent( storage.type, transfer ) );
			        PlayerPropertiesHUD.ShowStorageWidget( storage.type );
			        return 0;
		        // Chest storage has no expand path; the player instead gets an info dialog whose
		        // header and text come from Lang.GetText with the CHESTS_UI_CANT_COLLECT keys.
		        case StorageType.ChestStorage:
			        string header = Lang.GetText("CHESTS_UI_CANT_COLLECT_HEADER");
			        string text = Lang.GetText("CHESTS_UI_CANT_COLLECT_TEXT");

			        // SetTexts and SetButton return the dialog so the calls can be chained into
			        // Open(true) and ToFront. The lambda runs later, when the blue OK button is
			        // pressed: it closes the dialog and then opens the chests window.
			        InfoDialogWindow.SetTexts (header, text)
			                        .SetButton (ButtonType.Blue, Lang.GetText ("BUTTON_OK"), () => {
				        InfoDialogWindow.Close();
				        // ChestsUI resolves lazily and may come back null if the registry has no
				        // chests window, so the open is skipped in that case.
				        if( ChestsUI != null )
					        ChestsUI.Open(true);
			        })
			                        .Open(true)
			                        .ToFront();
			        return 0;
		        // Any storage type not listed above falls through to -2, with no window shown.
		        default:
			        return -2;
	        }
        }
    }
}
