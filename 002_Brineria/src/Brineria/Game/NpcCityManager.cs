/*
 * Manages the views and behaviors of the player's city NPCs. Awake binds this component in the
 * service locator, and Start resolves the NPC, view and behavior managers and subscribes to quest
 * activation. Initialize must run before LoadCity, because the load steps read Player, Player.City
 * and PlayerStaff. LoadCity first syncs the runtime NPCs from the model, then spawns professionals
 * at their buildings, fills the city population with citizens, and spawns homeless professionals,
 * special citizens, transports and pets. Each NPC goes through SpawnView, gets a behavior
 * description and start position, then has that behavior applied. A cancelable loop repeats
 * UpdateCitizens until it is stopped, and UnloadCity removes every view along with any vehicle a
 * driver is using.
 */
using Promises;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BRARIMEX;
using BRARIMEX.Extensions;
using UnityEngine;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI;
using Brineria.Game.Waypoints;
using Brineria.MVCS;
using ServiceLocation = BRARIMEX.ServiceLocation;

namespace Brineria.Game
{
	/// <summary>
	/// Reached statically through Mono, which returns the instance that Awake bound in the service
	/// locator.
	/// </summary>
	[RequireEditor(typeof(NpcCityManager))]
	public class NpcCityManager : MonoBehaviour
	{
		/// <summary>
		/// Pool that InitializeRandomCitizen draws a mood from. It is static, so every instance
		/// shares it.
		/// </summary>
		public static List<Mood> moods = new List<Mood> {Mood.Angry, Mood.Curious, Mood.Happy, Mood.Neutral, Mood.Panic, Mood.Tired};
		public static List<NpcGender> genders = new List<NpcGender> {NpcGender.Male, NpcGender.Female};

		/// <summary>
		/// Cache behind Mono. It stays null until a service locator lookup returns a value.
		/// </summary>
		protected static NpcCityManager mono;
		protected static NpcShortcuts npcShortcuts;

		/// <summary>
		/// Seconds CitizenManagement waits between UpdateCitizens passes. It is read on each loop,
		/// so a change applies from the next wait.
		/// </summary>
		public float SpawnCheckDelay = 5;

		/// <summary>
		/// When false, UpdateCitizens returns right after the walking-citizen step and never
		/// reaches the vehicle block.
		/// </summary>
		public bool CanSpawnWanderingCars = true;

		[ViewField]
		public NpcManager npcManager;
		[ViewField]
		public NpcViewManager npcViewManager;
		public NPCBehaviorManager npcBehaviorManager;
		/// <summary>
		/// Fallback positions for GetRandomSpawnPoint. When this is null or empty, spawns fall back
		/// to the world origin.
		/// </summary>
		public List<Vector3> possibleDestinations;
		public PlayerCity playerCity;

		/// <summary>
		/// Quest activation subscription. Start ties a handler only while this is empty, so a
		/// handler is never added twice.
		/// </summary>
		protected EventActionRef questEventSubscription;

		public static NpcCityManager Mono
		{
			// If the lookup returns null, nothing is cached and the next access looks up again.
			get { if (mono == null) { mono = BRARIMEX.ServiceLocation.Services.Get<NpcCityManager>(); } return mono; }
		}

		public static NpcShortcuts NpcShortcuts
		{
			// Created on first access and reused after that.
			get { return npcShortcuts ?? (npcShortcuts = new NpcShortcuts()); }
		}

		[ViewField]
		public Player Player { get; protected set; }

		[ViewField]
		public PlayerStaff PlayerStaff { get; protected set; }

		void Awake()
		{
			// Bound as a constant so that Mono and any other service lookup of this type return
			// this component.
			BRARIMEX.ServiceLocation.Services.Bind<NpcCityManager>().ToConstant(this);
		}

		void Start()
		{
			// These lookups run in Start, after the Awake bindings of the scene's components have
			// been made.
			npcManager = ServiceLocation.Services.Get<NpcManager>();
			npcViewManager = ServiceLocation.Services.Get<NpcViewManager>();
			npcBehaviorManager = ServiceLocation.Services.Get<NPCBehaviorManager>();

			if (questEventSubscription.IsEmpty())
			{
				// When a quest activates, every staff professional whose entity names this quest
				// as its introducing quest is marked introduced and gets a silent view spawn.
				questEventSubscription = Context.Game.Tie<PlayerQuestEvent>(
					PlayerQuestEvent.ACTIVATE,
					(playerQuestEvent) => {
						// Events that arrive before Initialize are ignored, because Player is
						// still null.
						if (Player == null)
						{
							return;
						}
						var quest = playerQuestEvent.quest;
						if (quest == null)
						{
							return;
						}
						var questEntity = quest.QuestEntity;
						// A missing entity gives an ID of 0, which the next check rejects along
						// with negative IDs.
						var questId = questEntity?.ID ?? 0;
						if (questId <= 0)
						{
							return;
						}
						// The runtime NPCs are synced from the model first, so GetProfessional
						// below can find a runtime counterpart for each staff professional.
						npcManager.UpdateRuntimeFromModel();
						var playerStaff = Player.Staff;
						for (var i = 0; i < playerStaff.LazyProfs.Count; i++)
						{
							var prof = playerStaff.Profs[i];
							if (prof == null)
							{
								continue;
							}
							// Example: when quest 12 activates, a professional that needs an
							// introduction and has IntroducingQuestID 12 is introduced and
							// spawned. Professionals tied to any other quest are left alone.
							if (prof.NeedsIntroduction && prof.Entity != null && prof.Entity != null && prof.Entity.IntroducingQuestID == questId)
							{
								prof.Introduced = true;
								var runtimeProfessional = npcManager.GetProfessional(prof);
								runtimeProfessional.TrySilentSpawnView();
							}
						}
					});
			}
		}

