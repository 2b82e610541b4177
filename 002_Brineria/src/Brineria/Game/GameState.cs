/*
 * Holds client-side game state and the static entry points for gameplay actions. The static
 * constructor creates the single GameState instance, binds it in the service locator as the
 * factory result for GameState, and hooks Left Shift to the batch-build flag, whose changes are
 * raised as property notifications on that instance. The item-request methods run an ItemFinder,
 * announce the first result, store it on the collection intent, and then either steer the camera
 * to an owned building and highlight it or focus the store on the building to construct. Hire and
 * Buy spend inventory items and coins through the player service, and GameStateWatch offers typed
 * watches for the batch-build and zoom values.
 */
#region Using Directices

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Linq;

using Brineria.Collections;
using Brineria.MVCS;
using Brineria.Motion;
using Brineria.Game.AI;
using Brineria.Game.AI.Runtime;
using Brineria.Game.AI.Managers;
using Brineria.UI;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;

using CityBuilder.Building.Editing;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;

using Promises;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Assertions;

using BRARIMEX;
using static BRARIMEX.Future;
using BRARIMEX.Reactive;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Unity;
using BRARIMEX.Unity.Compatibility;
using BRARIMEX.Utility;

using Debug = UnityEngine.Debug;

#endregion

namespace Brineria.Game
{

    /// <summary>
    /// Instance members such as Zoom and the intro helpers live on the single Data object;
    /// batch-build state is static but reports its changes through Data.
    /// </summary>
    public class GameState : ReactiveObject
    {
        #region Meta

        /// <summary>
        /// These names are used both when raising change notifications and when GameStateWatch
        /// subscribes, so the two must stay equal.
        /// </summary>
        public static class Meta
        {
            public static readonly string BatchBuild;
            public static readonly string Zoom;

            static Meta()
            {
                Zoom = "Zoom";
                BatchBuild = "BatchBuild";
            }
        }

        #endregion

        #region Runtime Data

        protected static bool batchBuild;

        #endregion

        #region Event

        protected static EventList<Action> clickEventList;

        public static event Action Click
        {
            add { clickEventList += value; }
            remove { clickEventList -= value; }
        }

        #endregion

        #region Client Events

        public static bool BatchBuild
        {
            get { return batchBuild; }
            set
            {
                // The value is stored in the static field but the change is raised on the Data
                // instance, so watchers subscribe on GameState.Data with Meta.BatchBuild.
                Data.SetProperty(ref batchBuild, value, Meta.BatchBuild);
            }
        }

        #endregion

        // *****************************
        // *****************************

        static GameState()
        {
            // Data must exist before the binding, since the factory returns this same instance on
            // every resolution of GameState.
            Data = new GameState();
            Services.Bind<GameState>().ToFactory(context => Data);

            // InitBuild subscribes the key handlers; InitUI and InitCollections have empty bodies.
            InitUI();
            InitBuild();
            InitCollections();
        }

        #region Client Actions

        /// <summary>
        /// Уничтожает здание.
        /// </summary>
        public static bool DestroyBuilding(PlayerBuilding entity, bool toStorage = false)
        {
            // The building definition is looked up only to check that it exists; a missing
            // definition logs an error and returns false without destroying anything.
            var building = entity.GetBuilding();
            var city = entity.City;

            if (building != null)
            {
                // Success is read as a return of zero or more from City.Destroy.
                return city.Destroy(entity, toStorage) >= 0;
            }

            Debug.LogError(string.Format("DESTROY: Cant find building data with ID = {0}", entity.BuildingID));

            return false;
        }

        #endregion

        #region Service

        public static GameState Data { get; private set; }

        #endregion

        #region Events

        /// <summary>
        /// Holding Left Shift turns batch build on and the key-up handler turns it off, so the flag
        /// follows the key while it is held.
        /// </summary>
        private static void UIKeyEventsOnKeyDown(KeyCode keyCode)
        {
            switch (keyCode)
            {
                case KeyCode.LeftShift:
                    BatchBuild = true;
                    break;
            }
        }

        private static void UIKeyEventsOnKeyUp(KeyCode keyCode)
        {
            switch (keyCode)
            {
                case KeyCode.LeftShift:
                    BatchBuild = false;
                    break;
            }
        }

