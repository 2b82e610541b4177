using System;
using System.Collections.Generic;
using System.Linq;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Automation;
using Brineria.Game.Components;
using Brineria.Game.Jobs;
using Brineria.Game.Pathfinding;
using Brineria.Game.Trades;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Dialogs;
using Brineria.Game.UI.uGUI.Windows.Dialogs.Elements;
using Brineria.Game.Waypoints;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Project.Game.Configuration;
using Project.Game.UI.uGUI.Windows.PetInfo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Brineria.Tests.TestGame;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class PetsAndNpcTests : IDisposable
	{
		public void Dispose()
		{
			SceneManager.sceneLoaded -= EditCityTests.ArrangeCityScene;
			TestGame.Unload();
			SceneNpcs.Forget();
		}

		/// <summary>
		/// The NPC manager of an earlier test's scene is set aside for this test's scene to bind its own.
		/// </summary>
		private class SceneNpcs : NpcManager
		{
			public static void Forget()
			{
				Services.Unbind<NpcManager>();
				mono = null;
			}
		}

		[Fact]
		public void HiringTheNextWorkerPaysItsCoinsAndAddsItFree()
		{
			var player = TestGame.Load();
			var staff = player.Staff;
			Assert.Equal(2, staff.FreeWorkersCount);
			Assert.Equal(20, player.Coins);

			Assert.Equal((int)PlayerStaff.ErrorCode.None, staff.BuyWorker(3));

			Assert.Equal(0, player.Coins);
			Assert.Equal(3, staff.FreeWorkersCount);
			Assert.True(staff.HasEmployedWorker(3));
		}

		[Fact]
		public void HiringIsRefusedForAnOwnedALockedOrAnUnaffordableWorkerWithoutPaying()
		{
			var player = TestGame.Load();
			var staff = player.Staff;

			Assert.Equal(1, staff.BuyWorker(2));
			Assert.Equal(-3, staff.BuyWorker(4));
			Assert.Equal(20, player.Coins);

			staff.BuyWorker(3);
			Assert.Equal(-4, staff.BuyWorker(4));
			Assert.False(staff.HasEmployedWorker(4));
			Assert.Equal(3, staff.WorkersCount);
		}

		[Fact]
		public void FeedingAPetBySnackTakesTheSnackAndStartsItsBuildingsFeedingJob()
		{
			var player = TestGame.Load();
			// The build service leaves the player's pet with its house once the house is placed.
			var pet = player.Staff.CreatePet(GameData.Pets.Find(23000));
			pet.buildingID = PlacePetHouse().ID;
			GameService.ActivePlayerService.Deposit(GameConstants.PET_FOOD, 1);
			PlayerPet fed = null;
			Context.Game.Tie<PlayerPet, DynamicArray<GameEntityTransfer>>(PetInfoEvents.PET_FEEDED_BY_SNACK, (p, rewards) => fed = p);

			PetInfoEvents.FEED_PET_BY_PET_SNACK.Emit(pet);

			Assert.Equal(0, player.Inventory.Count(GameConstants.PET_FOOD));
			Assert.Equal(23000, pet.GetBuilding(player).contractQueue.GetActiveContract().JobEntity.ID);
			Assert.Same(pet, fed);
		}

		[Fact]
		public void DialogTriggerOpensTheNpcDialogAndEachTapShowsTheNextSpeechUntilItCloses()
		{
			LoadCityWithNpcs();
			Main.LoadLanguage(ConfigSourceType.Local);
			var window = ArrangeDialog();
			var closed = false;

			// A quest's completion dialog: it goes before the offer window the city's load has queued.
			Assert.Equal(0, TaskService.ProcessTrigger(new Brineria.Game.EventTrigger { action = EventTriggerAction.Dialog, type = TriggerType.OnComplete, refID = 423 }, () => closed = true));
			EngineLoop.RunFrames(10);

			Assert.True(window.Visible);
			Assert.Equal("Maui", Text(window, "left-state/char-name/label"));
			Assert.Equal("Hey, chief! Your island looks ready for a demigod.", Text(window, "left-state/dialog-text"));

			TestGame.Tap(window.gameObject);
			Assert.Equal("Tui", Text(window, "right-state/char-name/label"));
			Assert.Equal("Welcome, Maui. Help us build and you will be a guest at every feast.", Text(window, "right-state/dialog-text"));
			Assert.False(closed);

			TestGame.Tap(window.gameObject);
			EngineLoop.RunFrames(10);
			Assert.False(window.Visible);
			Assert.True(closed);

			// Played again, the closed dialog shows again, and its close completes its queue item.
			closed = false;
			TaskService.ProcessTrigger(new Brineria.Game.EventTrigger { action = EventTriggerAction.Dialog, type = TriggerType.OnComplete, refID = 423 }, () => closed = true);
			EngineLoop.RunFrames(10);
			Assert.True(window.Visible);
			Assert.Same(window, WindowSystem.Mono.Queue.Peek().Context);
			TestGame.Tap(window.gameObject);
			TestGame.Tap(window.gameObject);
			EngineLoop.RunFrames(40);
			Assert.False(window.Visible);
			Assert.True(closed);
			Assert.NotSame(window, WindowSystem.Mono.Queue.Count > 0 ? WindowSystem.Mono.Queue.Peek().Context : null);
		}

		[Fact]
		public void MeetTheProfessionalShowsHerTalkAndTheBotClosesIt()
		{
			LoadCityWithNpcs();
			var root = new GameObject("people-dialog", typeof(RectTransform));
			Child(root, "DIALOG_TEXT", typeof(Text));
			Child(Child(root, "CONFIRM_BUTTON"), "label", typeof(Text));
			var window = root.AddComponent<uGUIPeopleDialogWindow>();
			// The city camera's look-through, which the talk adds the character to.
			CameraControl.Mono.gameObject.AddComponent<CameraLookThrough>();
			EngineLoop.RunFrame();
			window.Visible = false;
			var unit = new ClosePeopleDialog();
			Assert.Null(unit.Resolve(null));

			GameService.ActivePlayer.Staff.CreateProf(422);

			// Her first meeting plays its intro (up to five seconds) before she talks.
			BuildingCheats.MeetThe("Tui", "Aloha!");
			EngineLoop.RunFrames(200);

			Assert.True(window.Visible);
			Assert.Equal("Aloha!", root.transform.Find("DIALOG_TEXT").GetComponent<Text>().text);
			var tui = NpcManager.Mono.GetProfessional(422);
			Assert.IsType<FakeFlowBehaviorDescription>(tui.BehaviorController.CurrentBehavior);
			Assert.False(tui.peopleView.CanBeRepulsed);

			// The bot's close rejects the talk, which lets her go back to wandering.
			unit.Resolve(null).Execute(null);
			EngineLoop.RunFrames(90);
			Assert.False(window.Visible);
			Assert.Null(unit.Resolve(null));
			Assert.True(tui.peopleView.CanBeRepulsed);
			Assert.IsAssignableFrom<AutonomousBehaviorDescription>(tui.BehaviorController.NextBehavior);
		}

		[Fact]
		public void TalkWhileTheHeldCamerasLastFlyWasCutShortEndsAndLetsHerGoBackToWandering()
		{
			LoadCityWithNpcs();
			new GameObject("people-dialog", typeof(RectTransform)).AddComponent<uGUIPeopleDialogWindow>();
			var camera = CameraControl.Mono;
			camera.gameObject.AddComponent<CameraLookThrough>();
			GameService.ActivePlayer.Staff.CreateProf(422);
			NpcManager.Mono.UpdateRuntimeFromModel();
			var tui = NpcManager.Mono.GetProfessional(422);
			Assert.True(tui.TrySilentSpawnView() >= 0);
			EngineLoop.RunFrame();

			// A fly that was cut short, then the camera held still.
			camera.Move(camera.transform.position + Vector3.forward * 10, true);
			camera.WaitForMotionComplete();
			camera.StopTween();
			camera.Blocker.MainBlock = CameraBlockFlags.All;

			var talk = NpcDialog.Talk(tui, "Aloha!");
			EngineLoop.RunFrames(10);

			Assert.Equal(BRARIMEX.PromiseState.Rejected, talk.State);
			Assert.True(tui.peopleView.CanBeRepulsed);
			Assert.IsAssignableFrom<AutonomousBehaviorDescription>(tui.BehaviorController.CurrentBehavior);
		}

		[Fact]
		public void PlayersWorkersAreTheCitysNpcsAndAHiredOneAppearsInIt()
		{
			LoadCityWithNpcs();
			var npcs = NpcManager.Mono;
			Assert.Equal(new[] { 1, 2 }, npcs.GetRuntimeWorkers().Select(npc => ((RuntimeWorker)npc).model.ID).OrderBy(id => id));

			GameService.ActivePlayer.Staff.BuyWorker(3);
			npcs.UpdateRuntimeFromModel();

			var hired = npcs.GetWorker(3);
			Assert.True(hired.TrySpawnView() >= 0);
			Assert.True(hired.HasView);
		}

		[Fact]
		public void MauiAndTuiTakeTheirFlowsBehaviourUntilIntroducedAndRestoringTheShrineRunsMauisChampionFlowsThatIntroduceHim()
		{
			LoadCityWithNpcs();
			var player = GameService.ActivePlayer;
			var maui = player.Staff.CreateProf(423);
			maui.BlockSpawn = true;
			player.Staff.CreateProf(422);
			var npcs = NpcManager.Mono;
			npcs.UpdateRuntimeFromModel();
			foreach (var (prof, flow) in new[] { (423, 240), (422, 242) })
			{
				var behavior = NPCBehaviorManager.Mono.GenerateAutonomousDescription(npcs.GetProfessional(prof));
				Assert.Equal(flow, Assert.IsAssignableFrom<IHaveFlowEntity>(behavior).FlowEntity.id);
			}

			// The shrine ruins' restoration turns them into Maui's challenge shrine, which starts his champion's flows.
			var ruins = ContractTests.PlaceBuilding(player, 1011);
			var queued = WindowSystem.Mono.Queue.Count;
			ContractTests.Launch(ruins, 1011);
			EngineLoop.RunFrames(10);

			Assert.False(maui.BlockSpawn);
			Assert.True(maui.Introduced);
			Assert.False(player.City.Entity.ContainsBuilding(ruins));
			Assert.Equal(1, player.City.ActiveBuildingsCount(1012));
			// The last flow's end frees the window queue that the shrine's arrival holds.
			Assert.Equal(queued, WindowSystem.Mono.Queue.Count);
		}

		/// <summary>
		/// A director cutscene whose prefab holds no cutscene ends at once: its completion runs and
		/// the window queue it entered is free again.
		/// </summary>
		[Fact]
		public void ADirectorCutsceneWithoutACutsceneInItsPrefabEndsAtOnceAndFreesTheWindowQueue()
		{
			LoadCityWithNpcs();
			Main.LoadXmlConfig(ContentConfigID.Flow,
				"<Flows><Flow data_id=\"900\" name=\"INTRO\" type=\"1\" action=\"FLOW_CUTSCENE\"><data key=\"CUTSCENE_PATH\" value=\"Cutscenes/intro\" /></Flow></Flows>");
			var queued = WindowSystem.Mono.Queue.Count;
			var completed = false;

			FlowManager.Mono.StartFlow(900, () => completed = true);
			EngineLoop.RunFrames(10);

			Assert.True(completed);
			Assert.Equal(queued, WindowSystem.Mono.Queue.Count);
		}

		/// <summary>
		/// A cut scene whose one step switches its actor's animator state, played and then replayed.
		/// </summary>
		[Fact]
		public void ACutSceneReplaySwitchesItsActorsStateAgain()
		{
			var animator = new GameObject("actor").AddComponent<Animator>();
			var scene = new GameObject("cut-scene");
			scene.SetActive(false);
			var script = scene.AddComponent<CutScenePlayer.CutSceneScript>();
			script.actor = animator.transform;
			script.startPlaying = true;
			scene.AddComponent<CutScenePlayer.SwitchState>().stateName = "wave";
			scene.SetActive(true);
			EngineLoop.RunFrames(3);
			Assert.Equal(Animator.StringToHash("wave"), animator.GetCurrentAnimatorStateInfo(0).shortNameHash);

			animator.Play("idle");
			script.Replay();
			EngineLoop.RunFrames(3);

			Assert.Equal(Animator.StringToHash("wave"), animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
		}

		/// <summary>
		/// A task building's flow places it at its scene marker, turned as the marker is.
		/// </summary>
		[Fact]
		public void ATaskBuildingsFlowPlacesItFacingAsItsUnturnedMarker()
		{
			LoadCityWithNpcs();
			Main.LoadXmlConfig(ContentConfigID.Flow,
				"<Flows><Flow data_id=\"901\" name=\"TASK\" type=\"1\" action=\"SPAWN_TASK_BUILDING\"><data key=\"KEY_BUILDING_ID\" value=\"1002\" /><data key=\"KEY_PLACEMENT_TRANSFORM_NAME\" value=\"task-spot\" /></Flow></Flows>");
			// The city scene's waypoint manager, which registers the placed building.
			Services.Unbind<WaypointManager>();
			new GameObject("waypoints").AddComponent<WaypointManager>();
			var sawmill = GameData.Buildings.GetByID(1002);
			new GameObject("task-spot").transform.position = BuildingPlacementTool.Mono.FindSpotForBuilding(sawmill, Vector3.zero).buildingSpot.position;
			var completed = false;

			FlowManager.Mono.StartFlow(901, () => completed = true);

			Assert.True(completed);
			var placed = Services.Get<IBuildingManager>().PlacedBuildings.Last(building => building.BuildingEntity == sawmill);
			Assert.Equal(PlacableRotation.NorthWest, placed.PlacableRotation);
		}

		/// <summary>
		/// One item worn on other bones by two characters' equipment: the first keeps its bone.
		/// </summary>
		[Fact]
		public void AnItemEquippedOnAnotherBoneByALaterCharacterStaysOnTheFirstCharactersBone()
		{
			TestGame.Load((ContentConfigID.PeopleItems, "<PeopleItems><Item id=\"5\" name=\"spear\" prefabName=\"spear\" pose=\"0\" slot=\"R_Ladon\" tags=\"\" /></PeopleItems>"));
			var outfits = OutfitParameterGenerator.Mono;
			Func<string, CreatureEquipmentEntity> equipment = bone => new CreatureEquipmentEntity { items = { new CreatureEquipmentItemEntity { itemID = 5, attachName = bone } } };

			var first = outfits.GetPeopleItemEntities(equipment(PeopleItemPosition.LeftHand));
			outfits.GetPeopleItemEntities(equipment(PeopleItemPosition.Head));

			Assert.Equal(PeopleItemPosition.LeftHand, first[0].slot);
		}

		/// <summary>
		/// A walk into the next building goes out of the first, in at the second and on to the
		/// second's waypoint nearest the goal.
		/// </summary>
		[Fact]
		public void PathIntoTheNextBuildingEndsAtItsWaypointNearestTheGoal()
		{
			var manager = AdjacentSawmillAndFale(out var from, out var to);
			var step = GridManager.CellSize / 5f;
			var exit = Point(manager, from, "exit", WaypointType.Exit, new Vector3(0.5f * step, 0, 0.5f * step));
			var entrance = Point(manager, to, "entrance", WaypointType.Entrance, new Vector3(1.5f * step, 0, 0.5f * step));
			var inside = Point(manager, to, "inside", WaypointType.Path, Centre(to));
			entrance.adjancent.Add(inside);

			var path = Pathfinder.Search(Centre(from), Centre(to), WaypointsLayerCode.Pedestrian, WaypointType.None, WaypointType.None);

			Assert.Same(exit, path.First());
			Assert.Same(inside, path.Last());
		}

		/// <summary>
		/// A walk out of one building starts at its waypoint nearest the start and goes on through
		/// the building to its exit.
		/// </summary>
		[Fact]
		public void PathOutOfTheFirstBuildingStartsAtItsWaypointNearestTheStart()
		{
			var manager = AdjacentSawmillAndFale(out var from, out var to);
			var step = GridManager.CellSize / 5f;
			var inside = Point(manager, from, "inside", WaypointType.Path, Centre(from));
			var exit = Point(manager, from, "exit", WaypointType.Exit, new Vector3(0.5f * step, 0, 0.5f * step));
			var entrance = Point(manager, to, "entrance", WaypointType.Entrance, new Vector3(1.5f * step, 0, 0.5f * step));
			inside.adjancent.Add(exit);

			var path = Pathfinder.Search(Centre(from), Centre(to), WaypointsLayerCode.Pedestrian, WaypointType.None, WaypointType.None);

			Assert.Equal(new[] { inside, exit }, path.Take(2));
			Assert.Contains(entrance, path);
		}

		/// <summary>
		/// A sawmill and a fale placed side by side and joined as neighbours, with a fresh
		/// waypoint manager.
		/// </summary>
		static WaypointManager AdjacentSawmillAndFale(out IPlacingBuilding from, out IPlacingBuilding to)
		{
			var player = EditCityTests.LoadCity();
			Services.Unbind<WaypointManager>();
			var manager = new GameObject("waypoints").AddComponent<WaypointManager>();
			EngineLoop.RunFrame();
			from = EditCityTests.PlaceSawmill(player);
			var tool = BuildingPlacementTool.Mono;
			var fale = GameData.Buildings.GetByID(1010);
			to = tool.PlaceBuilding(fale.ID, tool.FindSpotForBuilding(fale, Vector3.zero).buildingSpot);
			to.GetUnitOfWork().Dispose();
			from.Adjancent.Add(to);
			to.Adjancent.Add(from);
			return manager;
		}

		static Vector3 Centre(IPlacingBuilding building)
		{
			return building.BuildingMovementResult.OccupiedCells.First().Pivot + new Vector3(0.5f, 0, 0.5f) * GridManager.CellSize;
		}

		static Waypoint Point(WaypointManager manager, IPlacingBuilding building, string name, WaypointType type, Vector3 position)
		{
			manager.Add(building.PlacingWrapper);
			var owner = manager.GetBuildingWaypoints(building);
			owner.CanBeWandered = true;
			if (owner.Waypoints == null)
				owner.Waypoints = new Dictionary<int, List<Waypoint>> { { (int)WaypointsLayerCode.Pedestrian, new List<Waypoint>() } };
			var point = new Waypoint(owner, new ModulePointEntity { name = name, position = position, type = ModulePointType.Waypoint, waypointType = type, layer = (int)WaypointsLayerCode.Pedestrian }, null);
			owner.Waypoints[(int)WaypointsLayerCode.Pedestrian].Add(point);
			return point;
		}

		[Fact]
		public void SawmillsCarsAndProfessionalsTaxisComeFromTheShippedVehicles()
		{
			EditCityTests.LoadCity();
			var spawner = Spawner.Mono;

			var cart = spawner.InstantiateVehicle(GameData.GetBuildingSpawnVehicleCategory("Sawmill"));
			var taxi = spawner.InstantiateVehicle(GameData.GetVehicleCategoryByName("Taxi"));

			Assert.Equal("Vehicle", cart.tag);
			Assert.Equal("cart(Clone)", cart.name);
			Assert.Equal("taxi(Clone)", taxi.name);
		}

		[Fact]
		public void StoppingTheSpawnerHaltsTheCitizenSpawning()
		{
			LoadCityWithNpcs();
			Spawner.Mono.StartSpawning();

			Spawner.Mono.StopSpawning();

			Assert.False(Services.Get<NpcCityManager>().CitizenSpawningAlive);
		}

		/// <summary>
		/// The city scene with the NPC managers it holds, its loading run to the end.
		/// </summary>
		internal static void LoadCityWithNpcs()
		{
			Assert.True(LoadCity(out _));
			// Services keep the first binding of a type: an earlier test's managers are set aside.
			SceneNpcs.Forget();
			foreach (var type in new[] { typeof(BuildingDisplayer), typeof(NpcCityManager), typeof(NpcViewManager), typeof(NPCBehaviorManager), typeof(DecorManager), typeof(TradersManager), typeof(OffersManager), typeof(DiscountsManager) })
				Services.Locator.Unbind(type);
			CityScene(typeof(NpcCityManager), typeof(NpcViewManager), typeof(NPCBehaviorManager), typeof(DecorManager), typeof(TradersManager), typeof(OffersManager), typeof(DiscountsManager), typeof(SoundManager));
			ArrangeGrid();
			EngineLoop.RunFrames(200);
		}

		static string Text(DialogUI window, string path)
		{
			return window.transform.Find(path).GetComponent<Text>().text;
		}

		/// <summary>
		/// The dialog window as its prefab holds it: a speech state for each side, each with the
		/// character view, texts, name plate and action buttons.
		/// </summary>
		static DialogUI ArrangeDialog()
		{
			// The speakers' portrait models, which carry their animator.
			foreach (var outfit in new[] { 422, 423 })
				Resources.Load<GameObject>(GameData.OutfitEntities.GetByID(outfit).uiModel).AddComponent<Animator>();
			var root = new GameObject("dialog", typeof(RectTransform));
			foreach (var side in new[] { "left-state", "right-state" })
			{
				var state = Child(root, side);
				Child(state, "3d-view", typeof(RectView3D));
				Child(state, "dialog-text", typeof(Text));
				Child(state, "continue-text", typeof(Text));
				Child(Child(state, "char-name"), "label", typeof(Text));
				var buttons = Child(state, "buttons");
				foreach (var name in new[] { "blue-action-button", "green-action-button" })
				{
					var button = Child(buttons, name);
					Child(button, "label", typeof(Text));
					button.AddComponent<ButtonViewState>();
				}
				buttons.AddComponent<ButtonsView>();
				state.AddComponent<DialogViewState>();
			}
			var window = root.AddComponent<DialogUI>();
			EngineLoop.RunFrame();
			return window;
		}

		/// <summary>
		/// A trader who lives elsewhere and visits City-3, as its professional.
		/// </summary>
		[Fact]
		public void CaptureVisitorsFocusesATraderOnlyWhileItVisitsTheCity()
		{
			SceneNpcs.Forget();
			var player = TestGame.Load((ContentConfigID.Collections, "<Collections><MC_CollItem id=\"30001\" type=\"1\" name=\"Trader\" tags=\"\" /></Collections>"),
				(ContentConfigID.NpcEntities, "<Npcs><Creature id=\"1\" name=\"Trader\" outfitID=\"0\" characterType=\"2\" characterID=\"30001\" /></Npcs>"),
				(ContentConfigID.Traders, "<Traders><Trader id=\"1\" prof_id=\"30001\"><Cities><City id=\"1\" city_id=\"1\" min_visit_time=\"60\" max_visit_time=\"60\" /></Cities></Trader></Traders>"));
			player.Traders.ValidateIslandTraders();
			// The city view's load hands the player to the scene's NPC manager.
			NpcManager.Mono.Initialize(player);
			var visit = player.Traders.GetTrader(GameData.Traders.First()).GetTraderLocation(player.City.ID);
			var unit = new CaptureVisitors();

			Assert.Null(unit.Resolve(null));
			visit.PresentHereNow = true;
			Assert.NotNull(unit.Resolve(null));
		}

		/// <summary>
		/// The city scene's grid and building managers, and the pet house placed on it.
		/// </summary>
		static PlayerBuilding PlacePetHouse()
		{
			TestGame.ArrangeGrid().AddComponent<SoundManager>();
			EngineLoop.RunFrame();
			var tool = BuildingPlacementTool.Mono;
			var spot = tool.FindSpotForBuilding(GameData.Buildings.GetByID(23000), Vector3.zero).buildingSpot;
			var placed = tool.PlaceBuilding(23000, spot);
			Assert.Equal(0, GameService.ActivePlayer.City.Build(placed.PlayerBuildingEntity));
			return placed.PlayerBuildingEntity;
		}

		/// <summary>
		/// A building's waypoints dropped when it closes are not rebuilt by its later decor update.
		/// </summary>
		[Fact]
		public void WaypointsDroppedOnClosingAreNotRebuiltByALaterDecorUpdate()
		{
			var player = EditCityTests.LoadCity();
			Services.Unbind<WaypointManager>();
			var manager = new GameObject("waypoints").AddComponent<WaypointManager>();
			var placed = EditCityTests.PlaceSawmill(player);
			manager.Add(placed.PlacingWrapper);
			var dropped = manager.GetBuildingWaypoints(placed);
			placed.PlacingWrapper.DispatchBuildingClosed();
			dropped.CanBeWandered = true;

			placed.PlacingWrapper.DispatchDecorUpdated();

			Assert.Null(manager.GetBuildingWaypoints(placed));
			Assert.True(dropped.CanBeWandered);
		}

		/// <summary>
		/// A cut scene moving its actor, replayed partway: the actor moves on from where it stands.
		/// </summary>
		[Fact]
		public void ACutSceneReplayMovesItsActorOnFromWhereItStands()
		{
			var actor = new GameObject("actor").transform;
			actor.position = new Vector3(10, 0, 0);
			var scene = new GameObject("cut-scene");
			scene.SetActive(false);
			var script = scene.AddComponent<CutScenePlayer.CutSceneScript>();
			script.actor = actor;
			script.startPlaying = true;
			scene.AddComponent<CutScenePlayer.MoveHere>().duration = 1;
			scene.SetActive(true);
			EngineLoop.RunFrames(3);
			var at = actor.position;

			script.Replay();
			EngineLoop.RunFrame();

			Assert.NotEqual(new Vector3(10, 0, 0), at);
			Assert.Equal(at, actor.position);
		}
	}
}