		[ViewField]
		public bool CitizenSpawningAlive { get; protected set; }

		[ViewField]
		public ICancelablePromise CitizenSpawnerRoutine { get; protected set; }

		/// <summary>
		/// Must be called before LoadCity and before quest events are expected, since both depend
		/// on Player and PlayerStaff.
		/// </summary>
		public void Initialize(Player player)
		{
			Player = player;
			PlayerStaff = player.Staff;
		}

		/// <summary>
		/// Order matters here. The sync comes first so each lookup finds runtime NPCs. Building
		/// professionals are placed before citizens fill the population.
		/// </summary>
		public void LoadCity(PlayerCity playerCity)
		{
			this.playerCity = playerCity;

			npcManager.UpdateRuntimeFromModel();

			LoadProfessionalsForCity(playerCity);
			UpdateCitizens();
			LoadHomelessProfessionals();
			LoadSpecialCitizens();
			LoadTransport();
			LoadPets();
		}

		public void UnloadCity()
		{
			DespawnAllViews();
		}

		/// <summary>
		/// Does nothing while a loop is already running, so calling it twice never starts two
		/// loops.
		/// </summary>
		public void StartCitizenSpawning()
		{
			if (CitizenSpawningAlive)
			{
				return;
			}
			CitizenSpawningAlive = true;
			// Wraps the CitizenManagement enumerator as a cancelable promise. The enumerator also
			// checks CitizenSpawningAlive on every pass.
			CitizenSpawnerRoutine = Promises.PromiseHelpers.AsCancelable(CitizenManagement());
		}

		public void StopCitizenSpawning()
		{
			// The flag is cleared first so the loop condition also ends the routine. The reference
			// is then cancelled and dropped, which lets StartCitizenSpawning create a new one.
			CitizenSpawningAlive = false;
			Promises.CancelablePromiseHelpers.TryCancel(CitizenSpawnerRoutine);
			CitizenSpawnerRoutine = null;
		}

		/// <summary>
		/// For each city building that has a working professional, this finds or creates the
		/// matching staff professional and records the building on it. Only buildings that require
		/// a static professional also get the professional marked qualified and spawned beside
		/// them.
		/// </summary>
		public void LoadProfessionalsForCity(PlayerCity playerCity)
		{
			var needsLegacyLoad = true;
			if (needsLegacyLoad)
			{
				foreach (var playerBuilding in playerCity.Entity.GetBuildings())
				{
					var building = playerBuilding.GetBuilding();
					
					if (!building.HasWorkingProfessional())
					{
						continue;
					}

					var prof = PlayerStaff.FindProfessionalForBuilding(playerBuilding);

					// A missing staff entry is logged and then created for the building. If
					// creation also yields null, the building is skipped.
					if (prof == null)
					{
						Debug.LogError($"No prof for building {building.Name}:{building.ID} in staff.");
						prof = PlayerStaff.CreateProfessionalForBuilding(playerBuilding);
					}
					if (prof == null)
					{
						continue;
					}

					// The building is recorded on the professional even when the building does not
					// require a static professional.
					prof.AssignedPlayerBuilding = playerBuilding;

					if (!playerBuilding.RequiresStaticProfessional())
					{
						continue;
					}

					if (prof != null)
					{
						prof.IsQualified = true;
					}
					SpawnProfessionalNearBuilding(prof);
				}
			}
		}

		/// <summary>
		/// Reuses an unqualified professional of the building's profession that is either
		/// unassigned or already assigned to this building, and spawns its view. If none exists, a
		/// new bound professional is created.
		/// </summary>
		public RuntimeProfessional RequireBoundProfessional(PlayerBuilding building)
		{
			var profId = building.GetBuilding().WorkingProfessionalID;
			var unqualifiedUnassignedProf = PlayerStaff.GetProf(it => !it.IsQualified && it.ProfId == profId && (it.AssignedPlayerBuilding == null || it.AssignedPlayerBuilding == building));
			if (unqualifiedUnassignedProf == null)
			{
				return CreateBoundProfessional(building);
			}
			var runtimeUnusedProfessional = npcManager.GetProfessional(unqualifiedUnassignedProf);
			SpawnView(runtimeUnusedProfessional);
			return runtimeUnusedProfessional;
		}