        #endregion

        #region Build

        private static void InitBuild()
        {
            UIKeyEvents.KeyUp += UIKeyEventsOnKeyUp;
            UIKeyEvents.KeyDown += UIKeyEventsOnKeyDown;
        }

        public static IEnumerator DestroyBuildingFLow(IPlacingBuilding building, bool toStorage = false)
        {
            // A null building ends the coroutine at once without destroying anything.
            if (building == null) yield break;

            // The entity is destroyed first and the result is ignored, so the view removal below
            // runs even when destruction failed.
            DestroyBuilding(building.PlayerBuildingEntity, toStorage);
            // Only the building definition with this ID plays the extra sequence below.
            if (building.BuildingEntity.ID == 1158)
            {
                var heihei = NpcManager.Mono.GetProfessional(x => x.IsHeiHei());
                if (heihei != null)
                {
                    // The professional's spawn block is cleared here, and its view is respawned
                    // silently once the sequence ends.
                    heihei.model.BlockSpawn = false;
                }

                // The placeholder queue item is completed after the animation step, whether or not
                // the animation ran.
                var queueObject = new GameQueueObject { Context = building, Priority = -1000, Func = a => { } };
                WindowSystem.Mono.Queue.Enqueue(queueObject);

                // Searches the building's root object for a child named hei_hei_coconut; if none
                // is found the animation and the wait are skipped.
                var animator = building.PlacingWrapper.RootGameObject.transform.FindByMatch(x => x.name == "hei_hei_coconut", true);
                if (animator != null)
                {
                    var player = animator.gameObject.RequireComponent<MecanimAnimationPlayer>();
                    // The player is given the state tracker from the same object before it plays
                    // the rope action.
                    player.tracker = animator.gameObject.RequireComponent<AnimatorStateTracker>();

                    var info = player.GetOrSetNextForce("rope");
                    var viewAction = PromiseHelpers.AsPromise(player.Play(new MecanimPlaybackParams
                    {
                        actionType = "rope",
                        fireAndForget = true
                    }));

                    // A fixed 1.2 second wait is used instead of waiting on the returned promise,
                    // since the play call is fire-and-forget.
                    var length = 1.2f;
                    yield return new WaitForSeconds(length);
                }

                queueObject.Complete();

                if (heihei != null)
                {
                    heihei.TrySilentSpawnView();
                }
            }
            // Removes the view, waits for its hiding animation to finish, and only then disposes
            // the building.
            building.Remove();
            yield return building.PlacingWrapper.buildingHidingAnimation;
            building.Dispose();
        }

        #endregion

        #region Collections

        private static void InitCollections()
        {

        }

        /// <summary>
        /// Runs the search itself and logs the full finder printout, then continues exactly like
        /// RequestFinder. Example: an item with three ways to obtain it gives a list of three, and
        /// only result[0] is used.
        /// </summary>
        public static bool Request(ItemEntity item)
        {
            var finder = new ItemFinder
            {
                player = Player,
                buildings = GameData.Buildings,
                cityFilter = FinderCityFilter,
                buildingFilter = FinderBuildingFilter
            };

            var result = finder.FindMany(item.ID, true);

            var descr = new StringBuilder();
            descr.AppendFormat("FINDER! ITEM: {0} ({1})\n", GameData.Language.GetText(item.Name), item.ID);
            descr.Append(finder.GetPrintText(result));
            descr.AppendLine();
            Debug.Log(descr);

            // An empty result list ends with a can't-find notification and false.
            var finderResult = result.Count > 0 ? result[0] : null;

            if (finderResult == null)
            {
                GameNotify.Display(string.Format("Can't find any way to get item '{0}'({1})!", GameData.Language.GetText(item.Name), item.ID));
                return false;
            }

            var action = finderResult.action;
            var playerBuilding = finderResult.playerBuilding;
            var building = finderResult.building;

            var language = GameData.Language;
            GameNotify.Display(string.Format("{0} '{1}'({2}) :: '{3}'({4})", action.Event, language.GetText(building.Name, building.Name), building.ID, language.GetText(item.Name), item.ID));

            IntentService.Collection.FinderEntry = finderResult;

            // SetIntent and the camera coroutine both need an owned building; without one the
            // store is focused on the building's construction entry instead.
            if (playerBuilding != null)
            {
                BuildService.SetIntent(playerBuilding.ID, item.ID);
            }

            if (playerBuilding != null)
            {
                // The coroutine runs on the lazily created UService runner.
                UService.StartCoroutine(RequestCoroutine(playerBuilding, playerBuilding.GetBuilding()));
            }
            else
            {
                var ui = WindowService.StoreUI;
                ui.Focus();
                // Returns whether the store could focus that construction; the owned-building path
                // returns true once the coroutine is started.
                return ui != null && ui.FocusConstruction(building.ID);
            }

            return true;
        }

