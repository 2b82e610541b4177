/*
 * Provides the shared base for player views. It loads and clears the city's buildings, roads and
 * creatures, initialises and starts the NPC managers, and shows or hides the loading screen. In
 * LoadCity and ClearCity each step is wrapped so an exception is logged and the following steps
 * still run. The view subscribes to the application pause event on construction and unsubscribes
 * on managed dispose. A request to hide the loading screen made while paused is deferred and
 * replayed when the pause ends.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Utility;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;
using CityBuilder.Roads;
using Brineria.Game.Events;
using Brineria.MVCS;
using Brineria.UI;
using Promises;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using Object = UnityEngine.Object;
using Brineria.Game.UI;
using Brineria.Game.AI.Managers;

namespace Brineria.Game
{
	public abstract class PlayerBaseView : PlayerView
	{
		protected bool paused;
		/// <summary>
		/// Set when the loading screen is asked to hide while paused, so the request can be replayed after
		/// the pause ends.
		/// </summary>
		protected bool hideLoadingOnUnpause;

		public abstract bool IsLoadingUI { get; }

		/// <summary>
		/// True while the loading timer is active; DisplayLoadingScreen switches that timer on and
		/// off.
		/// </summary>
		public static bool IsLoading { get { return Main.timeOfLoading.Active; } }

		protected PlayerBaseView( PlayerService service ) : base( service )
		{
			Runtime.Main.OnPause += OnApplicationPause;
		}

		//  Loads the user interface.
		public virtual void LoadUI()
		{
		}

		//  Unloads the user interface.
		public virtual void UnloadUI()
		{
		}

		//  Loads the user city.
		public virtual void LoadCity()
		{
			UnityTools.TryLog( Try.Catch( LoadConstuctions ) );
			UnityTools.TryLog( Try.Catch( LoadRoads ) );
			UnityTools.TryLog( Try.Catch( LoadCreatures ) );
		}

		//  Unloads the user city.
		public virtual void ClearCity()
		{
			UnityTools.TryLog( Try.Catch( ClearConstuctions ) );
			UnityTools.TryLog( Try.Catch( ClearCreatures ) );
			UnityTools.TryLog( Try.Catch( RepulsionArea.RemoveAll ) );
		}

		//  Loads city constructions.
		public virtual void LoadConstuctions()
		{
			IBuildingManager buildingManager = Services.Get<IBuildingManager>();

			List<BuildingAddingParam> entries = new List<BuildingAddingParam>();

			// Null entries and anything whose slot type is not Default are skipped and never
			// reach the building manager.
			foreach( PlayerBuilding building in Player.City.Entity.GetBuildings() )
			{
				if( building == null )
				{
					continue;
				}

				if( building.SlotType != BuildingSlotType.Default )
				{
					continue;
				}

				try
				{
					BuildingAddingParam param = new BuildingAddingParam( building );

					// The factory closure captures this iteration's building, so each param
					// creates a placing object for its own entry.
					param.factoryCtor = p => new PlacingBuilding( building );

					entries.Add( param );

					// The param is added before the contract is initialised, so if InitContract
					// throws, the building is still built.
					ContractService.InitContract( building );
				}
				catch( Exception ex )
				{
					UnityTools.TryLog( ex );
				}
			}

			List<IPlacingBuilding> buildings;

			try
			{
				// All buildings are built in one call. If it throws, no building state is loaded
				// and the method returns.
				buildings = buildingManager.BuildMany( entries );
			}
			catch( Exception ex )
			{
				UnityTools.TryLog( ex );
				return;
			}

			// A null result from BuildMany is treated as an empty list.
			for( int i = 0, length = ( buildings != null ? buildings.Count : 0 ); i < length; i++ )
			{
				IPlacingBuilding building = buildings[ i ];

				if( building == null )
				{
					continue;
				}

				try
				{
					// Loads each placed building's saved state from its player entity. The
					// returned operation is wrapped as a promise and not waited on.
					building.PlacingWrapper.LoadBuilding( building.PlayerBuildingEntity )
					        .AsPromise();
				}
				catch( Exception ex )
				{
					UnityTools.TryLog( ex );
				}
			}
		}

		//  Clears city constructions.
		public virtual void ClearConstuctions()
		{
			var buildingManager = Services.Get<IBuildingManager>();

			if( buildingManager == null )
			{
				return;
			}

			buildingManager.RemoveAll();
		}

		//  Loads the user roads.
		public virtual void LoadRoads()
		{
			SceneRoadBuilder builder = Services.Get<SceneRoadBuilder>();

			if( builder == null )
			{
				return;
			}

			// Groups road cells by material so each material needs a single PlaceRoads call.
			// Example: stone cells A and C with dirt cell B become two batches, stone [A, C] and
			// dirt [B].
			Dictionary<RoadMaterialType, List<GridCell>> batches = new Dictionary<RoadMaterialType, List<GridCell>>();

			foreach( var kv in Player.City.Entity.roads )
			{
				try
				{
					List<GridCell> cells;
					if( batches.TryGetValue( kv.Value.MaterialType, out cells ) )
					{
						cells.Add( kv.Key );
					}
					else
					{
						batches[ kv.Value.MaterialType ] = new List<GridCell>() { kv.Key };
					}
				}
				catch( Exception ex )
				{
					UnityTools.TryLog( ex );
				}
			}

			foreach( var kv in batches )
			{
				try
				{
					builder.PlaceRoads( kv.Value, kv.Key, true, null );
				}
				catch( Exception ex )
				{
					UnityTools.TryLog( ex );
				}
			}
		}

		public virtual void LoadCreatures()
		{
		}

		//  Invokes user creatures.
		public virtual void StartCreatures()
		{
			NpcCityManager npcCityManager = Services.Get<NpcCityManager>();

			npcCityManager.LoadCity( Player.City );

			npcCityManager.StartCitizenSpawning();
		}

		//  Init user creatures.
		public virtual void InitCreatures()
		{
			NpcManager npcManager = Services.Get<NpcManager>();

			NpcCityManager npcCityManager = Services.Get<NpcCityManager>();

			// Both managers receive the player before the NPC runtime state is rebuilt from the
			// model.
			npcCityManager.Initialize( Player );

			npcManager.Initialize( Player );

			npcManager.UpdateRuntimeFromModel();
		}

		//  Clears user creatures.
		public virtual void ClearCreatures()
		{
			NpcCityManager npcCityManager = Services.Get<NpcCityManager>();

			npcCityManager.StopCitizenSpawning();

			npcCityManager.UnloadCity();
			
			var npcManager = Services.Get<NpcManager>();

			npcManager.ClearRuntimeNpcs();
		}

		//  Display's the loading screen.
		public virtual void DisplayLoadingScreen( bool enable )
		{
			// Remembers a hide that arrives while paused. Any other call clears the flag, so a
			// show after a deferred hide cancels the replay.
			hideLoadingOnUnpause = paused && !enable;

			// Skips the hide itself while paused; OnApplicationPause replays it on resume.
			if( paused && !enable )
			{
				return;
			}

			Main.timeOfLoading.Activate( enable );

			GameService.Active.SetActiveLoadingScreen( enable, !enable );

			if( enable )
			{
				LoadingEvent.SHOW.Emit();
			}
			else
			{
				LoadingEvent.HIDE.Emit();
			}

			// Hiding the loading screen also emits the scene-view event.
			if( !enable )
			{
				SessionEvent.SCENE_VIEW_INVOKE.Emit();
			}
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );

			if( !disposing )
			{
				return;
			}

			// Only the managed dispose path removes the pause handler.
			Runtime.Main.OnPause -= OnApplicationPause;
		}

		/// <summary>
		/// Records the pause state. On resume, it clears a pending hide and replays it through
		/// DisplayLoadingScreen.
		/// </summary>
		private void OnApplicationPause( bool pause )
		{
			paused = pause;

			if( pause )
			{
				return;
			}

			if( !hideLoadingOnUnpause )
			{
				return;
			}

			hideLoadingOnUnpause = false;

			DisplayLoadingScreen( false );
		}
	}
}