		/// <summary>
		/// This overload has no player building to match against, so only unassigned unqualified
		/// professionals are reused.
		/// </summary>
		public RuntimeProfessional RequireBoundProfessional(BuildingEntity building)
		{
			var profId = building.WorkingProfessionalID;
			var unqualifiedUnassignedProf = PlayerStaff.GetProf(it => !it.IsQualified && it.ProfId == profId && it.AssignedPlayerBuilding == null);
			if (unqualifiedUnassignedProf == null)
			{
				return CreateBoundProfessional(building);
			}
			var runtimeUnusedProfessional = npcManager.GetProfessional(unqualifiedUnassignedProf);
			SpawnView(runtimeUnusedProfessional);
			return runtimeUnusedProfessional;
		}

		/// <summary>
		/// Returns null when the staff cannot create a professional. Otherwise it syncs the runtime
		/// NPCs so the new model has a runtime counterpart before the lookup, then spawns its view.
		/// </summary>
		public RuntimeProfessional CreateBoundProfessional(PlayerBuilding building)
		{
			var prof = PlayerStaff.CreateProfessionalForBuilding(building);
			if (prof == null)
			{
				return null;
			}

			npcManager.UpdateRuntimeFromModel();
			var runtimeProfessional = npcManager.GetProfessional(prof);
			SpawnView(runtimeProfessional);
			return runtimeProfessional;
		}

		/// <summary>
		/// Same steps as the PlayerBuilding overload, with creation driven by the building entity.
		/// </summary>
		public RuntimeProfessional CreateBoundProfessional(BuildingEntity building)
		{
			var prof = PlayerStaff.CreateProfessionalForBuilding(building);
			if (prof == null)
			{
				return null;
			}

			npcManager.UpdateRuntimeFromModel();
			var runtimeProfessional = npcManager.GetProfessional(prof);
			SpawnView(runtimeProfessional);
			return runtimeProfessional;
		}

		/// <summary>
		/// Forwards to the model overload and discards the returned runtime professional.
		/// </summary>
		public void SpawnProfessionalNearBuilding(RuntimeProfessional prof)
		{
			if (prof == null)
			{
				return;
			}
			SpawnProfessionalNearBuilding(prof.model);
		}

		/// <summary>
		/// Spawns the professional at its assigned building and hooks the building's edit and
		/// dispose events, so the view follows the building's lifecycle. Returns null when the
		/// model is null or has no runtime counterpart.
		/// </summary>
		public RuntimeProfessional SpawnProfessionalNearBuilding(PlayerProf playerProf)
		{
			if (playerProf == null)
			{
				return null;
			}

			npcManager.UpdateRuntimeFromModel();
			var professional = npcManager.GetProfessional(playerProf);
			if (professional == null)
			{
				return null;
			}
			var playerBuilding = playerProf.AssignedPlayerBuilding;
			if (playerBuilding == null)
			{
				Debug.LogError($"Prof {playerProf.Entity.ID} AssignedPlayerBuilding is null");
			}

			var buildingControl = UIBuildingControl.ByEntity(playerBuilding);
			IPlacingBuilding buildingObject = buildingControl.BuildingObject;
			// While the building is being edited, its professional fades out over 0.3 seconds and
			// is despawned. The exception is the professional of the building opening flow. When
			// editing ends, and the building is not part of that flow, the view is respawned after
			// a 1 second delay.
			buildingObject.Editing((o, e) =>
			{
				if ((o as IPlacingBuilding).Editing)
				{
					var prof = npcManager.GetProfessionalForBuilding(playerBuilding);
					if (prof == null || BuildingOpeningFlowService.Mono != null && BuildingOpeningFlowService.Mono.professional == prof)
					{
						return;
					}
					// Always is used so the despawn runs whether the fade completes or fails.
					prof.StartAlpha(0f, 0.3f).Always(() => DespawnView(prof));
					return;
				}

				if (BuildingOpeningFlowService.IsFlowBuilding(playerBuilding))
				{
					return;
				}
				// After the delay, the building's professional is looked up again. It is then
				// spawned, moved to the building and faded from alpha 0 to 1 over 0.3 seconds.
				Promises.PromiseHelpers.Delay(1f).Done(
					() =>
					{
						var prof = npcManager.GetProfessionalForBuilding(playerBuilding);
						if (prof == null)
						{
							return;
						}
						SpawnView(prof);
						AssignProfessionalToBuilding(professional, playerBuilding);
						prof.SetAlpha(0f);
						prof.StartAlpha(1f, 0.3f);
					});
			}, false);
			// Only a dispose event with the flag set to true despawns the building's professional.
			buildingObject.Disposing += (source, disposing) => {
				if (!disposing)
				{
					return;
				}
				var prof = npcManager.GetProfessionalForBuilding(playerBuilding);
				if (prof != null)
				{
					DespawnView(prof);
				}
			};

			// Places the professional immediately. Failing to get a view is logged but does not
			// stop the return.
			SpawnView(professional);
			AssignProfessionalToBuilding(professional, playerBuilding);
			if (!professional.HasView)
			{
				Debug.LogError("Unable to spawn view for NPC : " + professional.model.Entity.Name);
			}

			return professional;
		}