        /// <summary>
        /// Same search as Request with no logging or UI; a null item or an empty result both give
        /// null.
        /// </summary>
        public static ItemFinderEntry GetFinderEntry(ItemEntity item)
        {
            if (item == null) return null;

            var finder = new ItemFinder
            {
                player = Player,
                buildings = GameData.Buildings,
                cityFilter = FinderCityFilter,
                buildingFilter = FinderBuildingFilter
            };

            var result = finder.FindMany(item.ID, true);
            return result.Count > 0 ? result[0] : null;
        }

        /// <summary>
        /// Second half of Request for an entry found earlier, such as one from GetFinderEntry; item
        /// is read for the notification text in both branches, so it must not be null.
        /// </summary>
        public static bool RequestFinder(ItemFinderEntry result, ItemEntity item)
        {
            if (result == null)
            {
                GameNotify.Display(string.Format("Can't find any way to get item '{0}'({1})!", GameData.Language.GetText(item.Name), item.ID));
                return false;
            }

            var action = result.action;
            var playerBuilding = result.playerBuilding;
            var building = result.building;

            GameNotify.Display(string.Format("{0} '{1}'({2}) :: '{3}'({4})", action.Event, GameData.Language.GetText(building.Name, building.Name), building.ID, GameData.Language.GetText(item.Name), item.ID));

            IntentService.Collection.FinderEntry = result;

            if (playerBuilding != null)
            {
                BuildService.SetIntent(playerBuilding.ID, item.ID);
            }

            if (playerBuilding != null)
            {
                UService.StartCoroutine(RequestCoroutine(playerBuilding, playerBuilding.GetBuilding()));
            }
            else
            {
                var ui = WindowService.StoreUI;
                ui.Focus();
                return ui != null && ui.FocusConstruction(building.ID);
            }

            return true;
        }

        private static bool FinderCityFilter(PlayerBuilding playerBuilding, BuildingEntity building)
        {
            // Reference comparison: the building whose construction window is open is excluded, so
            // the finder does not point back to it.
            if ((object)playerBuilding == IntentService.OpenConstruction.PlayerBuilding)
            {
                return false;
            }

            return true;
        }

        private static bool FinderBuildingFilter(BuildingEntity building)
        {
            // Rejects definitions of the same type as the open building and any above the player's
            // level; e.g. a level 5 building is rejected for a level 4 player, while level 4
            // passes.
            var playerBuilding = IntentService.OpenConstruction.PlayerBuilding;

            if (playerBuilding != null && playerBuilding.BuildingID == building.ID)
            {
                return false;
            }

            if (building.Level > Player.Level)
            {
                return false;
            }

            return true;
        }

        public static bool BuildtWithItem(int itemID)
        {
            // Only the first construction from the enumeration is used; the match predicate
            // accepts every candidate, so the first one found wins.
            var enumerator = CollectionService.GetConstructionsWithItems(GameData.Buildings, itemID, BuildtWithItemMatch).GetEnumerator();
            var entry = enumerator.MoveNext() ? enumerator.Current : null;
            var building = entry != null ? entry.building : null;

            if (building == null)
            {
                // The null cast selects the Display overload whose second parameter is a string.
                GameNotify.Display("Can't find building which has item: " + itemID, (string)null);
                return false;
            }

            GameNotify.Display(string.Format("Build {0}({1}) which have item {2}", building.Name, building.ID, itemID), (string)null);

            var ui = WindowService.StoreUI;
            ui.Focus();
            return ui != null && ui.FocusConstruction(building.ID);
        }

