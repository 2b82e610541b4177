/*
 * Holds the active player through a PlayerService, builds players from saves, and drives saving,
 * loading and city visits through an injected GameSaveService. Loading runs LoadGame, then
 * CreatePlayer, then migration, then CreatePlayer again if migration worked, and finally
 * SwitchPlayer. SwitchPlayer sets the IsMain flags, emits switch events, resets quest and watcher
 * state and records the player ID in prefs. Visits refresh the stored save with the current camera
 * before the view moves and report the visit to QuestService. Inject must run before any method
 * that uses saveService.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Brineria.Game.Data;
using Brineria.Game.Network;
using BRARIMEX.Utility;
using UnityEngine;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using Brineria.MVCS;
using Brineria.Game;
using Brineria.Game.Events;
using Brineria;
using BRARIMEX.Collections;
using Brineria.UI;
using Brineria.Game.Xml;

namespace Brineria
{
	public class GameService : IInjectable, IHavePlayer, IService
	{
		#region SystemEvent
		#region Event Types

		public enum GameServiceEvent
		{
			MainPlayerSwitch,
		}
		#endregion
		protected static ActionDictionary<GameServiceEvent, GameService> systemEvents;
		public static ActionDictionary<GameServiceEvent, GameService> SystemEvents
		{
			// The dictionary is created on the first read of this property and reused after that.
			get { return systemEvents ?? (systemEvents = new ActionDictionary<GameServiceEvent, GameService>()); }
		}
		#endregion

		#region Active
		public static GameService Active
		{
			get
			{
				// Resolved from the app context on each read rather than cached here.
				return Context.app.GetObject<GameService>();
			}
		}

		public static Player ActivePlayer
		{
			get 
			{
				var info = ActivePlayerService;
				return info != null ? info.Player : null;
			}
		}
		public static PlayerService ActivePlayerService
		{
			get 
			{
				var service = Active;
				return service != null ? service.playerService : null;
			}
		}

		public static bool IsPrimaryTutorial()
		{
			var active = ActivePlayer;
			if ( active == null )
			{
				return false;
			}
			var tutorial = active.Tutorial;
			if ( tutorial == null )
			{
				return false;
			}
			return tutorial.IsPrimaryTutorial();
		}
		#endregion

		protected GameView view;
		protected GameSaveService saveService;
		protected readonly PlayerService playerService;
		protected GameFileServer server;

		public GameService()
		{
			// The PlayerService is created with no player and shared with the view, so both see
			// the same active player.
			view = new GameView( this, playerService = new PlayerService( null ) );
		}

		#region Event
		public event Action OnLoadGameComplete;
		#endregion

		#region Service Pattern

		public void Inject( IContext context )
		{
			context.AutoWire( ref saveService );
		}
		#endregion

		#region Properties

		#region IHavePlayer Implementation

		public Player Player { get { return playerService.Player; } }

		#region Extended

		public PlayerService PlayerService
		{
			get { return this.playerService; }
		}
		#endregion
		#endregion

		public GameSaveService SaveService { get { return saveService; } }

		public GameFileServer Server { get { return server; } set { server = value; } }

		public GameView View { get { return view; } }
		#endregion

		#region General
		/// <summary>
		/// Unless force is set, this returns early when other is the current player, either by
		/// reference or by ID. NewGame passes force so a fresh save is applied even when its ID
		/// matches.
		/// </summary>
		public void SwitchPlayer( Player other, bool force = false, PlayerSave save = null )
		{
			var previous = playerService.Player;
			if ( !force )
			{
				if ( ReferenceEquals( previous, other ) )
					return;
				if ( previous != null && previous.HasSameID( other ) )
					return;
			}
			if ( previous != null )
			{
				previous.IsMain = false;
			}
			if ( other != null )
			{
				other.IsMain = true;
			}

			// Dynamic quests are removed here, while the previous player is still set and before
			// the new one takes over.
			if ( previous != null )
			{
				PlayerEvents.SWITCHING.Emit( previous );
				OnActivePlayerChanging( previous );
			}

			// After this line, previous holds the new player.
			playerService.SetPlayer( previous = other );
			if ( previous != null )
			{
				OnActivePlayerChanged( previous );
			}
			// SWITCH is emitted and the view and prefs are updated even when other is null.
			PlayerEvents.SWITCH.Emit( previous );
			view.SwitchMainPlayer( other, true );
			UpdateActivePlayerPrefs();
		}

		private bool CreateMigratedPlayer( PlayerSave save )
		{
			var migrationManager = MigrationManager.Mono;
			// A non-negative result from Migrate counts as success. The validator runs on the save
			// in either case, but only a successful save is stored in playerService.
			var result = migrationManager.Migrate( save );

			MigrationValidator.Mono.Validate( save );

			if ( result >= 0 )
			{
				playerService.Save = save;
				return true;
			}
			return false;
		}
		#endregion

		#region State
		/// <summary>
		/// Loads the given city for the current player.
		/// </summary>
		/// <param name="city"></param>
		/// <returns></returns>
		public bool GoToCity( PlayerCity city )
		{
			// The camera is captured into the stored save before the view leaves the current city.
			UpdatePlayerSaveCamera();
			var visited = view.GoToCity( city );
			if ( visited )
			{
				QuestService.Advance( CityAdvanceData.VisitIsland( city ) );
				QuestService.OnCityVisit();
			}
			return visited;
		}

		/// <summary>
		/// Loads all of the data related to the specified player and visits their city.
		/// </summary>
		/// <param name="playerID"></param>
		/// <returns></returns>
		public bool GoToPlayerCity( int playerID )
		{
			if ( server == null ) return false;
			// If the server file does not parse, CreatePlayer receives null and returns an empty
			// Player.
			PlayerSave save = saveService.XmlBytesToPlayerSave( server.GetPlayerFile( playerID ) );
			Player other = CreatePlayer( save );
			return GoToPlayerCity( other );
		}

		public bool GoToPlayerCity( Player other )
		{
			Player current = playerService.Player;
			// Refuses to visit the main player or the player already being visited, matched by
			// reference or by ID.
			if ( other == current ) return false;
			if ( other.HasSameID( current ) ) return false;
			if ( other == view.VisitView.Player ) return false;
			if ( other.HasSameID( view.VisitView.Player ) ) return false;
			UpdatePlayerSaveCamera();
			QuestService.Advance( CityAdvanceData.VisitPlayer( new GameEntity( MongoDbEntityType.Player, other.ID ) ) );
			QuestService.OnCityVisit();
			view.GoToPlayerCity( other );
			return true;
		}

		public void GoToMainCity()
		{
			UpdatePlayerSaveCamera();
			if ( view.VisitView.Player != null )
			{
				// A visit to another player's city reports the end of that visit. Otherwise the
				// main player's own city counts as the completed island visit.
				QuestService.Advance( CityAdvanceData.CompleteVisitPlayer( new GameEntity( MongoDbEntityType.Player, view.VisitView.Player.ID ) ) );
			}
			else
			{
				QuestService.Advance( CityAdvanceData.CompleteVisitIsland( playerService.Player.City ) );
			}
			view.GoToMainCity();
		}

		private void UpdatePlayerSaveCamera()
		{
			var player = playerService.Player;
			playerService.Save = saveService.CreatePlayerSaveWithContents( player );
		}

		/// <summary>
		/// Update the player state without creating a new source
		/// </summary>
		public bool UpdatePlayerSave()
		{
			var player = Player;
			if ( player == null )
			{
				return false;
			}
			// Camera state is included only when the player is main. The contracts are then
			// rebuilt from the live player rather than kept from the old save.
			playerService.Save = saveService.CreatePlayerSaveWithContents( player, player.IsMain );
			var contractsSave = playerService.Save.contracts = new PlayerContractsSave();
			contractsSave.Update( player );
			UpdateActivePlayerPrefs();
			return true;
		}

		public void SaveGame( bool update = true )
		{
			if ( update )
			{
				UpdatePlayerSave();
			}
			// The save file is written first, then the contracts are stored through the active
			// file server.
			saveService.WritePlayerSaveXml( playerService.Save );
			saveService.SetPlayerContractsSave( playerService.ContractsSave );
		}
		#endregion

		#region Loading
		public void NewGame()
		{
			var save = saveService.CreateNewGameSave();
			LoadGame( save, true );
		}

		public void LoadRecentGame()
		{
			var save = saveService.GetRecentPlayerSave();
			LoadGame( save );
		}

		public void LoadGameXml( string xml, bool force = false )
		{
			var save = GameSaveService.XmlToPlayerSave( xml );
			if ( save == null )
			{
				Debug.LogError( "Error while parsing XML save: " + xml );
			}
			else
			{
				LoadGame( save, force );
			}
		}

		public void LoadGameXmlBytes( byte[] bytesXml )
		{
			var save = saveService.XmlBytesToPlayerSave( bytesXml );
			if ( save == null )
			{
				Debug.LogError( "Error while parsing XML save: " + bytesXml );
			}
			else
			{
				LoadGame( save );
			}
		}

		public void LoadGame( PlayerSave save, bool force = false )
		{
			// A player is built from the save before migration. If migration fails, that player is
			// kept. If it succeeds, the player is rebuilt from the migrated save.
			playerService.Save = save;
			var player = CreatePlayer( save );
			// the save could be different now!
			var status = CreateMigratedPlayer( save );
			if ( status )
			{
				player = CreatePlayer( save );
			}
			SwitchPlayer( player, force, save );
		}

		public Player ParsePlayer( byte[] bytes )
		{
			var save = saveService.XmlBytesToPlayerSave( bytes );
			return CreatePlayer( save );
		}

		public Player CreatePlayer( PlayerSave save )
		{
			if ( save == null ) return new Player();
			foreach ( var kv in save.player.country.Cities )
			{
				PlayerCity city = kv.Value;
				if ( city == null )
					continue;
				// Keys are gathered first and removed afterwards, because removing from the
				// dictionary while enumerating it would throw. Entries that are null or that have
				// no building are dropped before the player is created.
				var removeSet = new List<int>();
				foreach ( var entry in city.Entity.buildings )
				{
					if ( entry.Value == null || entry.Value.GetBuilding() == null )
						removeSet.Add( entry.Key );
				}
				foreach ( var key in removeSet )
				{
					city.Entity.buildings.Remove( key );
				}
			}
			Player player = save.CreatePlayer();

			var contracts = save.contracts ?? new PlayerContractsSave();

			// Contracts stored in the save are merged with those held by the file server for this
			// player ID. Each building contract and game contract is then validated and saved, and
			// InitializeContracts runs once after all of them.
			contracts.Union( saveService.GetPlayerContractsSave( save.player.ID ) );
			var commerce = player.Commerce;
			if ( contracts != null )
			{
				foreach ( var v in contracts.LazyBuildingContracts )
				{
					commerce.ValidateContract( v );
					commerce.SaveContract( v );
				}
				for ( int i = 0; i < contracts.LazyGameContract.size; ++i )
				{
					var v = contracts.LazyGameContract.array[i];
					commerce.ValidateContract( v );
					commerce.SaveContract( v );
				}
				commerce.InitializeContracts();
			}
			player.country.Update();

			return player;
		}

		public void UpdateActivePlayerPrefs()
		{
			if ( Player == null )
			{
				return;
			}
			// GameSaveService.GetRecentPlayerID falls back to this value when the server has no
			// activity.
			ActivePlayerPrefs.ID = Player.ID;
		}

		protected void OnActivePlayerChanging( Player value )
		{
			GameData.Quests.DeleteMany( it => it.IsDynamic );
		}

		protected void OnActivePlayerChanged( Player value )
		{
			QuestService.Initialize();
			QuestService.ClearCaches();

			PlayerStorageWatcher.Mono.Initialize();
			PlayerTradesWatcher.Mono.Initialize();
			PlayerChestsWatcher.Mono.Initialize();
			IntentService.Clear();

			var collection = value.City.Entity.GetBuildings();
			var list = new List<PlayerBuilding>( collection.Count );
			list.AddRange( collection );
			value.City.UpdateResources();
			systemEvents.Execute( GameServiceEvent.MainPlayerSwitch, this );
		}
		#endregion

		#region UI
		public void SetActiveLoadingScreen( bool value, bool animate = true )
		{
			// Camera input is disabled while the loading window is shown and enabled again when it
			// hides.
			CameraControl.Mono.TryEnable( !value );
			WindowService.LoadingWindow.SetVisible( value, animate );
		}
		#endregion


		#region ListenerMethods
		protected void PlayerCommerceOnNetworkContractLaunchEvent( PlayerCommerce source, PlayerContract contract )
		{
			// A contract launched over the network is added to the executor's contract file,
			// loaded and written back through the file server.
			var otherSave = saveService.GetPlayerContractsSave( contract.ExecuterID );
			otherSave.LazyBuildingContracts.Add( contract );
			saveService.SetPlayerContractsSave( otherSave );
		}
		#endregion
		#region Load Complete
		public void LoadComplete()
		{
			// The handler is copied to a local first, so the null check and the call use the same
			// delegate.
			var ev = OnLoadGameComplete;
			if ( ev != null )
			{
				ev();
			}
		}
		#endregion
	}
}