		/// <summary>
		/// Returns a status code: -1 for a null runtime NPC, -2 when it has no view, and 0 once it
		/// has been placed at the building.
		/// </summary>
		protected int AssignProfessionalToBuilding(RuntimeProfessional runtimeProfessional, PlayerBuilding playerBuilding)
		{
			if (runtimeProfessional == null)
			{
				return -1;
			}

			if (!runtimeProfessional.HasView)
			{
				return -2;
			}

			IPlacingBuilding buildingObject = UIBuildingControl.ByEntity(playerBuilding).BuildingObject;
			Waypoint interactionWaypoint = null;
			// interactionWaypoint stays null unless Tap invokes the callback. In that case the
			// humanoid keeps the position it spawned at.
			AITools.ProfessionalInteractionWaypoint(playerBuilding).Tap(x => interactionWaypoint = x);
			if (interactionWaypoint != null)
			{
				runtimeProfessional.humanoid.transform.position = interactionWaypoint.position;
				runtimeProfessional.humanoid.transform.rotation = interactionWaypoint.rotation;
			}

			// Marks the humanoid as occupying the building and as a seller. It then sets default
			// wandering as the next behavior and applies it.
			runtimeProfessional.humanoid.OccupiedBuilding = buildingObject;
			runtimeProfessional.IsSeller = true;
			runtimeProfessional.SetDefaultWandering();

			runtimeProfessional.BehaviorController.ApplyNextBehavior();
			return 0;
		}

		/// <summary>
		/// Spawns and despawns citizens
		/// </summary>
		public void UpdateCitizens()
		{
			var driverRate = 0.0f;

			// Walking citizens with views are counted against the city population, and the
			// shortfall is spawned from citizens that have no view. Example: population 50 and 42
			// spawned walkers gives 8 to spawn. If only 5 citizens lack a view, Take returns those
			// 5.
			var citizens = npcManager.GetRuntimeCitizens().ToList();
			var cityPop = playerCity.Population;

			// Drivers are excluded, so citizens in cars do not count toward the walking
			// population.
			var spawnedCit = citizens.TryCount(x => x.HasView && !x.IsDriving());
			var spawnedCitLeft = cityPop - spawnedCit;
			if (spawnedCitLeft > 0)
			{
				var citToSpawn = citizens.Where(x => !x.HasView).Take(spawnedCitLeft).ToList();
				for (int i = 0; i < citToSpawn.Count; i++)
				{
					var npc = citToSpawn[i];
					
					InitializeRandomCitizen(npc);
				}
				DoSilentSpawn(citToSpawn);
			}


			if (!CanSpawnWanderingCars)
			{
				return;
			}

			//how many drivers to spawn
			var spawnedDriveLength = (int)(driverRate * citizens.Count);

			var spawnedDrivers = citizens.TryCount(x => x.HasView && x.IsDriving());
			// The cast truncates, so a product of 2.5 gives a target of 2 drivers. Drivers that
			// are already spawned are subtracted from that target.
			var spawnedLeftDrivers = spawnedDriveLength - spawnedDrivers;

			if (spawnedLeftDrivers > 0)
			{
				var driversToSpawn = citizens.Where(x => !x.HasView).Take(spawnedLeftDrivers).ToList();
				for (int i = 0; i < driversToSpawn.Count; i++)
				{
					var citizen = driversToSpawn[i];

					InitializeRandomCitizen(citizen);

					var spawnRotation = Quaternion.identity;
					var spawnPosition = Vector3.zero;

					// When no vehicle waypoint is found, the car is placed at the origin with
					// identity rotation.
					var carSpawnPlace = GetCarSpawnPlace();
					if (carSpawnPlace != null)
					{
						spawnPosition = carSpawnPlace.position;
						spawnRotation = carSpawnPlace.rotation;
					}

					var vehicleCategoryByName = GameData.GetVehicleCategoryByName("Random");
					Spawner spawner = Spawner.Mono;
					GameObject betterInstantiate = spawner.InstantiateVehicle(vehicleCategoryByName);
					// A null vehicle returns from the whole method, so no later driver in this
					// pass is handled.
					if (betterInstantiate == null)
					{
						return;
					}

					betterInstantiate.transform.position = spawnPosition;
					betterInstantiate.transform.rotation = spawnRotation;

					var vehicleAi = betterInstantiate.GetComponent<VehicleAI>();
					var view = betterInstantiate.GetComponent<VehicleViewMecanim>();
					// After the car starts wandering, the citizen is given a driver behavior that
					// holds the vehicle view. DespawnAllViews and RemoveAllDrivers later use that
					// reference to destroy the car.
					vehicleAi.StartWander();

					//show a driver with the car
					if (!citizen.HasView)
					{
						SpawnView(citizen);
					}
					if (!citizen.HasView)
					{
						continue;
					}

					var bdesc = new DriverBehaviorDescription
					{
						  vehicleView = view,
					};

					citizen.BehaviorController.SetNextBehavior(bdesc);
					citizen.BehaviorController.ApplyNextBehavior();
				}
			}
		}