        protected static bool BuildtWithItemMatch(BuildingEntity building, DropEntity dropEntity)
        {
            return true;
        }

        public static bool Hire(ItemCollectionEntity collection)
        {
            /* Предметы и монеты списываются у игрока. */

            if (!CanHire(collection))
            {
                return false;
            }

            var items = collection.Items;

            for (int i = 0; i < items.Count; i++)
            {
                ItemCount item = items[i];

                // A failed withdrawal throws after some items may already be spent; CanHire is
                // checked first to avoid this.
                if (!PlayerService.Withdraw(item))
                {
                    throw new Exception("HIRE: PANIC");
                }
            }

            // The award is granted only after every item is withdrawn: the collection's XP plus
            // one unit of the award item.
            PlayerService.GiveXP(collection.Award.Xp, GameTransferGenesis.Game);
            PlayerService.Deposit(GameEntity.Item(collection.Award.ItemID), 1);

            // Clears the collection intent and, if this collection is the one the open
            // construction asked for, returns to that construction.
            OnGetCollection(collection);

            return true;
        }

        private static void OnGetCollection(ItemCollectionEntity collection)
        {
            var collectionIntent = IntentService.Collection;
            collectionIntent.Clear();

            var wantOpen = IntentService.OpenConstruction;
            // Reference comparison: only when the open construction's collection is this exact
            // object is the collections window closed and the camera moved back.
            if ((object)wantOpen.Collection == collection)
            {
                WindowService.CollectionsWindow.Close();

                // Reopen current construction collection
                var openBuilding = wantOpen.PlayerBuilding;
                // The finder window opens only if MoveToConstruction returns true, and only after
                // the camera motion completes.
                if (CameraService.MoveToConstruction(openBuilding, true))
                {
                    CameraControl.Mono.WaitForMotionComplete()
                        .Done(
                        () => UService.StartCoroutine(OpenBaseConstructionWindow(openBuilding))
                    );
                }
            }

            // Cleared in every case, including when nothing was reopened.
            wantOpen.Clear();
        }

        public static bool Buy(ItemEntity item, int count = 1)
        {
            // When coins are short the bank window is cleaned up and brought to the front, and
            // nothing is charged.
            if (!CanBuy(item, count))
            {
                var window = WindowService.BankWindow;
                window.Clenup();
                window.Open(true).ToFront();
                return false;
            }

            // Coins are deducted as price times count before the deposit; e.g. price 30 and count
            // 2 removes 60 coins.
            Player.ModifyCoins(-GetCoinsPrice(item, count), GameTransferGenesis.Game);
            PlayerService.Deposit(item, count);

            return true;
        }

