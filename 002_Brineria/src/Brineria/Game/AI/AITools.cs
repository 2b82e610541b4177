/*
 * Drives scripted NPC scenes around player buildings: fetching workers and professionals, finding
 * building waypoints, playing appear, disappear, throw and catch animations, and opening the
 * speed-up clocks, context bubbles and contract windows tied to them. Most steps are promises or
 * coroutines, so flows chain them and each step starts only when the one before it resolves.
 * Waypoint helpers resolve the building's placed object through IBuildingManager and then ask
 * WaypointManager for its pedestrian waypoints. Temporary changes such as head tracking, animator
 * speed, renderers, look-through and UI blocking come back as DisposableObject tickets, and each
 * restores its state only when disposed with disposing set to true. Camera helpers fill point
 * views from building focusers, and the territory helpers scan the grid's confirmed buildings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Grid;
using CityBuilder.Managers;
using MonobehaviorExtensions;
using Brineria.Components;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Components;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using Brineria.LiveValues;
using Brineria.Motion;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using ServiceLocation = BRARIMEX.ServiceLocation;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Brineria.Game.AI
{
	public static class AITools
	{
		/// <summary>
		/// Static, so every caller shares one map from Transform to a DisposableObject ticket for
		/// the lifetime of the class.
		/// </summary>
		public static Dictionary<Transform, DisposableObject> CurrentLookThruSubscriptions = new Dictionary<Transform, DisposableObject>();

		/// <summary>
		/// Opens the workers window and settles the returned promise on whichever window event
		/// fires first. It is rejected at once when no window is registered.
		/// </summary>
		public static IPromise AcquireWorker()
		{
			uGUIWorkersWindow window = WindowRegistry.Mono.GetWindow<uGUIWorkersWindow> ();
			if (window == null)
			{
				return Defer.Reject ("Unable to find worker window");
			}

			Deferred result = new Deferred ();
			window.Open ();
			// Each handler clears both delegates first, so only one of them runs and it runs once.
			window.Data.WindowClosed += () =>
			{
				window.Data.WindowClosed = null;
				window.Data.WorkerAcquired = null;

                // return a cancel exception
                if ( Promise.IsPending( result ) )
                {
                    result.Reject( "Worker was not acquired" );
                }
			};
			// This handler clears WindowClosed before calling Close, so closing the window here
			// cannot reject the promise. Resolution waits a further 0.5 seconds.
			window.Data.WorkerAcquired += () =>
			{
				window.Data.WorkerAcquired = null;
				window.Data.WindowClosed = null;
				window.Close ();
				PromiseHelpers
					.Delay (0.5f)
					.Done (result.Resolve);
			};
			return result;
		}


		#region Professionals


		/// <summary>
		/// Spawns the worker, gives it a construction behavior for the placing building and applies
		/// that behavior right away, then resolves with its NPCHumanoid. It is rejected if the
		/// spawn, its view or the component is missing.
		/// </summary>
		public static IPromise<NPCHumanoid> CreateConstructionWorker( IPlacingBuilding placingBuilding )
		{
			NpcCityManager manager = ServiceLocation.Services.Get<NpcCityManager>();

			var runtimeConstruction = manager.SpawnConstructionWorker();
			if ( runtimeConstruction == null )
			{
				return Defer.Reject<NPCHumanoid>("Failed to create constr worker ");
			}

			if ( !runtimeConstruction.HasView )
			{
				return Defer.Reject<NPCHumanoid>("Failed to create view for constr worker");
			}

			var constructionBehavior = new ConstructionBehaviorDescription( placingBuilding );

			// The behavior is queued and applied before the humanoid lookup, so the worker is
			// already acting even if the promise is later rejected for a missing component.
			runtimeConstruction.BehaviorController.SetNextBehavior( constructionBehavior );
			runtimeConstruction.BehaviorController.ApplyNextBehavior();

			GameObject gameObject = runtimeConstruction.GameObject;
			var humanoid = gameObject.GetComponent<NPCHumanoid>();
			if (humanoid == null)
			{
				return Defer.Reject<NPCHumanoid>("Failed to get humanoid component in construction worker ");
			}

			return Defer.Resolve(humanoid);
		}

		/// <summary>
		/// Places a construction worker at the spawn point and starts its work loop. The worker is
		/// hidden first, then either plays a special appear animation or snaps into place and fades
		/// in.
		/// </summary>
		public static IEnumerator SpawnConstructionWorker(NPCHumanoid worker, ConstructionElement element, ConstructionWorkerSpawn spawn, IPlacingBuilding placingBuilding)
		{
			MecanimAnimationPlayer animationPlayer = MecanimAnimationPlayer.Get(worker.gameObject);

			NpcHeadTracker headTracker = worker.GetComponent<NpcHeadTracker>();
			// Head tracking is turned off so the head does not turn away from the work animation.
			headTracker.TryEnable(false);

			// Alpha goes to 0 with zero duration, which hides the worker before it is moved.
			AlphaComponent.Fade (worker.gameObject, 1, 0, 0);

			bool specialAppearing = IsSpecialConstruction(placingBuilding.PlayerBuildingEntity);
			if ( specialAppearing )
			{
				// The special path queues the appear clip picked by building type, then the work
				// clip whose tag equals the spawn's animation name, and plays both through
				// HumanAppearsWithRotation.
				animationPlayer.ForceNext("appear", ConstructionWorkerArrivalSelector(placingBuilding.PlayerBuildingEntity));
				animationPlayer.ForceNextStrict("work", x => x.tag == spawn.animationName);

				yield return HumanAppearsWithRotation(worker, () => spawn.spawnTransform.position, () => spawn.spawnTransform.eulerAngles, "work");
			}
			else
			{
				worker.transform.position = spawn.spawnTransform.position;
				worker.transform.eulerAngles = spawn.spawnTransform.eulerAngles;
				// The regular path waits one frame after the teleport, then forces the work clip
				// tagged with the spawn name, loops it and fades in over 0.5 seconds.
				yield return null;
				worker.RuntimeNpc.animationPlayer.ForceNext("work", a => a.HasTag(spawn.animationName));
				worker.PlayAnimation("work", "idle", -1f, true);
				AlphaComponent.Fade(worker.gameObject, 0, 1, 0.5f);
			}
		}


		/// <summary>
		/// Builds an AND of two predicates, so a clip passes only when it carries neither the
		/// minibusiness nor the electro animation tag.
		/// </summary>
		public static System.Predicate<AnimationPlaybackInfo> RegularConstructionSite()
		{

			GroupAndPredicate<AnimationPlaybackInfo> group = new GroupAndPredicate<AnimationPlaybackInfo>();
			group.Add(x => !x.HasTag(GameTags.MINIBUSINESS_ANIMATION));
			group.Add(x => !x.HasTag(GameTags.ELECTRO_ANIMATION));
			return group;
		}

		/// <summary>
		/// Picks the clip filter for a worker's arrival. A minibusiness building is tested first,
		/// so a building that is both minibusiness and electricity gets the minibusiness clips.
		/// </summary>
		public static System.Predicate<AnimationPlaybackInfo> ConstructionWorkerArrivalSelector(PlayerBuilding playerBuilding)
		{
			var building = playerBuilding.GetBuilding();

			var isMinibusiness = IsMinibusiness(playerBuilding.GetBuilding());

			if (isMinibusiness)
			{
				return x => x.HasTag(GameTags.MINIBUSINESS_ANIMATION);
			}
			else if (IsElectro(building))
			{
				return x => x.HasTag(GameTags.ELECTRO_ANIMATION);
			}
			return RegularConstructionSite();
		}



		/// <summary>
		/// True when the building is a minibusiness or belongs to the electricity category. These
		/// are the buildings whose workers use the special appear path.
		/// </summary>
		public static bool IsSpecialConstruction(PlayerBuilding playerBuilding)
		{
			var buildingEntity = playerBuilding.GetBuilding();
			var isSpecialConstruction = false;

			isSpecialConstruction |= IsMinibusiness(buildingEntity);
			isSpecialConstruction |= IsElectro(buildingEntity);


			return isSpecialConstruction;
		}


		/// <summary>
		/// Both conditions must hold: the smaller footprint side is 1 and the tag check passes. A
		/// 1x3 building with the tags qualifies, while a 2x2 one never does.
		/// </summary>
		public static bool IsMinibusiness(BuildingEntity buildingEntity)
		{
			bool isMinibusiness = true;
			isMinibusiness &= Mathf.Min(buildingEntity.SizeX, buildingEntity.SizeY) == 1;
			isMinibusiness &= buildingEntity.HasTag(GameTags.MICROBUSINESS, GameTags.MINIBUSINESS);
			return isMinibusiness;
		}

		public static bool IsElectro(BuildingEntity buildingEntity)
		{
			bool isElectro = true;
			// Only the category is checked; the building's size and tags play no part.
			isElectro &= buildingEntity.Category == BuildingClass.Electricity;
			return isElectro;
		}


		/// <summary>
		/// Plays the greeting on the worker. From that animation's tap it waits until the building
		/// allows interactions, then opens the speed-up clock and plays the need-item animation.
		/// </summary>
		public static IPromise<NPCHumanoid> InitializeSpeedupWorker(RuntimeNpc worker, PlayerBuilding playerBuildingEntity)
		{
			var humanoid = worker.humanoid;

			return humanoid.PlayAnimation("meet_greet", "idle").Tap(human =>
			{
                IPlacingBuilding placing = UIBuildingControl.ByEntity( playerBuildingEntity ).BuildingObject;

				// This inner wait is started inside the tap and is not part of the returned chain,
				// so the clock may open after callers have moved on.
				PromiseHelpers.WhenFunc(( ) => !placing.InteractionsBlocked).Tap(( ) =>
				{
					SpeedupConstructionClock(playerBuildingEntity.Contract, human, playerBuildingEntity);

					human.PlayAnimation("needitem", "idle");
				});
			});
		}

		#endregion

		#region Waypoints


		/// <summary>
		/// Resolves with the pedestrian waypoint that SelectBest picks from the building's
		/// waypoints, using as the score each waypoint's smallest distance to any of the building's
		/// front cells.
		/// </summary>
		public static IPromise<Waypoint> ClosestToRoadWaypoint(PlayerBuilding playerBuilding)
		{
			WaypointManager waypointManager = ServiceLocation.Services.Get<WaypointManager>();
			IBuildingManager buildingManager = ServiceLocation.Services.Get<IBuildingManager>();
			IPlacingBuilding placing = buildingManager.GetByEntity(playerBuilding);

			return waypointManager.GetWaypoints(placing).Then(buildingWaypoints =>
			{
				var waypoints = buildingWaypoints.GetWaypoints(WaypointsLayerCode.Pedestrian);

				Waypoint waypoint = waypoints.SelectBest((waypoint1, waypoint2) =>
				{
					// The front cells are read again on every comparison. Each waypoint is scored
					// by its nearest front cell pivot.
					List<GridCell> frontCells = placing.BuildingMovementResult.FrontCells;
					float min1 = frontCells.GetMin(cell => Vector3.Distance(cell.Pivot, waypoint1.position));
					float min2 = frontCells.GetMin(cell => Vector3.Distance(cell.Pivot, waypoint2.position));

					// Returns 1 when the first waypoint is as close as or closer than the second,
					// and -1 otherwise, so a tie favours the first argument.
					return min1 <= min2 ? 1 : -1;
				});

				return Defer.Resolve(waypoint);
			});
		}

		/// <summary>
		/// Buildings tagged for outdoor NPCs use a pedestrian waypoint flagged for professional
		/// interaction, falling back to the building's default professional position when none is
		/// flagged. All other buildings go straight to the default.
		/// </summary>
		public static IPromise<Waypoint> ProfessionalInteractionWaypoint(PlayerBuilding playerBuilding)
		{
			WaypointManager waypointManager = ServiceLocation.Services.Get<WaypointManager>();
			IBuildingManager buildingManager = ServiceLocation.Services.Get<IBuildingManager>();
			IPlacingBuilding placing = buildingManager.GetByEntity(playerBuilding);

			if ( RequiresStaticProfessional( playerBuilding ) )
			{
				return waypointManager.GetWaypoints(placing).Then(buildingWaypoints =>
				{
					Waypoint waypoint = buildingWaypoints.GetWaypoint(WaypointsLayerCode.Pedestrian, item => (item.Type & WaypointType.ProfessionalInteracion) > 0);
					return waypoint != null ? Defer.Resolve(waypoint) : placing.DefaultProfessionalPosition();
				});
			}

			return placing.DefaultProfessionalPosition();
		}

		/// <summary>
		/// Resolves with the first pedestrian waypoint carrying the Spawn flag. Unlike the meet and
		/// interaction lookups it has no default fallback, so the value passes through exactly as
		/// GetWaypoint returns it.
		/// </summary>
		public static IPromise<Waypoint> ProfessionalSpawnWaypoint(PlayerBuilding playerBuilding)
		{
			WaypointManager waypointManager = ServiceLocation.Services.Get<WaypointManager>();
			IBuildingManager buildingManager = ServiceLocation.Services.Get<IBuildingManager>();
			IPlacingBuilding placing = buildingManager.GetByEntity(playerBuilding);

			return waypointManager
				.GetWaypoints(placing)
				.Then            (buildingWaypoints => Defer.Resolve(buildingWaypoints.GetWaypoint(WaypointsLayerCode.Pedestrian, item => (item.Type & WaypointType.Spawn) != 0 )));
		}

		/// <summary>
		/// Same search as the outdoor branch of ProfessionalInteractionWaypoint, but run for every
		/// building whatever its tags.
		/// </summary>
		public static IPromise<Waypoint> ProfessionalMeetTheWaypoint(PlayerBuilding playerBuilding)
		{
			WaypointManager waypointManager = ServiceLocation.Services.Get<WaypointManager>();
			IBuildingManager buildingManager = ServiceLocation.Services.Get<IBuildingManager>();
			IPlacingBuilding placing = buildingManager.GetByEntity(playerBuilding);

			return waypointManager
				.GetWaypoints(placing)
				.Then(buildingWaypoints =>
				{
					Waypoint waypoint = buildingWaypoints.GetWaypoint(WaypointsLayerCode.Pedestrian, item => (item.Type & WaypointType.ProfessionalInteracion ) != 0);
					return waypoint != null ? Defer.Resolve(waypoint) : placing.DefaultProfessionalPosition();
				});
		}

		/// <summary>
		/// Skips WaypointManager entirely and returns the placed building's default worker
		/// position.
		/// </summary>
		public static IPromise<Waypoint> WorkerInteractionWaypoint(PlayerBuilding playerBuilding)
		{
			IBuildingManager buildingManager = ServiceLocation.Services.Get<IBuildingManager>();
			IPlacingBuilding placing = buildingManager.GetByEntity(playerBuilding);

			return placing.DefaultWorkerPosition();
		}

		/// <summary>
		/// Tries three things in order: the waypoint marked as main building entrance, then a
		/// random pedestrian portal, then rejection with the building name.
		/// </summary>
		public static IPromise<Waypoint> MainEntranceWaypoint(PlayerBuilding playerBuilding)
		{
			WaypointManager waypointManager = ServiceLocation.Services.Get<WaypointManager>();
			IBuildingManager buildingManager = ServiceLocation.Services.Get<IBuildingManager>();
			IPlacingBuilding placing = buildingManager.GetByEntity(playerBuilding);

			return waypointManager.GetWaypoints(placing).Then(buildingWaypoints =>
			{
				Deferred<Waypoint> deferred = new Deferred<Waypoint>();
				Predicate<Waypoint> mainEntry  = item => item.IsMainBuildingEntrance;
				Waypoint entranceWaypoint = buildingWaypoints.GetWaypoint( WaypointsLayerCode.Pedestrian, mainEntry );
	            
				if (entranceWaypoint != null)
				{
					deferred.Resolve(entranceWaypoint);
				}
				else
				{
					// A random portal is taken, so repeated calls on a building with no main
					// entrance may return different waypoints.
					Waypoint someWaypoint = buildingWaypoints
						.GetWaypoints(WaypointsLayerCode.Pedestrian, item => item.IsPortal)
						.ToList()
						.GetRandom();

					if (someWaypoint == null)
					{
						deferred.Reject("Failed to get entrance waypoint for building " + playerBuilding.GetBuilding().Name);
					}
					else
					{
						deferred.Resolve(someWaypoint);
					}
				}

				return deferred;
			});
		}

		/// <summary>
		/// Needs a pedestrian waypoint with both the Land and Spawn flags set; one with only a
		/// single flag does not match. The rejection text speaks of an entrance although the search
		/// is for a spawn waypoint.
		/// </summary>
		public static IPromise<Waypoint> SpawnWaypoint(PlayerBuilding playerBuildingEntity)
		{
			WaypointManager waypointManager = ServiceLocation.Services.Get<WaypointManager>();
			IBuildingManager buildingManager = ServiceLocation.Services.Get<IBuildingManager>();
			IPlacingBuilding placing = buildingManager.GetByEntity(playerBuildingEntity);

			return waypointManager.GetWaypoints(placing).Then(buildingWaypoints =>
			{
				Deferred<Waypoint> deferred = new Deferred<Waypoint>();

				Waypoint spawn = buildingWaypoints.GetWaypoint( WaypointsLayerCode.Pedestrian, item => (item.Type & WaypointType.Land) > 0 && (item.Type & WaypointType.Spawn) > 0);
				if (spawn == null)
				{
					deferred.Reject("Failed to get entrance waypoint for building " + playerBuildingEntity.GetBuilding().Name);
				}
				else
				{
					deferred.Resolve(spawn);
				}

				return deferred;
			});
		}
		#endregion

		#region Animations

		/// <summary>
		/// Extension that stops at once when any argument is null, and otherwise throws the item
		/// using its entity name as the resource name.
		/// </summary>
		public static IEnumerator PassItem(this NPCHumanoid from, NPCHumanoid to, ItemEntity entity)
		{
			if (from == null || to == null || entity == null)
			{
				yield break;
			}

			yield return PassObject(from, to, entity.Name);
		}

		/// <summary>
		/// Throws several prepared item objects from one NPC to another in sync with the throwmany
		/// and catchmany clips. Each "throwitem" animation event launches the next object in the
		/// list.
		/// </summary>
		public static IEnumerator PassItemsMecanim(NPCHumanoid from, NPCHumanoid to, List<GameObject> items, System.Action<string> gotItemCallback, AnimationPlaybackInfo workerArrivalPlaybackInfo)
		{
			// Both views are needed, because the bone positions come from their outfitters.
			if (from.view == null || to.view == null)
			{
				Debug.Log("view is null");
				yield break;
			}

			// Every object flies to the receiver's chest bone.
			Func<Vector3?> handTo = ( ) =>
				to.view.outfitter.GetBoneByPosition(PeopleItemPosition.Chest).position;


            var hasItems = workerArrivalPlaybackInfo.HasTag(GameTags.WITH_ITEMS);
            // A clip is accepted when its tag equals the arrival clip's tag and its WITH_ITEMS
            // status matches. An arrival with items therefore throws with an items variant, and
            // one without throws without.
            System.Predicate<AnimationPlaybackInfo> selector = info => info.tag == workerArrivalPlaybackInfo.tag && (hasItems ? info.HasTag(GameTags.WITH_ITEMS) : !info.HasTag(GameTags.WITH_ITEMS));

            AnimationPlaybackInfo throwForce = MecanimAnimationPlayer.Get(from.gameObject).ForceNext("throwmany", selector);
			if (throwForce == null)
			{
				Debug.LogError ("Unable to get throwmany animation ");
				yield break;
			}

			var mergingTag = throwForce.tag;
			// The catch clip must share the throw clip's tag so the two animations pair up.
			AnimationPlaybackInfo catchForce = MecanimAnimationPlayer.Get(to.gameObject).ForceNext("catchmany", x => x.tag == mergingTag);

			// Props for both clips are prepared before either clip plays.
			yield return RuntimePeopleItemPool.Mono.WarmUpItems(new List<AnimationPlaybackInfo> { throwForce, catchForce });

			AnimationEventReceiver receiver = AnimationEventReceiver.Get(from.gameObject);
			var itemCounter = new Box<int>();
			const float defaultFlightTime = 0.7f;

			AnimationEventObserver animationEventStream = new AnimationEventObserver();
			animationEventStream.animationEventStringParameter = "throwitem";
			animationEventStream.executor = (e) =>
			{
				// A null event falls back to the right item bone; otherwise the event's int
				// parameter picks the bone.
				string boneFrom = e == null ? PeopleItemPosition.RightItem : PeopleItemPosition.FromInt(e.intParameter);
				GameObject containter = items[(int) itemCounter];

				Func<Vector3?> fromBoneItem = ( ) =>
				{
					// When the arrival carries items, each object starts where it already sits
					// rather than at a hand bone.
					if (hasItems)
					{
						return containter.transform.position;
					}

					return from.view.outfitter.GetBoneByPosition(boneFrom).position;
				};

				// A float parameter near zero (below 0.01) counts as unset and gives the 0.7
				// second default; 0.9, for example, is used as given.
				float flightTime = e == null || Math.Abs(e.floatParameter) < 0.01f ? defaultFlightTime : e.floatParameter;
                
				string name = containter.name;
				Debug.Log("Passing " + name);
				// Set parent null or BONE BREAK
				containter.transform.parent = null;
				// With items the object starts at its current world scale; otherwise it grows from
				// 0.
				float satartSize = hasItems ? containter.transform.lossyScale.x : 0;
				// When an object lands, the callback gets the object's name and the object is
				// destroyed.
				ItemTween(fromBoneItem, handTo, containter.transform, flightTime, 2.5f, satartSize).AsPromise().Done( ( ) =>
				{
					gotItemCallback?.Invoke (name);

					containter.Destroy();
				});

				// The counter advances while it is below 2. The event that finds it at 2 launches
				// its object and then disposes the stream, which ends the wait loop below.
				if (itemCounter.value < 2)
                {
                    itemCounter.value++;
                }
                else
                {
                    animationEventStream.TryDispose();
                }
			};

			receiver.SubscribeMany(animationEventStream);

			from.PlayAnimation("throwmany", "idle", -1f, false, false);
			// With items, the catch starts only once the thrower's animator begins the throw
			// transition; without items both start together.
			if (hasItems)
			{
				yield return AnimatorStateTracker.Get(from.gameObject).WaitForTransitionStart(throwForce.stateName);
			}
			to.PlayAnimation("catchmany", "idle", -1f, true);

			// Wait for the items to reach their destination
			while (!animationEventStream.IsDisposed)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Builds a three-item layout named after the item and places the item's resource model, or
		/// a cube when none loads, in its container at zero offset and unit scale. Returns the
		/// layout root.
		/// </summary>
		public static GameObject LoadItem(string itemName)
		{
			GameObject layout = Resources.Load<GameObject>("Layout_three_items");
			if (layout != null)
			{
				layout = Object.Instantiate<GameObject>(layout);
			}
			Transform container = layout.GetComponentInChildren<uGUIScaleToBox>().container;
			layout.name = itemName;

			GameObject itemModel = Resources.Load<GameObject>(itemName);
			if (itemModel != null)
			{
				itemModel = Object.Instantiate<GameObject>(itemModel);
			}
			itemModel = itemModel ?? GameObject.CreatePrimitive(PrimitiveType.Cube);
			itemModel.transform.ChildTo(container, Vector3.zero);
			itemModel.transform.localScale = Vector3.one;

			return layout.gameObject;
		}

		/// <summary>
		/// Throws one object from one NPC's right hand to another's chest. The catch clip is forced
		/// to share the throw's tag, and the catch begins once the throw transition starts.
		/// </summary>
		public static IEnumerator PassObject(NPCHumanoid @from, NPCHumanoid to, string name)
		{
			Debug.Log("Passing " + name);

			if (from.view == null || to.view == null)
			{
				Debug.Log("view is null");
				yield break;
			}

			Func<Vector3?> handFrom = () => 
				from.view.outfitter.GetBoneByPosition(PeopleItemPosition.RightHand).position;

			Func<Vector3?> handTo = () => 
				to.view.outfitter.GetBoneByPosition(PeopleItemPosition.Chest).position;

			// The container is created before the clips are chosen.
			Transform containter = InstantiateObject(name);

			// Play animation with force
			const float defaultFlightTime = 0.7f;

			AnimationPlaybackInfo throwForce = MecanimAnimationPlayer.Get(from.gameObject).ForceNext("throwitem");
			if (throwForce == null)
			{
				yield break;
			}

			var mergingTag = throwForce.tag;
			MecanimAnimationPlayer.Get(to.gameObject).ForceNext("catchitem", x => x.tag == mergingTag);

			AnimationEventReceiver receiver = AnimationEventReceiver.Get(from.gameObject);

			from.PlayAnimation("throwitem", "idle", -1f, false);
			yield return AnimatorStateTracker.Get(from.gameObject).WaitForTransitionStart(throwForce.stateName);
			to.PlayAnimation("catchitem", "idle", -1f, false);

			FakeAnimationEvent animEvent = null;
			// Waits for the thrower's "throwitem" event, with 5.0 passed as the limit. The event's
			// float parameter, if any, sets the flight time.
			yield return Promise.Yield(receiver.Subscribe("throwitem", 5.0f).Tap(e => animEvent = e));

			float flightTime = animEvent == null || Math.Abs(animEvent.floatParameter) < 0.01f ? defaultFlightTime : animEvent.floatParameter;

			Debug.Log("Passing " + name);
			// The container's root is what moves, so the whole layout flies together and is
			// destroyed afterwards.
			yield return ItemTween(handFrom, handTo, containter.transform.root, flightTime, 2.5f);

			containter.TryGameObject().Destroy();
		}

		/// <summary>
		/// Throws an object from the right hand toward a position given by a function, with a fixed
		/// 1 second flight that fades out midway.
		/// </summary>
		public static IEnumerator PassObject(NPCHumanoid @from, Func<Vector3?> to, string name)
		{
			Debug.Log("Passing " + name);

			if (from.view == null)
			{
				Debug.Log("view is null");
				yield break;
			}

			// Returns null whenever the NPC, its view or its hand bone has gone, which makes
			// ItemTween exit without moving anything.
			Func<Vector3?> handFrom = () =>
			{
				if (from == null || from.view == null || from.view.outfitter.GetBoneByPosition(PeopleItemPosition.RightHand) == null)
				{
					return null;
				}
				return from.view.outfitter.GetBoneByPosition(PeopleItemPosition.RightHand).position;
			};

			Transform containter = InstantiateObject(name);

			float time = 1.0f;

			from.PlayAnimation("throwitem", "idle", -1f, false);
			// Unlike the humanoid-to-humanoid version, the throw clip is not forced and nothing
			// waits for a transition; only the animation event is awaited.
			yield return AnimationEventReceiver.Get(from.gameObject).Subscribe("throwitem");

			// The root is destroyed when the tween finishes, so the layout does not outlive the
			// throw.
			IPromise tweenPromise = ItemTween(handFrom, to, containter.transform.root, time, 2.5f).AsPromise().Tap(() =>
			{
				Transform root = containter.TryRootTransform();
				if (root != null)
				{
					root.gameObject.Destroy();
				}
			});

			// The fade starts 0.3 seconds in and lasts 0.3 seconds, so the object is invisible
			// from about 0.6 seconds of the 1 second flight.
			yield return new WaitForSeconds(0.3f);
			AlphaComponent.Fade(containter.gameObject, 1, 0, 0.3f);

			yield return tweenPromise;
		}

		/// <summary>
		/// Instantiates the "Layout" prefab and parents a clone of the given model, or a cube when
		/// it is null, into its scale-to-box container. The container is returned, not the layout
		/// root, so callers reach the root through .root.
		/// </summary>
		static Transform InstantiateObject(string name, GameObject itemModel)
		{
			GameObject layout = Resources.Load<GameObject>("Layout");
			if (layout != null)
			{
				layout = Object.Instantiate<GameObject>(layout);
			}
			Transform container = layout.GetComponentInChildren<uGUIScaleToBox>().container;

			if (itemModel != null)
			{
				itemModel = Object.Instantiate<GameObject>(itemModel);
			}
			GameObject instantiatedItemModel = itemModel ?? GameObject.CreatePrimitive(PrimitiveType.Cube);

			instantiatedItemModel.transform.ChildTo(container, Vector3.zero);
			instantiatedItemModel.transform.localScale = Vector3.one;

			return container;
		}

		/// <summary>
		/// Loads the model by the given name and delegates; a missing resource yields a cube.
		/// </summary>
		static Transform InstantiateObject(string name)
		{
			GameObject itemModel = Resources.Load<GameObject>(name);
			return InstantiateObject(name, itemModel);
		}

		/// <summary>
		/// Throws one copy of an object from a single NPC to each receiver at the same moment.
		/// Optionally it waits until all catch animations resolve.
		/// </summary>
		public static IEnumerator PassObjects(NPCHumanoid @from, List<NPCHumanoid> to, string name, bool waitForFinish)
		{
			Debug.Log("Passing " + name);

			if (from.view == null)
			{
				Debug.Log("view is null");
				yield break;
			}

			Func<Vector3?> handFrom = () => from.view.outfitter.GetBoneByPosition(PeopleItemPosition.RightHand).position;

			// The prefab is loaded once and cloned for each receiver; container i belongs to
			// receiver i.
			var gameObject = Resources.Load<GameObject>(name);

			var containers = new List<Transform>(to.Count);

			for (int indexCreated = 0; indexCreated < to.Count; indexCreated++)
			{
				Transform container = InstantiateObject (name, gameObject);
				containers.Add(container);
			}

			const float defaultFlightTime = 0.7f;

			AnimationPlaybackInfo throwForce = MecanimAnimationPlayer.Get(from.gameObject).ForceNext("throwitem");
			if (throwForce == null)
			{
				yield break;
			}

			var mergingTag = throwForce.tag;
			var tags = new List<Promises.IPromise>();
			// Each receiver's catch clip is forced to the throw's tag and started now, before the
			// throw plays. Their promises are kept so the final wait can check them.
			to.ForEach(x =>
			{
				x.RuntimeNpc.animationPlayer.ForceNext("catchitem", item => item.tag == mergingTag);
				tags.Add(x.PlayAnimation("catchitem", "idle"));
			});

			AnimationEventReceiver receiver = AnimationEventReceiver.Get(from.gameObject);

			FakeAnimationEvent animEvent = null;

			from.PlayAnimation("throwitem", "idle", -1f, false);
			yield return Promise.Yield(receiver.Subscribe("throwitem", 5.0f).Tap(e => animEvent = e));

			// Same rule as the other throws: a float parameter below 0.01 in size, or no event at
			// all, gives 0.7 seconds.
			float flightTime = animEvent == null || Math.Abs(animEvent.floatParameter) < 0.01f ? defaultFlightTime : animEvent.floatParameter;
			int i = 0;
			foreach (var humanoid in to)
			{
				// A copy is made per iteration so each chest lookup captures its own receiver.
				var h = humanoid;
				Func<Vector3?> handTo = () => h.view.outfitter.GetBoneByPosition(PeopleItemPosition.Chest).position;

				containers[i].gameObject.SetActive(true);
				// Tweens are started without waiting, so all copies fly together. Each root is
				// destroyed when its tween ends.
				ItemTween(handFrom, handTo, containers[i].transform.root, flightTime, 2.5f).AsPromise().Transform(containers[i]).Tap(item =>
				{
					Transform root = item.TryRootTransform();
					if (root != null)
					{
						root.gameObject.Destroy();
					}
				});
				i++;
			}

			if (waitForFinish)
			{
				// Only the catch animations are awaited; the flights may still be running after
				// this returns.
				yield return Promises.PromiseHelpers.WhenFunc(() => tags.All(item => item.IsResolved()));
			}
		}
			
		/// <summary>
		/// Moves an item between two points on an arc while scaling it, one frame at a time. Both
		/// endpoints are read once at the start, so later movement of the bones is not followed.
		/// </summary>
		public static IEnumerator ItemTween(Func<Vector3?> @from, Func<Vector3?> to, Transform item, float time, float sizeMultiplier, float startSize = 0)
		{
			// Missing delegates or a missing item end the coroutine without moving anything.
			if (from == null)
			{
				Debug.Log("From == null");
				yield break;
			}

			if (to == null)
			{
				Debug.Log("To == null");
				yield break;
			}

			if (item == null)
			{
				Debug.Log("Item == null");
				yield break;
			}

			var xPosTimeline = new Timeline
			{
				Duration = time,
				PlayStyle = PlayStyle.Once
			};
			// The vertical timeline is half as long and ping-pongs for two cycles. With time 0.7
			// each half lasts 0.35 seconds, covering the rise and then the fall.
			var yPosTimeline = new Timeline
			{
				Duration = time / 2,
				MaxCycles = 2,
				PlayStyle = PlayStyle.PingPong
			};

			var scaleTimeline = new Timeline
			{
				Duration = time,
				PlayStyle = PlayStyle.Once
			};

			var ease = new SineEase
			{
				EaseMode = EasingMode.EaseInOut
			};

			var curve = ConfigService.MotionConfig.GetCurve("genericSin");

			var scaleEase = new GenericSine(curve, startSize, sizeMultiplier);

			xPosTimeline.Play();
			yPosTimeline.Play();
			scaleTimeline.Play();

			var fromNullable = from();
			var toNullable = to();

			item.TrySetActive(true);

			// The loop keeps going while all three timelines advance. Because of short-circuit
			// evaluation, once the horizontal timeline reports it is finished the other two are
			// not advanced in that frame.
			while (xPosTimeline.Advance(Time.deltaTime) && (yPosTimeline.Advance(Time.deltaTime) && scaleTimeline.Advance(Time.deltaTime)))
			{
				// The flight stops if either endpoint was null at the start, or if the item is
				// destroyed or deactivated during flight.
				if (fromNullable == null || toNullable == null || item == null || !item.gameObject.activeInHierarchy)
				{
					yield break;
				}

				var pos = item.transform.position;
				// The horizontal position is a sine-eased lerp across the whole flight; its y is
				// replaced on the next lines.
				pos = Tween.Lerp(fromNullable.Value, toNullable.Value, ease.Ease(xPosTimeline.Normalized));

				// In the first vertical cycle the height is eased from the start height toward 4
				// units above the target; in the second cycle the start of that range becomes the
				// target height.
				float fromPos = yPosTimeline.Cycle < 1 ? fromNullable.Value.y : toNullable.Value.y;
				pos.y = Tween.Lerp(fromPos, toNullable.Value.y + 4, ease.Ease(yPosTimeline.Normalized));

				// Scale is uniform, taken from the generic sine ease between startSize and
				// sizeMultiplier.
				var scaleValue = Vector3.one * scaleEase.Ease(scaleTimeline.Normalized);
				item.localScale = scaleValue;

				item.transform.position = pos;

				yield return null;
			}

		}
		#endregion

		/// <summary>
		/// Pays construction workers in coins: workers stop work and face the speed-up NPC, then
		/// each gets a "dollar3d" coin thrown to them without waiting for the catch.
		/// </summary>
		public static IEnumerator ThrowCoinsToWorkers(PlayerBuilding playerBuildingEntity, NPCHumanoid speeduper)
		{
			NpcViewManager aiManager = ServiceLocation.Services.Get<NpcViewManager>();
			IBuildingManager buildingManager = ServiceLocation.Services.Get<IBuildingManager>();
			IPlacingBuilding placing = buildingManager.GetByEntity(playerBuildingEntity);

			// The contract is initialized before the scene so that later contract reads have data.
			ContractService.InitContract(playerBuildingEntity);

			// Bubble update
			{
				if (speeduper.Bubble != null)
				{
					speeduper.Bubble.Close(true, x => x.Dispose());
				}
			}

			// Workers tagged as able to catch are preferred. If none has the tag, every
			// construction worker is used.
			List<RuntimeNpc> constuctionWorkers = placing.GetConstructionWorkers().Where(item => item.humanoid.HasTag(GameTags.WORKER_CAN_CATCH)).ToList();
			if (constuctionWorkers.Count == 0)
			{
				constuctionWorkers = placing.GetConstructionWorkers().ToList();
			}

			var parallel = new List<IEnumerator>();
			// The speed-up NPC turns toward the first worker in the list, not a distance-chosen
			// one.
			RuntimeNpc nearest = constuctionWorkers.FirstOrDefault();
			if (nearest != null)
			{
				yield return speeduper.HorizontalLookAt(() => nearest.GameObject.transform.position, 0.3f);
			}

			constuctionWorkers.ForEach(item =>
			{
				AnimatorStateTracker stateTracker = AnimatorStateTracker.Get(item.GameObject);
				MecanimAnimationPlayer player = MecanimAnimationPlayer.Get(item.GameObject);
				AnimationPlaybackInfo lastWorkAnimation = player.GetLast("work");


				// The animator runs at triple speed so the worker leaves the work clip faster.
				var increaseSpeed = item.humanoid.SpeedupAnimation(3f);

				if (lastWorkAnimation != null)
				{
					// For a worker with a work clip, this chain goes to idle, waits for the work
					// state's transition to end, restores normal speed and then empties both
					// hands, so no tool is held during the catch.
					parallel.Add(new PromiseIEnumerator(( ) => item.humanoid.PlayAnimation("idle", "idle")
						.Then(x => stateTracker.WaitForTransitionEnd(lastWorkAnimation.stateName).Transform(x))
						.ThenPerformAction(x => increaseSpeed.TryDispose())
						.Tap(x =>
						{
							x.view.outfitter.EmptySlot(PeopleItemPosition.RightHand);
							x.view.outfitter.EmptySlot(PeopleItemPosition.LeftHand);
						})));
				}

				// The worker's facing function returns null once the speed-up NPC is destroyed,
				// which the look-at treats as no target.
				item.humanoid.HorizontalLookAt(() =>
				{
					if (!speeduper)
					{
						return null;
					}
					if (speeduper.transform == null)
					{
						return null;
					}
					return speeduper.transform.position;
				}, 0.3f);
			});

			// All the idle chains run together and the coins are thrown only after all of them
			// finish.
			yield return parallel.GroupRunner();

			yield return PassObjects(speeduper, constuctionWorkers.Select(x => x.humanoid).ToList(), "dollar3d", false).AsPromise();
		}

		/// <summary>
		/// Extension that snaps the humanoid to the waypoint's position and rotation, then
		/// optionally turns it toward a target over 0.01 seconds before resolving. A null humanoid
		/// rejects.
		/// </summary>
		public static IPromise<NPCHumanoid> HardTeleport(this NPCHumanoid humanoid, Waypoint waypoint, Func<Vector3?> lookAt = null)
		{
			if (humanoid == null)
			{
				return Defer.Reject<NPCHumanoid>("Humanoid is null");
			}

			var deferred = new Deferred<NPCHumanoid>();
			humanoid.transform.position = waypoint.position;
			humanoid.transform.rotation = waypoint.rotation;

			if (lookAt != null)
			{
				humanoid.transform.HorizontalLookAt(lookAt, 0.01f).AsPromise().Done(() => 
					deferred.Resolve(humanoid));
			}
			else
			{
				deferred.Resolve(humanoid);
			}

			return deferred;
		}

		/// <summary>
		/// Starts the professional-leaves flow on the building, passing false to AssignToBuilding.
		/// </summary>
		public static void ProfessionalGoesOut(PlayerBuilding playerBuildingEntity)
		{
			var flow = new FlowProfessionalGoesOut(playerBuildingEntity);
			flow.AssignToBuilding(false);
		}

		/// <summary>
		/// Blocks building interactions and hands the building to the item-contract start flow. It
		/// returns quietly when the building has no UI control or placed object.
		/// </summary>
		public static void StartItemContract(PlayerBuilding construction)
		{
			UIBuildingControl ui = UIBuildingControl.ByEntity(construction);
			if (ui == null)
			{
				return;
			}

			IPlacingBuilding playerBuildingEntity = ui.BuildingObject;
			if (playerBuildingEntity == null)
			{
				return;
			}

			// Blocking interactions should be executed strictly before flow execution
			playerBuildingEntity.InteractionsBlocked = true;

			// An open contract-offer flow focused on the building is told that the contract
			// started before the new flow is assigned.
			if (playerBuildingEntity.FlowFocusObject is FlowItemContractOffer itemContractOffer)
			{
				itemContractOffer.FlowItemContractStarted();
			}

			var noFlowGoesOut = new FlowItemContractStart(construction);
			noFlowGoesOut.AssignToBuilding(false);
		}

		/// <summary>
		/// Replaces any running opening flow with a new one for this building and starts the
		/// professional-arrives flow. If that flow has no placed building it logs and returns, and
		/// by then the service has already been created.
		/// </summary>
		public static void StartBuildingOpeningFlow(this BuildingEntity buildingEntity)
		{
			// Stop upper flow, jsut in case
			BuildingOpeningFlowService.Terminate();
			BuildingOpeningFlowService.Create(buildingEntity);

			var flow = new FlowProfessionalArrives(buildingEntity);
			IPlacingBuilding placingBuilding = flow.placingBuilding;
			if (placingBuilding == null)
			{
				Debug.Log("Unable to get helipad building");
				return;
			}

			flow.AssignToBuilding(false);
		}

        /// <summary>
        /// Promise wrapper that plays the appear routine and resolves with the same humanoid.
        /// </summary>
        public static IPromise<NPCHumanoid> HumanAppears(this NPCHumanoid human, Func<Vector3> position, Func<Vector3?> lookAtTarget)
		{
			return HumanAppearingRoutine(human, position, lookAtTarget).AsPromise().Transform(human);
		}

		/// <summary>
		/// Makes a hidden NPC appear at a position: head tracking is paused and the bubble closed,
		/// the appear clip is chosen, alpha is set to 0, the NPC is moved and optionally turned,
		/// and the appear clip plays.
		/// </summary>
		static IEnumerator HumanAppearingRoutine(NPCHumanoid human, Func<Vector3> position, Func<Vector3?> lookAtTarget)
		{
			NpcHeadTracker tracker = human.GetComponent<NpcHeadTracker>();
			if (tracker != null)
			{
				tracker.trackEnabled = false;
			}
			human.Bubble.Close(true, x => x.Dispose());

			var player = MecanimAnimationPlayer.Get(human.gameObject);
			var forcedAppear = player.ForcedPlaybackInfo("appear");
			// With no appear clip already forced, the filter takes a non-special clip whose tag
			// matches the last disappear clip, so the NPC reappears in the same style it vanished
			// in. With no previous disappear, any non-special clip passes.
			if (forcedAppear == null)
			{
				var lastDisappear = player.GetLast("disappear");
				Predicate<AnimationPlaybackInfo> filter = info =>
				{
					bool result = true;

					result &= !info.stateName.Contains(MecanimAnimationPlayer.Tags.Special);
					result &= lastDisappear == null || info.tag == lastDisappear.tag;

					return result;
				};
				player.ForceNext("appear", filter);
			}

			// Props are prepared using the appear info read before the filter was applied.
			yield return RuntimePeopleItemPool.Mono.WarmUpItems(forcedAppear);

			AlphaComponent.Begin(human.gameObject, 0, 0);
			human.transform.position = position();

			if (lookAtTarget != null)
			{
				yield return HorizontalLookAt(human, lookAtTarget, 0.3f);
			}

			// Tracking is switched back on only after the appear clip finishes.
			yield return human.PlayAnimation("appear", "idle");

			if (tracker != null)
			{
				tracker.trackEnabled = true;
			}
		}

        /// <summary>
        /// Same as HumanAppears, but it sets an exact yaw from Euler angles and can chain a second
        /// clip after appear.
        /// </summary>
        public static IPromise<NPCHumanoid> HumanAppearsWithRotation(NPCHumanoid human, Func<Vector3> position, Func<Vector3?> eulerRotation, string next = null)
        {
            return HumanAppearingWithRotationRoutine(human, position, eulerRotation, next).AsPromise().Transform(human);
        }

        static IEnumerator HumanAppearingWithRotationRoutine(NPCHumanoid human, Func<Vector3> position, Func<Vector3?> eulerRotation, string next = null)
        {
			NpcHeadTracker tracker = human.GetComponent<NpcHeadTracker>();
			if (tracker != null)
			{
				tracker.trackEnabled = false;
			}
            human.Bubble.Close(true, x => x.Dispose());

            var player = MecanimAnimationPlayer.Get(human.gameObject);
			var forcedAppear = player.ForcedPlaybackInfo("appear");
			if (forcedAppear == null)
			{
				var lastDisappear = player.GetLast("disappear");
				Predicate<AnimationPlaybackInfo> filter = info =>
				{
					bool result = true;

					result &= !info.stateName.Contains(MecanimAnimationPlayer.Tags.Special);
					result &= lastDisappear == null || info.tag == lastDisappear.tag;

					return result;
				};
				player.ForceNext("appear", filter);
			}

			yield return RuntimePeopleItemPool.Mono.WarmUpItems(forcedAppear);

			AlphaComponent.Begin(human.gameObject, 0, 0);
            human.transform.position = position();

            // Either a null delegate or a null result skips the rotation.
            if (eulerRotation != null)
            {
                var rotation = eulerRotation();
                if (rotation != null)
                {
                    yield return human.SetHorizontalEulerRot(rotation.Value);
                }
            }

            // With a next clip the player queues appear and then next with idle as the fallback;
            // otherwise only appear plays.
            if (next.IsNullOrEmpty() == false)
            {
                MecanimAnimationPlayer mecanimPlayer = MecanimAnimationPlayer.Get(human.gameObject);
				yield return mecanimPlayer.PlayeQueue(new List<string> { "appear", next }, "idle", false);
            }
            else
            {
                yield return human.PlayAnimation("appear", "idle");
            }

			if (tracker != null)
			{
				tracker.trackEnabled = true;
			}
        }

		/// <summary>
		/// Closes the NPC's bubble and disposes it, then forces a disappear clip (any clip is
		/// accepted if none is set), prepares its props and plays it.
		/// </summary>
		public static IFuture<NPCHumanoid> HumanDisappears(this NPCHumanoid human)
		{
			human.Bubble.Close (true, x => x.Dispose ());
			human.Bubble.Close (true, x => x.Dispose ());
			human.Bubble.TryDispose ();
			AnimationPlaybackInfo plaback = human.RuntimeNpc.animationPlayer.GetOrSetNextForce("disappear", info => true);

			return RuntimePeopleItemPool.Mono.WarmUpItems(plaback).AsPromise().Thenf(() => human.PlayAnimation("disappear", "idle"));
		}
			
		/// <summary>
		/// Extension that makes this NPC keep its head on another NPC until the returned promise is
		/// canceled, then stop tracking and restore the wave setting.
		/// </summary>
		public static ICancelablePromise FollowTarget(this NPCHumanoid thisHuman, NPCHumanoid otherHuman)
		{
			var cancelable = new CancelableDeferred();
			NpcHeadTracker thisTracker = thisHuman.gameObject.GetComponent<NpcHeadTracker>();
			PeopleView head = otherHuman.gameObject.GetComponent<PeopleView>();
			// Rejects at once when this NPC has no head tracker or the other has no PeopleView.
			if (thisTracker == null || head == null)
			{
				cancelable.Reject($"Unable to get peopleviewmecanim on source {thisHuman}");
			}
			else
			{
				// The wave flag is saved so cancelation can restore its earlier value.
				bool waveEnabled = thisTracker.waveEnabled;
				thisTracker.waveEnabled = false;
				thisTracker.Track(head, true);
				HorizontalLookAt(thisHuman, () => otherHuman.transform.position).Done(() =>
				{
					// Cancelation is checked by polling, which starts only after the body turn
					// completes; a cancel before then takes effect at the first poll.
					PromiseHelpers.WhenFunc(() =>
					{
						if (cancelable.IsCanceled)
						{
							thisTracker.Track((PeopleView)null, false);
							thisTracker.waveEnabled = waveEnabled;
							return true;
						}
						return false;
					});
				});
			}


			return cancelable;
		}

		/// <summary>
		/// Turns the transform smoothly toward the target once, then keeps snapping it to face the
		/// target while the promise is not canceled.
		/// </summary>
		public static ICancelablePromise FollowTarget(this Transform thisTransform, Func<Vector3?> target)
		{
			var cancelable = new CancelableDeferred();

			thisTransform.HorizontalLookAt(target).AsPromise().Then(() => 
				PromiseHelpers.While(() => !cancelable.IsCanceled, () => 
					thisTransform.InstaHorizontalLookAt(target)));

			return cancelable;
		}

		/// <summary>
		/// Extension that turns the humanoid horizontally toward the target over the given time,
		/// resolving with the humanoid or rejecting with "Failed to rotate". A null humanoid,
		/// delegate or target value rejects at once.
		/// </summary>
		public static IPromise<NPCHumanoid> HorizontalLookAt( this NPCHumanoid humanoid, Func<Vector3?> target , float time = 0.3f)
		{
			if (humanoid == null)
			{
				return Defer.Reject<NPCHumanoid>("The passed humanoid is null");
			}

			if (target == null)
			{
				return Defer.Reject<NPCHumanoid>("Target rotation function is null");
			}

			Vector3 value = humanoid.transform.eulerAngles;
			Vector3? targetValue = target ();
			if ( targetValue == null )
			{
				return Defer.Reject<NPCHumanoid>("Rotation target function is null");
			}
			// The LookAt is undone on the next line by restoring the saved angles, so the rotation
			// that remains comes from the timed turn.
			humanoid.transform.LookAt(new Vector3(targetValue.Value.x, humanoid.transform.position.y, targetValue.Value.z));
			humanoid.transform.eulerAngles = value;
			var deferred = new Deferred<NPCHumanoid>();
			humanoid.transform.HorizontalLookAt(target, time).AsPromise().Tap(() => deferred.Resolve(humanoid)).Catch(s => deferred.Reject("Failed to rotate"));
			return deferred;
		}

		/// <summary>
		/// Promise wrapper around the transform's horizontal Euler set that resolves with the
		/// humanoid.
		/// </summary>
		public static IPromise<NPCHumanoid> SetHorizontalEulerRot( this NPCHumanoid humanoid, Vector3 target )
		{
			if ( humanoid == null )
			{
				return Defer.Reject<NPCHumanoid>( "The passed humanoid is null" );
			}

			var deferred = new Deferred<NPCHumanoid>();
			humanoid.transform.SetHorizontalEuler(target).AsPromise().Tap( () => deferred.Resolve( humanoid ) ).Catch( s => deferred.Reject( "Failed to rotate" ) );
			return deferred;
		}


        /// <summary>
        /// Pauses head tracking until the ticket is disposed. Returns null when there is no
        /// tracker, so callers must handle null.
        /// </summary>
        public static IDisposable DisableTracking(this NPCHumanoid humanoid)
        {
            var tracker = humanoid.GetComponent<NpcHeadTracker>();
            if (tracker == null)
            {
                return null;
            }

            tracker.trackEnabled = false;
            var ticket = new DisposableObject();
            ticket.Disposing += (source, disposing) =>
            {
                if (!disposing)
                {
                    return;
                }
                // Disposal always sets tracking to true, whatever it was before the call.
                tracker.trackEnabled = true;
            };

            return ticket;
        }

        /// <summary>
        /// Sets the animator's speed and restores the previous value on disposal. The restore is
        /// skipped if the animator has since been destroyed.
        /// </summary>
        public static IDisposable SpeedupAnimation(this NPCHumanoid humanoid, float speed)
        {
            Animator animator = humanoid.GetComponentInChildren<Animator>();


            float backup = animator.speed;
            animator.speed = speed;


            var ticket = new DisposableObject();
            ticket.Disposing += (source, disposing) =>
            {
                if (!disposing)
                {
                    return;
                }
                if (animator != null)
                {
                    animator.speed = backup;
                }
            };

            return ticket;
        }


		/// <summary>
		/// Disables the flow animation events component if there is one. A ticket is returned
		/// either way and re-enables the component on disposal.
		/// </summary>
		public static IDisposable DisableAnimationEvents(GameObject gameObject)
		{
			FlowAnimationEvents components = gameObject.TryGetComponent<FlowAnimationEvents>();
			if (components != null)
			{
				components.enabled = false;
			}

			var ticket = new DisposableObject();
			ticket.Disposing += (source, disposing) =>
			{
				if (disposing && components != null)
				{
					components.enabled = true;
				}
			};

			return ticket;
		}

		/// <summary>
		/// Returns a UI-event block for the building, or null when it has no UI control.
		/// </summary>
		public static IDisposable BlockUI(PlayerBuilding playerBuildingEntity)
		{
			UIBuildingControl ui = UIBuildingControl.ByEntity(playerBuildingEntity);
			if (ui != null)
			{
				return ui.BlockUIEvents.Create();
			}

			return null;
		}

		/// <summary>
		/// Resolves on the next click anywhere on screen by covering the screen with an invisible
		/// overlay canvas. Canceling removes the overlay without resolving.
		/// </summary>
		public static ICancelablePromise ClickedOnScreen()
		{
			var deferred = new CancelableDeferred();

			GameObject blocker = new GameObject("blocker");
			RectTransform blockerRect = blocker.AddComponent<RectTransform>();
			blockerRect.anchorMin = Vector2.zero;
			blockerRect.anchorMax = Vector2.one;
			blockerRect.anchoredPosition = Vector2.zero;
			blockerRect.pivot = Vector2.one / 2;

			// The overlay needs the UI layer, a raycaster and an image (even a clear one) to
			// receive pointer clicks.
			blocker.layer = (int)Layers.UI;

			// Before all uGUI
			var canvas = blocker.AddComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			// A sorting order of 10000 places the overlay above the other uGUI canvases so it
			// takes the click first.
			canvas.sortingOrder = 10000;

			var raycaster = blocker.AddComponent<GraphicRaycaster>();

			var image = blocker.AddComponent<Image>();
			image.color = Color.clear;

			var blockerClick = blocker.AddComponent<uGUIEventListener>();
			blockerClick.Click += x =>
			{
				// The overlay is destroyed on its first click, so the promise resolves once.
				blocker.Destroy();
				deferred.Resolve();
			};

			deferred.Canceled(() => blocker.Destroy());

			return deferred;
		}

		#region Windows

		/// <summary>
		/// Opens the flow finder window.
		/// </summary>
		/// <returns>Promise of the finder window. Promise is resolved after 0,5 seconds, to give the window enough time for construction</returns>
		public static IPromise<IFinderWindow> OpenFlowFinderWindow()
		{
			// The contract window is closed before the finder opens.
			WindowService.ContractWindow.Close(true);
			BuildingOpeningFlow bos  = BuildingOpeningFlowService.Mono;
			uGUIFinderController window = WindowService.FinderController;
			
			if (window != null && bos != null)
			{
				var object_ = bos.ItemCollectionEntity;
				window.Data.Collection        =	object_;
				window.Layout                 = uGUIFinderController.LayoutType.ProfCollection;
				window.Open();
			}
			else
			{
				Debug.LogError("FinderWindow or BuildingOpeningFlowService is null!");
			}
			

			var result = new Deferred<IFinderWindow>();
			PromiseHelpers.Delay(0.5f).Done(() =>
			{
				// With no finder controller the promise still resolves, with null.
				result.Resolve(window!=null ? window.Finder : null);
			});

			return result;
		}

		/// <summary>
		/// Shows the item collection in the professional's context bubble, anchored to the head
		/// bone. A missing professional or view logs and returns.
		/// </summary>
		public static void OpenCreatureContextWindow(ItemCollectionEntity collection, RuntimeProfessional professional)
		{
			if (professional == null)
			{
				Debug.Log("PROFESSIONAL IS VERY NULL");
				return;
			}
			if (!professional.HasView)
			{
				Debug.Log("PROFESSIONAL IS NAKED");
				return;
			}
			var professionalView = professional.humanoid;

			var window = professionalView.Bubble as uGUICreatureContextBubble;
			// An existing context bubble is reused; any other bubble type is replaced by a new
			// clone.
			if (window == null)
			{
				professionalView.Bubble = window = uGUIRegistry.Mono.GetObject<uGUICreatureContextBubble>().CloneAsIs();
			}

			// Display waits until the humanoid's view exists, because the anchor needs its head
			// bone.
			PromiseHelpers
				.WhenFunc(() => professionalView.view != null)
				.Done(() =>
				{
					window.Data.DisplayCollection(collection);

					window.Data.StickPoint.LiveAs<TransformLiveValue>().SetTransform(professionalView.view.outfitter.GetBoneByPosition(PeopleItemPosition.Head), TransformLiveValue.PropertyName.Position);
					window.Open();
				});
		}

		/// <summary>
		/// Extension that opens the contract window for the building.
		/// </summary>
		public static void OpenConstructionContextButtons(this PlayerBuilding playerBuildingEntity)
		{
			var window = WindowService.ContractWindow;
			window.Data.Construction = playerBuildingEntity;
			window.Open();
		}

		/// <summary>
		/// Creates a contract at the building's maximum level and opens the finder in
		/// work-execution layout. It resolves with the execution view 0.5 seconds later.
		/// </summary>
		public static IPromise<uGUIWorkExecutionWindow> OfferIntentContract(PlayerBuilding playerBuildingEntity)
		{
			var result = new Deferred<uGUIWorkExecutionWindow>();

			uGUIFinderController window = WindowService.FinderController;
			PlayerContract playerContract = ContextWindow.Mono.CreateContract(playerBuildingEntity, playerBuildingEntity.ContractMaxLevel);
			ItemCount flowRequiredItem = BuildingOpeningFlowService.FlowRequiredItem(playerBuildingEntity.GetBuilding());
			// When the opening flow requires an item for this building, that item becomes the
			// contract's production item.
			if (flowRequiredItem != null)
			{
				playerContract.ProductionItem = flowRequiredItem.Item;
			}

			window.Data.Construction = playerBuildingEntity;
			window.Data.Contract = playerContract;
			window.Layout = uGUIFinderController.LayoutType.WorkExecution;
			window.Open();

			PromiseHelpers.Delay(0.5f).Done(() =>
			{
				result.Resolve(window.WorkExecution);
			});

			return result;
		}

		/// <summary>
		/// Shows the items a worker needs in a bubble above its head. If a context bubble is
		/// already visible it is repainted and returned instead of creating a new one.
		/// </summary>
		public static IPromise<uGUICreatureContextBubble> NeedItemBubble(NPCHumanoid worker, PlayerBuilding playerBuildingEntity, ItemCount[] items)
		{
			if (worker.Bubble is uGUICreatureContextBubble && worker.Bubble.Visible)
			{
				worker.Bubble.Repaint();
				return Defer.Resolve(worker.Bubble as uGUICreatureContextBubble);
			}

			var needItemWindow = uGUIRegistry.Mono.GetObject<uGUICreatureContextBubble>().CloneAsIs();
			// Clicking the bubble focuses the camera on the building.
			needItemWindow.Data.OnClick = a =>
			{
				UIBuildingControl ui = UIBuildingControl.ByEntity(playerBuildingEntity);
				ui.Focuser.Focus();
			};
			needItemWindow.Data.Clear();
			needItemWindow.Data.DisplayItems(items);
			needItemWindow.Data.StickPoint.UseFunction(() =>
			{
				if (worker != null)
				{
					// The bubble sits 3 units above the worker; once the worker is gone it falls
					// back to the zero vector.
					return worker.transform.position + Vector3.up * 3;
				}
				return default(Vector3);
			});
			needItemWindow.Open();

			// The bubble is closed when the worker despawns, so it does not float in place.
			worker.OnDespawn += () =>
			{
				if (needItemWindow == null)
				{
					return;
				}
				needItemWindow.Data.StickPoint.Live = null;
				needItemWindow.Close(true, x => x.Dispose());
			};
			// Any earlier bubble is closed before the new one takes its place.
			if (worker.Bubble != null)
			{
				worker.Bubble.Close(true, x => x.Dispose());
			}

			worker.Bubble = needItemWindow;
			return Defer.Resolve(needItemWindow);
		}

		/// <summary>
		/// Opens the finder in work-execution layout for the building's current contract. A
		/// building without a contract is sent to OfferIntentContract instead.
		/// </summary>
		public static IPromise<uGUIWorkExecutionWindow> OpenIntentContractWindow(PlayerBuilding playerBuildingEntity)
		{
			uGUIFinderController window = WindowService.FinderController;

			window.Layout = uGUIFinderController.LayoutType.WorkExecution;

			var result = new Deferred<uGUIWorkExecutionWindow>();
			if (playerBuildingEntity.Contract == null)
			{
				return OfferIntentContract(playerBuildingEntity);
			}

			window.Data.Construction = playerBuildingEntity;
			window.Data.Contract = playerBuildingEntity.Contract;

			window.Open();

			PromiseHelpers.Delay(0.5f).Done(() =>
			{
				result.Resolve(window.WorkExecution);
			});
			return result;
		}

		/// <summary>
		/// Shows a speed-up clock 2 units above the humanoid's head with the contract's coin price.
		/// Clicking it boosts construction with coins.
		/// </summary>
		public static IPromise<uGUICreatureClock> SpeedupConstructionClock(PlayerContract contract, NPCHumanoid humanoid, PlayerBuilding playerBuilding)
		{
			uGUICreatureClock clock = uGUIRegistry.Mono.GetObject<uGUICreatureClock>().CloneAsIs();

			if (humanoid.view == null)
			{
				return Defer.Reject<uGUICreatureClock>("No view on humanoid");
			}
			if (humanoid.view.outfitter == null)
			{
				return Defer.Reject<uGUICreatureClock>("No view on outfitter");
			}
			var headTransform = humanoid.view.outfitter.GetBoneByPosition(PeopleItemPosition.Head);
			// The clock falls back to the zero vector once the head bone is destroyed.
			clock.Follow.Live = new FunctionValue<Vector3>(() => headTransform ? headTransform.position + Vector3.up * 2 : default(Vector3));
			clock.PriceText = contract.GetCoinsPriceToForce().ToString();
			clock.ExecuteOnClick = () =>
			{
				ContractService.BoostConstruction(playerBuilding, CurrencyType.Coins);
			};

			// The clock becomes the humanoid's bubble, so later bubble closes affect it.
			humanoid.Bubble = clock;

			clock.Open();

			return Defer.Resolve(clock);
		}

		/// <summary>
		/// Shows a speed-up clock for an item contract above the head. It removes itself and
		/// returns the NPC to idle once the contract view is ready.
		/// </summary>
		public static IPromise<uGUICreatureClock> SpeedupContractClock(NPCHumanoid humanoid, PlayerBuilding playerBuilding)
		{
			var headTransform = humanoid.view.outfitter.GetBoneByPosition(PeopleItemPosition.Head);
			var creatureClock = uGUIRegistry.Mono.GetObject<uGUICreatureClock>().CloneAsIs();
			creatureClock.Follow.UseFunction(() =>
			{
				if (headTransform)
				{
					return headTransform.position + Vector3.up * 2;
				}

				return default(Vector3);
			});
			creatureClock.PriceText = playerBuilding.Contract.GetCoinsPriceToForce().ToString();
			creatureClock.ExecuteOnClick = () =>
			{
				// The click goes through BoostItemContract, which checks for blocks and
				// eligibility before charging.
				BoostItemContract(playerBuilding).AsPromise();
			};

			// Construction may be posed as finished, force it to start
			ContractService.InitContract(playerBuilding);
			PromiseHelpers
				.WhenFunc(() => playerBuilding.Contract.view.IsReadyView)
				.Done(() =>
				{
					// The destroyed check keeps the clock from being disposed twice if something
					// else closed it first.
					if(!creatureClock.IsDestroyed())	creatureClock.Dispose();
					humanoid.PlayAnimation("idle", "idle");
				});

			humanoid.Bubble = creatureClock;

			creatureClock.Open();
			return Defer.Resolve(creatureClock);
		}

		/// <summary>
		/// Reopens the professional's find-items bubble. It acts only when the opening flow, the
		/// professional, its view and a bubble all exist and the bubble is hidden.
		/// </summary>
		public static void OpenFindItemsContextWindow()
		{
			BuildingOpeningFlow bos = BuildingOpeningFlowService.Mono;
			if (bos == null)
			{
				return;
			}

			RuntimeProfessional professionalProperty = bos.professional;
			if (professionalProperty == null)
			{
				return;
			}
			if (!professionalProperty.HasView)
			{
				return;
			}

			uGUIElement bubble = professionalProperty.humanoid.Bubble;
			if (bubble == null)
			{
				return;
			}

			if (bubble.Visible)
			{
				return;
			}

			// Create new context bubble and use it
			OpenCreatureContextWindow(bos.ItemCollectionEntity, professionalProperty);
		}

		/// <summary>
		/// Puts the professional back to idle and closes its bubble, when the opening flow, the
		/// professional, its view and a bubble all exist.
		/// </summary>
		public static void CloseFindItemsContextWindow()
		{
			BuildingOpeningFlow bos = BuildingOpeningFlowService.Mono;
			if (bos == null)
			{
				return;
			}

			RuntimeProfessional professionalProperty = bos.professional;
			if (professionalProperty == null)
			{
				return;
			}

			if (!professionalProperty.HasView)
			{
				return;
			}

			uGUIElement bubble = professionalProperty.humanoid.Bubble;
			if (bubble == null)
			{
				return;
			}
			
			professionalProperty.humanoid.PlayAnimation("idle", "idle");
			bubble.Close(true);
		}

		#endregion

		/// <summary>
		/// Resolves when the game state reports broken flow visuals; with no state it resolves
		/// immediately.
		/// </summary>
		public static IPromise WaitForVisualsBroken()
		{
			GameStateProperties state = GameStateService.Mono.Union.GetOrCreateContext<GameStateProperties>();
			return PromiseHelpers.WhenFunc(() =>
			{
				if (state == null)
				{
					return true;
				}

				if (state.FlowVisualsBroken())
				{
					return true;
				}

				return false;
			});
		}

		/// <summary>
		/// Resolves when any one predicate holds, so the checks combine as OR. An empty list never
		/// resolves unless the state is null.
		/// </summary>
		public static IPromise WaitForStatePropertiesSet(List<Predicate<GameStateProperties>> predicates)
		{
			GameStateProperties state = GameStateService.Mono.Union.GetOrCreateContext<GameStateProperties>();
			return PromiseHelpers.WhenFunc(() =>
			{
				if (state == null)
				{
					return true;
				}

				for (int i = 0; i < predicates.Count; i++)
				{
					if (predicates[i].Invoke(state))
					{
						return true;
					}
				}

				return false;
			});
		}



		/// <summary>
		/// Makes the camera see through the building until the ticket is disposed. Logs and returns
		/// null when the UI control or wrapper is missing.
		/// </summary>
		public static IDisposable LookThruDisposable(PlayerBuilding playerBuildingEntity, bool addToLookThru = true, string context = null)
		{
			UIBuildingControl ui = UIBuildingControl.ByEntity(playerBuildingEntity);
			if (ui == null)
			{
				Debug.LogError("Building control is null");
				return null;
			}

			PlacingWrapper wrapper = ui.BuildingWrapper;
			if (wrapper == null)
			{
				Debug.LogError("Building wrapper is null");
				return null;
			}

			return LookThruDisposable(wrapper);
		}

		public static IDisposable LookThruDisposable(PlacingWrapper wrapper)
		{
			// The bounds source is pointed at the wrapper's root before registering, so
			// look-through uses the current building model.
			wrapper.objectWithBounds.Source = wrapper.RootGameObject;
			CameraLookThrough.Mono.AddTarget(wrapper.objectWithBounds);


			var disposable = new DisposableObject();
			disposable.Disposing += (source, disposing) =>
			{
				if (!disposing)
				{
					return;
				}

				// The Unity bool conversion skips removal when the look-through component has been
				// destroyed.
				if ((bool)CameraLookThrough.Mono)
				{
					CameraLookThrough.Mono.RemoveTarget(wrapper.objectWithBounds);
				}
			};

			return disposable;
		}

		/// <summary>
		/// Hides creature work clocks while the returned ticket is held.
		/// </summary>
		public static IDisposable CreatureWorldClockHide()
		{
			UIService uiManager = ServiceLocation.Services.Get<UIService>();
			return uiManager.CreateHideTicket(GameHoverType.CreatureWorkClock);
		}

		/// <summary>
		/// Creates a repulsion area covering the building's front.
		/// </summary>
		public static RepulsionArea BuildingRepulsionArea( PlayerBuilding playerBuildingEntity ) =>

			RepulsionArea.Create( playerBuildingEntity, RepulsionArea.RepulsionAreaCoverage.Front );

		/// <summary>
		/// Used to focus the camera on the building before light plays and music starts!
		/// </summary>
		[System.Obsolete("FocusOnBuildingWithNpc", true)]
        public static int ZoomConstructionPointView(CameraPointViewByLiveBounds byBounds, PlayerBuilding playerBuildingEntity, float squashWidth = 1f)
        {
	        // Marked obsolete with error set, so any call fails to compile. The bounds centre sits
	        // half the height (5 units) above the building centre; the size is the footprint in
	        // world units plus 4 on x, 10 high, with z scaled by squashWidth.
	        const float heigth = 10;
	        const float margin = 4f;
            IPlacingBuilding construction = ServiceLocation.Services.Get<IBuildingManager>().GetByEntity(playerBuildingEntity);
            BuildingEntity be = playerBuildingEntity.GetBuilding();

            byBounds.SetMinMaxSize(1, 1).UseZoneUI = true;
            CameraService.FocusToConstructionByZonePointView(byBounds, construction);

            Vector3 c = construction.BuildingMovementResult.CenterPoint + Vector3.up * (heigth / 2);
            var s = new Vector3(be.SizeX * GridManager.CellSize, heigth, be.SizeY * GridManager.CellSize);
            s = new Vector3(s.x + margin, s.y, s.z * squashWidth);

            byBounds.bounds.UseConstant(new Bounds(c, s));

            return 0;
        }

		/// <summary>
		/// Used to focus the camera on the building when the contract is finished
		/// </summary>
		public static IEnumerator FocusBuildingWaypoints(PlayerBuilding playerBuildingEntity)
		{
			// Fills the lazily created point view first, then moves the camera to it and waits for
			// the motion to finish.
			var view = CameraPointViewByLivePoints.Lazy;

			yield return FocusBuildingWaypointsPointView(view, playerBuildingEntity)
				.AsPromise();

			CameraControl.Mono.ViewTo(view);
			yield return CameraControl.Mono.WaitForMotionComplete();
		}

		/// <summary>
		/// Frames the worker and professional interaction waypoints. Both are resolved in turn
		/// before the focuser is built, and each adds a 2.0 zone around it.
		/// </summary>
		public static IEnumerator FocusBuildingWaypointsPointView(
			CameraPointViewByLivePoints viewTo,
			PlayerBuilding playerBuildingEntity,
			float rotateX = 20f,
			float deltaRotateY = 0,
			float min = 1f,
			float max = 1f)
		{
			Waypoint workerWaypoint = null;
			Waypoint professionalWaypoint = null;

			yield return Promise.Yield(WorkerInteractionWaypoint(playerBuildingEntity)
				.Tap(wp => workerWaypoint = wp));

			yield return Promise.Yield(ProfessionalInteractionWaypoint(playerBuildingEntity)
				.Tap(wp => professionalWaypoint = wp));

			BuildingFocuser focuser = new BuildingFocuser();
			focuser
				.AddFakeHumanoid(workerWaypoint, aroundNpcZone: 2.0f)
				.AddFakeHumanoid(professionalWaypoint, aroundNpcZone: 2.0f);

			focuser.LookAtCreatures(professionalWaypoint, workerWaypoint, rotateX, deltaRotateY);

			focuser.FillPointView(viewTo);
			viewTo.SetMinMaxSize(min, max).UseZoneUI = true;
		}

		/// <summary>
		/// Frames the building's first floor together with the worker interaction waypoint, looking
		/// at the building.
		/// </summary>
		public static IEnumerator FocusBuildingAndWorkerPointView(
			CameraPointViewByLivePoints viewTo,
			IPlacingBuilding building,
			float rotateX = 10f,
			float deltaRotateY = 0,
			float min = 1f,
			float max = 1f)
		{
			Waypoint workerWaypoint = null;
           
			var focuser = new BuildingFocuser();
			focuser.AddBuildingFirstFloor(building);

			yield return Promise.Yield(WorkerInteractionWaypoint(building.PlayerBuildingEntity)
				.Tap(wp => workerWaypoint = wp));

			focuser.AddFakeHumanoid(workerWaypoint, aroundNpcZone: 2.0f);

			focuser.LookAtBuilding(building, rotateX, deltaRotateY);
			focuser.FillPointView(viewTo);
			viewTo.SetMinMaxSize(min, max).UseZoneUI = true;
		}

		/// <summary>
		/// Frames the building's first floor together with the professional interaction waypoint,
		/// looking at the building.
		/// </summary>
		public static IEnumerator FocusBuildingAndProfPointView(
			CameraPointViewByLivePoints viewTo,
			IPlacingBuilding building,
			float rotateX = 10f,
			float deltaRotateY = 0,
			float min = 1f,
			float max = 1f)
		{
			Waypoint professionalWaypoint = null;
            
			var focuser = new BuildingFocuser();
			focuser.AddBuildingFirstFloor(building);

			yield return Promise.Yield(ProfessionalInteractionWaypoint(building.PlayerBuildingEntity)
				.Tap(wp => professionalWaypoint = wp));

			focuser.AddFakeHumanoid(professionalWaypoint, aroundNpcZone: 2.0f);

			focuser.LookAtBuilding(building, rotateX, deltaRotateY);
			focuser.FillPointView(viewTo);
			viewTo.SetMinMaxSize(min, max).UseZoneUI = true;
		}

        /// <summary>
        /// Frames the building with a live professional and worker. Returns -1 when the
        /// professional has no view, -2 when the worker has none, and 0 after filling the view.
        /// </summary>
        public static int FocusOnBuildingWithNpc(CameraPointViewByLivePoints byBounds, IPlacingBuilding building, RuntimeNpc prof, RuntimeNpc worker, float rotateX = 20f, float deltaRotateY = -30f, float min = 1f, float max = 1f)
        {
            if (!prof.HasView)
            {
                return -1;
            }
            if (!worker.HasView)
            {
                return -2;
            }

            var focuser = new BuildingFocuser();
            BuildingFocuser focuserAux = focuser.AddBuilding(building);
            focuserAux.AddRuntimeNpc(prof, aroundNpcZone: 2.0f).AddRuntimeNpc(worker, true, aroundNpcZone: 2.0f);

            focuser.LookAtBuilding(building, rotateX, deltaRotateY);
            focuser.FillPointView(byBounds);

            byBounds.SetMinMaxSize(min, max).UseZoneUI = true;

            return 0;
        }
      

        /// <summary>
        /// Cleans up NPCs when construction ends: construction worker views are despawned, the
        /// appear flow is stopped, and the speed-up NPC's bubble is closed. Non-flow buildings
        /// without a required item also play the disappear animation.
        /// </summary>
        public static void ConstructionFinished(PlayerBuilding playerBuildingEntity)
        {
            NpcManager npcManager = ServiceLocation.Services.Get<NpcManager>();

            NpcViewManager npcViewManager = ServiceLocation.Services.Get<NpcViewManager>();
            IBuildingManager buildingManager = ServiceLocation.Services.Get<IBuildingManager>();
            IPlacingBuilding building = buildingManager.GetByEntity(playerBuildingEntity);
			//The following line raises an error when the player speed-ups the construction but we don't show the speed
			//up clock. At this point, the contract is not initialized, so we initialize it here.
			ContractService.InitContract(playerBuildingEntity);
            // Handle runtimeworker and runtimespecialcitizen when contract has ended
            List<RuntimeNpc> runtimeConstructions = building.GetConstructionWorkers().ToList();
            var flowBuilding = BuildingOpeningFlowService.IsFlowBuilding(playerBuildingEntity);
            
	        RuntimeProfessional professionalProperty =
		        flowBuilding && BuildingOpeningFlowService.Mono != null
			        ? BuildingOpeningFlowService.Mono.professional
			        : null;
            
			// An opening-flow building uses the flow's professional; otherwise, or if there is
			// none, the worker whose occupied building is this one.
			RuntimeNpc speeduper = (RuntimeNpc)professionalProperty ?? npcManager.GetWorker(item => item.model.OccupiedBuilding == playerBuildingEntity);
	        
            building.BuildingIconManager.UpdateHover();
            building.BuildingIconManager.UpdateHoverPoint();

            // Although not absolutely necessary, apply that nobody has the limit error when sharing npcs between construction site and 
            // finished buildings
            runtimeConstructions.ForEach(item => item.TryDespawnView());

            // Stops the construction-appears flow only if it is the building's current focus.
            var flowWhenConstructed = building.FlowFocusObject as FlowConstructionAppears;
            flowWhenConstructed?.Stop();

            if (speeduper == null || !speeduper.HasView)
            {
                return;
            }

            NPCHumanoid humanoid = speeduper.humanoid;


            // Close "speedup?" bubble
            if (humanoid.Bubble != null)
            {
                humanoid.Bubble.Close(true, x => x.Dispose());
            }

            // when building is going to be locked, no need to finish animation n' remove item
            if (flowBuilding)
            {
                return;
            }

            // if Electro or Micro
            if (!BuildingOpeningFlowService.HasFlowRequiredItem(playerBuildingEntity.GetBuilding()))
            {
                speeduper.humanoid.PlayAnimation("disappear", "idle").Tap(x => speeduper.TryDespawnView());
            }
        }

        /// <summary>
        /// Forces the contract to complete over the given seconds and marks the finder dirty once
        /// the view is ready. A missing building or contract logs an error and ends.
        /// </summary>
        public static IEnumerator FinishContractInSeconds(PlayerBuilding playerBuildingEntity, float seconds)
        {
            if (playerBuildingEntity == null)
            {
                Debug.LogError("FinishContractInSeconds: Player building is null");
                yield break;
            }

            PlayerContract contract = playerBuildingEntity.Contract;
            if (contract == null)
            {
                Debug.LogError("FinishContractInSeconds: Contract is null");
                yield break;
            }

            // The duration is set before ForceContract, so the forced run uses the new length.
            contract.view.timeline.Duration = seconds;
            contract.ForceContract();
            while (!contract.view.IsReadyView)
            {
                yield return null;
            }
            
            WindowService.FinderController.SetDirty();
        }

        /// <summary>
        /// Charges coins and finishes the item contract over 2 seconds, unless interactions are
        /// blocked or ContractService refuses the boost. The speed-up flow starts without waiting
        /// for the finish.
        /// </summary>
        [System.Obsolete("Use ContractService.BoostContract")]
        public static IEnumerator BoostItemContract(PlayerBuilding playerBuildingEntity)
        {
            IPlacingBuilding placing = UIBuildingControl.ByEntity(playerBuildingEntity).BuildingObject;
            if (placing.InteractionsBlocked)
            {
                yield break;
            }

            if (ContractService.CanBoostContract(playerBuildingEntity) == false)
            {
                yield break;
            }

            WithdrawSpeedupMoney(playerBuildingEntity);

            FinishContractInSeconds(playerBuildingEntity, 2f).AsPromise();

            var flow = new FlowItemContractSpeedup(playerBuildingEntity);
            flow.AssignToBuilding(false);
        }

        /// <summary>
        /// Withdraws the contract's current coin price from the active player with no check of its
        /// own; callers such as BoostItemContract check eligibility first.
        /// </summary>
        public static void WithdrawSpeedupMoney( PlayerBuilding playerBuildingEntity )
        {
            var price = playerBuildingEntity.Contract.GetCoinsPriceToForce();
            GameService.ActivePlayerService.Withdraw(new GameEntityCount(GameEntity.Coins, price));
        }

		/// <summary>
		/// Extension that is true only for a building tagged OUTDOOR_NPC; a null building gives
		/// false.
		/// </summary>
		public static bool RequiresStaticProfessional(this PlayerBuilding playerBuildingEntity)
		{
			if (playerBuildingEntity == null)
			{
				return false;
			}
			BuildingEntity buildingEntity = playerBuildingEntity.GetBuilding();
			return buildingEntity.HasTag(GameTags.OUTDOOR_NPC);
		}

		/// <summary>
		/// True when any drop entry matches the event and the item ID with a chance above zero. A
		/// null drop list or item count gives false.
		/// </summary>
		public static bool CanDrop(this BuildingEntity buildingEntity, DropEvent dropEvent, ItemCount itemCount)
		{
			var drops = buildingEntity.Drop;
			if (drops == null || itemCount == null)
				return false;
			for (int i = 0; i < drops.Count; i++)
			{
				var drop = drops[i];
				if (drop.Event == dropEvent && drop.ItemID == itemCount.ItemID && drop.Chance > 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// True when the working professional ID is positive; a null entity or an ID of 0 gives
		/// false.
		/// </summary>
		public static bool HasWorkingProfessional(this BuildingEntity playerBuildingEntity)
		{
			if (playerBuildingEntity == null)
			{
				return false;
			}

			return playerBuildingEntity.WorkingProfessionalID > 0;
		}

        /// <summary>
        /// Hides every child renderer and restores each one's own earlier state on disposal, so a
        /// renderer that was already off stays off.
        /// </summary>
        public static IDisposable DisableRenderers(GameObject gameObject)
	    {
            var renderers = gameObject.GetComponentsInChildren<Renderer>();
            var states = new bool[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
            {
                states[i] = renderers[i].enabled;
                renderers[i].enabled = false;
            }

            var ticket = new DisposableObject();
            ticket.Disposing += (source, disposing) =>
            {
                // Renderers destroyed while hidden are skipped when restoring.
                if (disposing && renderers != null && renderers.Length > 0)
                {
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        if(renderers[i] != null) renderers[i].enabled = states[i];
                    }
                }
            };

            return ticket;
	    }

		/// <summary>
		/// Returns the Expand Territory veil of a territory
		/// </summary>
		/// <param name="territory">The territory to search its veil</param>
		/// <param name="safe">If true, even in case of an error, it will return the last overrided building. In other words, the last inside the territory. </param>
		/// <returns>The Expand Territory veil of the given territory, or the last building in case of an error.</returns>
		public static IPlacingBuilding GetTerritoryExpand(this MapTerritory territory, bool safe = false)
        {
            // With no grid manager there is nothing to scan, and null is returned even when safe
            // is true.
            var gridManager = ServiceLocation.Services.Get<GridCellManager>();
            if (gridManager == null)
            {
                return null;
            }

            HashSet<GridCell> territoryCells = territory.Area;
            IPlacingBuilding closeTerritory = null;
            // Buildings are visited once per occupied cell inside the territory, skipping roads
            // and empty entries.
            foreach (KeyValuePair<GridCell, IPlacingBuilding> kv in gridManager.confirmedBuildings)
            {
                GridCell cell = kv.Key;
                if (!territoryCells.Contains(cell))
                {
                    continue;
                }

                if (kv.Value == null || kv.Value is IPlacingRoad)
                {
                    continue;
                }
                
                // Only these layouts are candidates; buildings with any other layout are ignored.
                bool shouldSkip = true;
                ConstructionInfoLayout.LayoutType layout = ConstructionInfoLayout.ResolveBuildingLayout (kv.Value.BuildingEntity);
                switch (layout)
                {
                    case ConstructionInfoLayout.LayoutType.Empty:
                    case ConstructionInfoLayout.LayoutType.Context:
                    case ConstructionInfoLayout.LayoutType.ConstructionContract:
                    case ConstructionInfoLayout.LayoutType.Craft:
                    case ConstructionInfoLayout.LayoutType.BuldingLock:
                    case ConstructionInfoLayout.LayoutType.ExpandTerritory:
                        shouldSkip = false;
                        break;
                }

                if (shouldSkip)
                {
                    continue;
                }

                // Each candidate overwrites the fallback, so safe mode returns the last candidate
                // seen in the dictionary's enumeration.
                closeTerritory = kv.Value;

                if (layout != ConstructionInfoLayout.LayoutType.ExpandTerritory)
                {
                    continue;
                }
                
                // The first candidate with the ExpandTerritory layout is returned at once.
                return closeTerritory;
            }
            Debug.LogWarning("Can't find expand building for territory " + territory);
            return safe ? closeTerritory : null;
        }

        /// <summary>
        /// Adds the territory's veil-tagged buildings to the buffer and returns a count. Returns -1
        /// for a null territory, -2 without a grid manager, and 0 when no buildings are confirmed.
        /// </summary>
        public static int GetTerritoryVeils(MapTerritory territory, DynamicArray<IPlacingBuilding> buffer)
        {
            if (territory == null)
            {
                return -1;
            }

            var gridManager = ServiceLocation.Services.Get<GridCellManager>();
            if (gridManager == null)
            {
                return -2;
            }

            Dictionary<GridCell, IPlacingBuilding> confirmedBuildings = gridManager.confirmedBuildings;
            if (confirmedBuildings == null || confirmedBuildings.Count < 1)
            {
                return 0;
            }

            var result = 0;

            HashSet<GridCell> territoryCells = territory.Area;
            foreach (var kv in confirmedBuildings)
            {
                GridCell cell = kv.Key;
                if (!territoryCells.Contains(cell))
                {
                    continue;
                }

                IPlacingBuilding value = kv.Value;
                if (value == null || value is IPlacingRoad)
                {
                    continue;
                }

                var be = value.BuildingEntity;
                if (be == null || be.HasTag(GameTags.TERRITORY_VEIL) == false)
                {
                    continue;
                }

                buffer.AddUniqueObject(value);
                // The count rises once for each matching cell, so a veil covering three territory
                // cells adds 3 even though AddUniqueObject is given the same building each time.
                result++;
            }

            return result;
        }

        /// <summary>
        /// Uses the waypoint's forward direction as the direction to view the drop from.
        /// </summary>
        public static int FollowDrop(CameraPointView.Anonymous cameraPointView, Transform npc, Waypoint wp)
        {
            return FollowDrop(cameraPointView, npc, wp.position, wp.rotation * Vector3.forward);
        }

        /// <summary>
        /// Points the camera at the NPC from whichever of two angled directions the NearestDir pick
        /// favours. Returns -1 with no camera, or the result of the base overload.
        /// </summary>
        public static int FollowDrop(CameraPointView.Anonymous cameraPointView, Transform npc, Vector3 position, Vector3 direction)
        {
            CameraControl camera = CameraControl.Mono;
            if (camera == null)
            {
                return -1;
            }

            int alreadyActive = FollowDrop(cameraPointView, npc, position);
            if (alreadyActive < 0)
            {
                return alreadyActive;
            }

            Vector3 cameraDir = camera.GetDirection(position);

            Vector3 dir = NearestDir(direction, cameraDir, 55f);
            cameraPointView.direction.UseConstant(dir);

            return alreadyActive;
        }

        /// <summary>
        /// Sets the view to follow the NPC at the camera's current distance to the point, capped at
        /// 40. A camera 60 units away gets 40, and one 25 away keeps 25. Returns -1 with no camera,
        /// 0 otherwise.
        /// </summary>
        public static int FollowDrop(CameraPointView.Anonymous cameraPointView, Transform npc, Vector3 position)
        {
            CameraControl camera = CameraControl.Mono;
            if (camera == null)
            {
                return -1;
            }

            const float maxDistance = 40f;
            cameraPointView.distance.UseConstant(Mathf.Min(maxDistance, camera.GetDistance(position)));

            cameraPointView.point.UseFunction(() => npc.position);

            cameraPointView.SetMaxTime(.25f);
            cameraPointView.maxTimeByPoint.UseConstant(.01f);

            return 0;
        }

        /// <summary>
        /// Builds two directions from dir: the pitch is set to addRotationY and the yaw turned by
        /// minus and plus rotationXmagnitude. It returns the one with the lower dot product against
        /// -cameraDir; on a tie it returns the first candidate.
        /// </summary>
        public static Vector3 NearestDir(Vector3 dir, Vector3 cameraDir, float rotationXmagnitude, float addRotationY = 30f)
        {
            Vector3 candidateA = Quaternion.LookRotation(dir).eulerAngles;
            candidateA.x = addRotationY;

            Vector3 candidateB = candidateA;

            candidateA.y -= rotationXmagnitude;
            candidateB.y += rotationXmagnitude;

            Vector3 dirA = Quaternion.Euler(candidateA) * Vector3.forward;
            Vector3 dirB = Quaternion.Euler(candidateB) * Vector3.forward;

            // For dir facing yaw 0 with magnitude 55, the candidates face yaw -55 and yaw 55, both
            // pitched 30 degrees.
            return Vector3.Dot(dirB, -cameraDir) < Vector3.Dot(dirA, -cameraDir) ? dirB : dirA;
        }

		/// <summary>
		/// Sets a new activity on the NPC and restores the old one when the returned promise
		/// resolves or is canceled. It stays set until the caller does one of those.
		/// </summary>
		public static ICancelablePromise PerformNpcActivity(NPCHumanoid npc, Activity activity)
		{
			Activity oldActivity = npc.Activity;
			System.Action restore = () => npc.Activity = oldActivity;
			// Guarantied execution
			var promise = new CancelableDeferred();
			promise.Done(restore);
			promise.Canceled(restore);

			npc.Activity = activity;

			return promise;
		}

		/// <summary>
		/// Extension that makes the NPC's head follow a target until the ticket is disposed, which
		/// clears the tracked target. Returns null for a destroyed or null object.
		/// </summary>
		public static IDisposable HeadTrackTarget(this GameObject npcGameObject, Func<Vector3> target)
		{
			if (!npcGameObject)
			{
				return null;
			}
			NpcHeadTracker headTracker = npcGameObject.TryComponent<NpcHeadTracker>();
			headTracker.Track (target, true);

			var ticket = new DisposableObject();
			ticket.Disposing += (source, disposing) =>
			{
				if (disposing)
				{
					headTracker.Track((Transform)null, false);
				}
			};

			return ticket;
        }
    }
}