		/// <summary>
		/// Mood and gender are picked with GetRandom from the static lists above.
		/// </summary>
		public void InitializeRandomCitizen(RuntimeNpc runtimeNpc)
		{
			runtimeNpc.Mood = moods.GetRandom();

			runtimeNpc.Gender = genders.GetRandom();
		}

		/// <summary>
		/// Spawns runtime professionals that are not blocked from spawning, have no assigned
		/// building, and report that they spawn in the current city. Professionals tied to
		/// buildings are handled by LoadProfessionalsForCity.
		/// </summary>
		public void LoadHomelessProfessionals()
		{
			var toSpawn = npcManager.GetProfessionals().Where(x => {
				// Entries that are not runtime professionals are filtered out.
				var prof = x as RuntimeProfessional;
				if (prof == null)
				{
					return false;
				}
				var shouldSpawn = !prof.model.BlockSpawn;
				var notAssignedToBuilding = prof.model.AssignedPlayerBuilding == null;
				var spawnInCity = prof.SpawnInCity(Player.City.ID);
				return shouldSpawn && notAssignedToBuilding && spawnInCity;
			}).ToList();
			if (toSpawn.IsNullOrEmpty())
			{
				return;
			}
			DoSilentSpawn(toSpawn);
		}

		/// <summary>
		/// Passes every special citizen to the list overload, which skips any that already have a
		/// view.
		/// </summary>
		public void LoadSpecialCitizens()
		{
			var specialCitizens = npcManager.GetSpecialCitizens();
			DoSilentSpawn(specialCitizens.ToList());
		}

		/// <summary>
		/// A transport spawns only when its building belongs to the player's current city and that
		/// building's contract queue is empty.
		/// </summary>
		void LoadTransport()
		{
			var transports = npcManager.GetRuntimeTransports();
			foreach (RuntimeNpc runtimeNpc in transports)
			{
				var runtimeTransport = runtimeNpc as RuntimeTransport;
				if (runtimeTransport == null)
				{
					continue;
				}
				var playerBuilding = runtimeTransport.model.PlayerBuilding;
				var shouldSpawn = playerBuilding != null && playerBuilding.City == Player.City && playerBuilding.contractQueue.IsEmpty;
				if (shouldSpawn)
				{
					DoSilentSpawn(runtimeNpc);
				}
			}
		}

		/// <summary>
		/// A pet spawns only when its building ID is found among the loaded city's buildings.
		/// </summary>
		void LoadPets()
		{
			var pets = npcManager.GetRuntimePets();
			foreach (RuntimeNpc runtimeNpc in pets)
			{
				var runtimePet = runtimeNpc as RuntimePet;
				if (runtimePet == null)
				{
					continue;
				}
				var building = playerCity.Entity.buildings.TryGet(runtimePet.model.buildingID);
				if (building == null)
				{
					continue;
				}
				DoSilentSpawn(runtimeNpc);
			}
		}

		/// <summary>
		/// NPCs that already have a view are skipped, and their behavior is not touched. The
		/// behavior manager supplies the description. An NPC whose description is null keeps its
		/// view but gets no behavior or position.
		/// </summary>
		public void DoSilentSpawn(List<RuntimeNpc> npcs)
		{
			for (int i = 0; i < npcs.Count; i++)
			{
				RuntimeNpc npc = npcs[i];
				if (!npc.HasView)
				{
					SpawnView(npc);
				}
				else
				{
					continue;
				}

				if (!npc.HasView)
				{
					continue;
				}

				var autonomousBehaviorDescription = npcBehaviorManager.GenerateAutonomousDescription(npc);
				if (autonomousBehaviorDescription == null)
				{
					continue;
				}
				// The next behavior is set before positioning because GetSpawnPosition reads
				// NextBehavior to find a pet's spawn point.
				npc.BehaviorController.SetNextBehavior(autonomousBehaviorDescription);
				SetStartPosition(npc, autonomousBehaviorDescription);
				npc.BehaviorController.ApplyNextBehavior();
			}
		}