        public static bool CanHire(ItemCollectionEntity collection)
        {
            if (collection == null)
            {
                return false;
            }

            // Every required stack must be fully covered by the inventory; e.g. needing 3 of an
            // item while holding 2 fails.
            foreach (var item in collection.Items)
            {
                if (Inventory.Count(item.Item) < item.Count)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool CanBuy(ItemCollectionEntity collection)
        {
            // True when coins cover either the award item's own price or the cost of buying the
            // missing items.
            return
                Player.Coins >= collection.Award.Item.AsItem().CoinsPrice || Player.Coins >= GameState.GetCoinsPrice(collection);
        }

        public static bool CanBuy(ItemEntity item, int count = 1)
        {
            return Player.Coins >= GetCoinsPrice(item, count);
        }

        private static int GetCoinsPrice(ItemCollectionEntity collection)
        {
            int price = 0;

            foreach (var item in collection.Items)
            {
                // Only the shortfall is priced; e.g. needing 5 with 2 held prices 3 units, and
                // stacks already covered add nothing.
                int count = (item.Count - Inventory.Count(item));
                if (count > 0)
                {
                    price += GetCoinsPrice(item.Item, count);
                }
            }

            return price;
        }

        private static int GetCoinsPrice(ItemEntity item, int count = 1)
        {
            return item.CoinsPrice * count;
        }

        // *****************************

        private static IEnumerator RequestCoroutine(PlayerBuilding playerBuilding, BuildingEntity building)
        {
            // Ends early if the camera can't be focused on the building's front.
            if (!CameraService.FocusConstructionFront(CameraService.PlayerCamera, playerBuilding))
            {
                yield break;
            }

            var tween = PlayerCamera.ActiveMove;
            var delta = tween.To - tween.From;

            // Moves longer than 4 units (squared length over 16) get a 0.75 second sine
            // ease-in-out and are waited out frame by frame; shorter moves continue at once. E.g.
            // a move of (3, 0, 3) has squared length 18 and takes the slow path.
            if (delta.sqrMagnitude > 16f)
            {
                PlayerCamera.moveTimeline.Duration = 0.75f;
                PlayerCamera.defaultMove.easing = new SineEase { EaseMode = EasingMode.EaseInOut };

                while (!PlayerCamera.moveTimeline.IsComplete)
                {
                    yield return null;
                }
            }

            // Waits 0.75 seconds only when the blink started.
            if (HighlightService.Blink(playerBuilding, 1f, 1))
            {
                yield return new WaitForSeconds(0.75f);
            }

            var uiControl = UIBuildingControl.ByEntity(playerBuilding);
            // Help is shown only when a UI control exists for the building.
            if (uiControl)
            {
                uiControl.Help();
            }
        }

        private static IEnumerator OpenBaseConstructionWindow(PlayerBuilding entity)
        {
            Brineria.Game.UI.UIBuildingControl.OpenFinderWindow(entity);
            yield break;
        }

        #endregion

        #region UI

        private static void InitUI()
        {
        }

        #endregion

        #region Extensions

        /// <summary>
        /// Read through the static Player, so it needs an active player service; it may be null,
        /// which both helpers check.
        /// </summary>
        public DynamicArray<string> PlayedIntroScenes { get { return Player.Tutorial.LazyPlayedIntro; } }

        public bool HasPlayedIntro(string cityName)
        {
            return PlayedIntroScenes != null && PlayedIntroScenes.Contains(cityName);
        }

        public void SetPlayedIntro(string cityName)
        {
            if (PlayedIntroScenes != null)
            {
                // Names are added once with a case-insensitive comparison, so "Harbor" and
                // "harbor" count as the same entry.
                PlayedIntroScenes.AddUnique(cityName, StringComparer.InvariantCultureIgnoreCase);
            }
        }

        #endregion

        #region Api & Shortcuts

        /// <summary>
        /// These shortcuts resolve through GameService on each access, so they follow whichever
        /// player service is active.
        /// </summary>
        public static PlayerService PlayerService { get { return GameService.ActivePlayerService; } }

        public static Player Player { get { return PlayerService.Player; } }

        public static CameraControl PlayerCamera { get { return CameraControl.Mono; } }

        public static PlayerInventory Inventory { get { return Player.Inventory; } }

        public static UnityService UService
        {
            get
            {
                // Created on first access and reused afterwards.
                if (uService == null)
                {
                    uService = UnityService.Create("#[GameState]");
                }

                return uService;
            }
        }

        protected static UnityService uService;

        #endregion

        /// <summary>
        /// Calls are removed at compile time unless GAME_DEBUG is defined.
        /// </summary>
        [System.Diagnostics.Conditional("GAME_DEBUG")]
        protected static void PrintLog(string text)
        {
            Debug.Log(text);
        }

        protected int zoom;
        /// <summary>
        /// Unlike BatchBuild, Zoom is per instance and its change is raised on the object it is set
        /// on.
        /// </summary>
        public int Zoom { get { return zoom; } set { SetProperty(ref zoom, value, Meta.Zoom); } }

        protected bool hasPlayedMovie;
    }

    public static class GameStateWatch
    {
        /// <summary>
        /// Wraps WatchProperty with the batch-build key so callers need not pass the Meta string
        /// themselves.
        /// </summary>
        public static PropertyWatch BatchBuildWatch(this GameState o, PropertyChangedEventHandler e, bool a = false)
        {
            return o.WatchProperty(GameState.Meta.BatchBuild, e, a);
        }

        public static PropertyWatch Zoom(this GameState o, PropertyChangedEventHandler e, bool a = false)
        {
            return o.WatchProperty(GameState.Meta.Zoom, e, a);
        }

    }
}
