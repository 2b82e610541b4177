/*
 * Supplies localized text for the game's screens. Most nested static classes map a property or a
 * small method to a translation key, usually with an English second argument, and each read goes
 * through GetText to whichever Language the static Language property resolves at that moment.
 * Nothing is cached, so setting the override or changing GameData.Language affects every later
 * read. Methods that take arguments fetch a template and fill it with string.Format, so a
 * translation must keep the same placeholders. GetTaskDescription builds quest task text from
 * objective and building data, and Formatters builds time strings from second counts using
 * templates read from ContextWindow.
 */
using System;
using Brineria.Game.UI.uGUI.Windows.Store;
using BRARIMEX;
using BRARIMEX.Data;
using BRARIMEX.IO;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game
{
  /// <summary>
  /// Holds no instance state: the public constructor does nothing and every other member, including
  /// the nested classes, is static. Callers use TextService.GetText or TextService.Group.Member
  /// directly.
  /// </summary>
  public class TextService
  {
      /// <summary>
      /// Explicit language override. While it is null, the Language getter falls back to the game
      /// data's language and then to Brineria.Language.Lang.
      /// </summary>
      protected static Language language;

      public TextService()
      {
      }

      /// <summary>
      /// Resolved again on every read, so each lookup picks up a change to the override or to
      /// GameData.Language at once. Assigning null through the setter restores the fallback chain.
      /// </summary>
      public static Language Language
      {
          // The first non-null of the override, GameData.Language and Brineria.Language.Lang wins.
          // If all three are null, the getter returns null.
          get => language ?? GameData.Language ?? Brineria.Language.Lang;
          set => language = value;
      }

      /// <summary>
      /// Looks the key up in the language resolved at this moment, with no caching. Every property
      /// in the nested classes repeats the lookup each time it is read.
      /// </summary>
      public static string GetText(string key)
      {
          return Language.GetText(key);
      }

      /// <summary>
      /// Like the overload above, but also passes defaultValue to the resolved language's
      /// two-argument lookup. The nested classes use this overload with English wording as that
      /// second argument.
      /// </summary>
      public static string GetText(string key, string defaultValue)
      {
          return Language.GetText(key, defaultValue);
      }

      /// <summary>
      /// Resolves the current Language once, then delegates to the overload that takes an explicit
      /// language.
      /// </summary>
      public static string GetTaskDescription(IQuestTaskEntity task)
      {
          return GetTaskDescription(task, Language);
      }

      /// <summary>
      /// Turns a quest task into display text. A null task gives an empty string, and a null
      /// language gives task.ToString(). Otherwise the objective is tested against two types in
      /// turn: a construction objective yields a building label, and a creature objective yields a
      /// talk label or empty text. Any other objective, a null one included, gives an empty string.
      /// An action value that neither switch handles throws ArgumentOutOfRangeException.
      /// </summary>
      public static string GetTaskDescription(IQuestTaskEntity task, Language lang)
      {
          string result;
          if (task == null)
          {
              result = string.Empty;
          }
          else
          {
              if (lang == null)
              {
                  result = task.ToString();
              }
              else
              {
                  // Every case of the switch below returns or throws, so the creature check
                  // further down is reached only when this cast fails.
                  var constructionObjective = task.Objective as ConstructionObjective;
                  string text;
                  if (constructionObjective != null)
                  {
                      switch (constructionObjective.Action)
                      {
                          // In all five construction cases, {0} of the template gets the building
                          // found in GameData.Buildings by the objective entity's ID, with that
                          // building's Name passed through lang.GetText. The cases differ only in
                          // key and default text. For example, Build with the default template and
                          // a Name that translates to "Hut" gives "Build: Hut".
                          case ConstractionAction.Build:
                              text = lang.GetText("TASK_FINISH_BUILD", "Build: {0}");
                              return string.Format(text, lang.GetText(GameData.Buildings.GetByID(constructionObjective.Entity.ID).Name));
                          case ConstractionAction.Open:
                              text = lang.GetText("TASK_BUILDHOUSE", "Open: {0}");
                              return string.Format(text, lang.GetText(GameData.Buildings.GetByID(constructionObjective.Entity.ID).Name));
                          case ConstractionAction.Upgrade:
                              text = lang.GetText("TASK_UPGRADEHOUSE", "Upgrade: {0}");
                              return string.Format(text, lang.GetText(GameData.Buildings.GetByID(constructionObjective.Entity.ID).Name));
                          case ConstractionAction.LaunchContract:
                              text = lang.GetText("TASK_LAUNCHCONTRACT", "Launch contract: {0}");
                              return string.Format(text, lang.GetText(GameData.Buildings.GetByID(constructionObjective.Entity.ID).Name));
                          case ConstractionAction.CollectContractReward:
                              text = lang.GetText("TASK_SPEEDUPCONTRACT", "Speedup contract: {0}");
                              return string.Format(text, lang.GetText(GameData.Buildings.GetByID(constructionObjective.Entity.ID).Name));
                          default:
                              // Any construction action value outside the five cases above throws
                              // instead of returning text; no parameter name is attached.
                              throw new ArgumentOutOfRangeException();
                      }
                  }

                  // Reached only when the objective is not a construction objective. Anything that
                  // is neither type ends with an empty description.
                  var creatureObjective = task.Objective as CreatureObjective;
                  if (creatureObjective == null)
                  {
                      result = string.Empty;
                  }
                  else
                  {
                      switch (creatureObjective.Action)
                      {
                          case CreatureAction.Talk:
                              text = lang.GetText("TASK_TALKTO", "Talk to {0}");
                              // The raw entity ID fills {0}, not a localized name. With the
                              // default template, ID 7 reads "Talk to 7".
                              return string.Format(text, creatureObjective.Entity.ID);
                          // Work objectives yield empty text rather than an exception.
                          case CreatureAction.Work:
                              return string.Empty;
                      }

                      // Reached for any creature action other than Talk and Work.
                      throw new ArgumentOutOfRangeException();
                  }
              }
          }

          // Only the empty-string and ToString outcomes arrive here; every other path returns or
          // throws inside a switch.
          return result;
      }

      public static class Common
      {
          public static string Collect => GetText("COLLECT", "Collect!");

          public static string Continue => GetText("BUTTON_OK", "Continue");
          public static string Complete => GetText("TIME_CONTRACT_COMPLETE", "Complete!");
          public static string Congratulations => GetText("CITYPROGRESS_CONGRAT", "Congratulations!");
          public static string RespectLevelup => GetText("RESPECT_WIDGET_LEVELUP");
          public static string MaxLevel => GetText("RESPECT_WIDGET_MAX_LEVEL", "Max level");

          /// <summary>
          /// The key takes the level padded to at least two digits: level 5 gives WALL_LEVEL_UP_05,
          /// level 12 gives WALL_LEVEL_UP_12, and level 123 keeps all three digits. The English
          /// default embeds the same level.
          /// </summary>
          public static string LevelHooray(int level)
          {
              return TextService.GetText(string.Format("WALL_LEVEL_UP_{0:00}", level), string.Format("Hooray, I'm already at level {0}!", level));
          }
      }

      public static class CyteraLinks
      {
          public static string Policy => GetText("CYTERA_POLICY");
          public static string TermsOfUse => GetText("CYTERA_TERMS_OF_USE");
          /// <summary>
          /// The translated text serves as a template with the user ID as {0}. A translation
          /// without {0} drops the ID; one with unbalanced braces or a higher index makes
          /// string.Format throw FormatException.
          /// </summary>
          public static string Support(string userId)
          {
              var d = GetText("CYTERA_SUPPORT");
              return string.Format(d, userId);
          }
      }
      
      public static class KakamoraEventWindow
      {
          public static string LevelupHint => GetText("UI_KAKAMORA_GACHA_LEVEL_UP_HINT", "Trade with the Kakamora to get a Coconut Token at each relationship level up");

          public static string Title => GetText("KAKAMORA_GACHA_NAME_01", "Kakamora Pirates!");

          /// <summary>
          /// Uses the same key and the same default as KakamoraRewardsInfoWindow.SubTitle, so both
          /// labels read the same translation.
          /// </summary>
          public static string RewardsDesription => GetText("UI_KAKAMORA_GACHA_CHEST_HINT", "Collect 5 rare items from the Primordial Coconut to receive the Ultimate prize.");

          public static string TaskRewardLabel => GetText("UI_KAKAMORA_TASK_REWARD_LABEL", "REWARD:");

          public static string TaskChangeButton => GetText("UI_KAKAMORA_TASK_CHANGE_BUTTON", "Change");
           
          public static string TaskConfirmChangeButton => GetText("UI_KAKAMORA_TASK_CONFIRM_CHANGE_BUTTON", "Sure?");

          public static string TaskCompleteButton => GetText("UI_KAKAMORA_TASK_COMPLETE_BUTTON", "Complete");
          
          public static string PossibleRewardsLabel => GetText("UI_KAKAMORA_REWARDS_INFO_LABEL", "Possible Rewards:");
          public static string CollectRewardButton => GetText("UI_KAKAMORA_REWARDS_INFO_COLLECT_BUTTON", "Open Coconut!");
          public static string ShowAllButton => GetText("UI_KAKAMORA_REWARDS_INFO_BUTTON", "Show all");
      }
      
      public static class KakamoraRewardsInfoWindow
      {
          public static string Title => GetText("UI_KAKAMORA_INFO_WINDOW_TITLE", "Rewards!");
          public static string SubTitle => GetText("UI_KAKAMORA_GACHA_CHEST_HINT", "Collect 5 rare items from the Primordial Coconut to receive the Ultimate prize.");
          public static string AdditionalRewardsTitle => GetText("UI_KAKAMORA_INFO_WINDOW_ADDITIONAL", "Other Possible Coconut Items");
      }

      public static class KakamoraRewardsWindow
      {
          public static string Title => GetText("UI_KAKAMORA_REWARDS_WINDOW_TITLE", "Coconut Rewards!");
          public static string Description => GetText("UI_KAKAMORA_REWARDS_WINDOW_DESCRIPTION", "Open more coconuts to receive more rewards.:");
          public static string OpenAnotherButton => GetText("UI_KAKAMORA_REWARDS_WINDOW_OPEN_ANOTHER");
          public static string OpenButton => GetText("UI_KAKAMORA_REWARDS_WINDOW_OPEN");
          /// <summary>
          /// With a positive count, the found-item text is used as a template and the count fills
          /// {0}. The default text has no placeholder, so the count appears only if the translation
          /// includes {0}. A zero or negative count switches to a different key, with no default
          /// and no arguments.
          /// </summary>
          public static string RareSubtitle(int itemsLasts)
          {
              if (itemsLasts > 0)
              {
                  var format = GetText("KAKAMORA_GACHA_DIALOGUE_RARE_ITEM_FOUND", "You found rare item!");
                  return string.Format(format, itemsLasts);
              }

              
              return GetText("KAKAMORA_GACHA_DIALOGUE_ANOTHER_RARE_ITEM_FOUND");
          }
      }

      public static class IAPWindows
      {
          public static string NoInternetTitle => GetText("IAP_WINDOWS_NO_INTERNET_TITLE", "Connection error");
          public static string NoInternetDescription => GetText("IAP_WINDOWS_NO_INTERNET_DESCRIPTION", "Check your internet connection...");
          public static string PurchaseFailedTitle => GetText("IAP_WINDOWS_PURCHASE_FAILED_TITLE", "Purchase result");
          public static string PurchaseFailedDescription => GetText("IAP_WINDOWS_PURCHASE_FAILED_DESCRIPTION", "Purchase did't complete."); 
      }
      
      public static class LoadingScreen
      {
          public static string CyteraCopyright => GetText("LOADING_SCREEN_CYTERA_COPYRIGHT", "(c) 2016 Example Studio");
      }

      public static class TimerWidget
      {
          /// <summary>
          /// Picks the name of the next transition: Day maps to the sunset label and Night to the
          /// sunrise label. Any other TimeOfDay value throws ArgumentOutOfRangeException naming
          /// currentTime. The chosen label fills {0} of the outer template, giving "Time til
          /// sunset" with the defaults.
          /// </summary>
          public static string TimeTilNextTimeOfDay(TimeOfDay currentTime)
          {
              string timeName;
              switch (currentTime)
              {
                  case TimeOfDay.Day:
                      timeName = TextService.GetText("TIMER_WIDGET_SUNSET", "sunset");
                      break;
                  case TimeOfDay.Night:
                      timeName = TextService.GetText("TIMER_WIDGET_SUNRISE", "sunrise");
                      break;
                  default:
                      throw new ArgumentOutOfRangeException("currentTime");
              }
              var time = timeName;
              return string.Format(TextService.GetText("TIMER_WIDGET_TIME_TIL", "Time til {0}"), time);
          }
      }

      public static class OceanFest
      {
          /// <summary>
          /// Each default in this group except UltimateRewardTitle repeats its own key name, so
          /// wherever a default is used, the key name itself is what appears.
          /// </summary>
          public static string CurrentGoalTitle => GetText("OCEAN_FEST_WINDOW_GOAL_TITLE", "OCEAN_FEST_WINDOW_GOAL_TITLE");
          public static string GiveButton => GetText("OCEAN_FEST_WINDOW_GOAL_GIVE_BUTTON", "OCEAN_FEST_WINDOW_GOAL_GIVE_BUTTON");
          public static string WidgetTitle => GetText("OCEAN_FEST_WIDGET_GOAL_TITLE", "OCEAN_FEST_WIDGET_GOAL_TITLE");
          public static string RewardsTitle => GetText("OCEAN_FEST_REWARDS_TITLE", "OCEAN_FEST_REWARDS_TITLE");
          public static string RewardsDescription => GetText("OCEAN_FEST_REWARDS_DESCRIPTION", "OCEAN_FEST_REWARDS_DESCRIPTION");
          public static string UltimateRewardTitle => GetText("ULTIMATE_REWARD", "ULTIMATE REWARD");
      }
      
      public static class AboutUI
      {
          /// <summary>
          /// Rebuilt on every read: a version prefix, then up to one hundred numbered paragraphs
          /// joined into one template.
          /// </summary>
          public static string ContentText
          {
              get
              {
                  var text = string.Empty;
                  var version = GameInfo.Version;
                  // The prefix is set only when the version has a name; otherwise {0} in the
                  // joined template is replaced by an empty string.
                  if (version.HasVersionName)
                  {
                      // Concatenated with dots, so major 1, minor 4 and build 20 give "v.1.4.20".
                      text = "v." + version.major + "." + version.minor + "." + version.build;
                  }

                  var arg = string.Empty;
                  // Each read looks up all keys ABOUT_UI_CONTENT_0 through ABOUT_UI_CONTENT_99.
                  // The numbering may have gaps because every index is tried, but index 100 and
                  // above are never read.
                  for (int i = 0; i < 100; i++)
                  {
                      var key = string.Format("ABOUT_UI_CONTENT_{0}", i);
                      var paragraph = GetText(key);
                      // A result equal to the key counts as untranslated and is skipped.
                      // Translated paragraphs are joined with no separator, so any spacing or line
                      // breaks must be inside the texts.
                      if (paragraph != key)
                      {
                          arg += paragraph;
                      }
                  }

                  // The joined paragraphs form one template with the version as {0}: paragraphs
                  // "About {0}" and " - thanks" give "About v.1.4.20 - thanks". A literal brace in
                  // any paragraph must be doubled or string.Format throws. With no paragraphs
                  // found, the result is empty.
                  return string.Format(arg, text);
              }
          }
      }
      
      public static class NewsHub
      {
          /// <summary>
          /// Exposed as methods rather than properties, but they do the same per-call lookup.
          /// </summary>
          public static string Title()
          {
              return GetText("NEWS_TITLE", "News hub"); 
          }

          public static string LatestNewsTitle()
          {
              return GetText("NEWS_LATEST_NEWS_TITLE", "Latest news");  
          }

          public static string JoinUsTitle()
          {
              return GetText("NEWS_JOIN_US_TITLE", "Join us");   
          } 
      }

      public static class IslandTraderUI
      {
          /// <summary>
          /// The trader name fills {0}, so "Reef" with the default template gives "Reef's Island".
          /// </summary>
          public static string Title(string traderName)
          {
              string format = TextService.GetText("ISLAND_TRADER_UI_TITLE", "{0}'s Island");

              return string.Format(format, traderName);
          }

          /// <summary>
          /// The level fills {0}. A translation without a placeholder shows no number.
          /// </summary>
          public static string LevelLockDescription(int levelLock)
          {
              string format = TextService.GetText("ISLAND_TRADER_UI_LEVEL_LOCK", "It's will be available at level {0}");

              return string.Format(format, levelLock);
          }

          public static string TraderIslandHelloLabel => TextService.GetText("ISLAND_TRADER_UI_HELLO_LABEL", "Hello stranger I have some items special for you!");
          public static string SpeedupButton => TextService.GetText("ISLAND_TRADER_UI_SPEEDUP_BUTTON", "Speedup");
          public static string SellButton => TextService.GetText("ISLAND_TRADER_UI_SELL_BUTTON", "SELL");
          public static string BuyButton => TextService.GetText("ISLAND_TRADER_UI_BUY_BUTTON", "BUY");
          public static string WaitTime => TextService.GetText("ISLAND_TRADER_UI_WAIT_TIME_LABEL", "Wait time:");
      }

      public static class TradingCanoeUI
      {
          /// <summary>
          /// The item name fills {0} of the sell template, e.g. "Sell: Pearl" with the default.
          /// </summary>
          public static string ConfiguratorTitle(string itemName)
          {
              string format = TextService.GetText("TRADING_CANOE_CONFIGURATOR_TITLE", "Sell: {0}");

              return string.Format(format, itemName);
          }

          public static string TimeToSaleLabel => TextService.GetText("TRADING_CANOE_TIME_TO_SALE_LABEL", "Time to sale something!");
          public static string DepartButton => TextService.GetText("TRADING_CANOE_DEPART_BUTTON", "DEPART");
          public static string ConfirmButton => TextService.GetText("TRADING_CANOE_CONFIRM_BUTTON", "Confirm");
          public static string AddToCanoeButton => TextService.GetText("TRADING_CANOE_ADD_TO_CANOE_BUTTON", "Add to Canoe");
          public static string Title => TextService.GetText("TRADING_CANOE_TITLE", "TRADING CANOE");
      }

      public static class OfferWindow
      {
          /// <summary>
          /// The price string is inserted unchanged before the default wording, so any currency
          /// symbol or rounding has to be in realPrice already.
          /// </summary>
          public static string BuyForReal(string realPrice)
          {
              var format = GetText("OFFER_WINDOW_BUY_FOR_IAP_BUTTON", "{0} Buy now!");
              return string.Format(format, realPrice); 
          }
          
          
          public static string Loading => GetText("OFFER_WINDOW_LOADING", "Loading...");
          public static string BuyForHardCurrency => GetText("OFFER_WINDOW_BUY_FOR_COINS_BUTTON", "Buy now!");
          public static string RewardObtained => GetText("OFFER_WINDOW_REWARDS_OBTAINED", "Rewards was obtained!");
          public static string ItemsHeader => GetText("UI_PACK_CONTAIN_TIEMS", "Items inside the pack:");
          /// <summary>
          /// Reads the same key as Common.Continue but passes a different default.
          /// </summary>
          public static string CheckWidgetButton => GetText("BUTTON_OK", "Check!");
          public static string CheckWidgetLabel => GetText("MORE_OFFERS_TITLE", "More Interesting Offer Here!");
      }

      public static class AgeGate
      {
          public static string Title => GetText("AGE_GATE_TITLE", "ENTER YOUR AGE");
          public static string License => GetText("AGE_GATE_LICENCE", "THIS MOBILE APP CONTAINS IN-APP PURCHASES AND ADVERTISING MESSAGES. IN-APP PURCHASES COST REAL MONEY AND ARE CHARGED TO YOUR ACCOUNT. TO DISABLE OR ADJUST THE ABILITY TO MAKE IN-APP PURCHASES, ADJUST YOUR DEVICE SETTINGS. BY USING THIS APP YOU AGREE TO THE TERMS OF USE.");
      }

      
      
      public static class WorldMap
      {
          public static string Title => GetText("WORLD_MAP_TITLE", "World map");
      }
      
      public static class InfoDialog
      {
          public static string ConfirmBuySlot => GetText("INFO_DIALOG_CONFIRM_BUY_SLOT_TITLE", "New slot!");
          public static string ConfirmBuySlotDescription => GetText("INFO_DIALOG_CONFIRM_BUY_SLOT_DESCRIPTION", "Would you like to buy a new slot?");
          public static string BuySlotButton => GetText("INFO_DIALOG_CONFIRM_BUY_SLOT_BUTTON", "Buy now!");
      }
      
      public static class ChestsUI
      {
          public static string CantOpenChestTitle => GetText("CHESTS_UI_CANT_OPEN_TITLE", "Oooops..");
          public static string CantOpenChestLockedByAnother => GetText("CHESTS_UI_CANT_OPEN_LOCKED_BY_ANOTHER", "You should open current chest before attempting to open this one.");
          public static string CantOpenChestButton => GetText("CHESTS_UI_CANT_OPEN_BUTTON", "OK");
          
          
          public static string ClaimRewardButton => GetText("CHESTS_UI_CLAIM_REWARDS", "Claim reward!");
          /// <summary>
          /// The count is turned into a string before formatting, so {0} receives plain text; a
          /// numeric format specifier in the template, such as {0:00}, then has no effect.
          /// </summary>
          public static string InfoDescription(int maxItemCount)
          {
              var format = GetText("CHESTS_UI_INFO_DESCRIPTION", "Up to {0} items");
              return string.Format(format, maxItemCount.ToString());
          }

          public static string RewardLabel => GetText("CHESTS_UI_TAP_REWARD_LABEL", "REWARD!");
          public static string OpenButton => GetText("CHESTS_UI_BUTTON_OPEN", "CLAIM");
          public static string OpenNowButton => GetText("CHESTS_UI_BUTTON_OPEN_NOW", "OPEN NOW!");
          public static string LaunchButton => GetText("CHESTS_UI_BUTTON_LAUNCH", "OPEN");
          public static string RequiredTime => GetText("CHESTS_UI_REQUIRED_TIME", "Required time:");
          public static string Title => GetText("CHESTS_UI_TITLE", "MUAI'S CHESTS");
          public static string Rush => GetText("CHESTS_UI_RUSH_BUTTON", "RUSH!");
      }

      public static class ForeignTraders
      {
          public static string Title => GetText("FOREIGN_TRADERS_TITLE", "Proposal");
          public static string TradeButton => GetText("FOREIGN_TRADERS_TRADE_BUTTON", "TRADE NOW!");
          public static string RewardTitle => GetText("FOREIGN_TRADERS_REWARD_TITLE", "Reward!");
      }

      public static class CraftContext
      {
          /// <summary>
          /// As in InfoDescription, the level is passed as a string, so a format specifier in the
          /// translated template is ignored.
          /// </summary>
          public static string LockedByLevel(int level)
          {
              string format = TextService.GetText("CRAFT_CONTEXT_HINT_LEVEL_LOCK", "Unlocks at level {0}");
              return string.Format(format, level.ToString());
          }
          public static string Rush => TextService.GetText("CRAFT_CONTEXT_RUSH_LABEL", "Rush");
          public static string SpeedUp => TextService.GetText("CRAFT_CONTEXT_SPEEDUP_LABEL", "SpeedUp");
          public static string Free => TextService.GetText("CRAFT_CONTEXT_FREE_LABEL", "Free!");
          /// <summary>
          /// No default is passed, so the result depends only on the resolved language's single-key
          /// lookup.
          /// </summary>
          public static string SaleLabel => TextService.GetText("CRAFT_CONTEXT_SLOT_SALE");
      }

      public static class AchievementsUI
      {
          public static string ClaimButton => GetText("ACHIEVEMENTS_UI_CLAIM_BUTTON", "COLLECT\nREWARDS");
          public static string Title => GetText("ACHIEVEMENTS_UI_TITLE", "Achievements");
          public static string CompleteLabel => GetText("ACHIEVEMENTS_UI_COMPLETE_LABEL", "Complete!");
          public static string AchievementWidgetClaimButton => GetText("ACHIEVEMENTS_UI_WIDGET_CLAIM_BUTTON", "Claim!");
          public static string ReadyLabel => GetText("ACHIEVEMENTS_UI_WIDGET_READY_LABEL", "Ready");
          public static string ProgressLabel => GetText("ACHIEVEMENTS_UI_WIDGET_PROGRESS_LABEL", "Progress");
      }

      public static class WorldMarket
      {
          public static string Title => GetText("WORLD_MARKET_TITLE", "World market");
          public static string VisitButton => GetText("WORLD_MARKET_VISIT_BUTTON", "Visit!");
          public static string Subtitle => GetText("WORLD_MARKET_SUBTITLE", "All trader items:");
          public static string IsUnavailable => GetText("WORLD_MARKET_ITEM_UNAVAILABLE", "Item Unavailable");
          /// <summary>
          /// The template goes through the Formatted extension with the level as its argument
          /// instead of through string.Format.
          /// </summary>
          public static string UnlocksAtLevel (int level) => GetText("WORLD_MARKET_UNLOCKS_AT_LEVEL", "Item locked on level {0}").Formatted (level);
          public static string SoldOut => GetText("WORLD_MARKET_SOLD_OUT", "Sold Out");
          public static string NeedRecipe => GetText("WORLD_MARKET_NEED_A_RECIPE", "Need a recipe");
      }
      
      public static class WorldMapPopup
      {
          public static string CollectionsDescription => GetText("WORLD_MAP_POPUP_COLLECTIONS_DESCRIPTION", "Nice place to exchange collecions");
          public static string ChestsDescription => GetText("WORLD_MAP_POPUP_CHESTS_DESCRIPTION", "Nice place to collect a chest");
          public static string LockedTitle => GetText("WORLD_MAP_POPUP_LOCKED_TITLE", "Mistery island");
          public static string TradersDescription => GetText("WORLD_MAP_POPUP_TRADERS_DESCRIPTION", "Here you can buy some items:");
          public static string UnlockFor => GetText("WORLD_MAP_POPUP_UNLOCK_FOR", "Unlock for: ");
          public static string OunIslandDescription => GetText("WORLD_MAP_POPUP_OUN_ISLAND_DESCRIPTION", "It's your own island!");
          public static string BuyButton => GetText("WORLD_MAP_POPUP_BUY_BUTTON", "BUY");
          public static string VisitButton => GetText("WORLD_MAP_POPUP_VISIT_BUTTON", "VISIT");
          public static string UnlockButton => GetText("WORLD_MAP_POPUP_UNLOCK_BUTTON", "Unlock");
          /// <summary>
          /// Also passes the level as a string, so padding specifiers in the template do not apply.
          /// </summary>
          public static string LockLevelDescription(int lockLevel)
          {
              var format = GetText("WORLD_MAP_POPUP_LOCKED_BY_LEVEL", "Unlock on level {0}");
              return string.Format(format, lockLevel.ToString());
          }
          public static string ComingSoon => GetText("WORLD_MAP_POPUP_COMING_SOON", "Coming soon...");
      }

      public static class HUDWindow
      {
          public static string OK => GetText("HUD_OK", "OK");

          public static string Asphalt => GetText("HINT_ROADS3", "Asphalt road");

          public static string Footpath => GetText("HINT_ROADS2", "Footpath");
          public static string Dirt => GetText("HINT_ROADS1", "Country road");
          public static string Remove => GetText("HINT_REMOVE", "Remove");
          public static string Water => GetText("HINT_WATER", "Water");
          public static string Move => GetText("HINT_MOVE", "Move");
          public static string Rotate => GetText("HINT_ROTATE", "Rotate");
          public static string BuildNow => GetText("BUILD_NOW", "Build!");
          public static string Trade => GetText("HINT_TRADE", "Trade");
          public static string Travel => GetText("HINT_TRAVEL", "Travel");
          public static string Chests => GetText("HINT_CHESTS", "Chests");
          public static object Mono { get; internal set; }
          public static string GoHomeButton => GetText("HUD_GO_HOME_BUTTON", "Go Home!");
      }
      
      public static class Quests
      {
        /// <summary>
        /// Uses a different key from HUDWindow.OK and QuestCompleteWindow.OK, so these OK labels
        /// can be translated independently.
        /// </summary>
        public static string OK => GetText("SHOP_TRANSPORT_OK", "OK");

        public static string Reward => GetText("TASK_HINT_NAME", "Reward:");

        public static string GetItDone => GetText("TASK_BUTTON_EXEC", "Get It Done");
      }
      
      public static class OutOfApp
      {
          public static string Tilte => GetText("QUIT_APP_PROMPT_TITLE", "Quit");
          public static string Description => GetText("QUIT_APP_PROMPT", "Quit?");
          public static string ConfirmButton => GetText("QUIT_APP_PROMPT_BUTTON", "Ok");
      }
      
      public static class ProfsWindow
      {
          public static string Hire => GetText("COLL_CHANGE", "Hire");
          public static string Title => GetText("HUD_COLLECTION_HEAD", "Professionals");

          public static string BuyFor => GetText("BUY_FOR", "Buy for");

          public static string HireMe => GetText("COLLECTION_BUY_ITEM", "Hire Me!");
          /// <summary>
          /// Returned as an unfilled template; {0} is left for the caller to fill.
          /// </summary>
          public static string Available => GetText("COLLECTIONS_AMOUNT_X", "Available: {0}");
          public static string ClickToFind => GetText("MOBILE_TAP_TO_FIND", "Click to find");

          public static string HireAndReceive => GetText("COLL_PRIZE", "Hire and Receive:");
      }
      
      /// <summary>
      /// Many members here return unfilled templates. Formatters feeds seconds, minutes, hours and
      /// days into the time templates, so a translation must keep the same placeholder indexes.
      /// </summary>
      public static class ContextWindow
      {
          public static string Move => GetText("MOBILE_MODE_MOVE", "Move");
          public static string Reward => GetText("TASK_HINT_NAME", "Reward:");

          public static string Upgrade => GetText("UPGRADE_HINT", "Upgrade");
          public static string Collect => GetText("UI_BUSINESS_COLLECT", "Collect");
          /// <summary>
          /// Returned unfilled; {0} takes the generated amount.
          /// </summary>
          public static string Generates => GetText("GIVES_ENERGY", "Generates: {0} units");

          public static string CollectIn => GetText("LIVING_NEXT_MONEY", "Collect in: {0}");
          public static string ProfitsIn => GetText("HINT_V3_TIME_TO_MONEY", "Profits In: {0}");
          public static string Decoration => GetText("UPGRADE_DECNAME_BASE", "Decoration");

          /// <summary>
          /// SecondsFormat takes one argument (seconds), MinsFormat two (minutes, seconds),
          /// HoursFormat two (hours, minutes) and DaysFormat one (days). A translation that refers
          /// to an index not passed makes string.Format throw; GetTime, GetFullTime and
          /// GetShortFullTime catch this and return "##:##".
          /// </summary>
          public static string SecondsFormat => GetText("SECONDS_FORMAT", "{0:0}s");
          public static string MinsFormat => GetText("MINS_FORMAT", "{0:00}m {1:00}s");
          public static string HoursFormat => GetText("HOURS_FORMAT", "{0:00}h {1:00}m");
          public static string DaysFormat => GetText("DAYS_FORMAT", "{0:00}d");

          public static string CompleteNow => GetText("BUILD_INC_FOR_MOBILE", "Complete now");
          /// <summary>
          /// Two placeholders: {0} is the amount placed after the literal dollar sign, and {1} is
          /// the interval text.
          /// </summary>
          public static string IncomeEvery => GetText("LIVING_GAINS", "Income: ${0} every {1}");

          public static string UpgradeCount => GetText("UPGRADE_COUNT_LIVING", "Upgrades: {0}/{1}");
          public static string ResidentCount => GetText("UPGRADE_COUNT_PEASANTS", "Current Residents: {0}");

          public static string EcologyEffect => GetText("ECO_EFFECT", "Effect on Ecology: {0}");
          public static string AlreadyEarned => GetText("MISS_INC_SPEED", "Already earned: {0}");
          
          public static string SelectContract => GetText("FACTORYHINT_HINT1", "Choose a contract!");

          public static string LaunchContract => GetText("HINT_LAUNCH_CONTRACT", "Launch Contract");
          /// <summary>
          /// Three placeholders: the current step, the total number of steps, and the remaining
          /// time.
          /// </summary>
          public static string UnderConstructionStep => GetText("HINT_V3_FLOOR_IN_PRGS1", "Under Construction\nStep {0} of {1}\nRemaining: {2}");
          public static string UnderConstruction => GetText("BUILD_INC_TIMER", "Under Construction\nRemaining: {0}");
          public static string ConstructionComplete => GetText("HINT_V3_COMPLETE_CLICK", "Construction Complete!");

          /// <summary>
          /// One placeholder each, padded to two digits by the defaults. GetShortTime uses these
          /// three templates.
          /// </summary>
          public static string OnlyMinsFormat  => GetText("ONLY_MINS_FORMAT", "{0:00} min");
          public static string OnlyHoursFormat => GetText("ONLY_HOURS_FORMAT", "{0:00} hrs");
          public static string OnlyDaysFormat  => GetText("ONLY_DAYS_FORMAT", "{0:00} days");
          /// <summary>
          /// No default. GetShortFullTime inserts this text beside the day count as plain text, not
          /// as a template, so braces in it are printed as they are.
          /// </summary>
          public static string ShourtDayFormat => GetText("TIME_FULL_SHORT_days");
          /// <summary>
          /// The key takes the level unpadded: level 3 gives FACTORYHINT_CONTRACT3. Every level has
          /// the same "Contract" default.
          /// </summary>
          public static string GetContractType(int level)
          {
              return GetText(string.Format("FACTORYHINT_CONTRACT{0}", level), "Contract");
          }
      }

      public static class WorldTradingUI
      {
          /// <summary>
          /// Passes useComple as true, so zero or negative seconds show Common.Complete instead of
          /// a time. Positive values go through GetTime; with the default templates, 125 gives
          /// "Refresh in 02m 05s".
          /// </summary>
          internal static string RefreshIn(int seconds) => 
              GetText("WORLD_TRADING_UI_REFRESH_IN", "Refresh in {0}").Formatted(Formatters.GetTimeLeft(seconds,true));

          public static string GoToButton => GetText("WORLD_TRADING_UI_GO_TO_BUTTON", "Go To!");
      }

      public static class NextTierWindow
      {
          public static string Cancel => GetText("HUD_CANCEL", "Cancel");
          public static string Confirm => GetText("HUD_OK_HINT", "Confirm");
          public static string BuildingUpgrade => GetText("TASK_UPGRADEANYHOUSE", "Building Upgrade");
      }

      public static class ExpandStorage
      {
          /// <summary>
          /// Returned unfilled; {0} is left for the name of whatever is being expanded.
          /// </summary>
          public static string Title => GetText("EXPAND_STORAGE_TITLE", "Expand {0}");
          public static string ConfirmButtonText => GetText("EXPAND_STORAGE_CONFIRM_BUTTON", "Expand!");
          public static string SubTitle => GetText("EXPAND_STORAGE_REQIRED_ITEMS", "Required Items");
      }
      
      public static class Levelup
      {
          public static string Title => GetText("LEVELUP_UI_TITLE");
          /// <summary>
          /// The level fills {0}; with the default template, 12 reads "You have Reached Level 12!".
          /// </summary>
          public static string Description(int level)
          {
              var format = GetText("LEVELUP_UI_DESCRIPTION_LEVEL", "You have Reached Level {0}!");
              return string.Format(format, level);
          }
          public static string ItemUnlockedText  => GetText("LEVELUP_UI_AVAILABLE_ITEMS_LABEL");
          public static string TapToContinue  => GetText("LEVELUP_UI_TAP_TO_CONTINUE_LABEL");
          public static string ProfLevelup  =>  GetText("PROF_LEVELUP_LEVELUP", "Level Up!");
          public static string NewItem  =>  GetText("UI_LEVELUP_NEW_BADGE");
      }

      public static class ReputationLevelup
      {
          public static string Title => GetText("REPUTATION_LEVELUP_UI_TITLE", "CONGRATULATIONS!");
          /// <summary>
          /// The profession name fills {0} of the reputation template.
          /// </summary>
          public static string Description(string profName)
          {
              var format = TextService.GetText("REPUTATION_LEVELUP_UI_DESCRIPTION", "NEW {0}'S REPUTATION LEVEL REACHED!");
              return string.Format(format, profName);
          }
          public static string TapToContinue  => GetText("REPUTATION_LEVELUP_UI_TAP_TO_CONTINUE_LABEL", "Tap to Collect and Continue");
          public static string ClaimReward  =>  GetText("REPUTATION_LEVELUP_UI_CLAIM_REWARD_BUTTON", "Claim Reward");
          public static string RewardTitleText  =>  GetText("REPUTATION_LEVELUP_UI_REWARDS_TITLE", "Here is Your Reward");
          public static string MaxLevel =>  GetText("MAX_LEVEL");
      }
      
      public static class ExpandTerritory
      {
          public static string Title => GetText("EXPAND_TERRITORY_TITLE", "Expand Your Land");
          public static string OpenDescription => GetText("EXPAND_TERRITORY_OPEN_DESCRIPTION", "Expand Your Land Right Now!");
          public static string ConfirmButtonText => GetText("EXPAND_TERRITORY_TITLE_CONFIRM_BUTTON", "Expand!");
          public static string SubTitle => GetText("EXPAND_TERRITORY_TITLE_REQIRED_ITEMS", "Required Items");
          /// <summary>
          /// QuestLock, LevelLock and BuildingLock below are returned as unfilled templates, unlike
          /// LockLevel and LockQuest, which fill their own argument.
          /// </summary>
          public static string QuestLock => GetText("EXPAND_TERRITORY_QUEST_LOCK", "This will be available once you finish the {0}");
          public static string LevelLock => GetText("EXPAND_TERRITORY_LEVEL_LOCK", "Land unlocks at level {0}");
          public static string TerrirtiryLock => GetText("EXPAND_TERRITORY_TERRITORY_LOCK", "You need to unlock another land first.");
          public static string BuildingTerrirtoryLock => GetText("EXPAND_TERRITORY_BUILDING_TERRITORY_LOCK", "You need to unlock this land first.");
          public static string BuildingLock => GetText("EXPAND_TERRITORY_BUILDING_LOCK", "Unlocks at level {0}");
          public static string LockAnotherTerritory => GetText("EXPAND_TERRITORY_LOCKED_BY_TERRITORY", "Clear Surrounding Land First");
          public static string CommingSoon => GetText("EXPAND_TERRITORY_COMING_SOON", "Coming soon...");
          public static string LockLevel(int level)
          {
              string format = GetText("EXPAND_TERRITORY_LOCKED_BY_LEVEL", "Land Unlocks at Level {0}");
              return string.Format(format, level);
          }

          /// <summary>
          /// Finds the quest by ID in GameData.Quests. A found quest's Name is passed through
          /// Lang.GetText; an ID with no quest record uses the fixed fallback name instead. Either
          /// name fills {0}.
          /// </summary>
          public static string LockQuest(int questId)
          {
              var quest = GameData.Quests.GetByID(questId);
              var questName = quest != null ? Lang.GetText(quest.Name) : "Moana challenge";
              string format = GetText("EXPAND_TERRITORY_LOCKED_BY_QUEST", "Finish Quest {0} First");
              return string.Format(format, questName);
          }
          public static string BuyNowButton => GetText("EXPAND_TERRITORY_BUY_NOW_BUTTON", "Buy Now");
      }
      
      /// <summary>
      /// Most members here try an entry-specific key first and switch to a shared key when the
      /// lookup returns the key unchanged.
      /// </summary>
      public static class Lookup
      {
          /// <summary>
          /// Private; read only by CollectionItemCommonDescription.
          /// </summary>
          private static string UndefinedDescription => GetText("LOOKUP_UNDEFINED_DESCRIPTION");
          public static string CoinsDescription => GetText("LOOKUP_COINS_DESCRIPTION");
          public static string MoneyDescription => GetText("LOOKUP_MONEY_DESCRIPTION");
          public static string KakamoraReputationDescription => GetText("LOOKUP_KAKAMORA_REPUTATION");
         
          public static string XPTitle => GetText("XP_NAME", "XP");
          public static string XPDescription => GetText("XP_DESCRIPTION_HINT");
        
          /// <summary>
          /// The checks run in a fixed priority: per-building text, pet text, decoration, tree,
          /// contract-producing building, and finally the localized name used as a key. The first
          /// match wins, so a pet with a pet record that is also a decoration gets the pet text.
          /// </summary>
          public static string BuildingHintDescription(BuildingEntity entity)
          {
              // For entity ID 42 the key is BUILDING_DESCRIPTION_42. The entity must be non-null,
              // because its ID and Localize are used before any other check.
              string keyDescription = "BUILDING_DESCRIPTION_" + entity.ID;
              string description = GetText(keyDescription);
              var localized = entity.Localize();
              if (description != keyDescription)
              {
                // The per-building text can refer to the localized building name as {0}.
                return string.Format(description, localized);
              }
              
              if (entity.IsPet())
              {
                  var pet = entity.GetPet();
                  // A pet-flagged entity with no pet record falls through to the decoration, tree
                  // and contract checks.
                  if (pet != null)
                  {
                      return PetItemDescription(pet);
                  }
              }

              if (entity.IsDecoration)
              {
                  return GetText("DECOR_BUILDING_DESCRIPTION");
              }

              if (entity.IsTreeBuilding())
              {
                  return GetText("TREE_BUILDING_DESCRIPTION");   
              }

              if (entity.HasContractJobs())
              {
                  return GetText("FACTORY_BUILDING_DESCRIPTION");
              }

              // Last resort: the value returned by Localize is passed to GetText as a key.
              return GetText(localized);
          }

          /// <summary>
          /// For id 7, tries LOOKUP_DESCRIPTION_7, otherwise LOOKUP_DESCRIPTION_DEFAULT. Either
          /// way, the building name fills {0}.
          /// </summary>
          public static string LookupInBuildingHintDescription(int id, string buildingName)
          {
              var keyDescription = "LOOKUP_DESCRIPTION_" + id;
              var description = GetText(keyDescription);
              if (description == keyDescription)
              {
                  description = GetText("LOOKUP_DESCRIPTION_DEFAULT");
              }

              return string.Format(description, buildingName);
          }
         
          /// <summary>
          /// Same pattern as LookupInBuildingHintDescription, keyed by chest ID, with the item name
          /// as {0}.
          /// </summary>
          public static string ChestHintDescription(int id, string itemName)
          {
              var keyDescription = "LOOKUP_CHEST_DESCRIPTION_" + id;
              var description = GetText(keyDescription);
              if (description == keyDescription)
              {
                  description = GetText("LOOKUP_CHEST_DESCRIPTION_DEFAULT");
              }
              return string.Format(description, itemName);
          }

          /// <summary>
          /// Same pattern again, keyed by collection ID, with the collection name as {0}.
          /// </summary>
          public static string CollectionHintDescription(int id, string collectionName)
          {
              var keyDescription = "LOOKUP_COLLECTION_DESCRIPTION_" + id;
              var description = GetText(keyDescription);
              if (description == keyDescription)
              {
                  description = GetText("LOOKUP_COLLECTION_DESCRIPTION_DEFAULT");
              }
              return string.Format(description, collectionName);
          }

          /// <summary>
          /// Returns the text unformatted. On a miss, the text looked up for
          /// LOOKUP_UNDEFINED_DESCRIPTION is itself passed to GetText as a key, so a miss costs
          /// three lookups in all.
          /// </summary>
          public static string CollectionItemCommonDescription(int id)
          {
              var keyDescription = "LOOKUP_CITEM_DESCRIPTION_" + id;
              var description = GetText(keyDescription);
              if (description == keyDescription)
              {
                  description = GetText(UndefinedDescription);
              }
              return description;
          }
          
          /// <summary>
          /// Reads the same key as CollectionItemCommonDescription, but returns null on a miss, so
          /// callers can tell absent text from present text.
          /// </summary>
          public static string CollectionItemDescription(int id)
          { 
              var keyDescription = "LOOKUP_CITEM_DESCRIPTION_" + id;
              var description = GetText(keyDescription);
              return description == keyDescription ? null : description;
          }

          /// <summary>
          /// Per-pet key such as PET_DESCRIPTION_3, otherwise the generic PET_DESCRIPTION. Nothing
          /// is formatted; pet must be non-null.
          /// </summary>
          public static string PetItemDescription(PetEntity pet)
          {
              string petDescKey = "PET_DESCRIPTION_" + pet.ID;
              string description = GetText(petDescKey);
              return description == petDescKey ? GetText("PET_DESCRIPTION") : description;
          }
      }

      public static class NotEnoughResources
      {
          public static string Title => GetText("NOT_ENOUGH_RESOURCES_TITLE", "You're missing some items!");
          public static string SubTitle => GetText("NOT_ENOUGH_RESOURCES_SUB_TITLE", "Required Items");
          public static string ConfirmButtonText => GetText("NOT_ENOUGH_RESOURCES_CONFIRM_BUTTON", "Buy Now!");
      }

     
      
      public static class QuestCompleteWindow
      {
          public static string OK => GetText("HUD_OK", "OK");

          public static string YouGain => GetText("MISSION_COMPL_POP", "You gained:");

          public static string QuestComplete => GetText("VENTURE_COMPLETE", "Venture Complete");

          public static string Congratulations => GetText("DLGHEAD_BRIDGE", "Congratulations!");

          /// <summary>
          /// Returned unfilled; {0} is left for the venture name.
          /// </summary>
          public static string TaskCompleteCongrats 
          {
              get { return GetText("TASK_COMPLETE_CONGRATS","Congratulations! You just completed a new venture: {0}\nKeep up the great work!" ); } 
          }
      }

      public static class BankWindow
      {
          public static string Header => GetText("PAYMENT_HEADER", "Bank");

          public static string BuyGameDollars => GetText("PAYMENT_CONVERT_GD", "Buy Game Dollars");

          public static string BuyCountryBucks => GetText("PAYMENT_CONVERT_CB_VX", "Buy CountryBucks");

          public static string Description => GetText("ADD_MONEY_DESC", "Buy more for a better exchange rate and bonuses!");

          public static string BestOffer => GetText(string.Empty, "Best Offer");

          public static string CoinsTab => GetText("BANK_COINS_TAB", "Red Feathers");

          public static string MoneyTab => GetText("BANK_MONEY_TAB", "Sheels");

          public static string BestDeal => GetText("BANK_BEST_DEAL", "Best Deal!");

          public static string Popular => GetText("BANK_BEST_POPULAR", "Popular!");

          public static string Half => GetText("BANK_OFFER_HALF", "+50%");

          public static string Double => GetText("BANK_OFFER_DOUBLE", "x2");

          public static string Bonus => GetText("BANK_DISCOUNT_BONUS", "Bonus!");
      }
      
      public static class TradeUI
      {
          public static string Header => GetText("TRADING_WINDOW_HEADER");

          public static string ResourcesTab => GetText("TRADING_WINDOW_RESOURCES_TAB");

          public static string ProductsTab => GetText("TRADING_WINDOW_PRODUCTS_TAB");
          
          public static string SellLabel => GetText("TRADING_WINDOW_BUTTON_SELL_LABEL");
          
          public static string SellForLabel => GetText("TRADING_WINDOW_BUTTON_SELL_FOR_LABEL");

          public static string TimeLabel => GetText("TRADING_WINDOW_BUTTON_TIME_LABEL");
      }

      public static class BaseConstructionWindow
      {
          public static string Hire => GetText("COLL_CHANGE", "Hire");

          public static string Open => GetText("OPEN_BUILDING", "Open");

          public static string SeeItems => GetText("COLLECTION_BUTTON", "See Items...");

          public static string Description => GetText("HIRE_WORKER_DESCRIPTION_MOBILE", "To open this building you need to hire employees.");

          public static string OpenBuilding => GetText("OPEN_BLD_OPEN_TIMED", "Open building");

          public static string Free => GetText("STORE_UI_FREE_ITEM", "Free!");
      }

      public static class SettingsWindow
      {
          public static string Title => GetText("SETTINGS_WINDOW_TITLE_LABEL", "Settings");

          public static string SoundLabel => GetText("SETTINGS_WINDOW_SOUND_LABEL", "Sound");

          public static string MusicLabel => GetText("SETTINGS_WINDOW_MUSIC_LABEL", "Music");

          public static string NotificationsLabel => GetText("SETTINGS_WINDOW_NOTIFICATIONS_LABEL", "Notifications");

          public static string SupportLink => GetText("SETTINGS_WINDOW_SUPPORT_LINK", "S̲u̲p̲p̲o̲r̲t̲");

          public static string AboutLink => GetText("SETTINGS_WINDOW_ABOUT_LINK", "A̲b̲o̲u̲t̲");
          
          public static string TermsButton => GetText("SETTINGS_WINDOW_TERMS_BUTTON", "Terms of Use");
          
          public static string PolicyButton => GetText("SETTINGS_WINDOW_POLICY_BUTTON", "Privacy Policy");

          public static string Off => GetText("SETTINGS_WINDOW_OFF_LABEL", "Off");

          public static string On => GetText("SETTINGS_WINDOW_ON_LABEL", "On");

          /// <summary>
          /// The support ID fills {0} of the label.
          /// </summary>
          public static string UserId(string userId)
          {
              var format = GetText("SETTINGS_WINDOW_USER_ID", "Support ID: {0}");
              return string.Format(format, userId);
          }

          /// <summary>
          /// The argument fills {0} of the build label.
          /// </summary>
          public static string Version(string userId)
          {
              var format = GetText("SETTINGS_WINDOW_BUILD_ID", "Build: {0}");
              return string.Format(format, userId);
          }

          public static string OutOfAppTitle => GetText("SETTINGS_WINDOW_LINK_OUT_OF_APP_TITLE", "Leave to external site");
          public static string OutOfAppDescruption => GetText("SETTINGS_WINDOW_OUT_OF_APP_DESCRIPTION", "The application will be minimized");
          /// <summary>
          /// The url fills {0} of the restricted-mode message.
          /// </summary>
          public static string OutOfAppRestrictedDescruption(string url)
          {
              var format = GetText("SETTINGS_WINDOW_RESTRICTED_MODE_DESCRIPTION", "You are currently in restricted mode: {0}");
              return string.Format(format, url);
          }

          public static string OutOfAppOK => GetText("SETTINGS_WINDOW_OUT_OF_APP_OK", "Ok");

          /// <summary>
          /// Uppercases the ID with the current culture before building the key: "en" gives
          /// LANGUAGE_NAME_EN. No default is passed, and a null ID throws NullReferenceException
          /// from ToUpper.
          /// </summary>
          public static string GetLanguageName(string languageId)
          {
              return GetText(string.Format("LANGUAGE_NAME_{0}", languageId.ToUpper()));
          }

          public static string LanguageButton => TextService.GetText("SETTINGS_WINDOW_LANGUAGE_BUTTON", "Language");

          public static string LanguagePopupTitle => TextService.GetText("SETTINGS_WINDOW_LANGUAGE_POPUP_TITLE", "Choose language");

          public static string LanguagePopupConfirmButton => TextService.GetText("SETTINGS_WINDOW_LANGUAGE_POPUP_CONFIRM_BUTTON", "Change language");
      }

      public static class CollectionUIs
      {
          public static string Collect => GetText("COLLECTION_HUD_READY_BUTTON_COLLECT");

          public static string CollctionsTitle => GetText("COLLECTION_UI_TITLE");

          public static string ExchangeButton => GetText("COLLECTION_UI_EXCHANGE_BUTTON");

          public static string ReadyBadgeLabel => GetText("COLLECTION_UI_READY_BADGE_LABEL");
      }
      
      public static class LackWindow
      {
          public static string Add => GetText("NOTENOUGH_ADD", "Add");

          public static string Money => GetText("RES_DOLLARS", "Game Dollars");

          public static string People => GetText("RES_PEOPLE", "Population");

          public static string Ecology => GetText("RES_ECOLOGY", "Ecology");
          
          public static string NotReady => GetText("DLGHEAD_CANT_BUILD_HOUSe", "Not ready to build this yet");

          public static string Electricity => GetText("RES_ELECTROCITY", "Electricity");

          public static string CountryBucks => GetText("RES_COUNTRY_BUCKS", "CountryBucks");
      }

      public static class DialogWindow
      {
          /// <summary>
          /// Reads GameData.Language directly instead of the Language property, so neither the
          /// override nor the Brineria.Language.Lang fallback applies to this label.
          /// </summary>
          public static string OK => GameData.Language.GetText("HUD_OK", "OK");
      }

      public static class FinderWindow
      {
          public static string LookingFor => GetText("IM_SEARCHING", "Looking For: {0}");
      }

      public static class TerritoryWindow
      {
          public static string UnlockTerritory => GetText("UNLOCK_TERRITORY", "Unlock territory");

          public static string LandExpansion => GetText("LAND_SIGN", "Land Expansion");
      }

      public static class InventoryWindow
      {
          /// <summary>
          /// 1 selects the raw-material name and 2 the product name. Any other value, including
          /// zero and negatives, gets the generic STORAGE text.
          /// </summary>
          public static string GetStorageName(int type)
          {
              switch (type)
              {
                  case 1:   return GetText("RAW_INVENTORY");

                  case 2:
                      return GetText("PRODUCT_INVENTORY");
              }

              return GetText("STORAGE");
          }

          public static string UpgradeButtonDefault => GetText("INVENTORY_WINDOW_UPGRADE_STORAGE", "INCREASE SPACE");
          public static string UpgradeButtonAction => GetText("INVENTORY_WINDOW_UPGRADE_NOW", "INCREASE!");
          public static string RequiredItemsLabel => GetText("INVENTORY_WINDOW_REQUIRED_ITEMS_LABEL", "Required Items:");
          public static string UpgradeButton => GetText("INVENTORY_WINDOW_UPGRADE_BUTTON", "Upgrade");
          /// <summary>
          /// Current capacity first, then next-level capacity: 50 and 75 give "Increase storage: 50
          /// to 75" with the default template.
          /// </summary>
          public static string IncreaseCapacityLabel(int capacity, int nextLevelCapacity)
          {
              string format = GetText("INVENTORY_WINDOW_INCREASE_CAPACITY_LABEL", "Increase storage: {0} to {1}");
              return string.Format(format, capacity, nextLevelCapacity);
          }

          public static string RequiredItemsPopupTitle => GetText("INVENTORY_WINDOW_REQUIRED_ITEMS_POPUP_TITLE", "You're missing some items");
          public static string RequiredItemsPopupDescription => GetText("INVENTORY_WINDOW_REQUIRED_ITEMS_POPUP_DESCRIPTION", "Required items");
          public static string RequiredItemsPopupBuyNowButton => GetText("INVENTORY_BUY_NOW_BUTTON", "Buy Now");
          public static string CongratsPopupOkButton => GetText("INVENTORY_WINDOW_CONGRATULATIONS_POPUP_OK_BUTTON", "Ok");
          public static string CongratsPopupTitle => GetText("INVENTORY_WINDOW_CONGRATULATIONS_POPUP_TITLE", "Congratulations!");
          /// <summary>
          /// Takes the previous capacity first, then the new one, matching {0} and {1} in the
          /// default text.
          /// </summary>
          public static string CongratsPopupDescription(int prevLevelCapacity, int capacity)
          {
              string format = GetText("INVENTORY_WINDOW_CONGRATULATIONS_POPUP_DESCRITOPN", "You just increased storage capacity from {0} to {1} items! Now you can grom more as usally!");
              return string.Format(format, prevLevelCapacity, capacity);
          }
      }

      public static class BazaarWidnow
      {
          public static string Title => GetText("BAZAAR_WINDOW_TITLE");
          public static string RequiredItems => GetText("BAZAAR_WINDOW_REQUIRED_ITEMS", "Required items:");
          public static string BuyButton => GetText("BAZAAR_WINDOW_BUY_BUTTON");
          /// <summary>
          /// No default is passed; the required friendship level fills {0} of the translated
          /// template.
          /// </summary>
          public static string LockByFriendshipLevel(int requiredFriendshipLevel)
          {
              string format = GetText("BAZAAR_WINDOW_LOCKED_BY_FRIENDSHIP_LEVEL");
              return string.Format(format, requiredFriendshipLevel);
          }
          
          public static string LockedByLevel(int level)
          {
              string format = GetText("BAZAAR_WINDOW_HINT_LEVEL_LOCK", "Unlocks at level {0}");
              return string.Format(format, level.ToString());
          }

          /// <summary>
          /// One key per category with no default: category 3 reads BAZAAR_WINDOW_CATEGORY_NAME_3.
          /// </summary>
          public static string CategoryName(int selectedCategoryId)
          {
              var key = string.Format("BAZAAR_WINDOW_CATEGORY_NAME_{0}", selectedCategoryId);
              return GetText(key);
          }
      }

      public static class TradeTask
      {
          public static string DetailsTitle => GetText("TRADE_TASKS_DETAILS_TITLE", "Trading Tasks");
          public static string DetailsRewardTitle => GetText("TRADE_TASKS_DETAILS_REWARDS_TITLE", "REWARD!");
          public static string DetailsSpeedupButton => GetText("TRADE_TASKS_DETAILS_SPEEDUP_SKIP_BUTTON", "Get Now!");
          public static string ConfirmTradeButton => GetText("TRADE_TASKS_DETAILS_CONFIRM_TRADE_BUTTON", "Trade!");
          public static string NoTasks => GetText("TRADE_TASKS_DETAILS_NO_TASKS", "No tasks available!");
          /// <summary>
          /// Uses GetTimeLeft with useComple left true, so a non-positive time shows the Complete
          /// label under the heading instead of a time.
          /// </summary>
          public static string DetailsSkipTimer(int timeLeft)
          {
              string format = GetText("TRADE_TASKS_DETAILS_SKIP_TIMER", "Time Until Refresh:\n{0}");
              return string.Format(format, Formatters.GetTimeLeft(timeLeft));
          }
      }

      /// <summary>
      /// Number and time formatting. The time methods split seconds with integer division, which
      /// truncates toward zero, and several read their templates from ContextWindow on each call,
      /// so a language change applies immediately.
      /// </summary>
      public static class Formatters
      {
          /// <summary>
          /// Prefixes "x" to the rounded number: 3 gives "x3", and 2.6f also gives "x3".
          /// </summary>
          public static string xNumber(float value)
          {
              return "x" + Numeric(value);
          }

          /// <summary>
          /// Prefixes "+" to the rounded number, e.g. 40 gives "+40"; a negative value gives
          /// "+-40".
          /// </summary>
          public static string PlusNumber(float value)
          {
              return "+" + Numeric(value);
          }

          /// <summary>
          /// "N0" rounds to a whole number and adds the current culture's group separators, so
          /// 12345.6f gives "12,346" under an English culture.
          /// </summary>
          public static string Numeric(float value)
          {
              return value.ToString("N0");
          }

          /// <summary>
          /// Divides by 100 and prints one or two decimals after a literal dollar sign: 150 gives
          /// "$1.5", 1999 gives "$19.99", 100 gives "$1.0" and 5 gives "$0.05". The decimal
          /// separator comes from the current culture.
          /// </summary>
          public static string Price(int cents)
          {
              return (cents / 100f).ToString("$#0.0#");
          }

          /// <summary>
          /// Both values use default float formatting, so 2.5f and 10 give "2.5/10".
          /// </summary>
          public static string NPerM(float n, float m)
          {
              return NPerM(n.ToString(), m.ToString());
          }

          public static string NPerM(string n, string m)
          {
              return string.Format("{0}/{1}", n, m);
          }

          /// <summary>
          /// Only the owned count changes color: have 2 and require 5 give a red "2" followed by
          /// "/5". When have is at least require, the result is a plain "5/5".
          /// </summary>
          public static string ReqireHaveCount(float haveCount, float requireCount)
          {
              var color = haveCount.ToString();
              if (requireCount > haveCount)
              {
                  color = color.Color(Color.red);
              } 
              return NPerM(color, requireCount.ToString());
          }

          /// <summary>
          /// Chooses a single scale: under a minute, seconds only; a day or more, days only; under
          /// an hour, minutes and seconds; otherwise hours and minutes.
          /// </summary>
          public static string GetTime(int seconds)
          {
              try
              {
                  // Any negative input also lands in the seconds branch, where the remainder keeps
                  // its sign: -90 gives "-30s".
                  var totalMinutes = seconds / 60;
                  if (totalMinutes < 1)
                  {
                      return string.Format(ContextWindow.SecondsFormat, seconds % 60);
                  }

                  var totalHours = totalMinutes / 60;
                  var totalDays = totalHours / 24;
                  // The day check comes before the minute check: 90000 gives 1500 minutes, 25
                  // hours and 1 day, so the result is "01d" and hours and minutes are dropped.
                  if (totalDays >= 1)
                  {
                      return string.Format(ContextWindow.DaysFormat, totalDays);
                  }

                  // 125 gives 2 minutes, so the result is "02m 05s".
                  if (totalMinutes < 60)
                  {
                      return string.Format(ContextWindow.MinsFormat, totalMinutes, seconds % 60);
                  }
                  // 3725 gives 62 minutes and 1 hour, so the result is "01h 02m"; seconds are
                  // dropped.
                  return string.Format(ContextWindow.HoursFormat, totalHours, totalMinutes % 60);
              }
              catch (Exception ex)
              {
                  // Catches any exception, such as a FormatException from a translated template
                  // with a bad placeholder, logs it through Debug.LogException, and shows the
                  // placeholder text instead.
                  Debug.LogException(ex);
                  return "##:##";
              }
          }

          /// <summary>
          /// No padding, no templates, and hours are not wrapped into days: 3725 gives "1:2:5" and
          /// 90000 gives "25:0:0".
          /// </summary>
          public static string GetTimeLeftUniversal(int totalSeconds)
          {
              var minutes = totalSeconds / 60;
              var hours = minutes / 60;
              
              return string.Format("{0}:{1}:{2}", hours, minutes % 60, totalSeconds % 60);
          }

          /// <summary>
          /// Unlike GetTime, this keeps the smaller units. 90000 gives "01d 01h 00m", 3725 gives
          /// "01h 02m" and 45 gives "00m 45s".
          /// </summary>
          public static string GetFullTime(int seconds)
          {
              try
              {
                  var totalMinutes = seconds / 60;
                  var totalHours = totalMinutes / 60;
                  var totalDays = totalHours / 24;
                  if (totalDays >= 1)
                  {
                      var firstLine = string.Format(ContextWindow.DaysFormat, totalDays);
                      // Hours are taken modulo 24 here because the whole days are already shown in
                      // the first part.
                      var secondLine = string.Format(ContextWindow.HoursFormat, totalHours % 24, totalMinutes % 60);
                      
                      return firstLine + " " + secondLine;
                  }

                  if (totalHours >= 1)
                  {
                      // totalHours is below 24 in this branch, so the modulo changes nothing.
                      return string.Format(ContextWindow.HoursFormat, totalHours % 24, totalMinutes % 60);
                  }
                  return string.Format(ContextWindow.MinsFormat, totalMinutes, seconds % 60);
              }
              catch (Exception ex)
              {
                  Debug.LogException(ex);
                  return "##:##";
              }
          }
          
          /// <summary>
          /// Clock-style output. 90061 gives 1 day, 1 hour, 1 minute and 1 second, printed as "1",
          /// the short day text, then " 01:01:01". 3725 gives "01:02:05". The day count is not
          /// padded.
          /// </summary>
          public static string GetShortFullTime(int seconds)
          {
              try
              {
                  var totalMinutes = seconds / 60;
                  var totalHours = totalMinutes / 60;
                  var totalDays = totalHours / 24;
                  string format1 = "{0}{1} {2:00}:{3:00}:{4:00}";
                  string format2 = "{0:00}:{1:00}:{2:00}";
                  if (totalDays >= 1)
                  {
                      var firstLine = string.Format(format1, totalDays, ContextWindow.ShourtDayFormat, totalHours % 24, totalMinutes % 60, seconds % 60);
                      return firstLine;
                  }

                  return string.Format(format2, totalHours % 24, totalMinutes % 60, seconds % 60);
              }
              catch (Exception ex)
              {
                  Debug.LogException(ex);
                  return "##:##";
              }
          }

          public static string PrettyTime(TimeSpan time)
          {
              // The cast drops fractional seconds: 90.9 seconds becomes 90 and, with the defaults,
              // "01m 30s".
              return GetTime((int) time.TotalSeconds);
          }

          /// <summary>
          /// Uses the Hours and Minutes components rather than totals, so whole days are ignored: 1
          /// day 2 hours 5 minutes gives "02:05".
          /// </summary>
          public static string DayTime(TimeSpan time)
          {
              var writer = TextArrayWriter.Create();
              writer.Write(time.Hours.ToString("00"));
              writer.Write(':');
              writer.Write(time.Minutes.ToString("00"));

              return writer.AsText(true);
          }

          /// <summary>
          /// Positive seconds go to GetTime. Otherwise the result is either the Complete label or
          /// GetTime(0), which with the default template is "0s".
          /// </summary>
          public static string GetTimeLeft(int seconds, bool useComple = true)
          {
              return seconds > 0
                  ? GetTime(seconds)
                  : (useComple ? Common.Complete : GetTime(0));
          }

          /// <summary>
          /// Shows only the largest whole unit, truncated: 90000 gives "01 days", 7200 gives "02
          /// hrs" and 150 gives "02 min". Under a minute, MinsFormat is used with zero minutes, so
          /// 45 gives "00m 45s". There is no try/catch here, so a bad template throws to the
          /// caller.
          /// </summary>
          public static string GetShortTime(int totalSeconds)
          {
              var totalMinutes = totalSeconds / 60;
              var totalHours = totalMinutes / 60;
              var totalDays = totalHours / 24;
              if (totalDays > 0)
              {
                  return string.Format(ContextWindow.OnlyDaysFormat, totalDays);
              }

              if (totalHours > 0)
              {
                  return string.Format(ContextWindow.OnlyHoursFormat, totalHours);
              }

              if (totalMinutes > 0)
              {
                  return string.Format(ContextWindow.OnlyMinsFormat, totalMinutes);
              }

              return string.Format(ContextWindow.MinsFormat, totalMinutes, totalSeconds % 60);
          }
      }
  }
}