		/// <summary>
		/// Returns true at once for an NPC that already has a view, without touching its behavior.
		/// This overload uses default wandering instead of the behavior manager.
		/// </summary>
		public bool DoSilentSpawn(RuntimeNpc runtimeNpc)
		{
			if (runtimeNpc == null)
			{
				return false;
			}

			if (runtimeNpc.HasView)
			{
				return true;
			}

			var okay = SpawnView(runtimeNpc);
			if (okay)
			{
				var autonomousBehaviorDescription = runtimeNpc.SetDefaultWandering();

				runtimeNpc.BehaviorController.SetNextBehavior(autonomousBehaviorDescription);
				SetStartPosition(runtimeNpc, autonomousBehaviorDescription);
				runtimeNpc.BehaviorController.ApplyNextBehavior();
			}
			return okay;
		}

		/// <summary>
		/// Reuses a construction worker that has no view. If none exists, the manager creates one
		/// and the search runs again. The result may still be null, and no behavior or position is
		/// assigned here.
		/// </summary>
		public RuntimeSpecialCitizen SpawnConstructionWorker()
		{
			RuntimeSpecialCitizen runtimeSpecialCitizen = npcManager.GetSpecialCitizen(x => x.model.IsConstructionWorker() && !x.HasView);

			if (runtimeSpecialCitizen == null)
			{
				npcManager.CreateConstructionWorker();
				runtimeSpecialCitizen = npcManager.GetSpecialCitizen(x => x.model.IsConstructionWorker() && !x.HasView);
			}

			if (runtimeSpecialCitizen != null)
			{
				runtimeSpecialCitizen.TrySpawnView();
			}

			return runtimeSpecialCitizen;
		}

		/// <summary>
		/// Returns true only when the view manager returns a view whose model is loaded. Each
		/// failure is logged.
		/// </summary>
		public bool SpawnView(RuntimeNpc runtimeNpc)
		{
			if (runtimeNpc == null)
			{
				Debug.LogError("Unable to spawn view for runtime npc that is null");
				return false;
			}

			var view = npcViewManager.SpawnView(runtimeNpc);
			if (view == null)
			{
				Debug.LogError("Unable to spawn an npc view");
				return false;
			}

			if (!view.ModelLoaded)
			{
				var name = view.creatureEntity.name;
				Debug.LogError("Unable to spawn because no model " + name);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Teardown runs in this order: remove outfit items, clear the behavior by applying a null
		/// next behavior, free workers, and finally remove the humanoid view. Every step is
		/// null-guarded, so a partly spawned NPC can still be despawned.
		/// </summary>
		public void DespawnView(RuntimeNpc runtimeNpc)
		{
			if (runtimeNpc == null)
			{
				return;
			}

			if (runtimeNpc.outfitter != null)
			{
				runtimeNpc.outfitter.RemoveAllItems(false);
			}

			if (runtimeNpc.BehaviorController != null)
			{
				runtimeNpc.BehaviorController.SetNextBehavior(null);
				runtimeNpc.BehaviorController.ApplyNextBehavior();
			}

			if (runtimeNpc is RuntimeWorker)
			{
				((RuntimeWorker)runtimeNpc).model.Status = OccupationStatus.Free;
			}

			if (runtimeNpc.humanoid != null)
			{
				npcViewManager.DespawnView(runtimeNpc);
			}
		}

		/// <summary>
		/// With despawnLostCars true, any NPC currently in the Driving state whose behavior holds a
		/// vehicle view has that vehicle destroyed before its own view is despawned.
		/// </summary>
		public void DespawnAllViews(bool despawnLostCars = true)
		{
			if (npcManager == null)
			{
				return;
			}
			var allNpcs = npcManager.GetAllRuntimeNpcs();
			foreach (RuntimeNpc runtimeNpc in allNpcs)
			{
				if (despawnLostCars)
				{
					var currentBehavior = runtimeNpc.BehaviorController != null ? runtimeNpc.BehaviorController.CurrentBehavior : null;
					if (currentBehavior != null && currentBehavior.State == NpcBehaviorState.Driving)
					{
						var driverBehaviorDescription = currentBehavior as DriverBehaviorDescription;
						var vehicleViewMecanim = driverBehaviorDescription != null ? driverBehaviorDescription.vehicleView : null;
						if (vehicleViewMecanim != null)
						{
							vehicleViewMecanim.gameObject.Destroy();
						}
					}
				}
				DespawnView(runtimeNpc);
			}
		}

		/// <summary>
		/// Runs a pass immediately and then waits. After the flag is cleared, the loop exits when
		/// it next wakes.
		/// </summary>
		public IEnumerator CitizenManagement()
		{
			while (CitizenSpawningAlive)
			{
				UpdateCitizens();
				yield return new WaitForSeconds(SpawnCheckDelay);
			}
		}

		/// <summary>
		/// The filter checks in order that the NPC has a view, is a citizen, and is currently
		/// driving. It returns early at each step, so BehaviorController is only read for spawned
		/// citizens. The car is destroyed before the citizen's view.
		/// </summary>
		public void RemoveAllDrivers()
		{
			var runtimeNpcs = npcManager.GetAllRuntimeNpcs().Where(x => {
				bool ret = true;
				ret &= x.HasView;
				if (!ret)
				{
					return false;
				}
				ret &= x is RuntimeCitizen;
				if (!ret)
				{
					return false;
				}
				ret &= x.BehaviorController.CurrentBehavior is DriverBehaviorDescription;
				return ret;
			}).ToList();

			runtimeNpcs.ForEach(x => {
				var driverBehaviorDescription = x.BehaviorController.CurrentBehavior as DriverBehaviorDescription;
				var vehicleViewMecanim = driverBehaviorDescription != null ? driverBehaviorDescription.vehicleView : null;
				if (vehicleViewMecanim != null)
				{
					vehicleViewMecanim.gameObject.Destroy();
				}
				x.TryDespawnView();
			});
		}

		/// <summary>
		/// An agent is moved with Warp because setting the transform directly does not update the
		/// agent's position on the nav mesh. Objects without an agent are moved through the
		/// transform.
		/// </summary>
		public void SetStartPosition(RuntimeNpc runtimeNpc, BehaviorActionDescription autonomousBehaviorDescription)
		{
			Vector3 spawnPosition = GetSpawnPosition(runtimeNpc, autonomousBehaviorDescription);

			//check if theres a agent, otherwise, use transform
			var agent = runtimeNpc.GameObject.GetComponent<UnityEngine.NavMeshAgent>();
			if (agent != null)
			{
				agent.Warp(spawnPosition);
			}
			else
			{
				runtimeNpc.GameObject.transform.position = spawnPosition;
			}
		}

		/// <summary>
		/// Checks cases in order. First, a professional with building and spawn point IDs whose
		/// next behavior has an assigned spawn point. Next, a transport at its building's boat
		/// spawn, or the origin if there is none. Then a scene object named by spawnName. Then a
		/// special citizen at a random pedestrian waypoint, or a pet at its assigned spawn point.
		/// Anything left falls back to a random possible destination.
		/// </summary>
		public Vector3 GetSpawnPosition(RuntimeNpc runtimeNpc, BehaviorActionDescription behaviorDescription)
		{
			RuntimeSpecialCitizen runtimeSpecialCitizen = runtimeNpc as RuntimeSpecialCitizen;
			RuntimeProfessional runtimeProfessional = runtimeNpc as RuntimeProfessional;
			RuntimeTransport runtimeTransport = runtimeNpc as RuntimeTransport;
			RuntimePet runtimePet = runtimeNpc as RuntimePet;

			if (runtimeProfessional != null)
			{
				if (runtimeProfessional.model.buildingID != 0 && runtimeProfessional.model.spawnPointID != 0)
				{
					PetBehaviorDescription petBehaviorDescription = runtimeProfessional.BehaviorController.NextBehavior as PetBehaviorDescription;
					if (petBehaviorDescription != null)
					{
						if (petBehaviorDescription.assignedSpawnPoint != null)
						{
							return petBehaviorDescription.assignedSpawnPoint.GameObject.transform.position;
						}
					}
				}
			}
			if (runtimeTransport != null)
			{
				Waypoint transportSpawn = GetTransportSpawn(runtimeTransport.model);
				if (transportSpawn == null)
				{
					return Vector3.zero;
				}

				transportSpawn.Busy = true;

				if (runtimeNpc.GameObject != null)
				{
					runtimeNpc.GameObject.transform.rotation = transportSpawn.rotation;
				}

				return transportSpawn.position;
			}

			// If the named object is not found in the scene, the special-citizen and pet branches
			// are skipped and the random fallback is used.
			if (!TextUtils.IsNullOrEmpty(runtimeNpc.creatureEntity.spawnName))
			{
				GameObject gameObject = GameObject.Find(runtimeNpc.creatureEntity.spawnName);
				if (gameObject != null)
				{
					runtimeNpc.humanoid.transform.rotation = gameObject.transform.rotation;
					return gameObject.transform.position;
				}
			}
			else
			{
				if (runtimeSpecialCitizen != null)
				{
					Waypoint randomSpawnPlace = GetRandomSpawnPlace(WaypointsLayerCode.Pedestrian, waypoint => true);
					if (randomSpawnPlace != null)
					{
						return randomSpawnPlace.position;
					}
				}
				else
				{
					if (runtimePet != null)//spawn at assign building
					{
						PetBehaviorDescription petBehaviorDescription = runtimePet.BehaviorController.NextBehavior as PetBehaviorDescription;
						if (petBehaviorDescription != null)
						{
							if (petBehaviorDescription.assignedSpawnPoint != null)
							{
								return petBehaviorDescription.assignedSpawnPoint.GameObject.transform.position;
							}
						}
					}
				}
			}
			return GetRandomSpawnPoint(runtimeNpc);
		}

		/// <summary>
		/// Chooses a random building that has matching waypoints on the layer, then a random
		/// waypoint within it. Returns null when the chosen pair has no value.
		/// </summary>
		public Waypoint GetRandomSpawnPlace(WaypointsLayerCode layer, Predicate<Waypoint> match = null)
		{
			var waypointManager = BRARIMEX.ServiceLocation.Services.Get<WaypointManager>();
			var sceneRoadBuilder = BRARIMEX.ServiceLocation.Services.Get<SceneRoadBuilder>();

			var buildingWaypoints = waypointManager.buildingWaypoints;
			var keyValuePair = buildingWaypoints.Where(x => x.Value != null && !x.Value.GetWaypoints(layer, match).IsNullOrEmpty()).GetRandom();

			if (keyValuePair.Value == null)
			{
				return null;
			}

			BuildingWaypoints value = keyValuePair.Value;
			List<Waypoint> waypoints = value.GetWaypoints(layer, match);

			return waypoints.GetRandom();
		}

		//get a spawn point
		public Vector3 GetRandomSpawnPoint(RuntimeNpc runtimeNpc)
		{
			if (possibleDestinations.IsNullOrEmpty())
			{
				return Vector3.zero;
			}

			var randomDestinationPosition = possibleDestinations.GetRandom();
			return randomDestinationPosition;
		}

		Waypoint GetCarSpawnPlace()
		{
			return GetRandomSpawnPlace(WaypointsLayerCode.Vehicle);
		}

		/// <summary>
		/// Returns the boat-layer waypoint flagged as a spawn at the transport's building, or null
		/// when that building has no placed object.
		/// </summary>
		protected Waypoint GetTransportSpawn(BuildingTransport transport)
		{
			var building = transport.PlayerBuilding;
			var buildingObject = building.GetPlacingBuilding();
			if (buildingObject == null)
			{
				return null;
			}
			var buildingWaypoints = WaypointManager.Mono.GetBuildingWaypoints(buildingObject);
			return buildingWaypoints.GetWaypoint(WaypointsLayerCode.Boat, waypoint => waypoint.IsSpawn);
		}

		#region POSSIBLE DEST STUFFz
		/// <summary>
		/// Collects grid cells from unlocked territories and, if a city building zone exists, keeps
		/// only the cells inside it. Each cell center is raised to terrain height and sampled on
		/// the nav mesh within 1 unit across all areas. Example: center (10, 0, 20) with terrain
		/// height 3 samples (10, 3, 20), and a hit adds the nav mesh point. Cells with no hit are
		/// dropped.
		/// </summary>
		public static List<Vector3> RecalculatePossibleDestinations()
		{
			var gridCells = BRARIMEX.Collections.HashSetPool<GridCell>.Lazy.Get();
			var playerCity = GameService.Active.Player.City;
			foreach (var territory in playerCity.Map.Territories)
			{
				var okay = playerCity.IsTerritoryUnlocked(territory.Key);
				if (!okay)
				{
					continue;
				}
				gridCells.UnionWith(territory.Value.Area);
			}

			var cityBuilding = playerCity.Map.GetBuildingZone(AreaPurpose.City);
			if (cityBuilding != null)
			{
				gridCells.IntersectWith(cityBuilding.Area);
			}

			var nearestHitResult = new UnityEngine.NavMeshHit();
			var references = new List<Vector3>();
			foreach (var gridCellData in gridCells)
			{
				var center = gridCellData.Center;
				center.y = TerrainManager.StaticHeight(center);
				var navMeshHit = UnityEngine.NavMesh.SamplePosition(center, out nearestHitResult, 1f, -1);
				if (navMeshHit)
				{
					references.Add(nearestHitResult.position);
				}
			}
			// The pooled set goes back to the pool only after the loop. The returned list is
			// separate from it.
			BRARIMEX.Collections.HashSetPool<GridCell>.Lazy.Return(gridCells);
			return references;
		}
		#endregion

		/// <summary>
		/// True only when the professional has a view and its current behavior exposes a flow
		/// entity whose action is "EVENT_START". The lookup uses NpcManager.Mono, not the
		/// npcManager field.
		/// </summary>
		public bool IsChallengeHost(PlayerProf playerProf)
		{
			var prof = NpcManager.Mono.GetProfessional(playerProf);
			if (!prof.HasView)
			{
				return false;
			}
			var currentBehavior = prof.BehaviorController.CurrentBehavior as IHaveFlowEntity;
			if (currentBehavior != null && currentBehavior.FlowEntity.action == "EVENT_START")
			{
				return true;
			}
			return false;
		}
	}
}
