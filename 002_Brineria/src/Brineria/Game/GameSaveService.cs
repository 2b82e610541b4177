using System;
using System.Diagnostics;
using System.Xml.Linq;
using Brineria.Game.Data;
using Brineria.Game.Network;
using Brineria.Game.Xml;
using UnityEngine;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using Debug = UnityEngine.Debug;
using System.IO;
using System.Text;
using Brineria.Game.Config;
using Brineria.IO;
using BRARIMEX.Utility;

namespace Brineria.Game
{
	public class GameSaveService : IInjectable, IService
	{
		/// <summary>
		/// Flags used only when saving the game.
		/// </summary>
		public const CameraControl.DataFlag CameraSaveFlags =
			CameraControl.DataFlag.Rx | CameraControl.DataFlag.Ry | CameraControl.DataFlag.Rz |
			CameraControl.DataFlag.Position | CameraControl.DataFlag.Zoom;

		public static readonly string DirectoryPath = Application.persistentDataPath;

		public const int FILE_SUCCESS = 0;
		public const int FILE_EXCEPTION = -10;
		public const int FILE_NOT_EXIST = -11;
		public const int FILE_PATH_EMPTY = -12;
		public const int FILE_TO_BIG = -13;
		public const int FILE_BEYOND_EOF = -14;
		public const int FILE_SERIALIZATION_EXCEPTION = -15;
		/// <summary>
		/// Shares the value -15 with FILE_SERIALIZATION_EXCEPTION, so callers cannot tell these two
		/// apart by code.
		/// </summary>
		public const int FILE_IS_EMPTY = -15;
		public const int FILE_MOVE_ERROR = -16;

		private const string FILE_LOG_PREFIX = "GameSaveService::";

		protected GameService gameService;

		public bool SaveCameraPosition;
		public DateTime lastSaveTime;
		public TimeSpan saveDuration;

		#region MVCS
		public void Inject( IContext context )
		{
			context.AutoWire<GameService>( ref gameService );
		}
		#endregion

		public GameService GameService { get { return gameService; } }

		#region Active Player
		/// <summary>
		/// Loads the most recent save file, falling back to the previous and the versioned files.
		/// When none can be loaded a new default save is created.
		/// </summary>
		/// <returns></returns>
		public PlayerSave GetRecentPlayerSave()
		{
			return GetRecentPlayerSaveXml();
		}

		#region XML
		private PlayerSave GetRecentPlayerSaveXml()
		{
			string dir = DirectoryPath;
			string path;
			string name;
			int status;
			byte[] buffer;
			PlayerSave save = null;
			var primary = GetRecentFileInfoXml( "save" );
			// Only passes 1 and 2 do any work: pass 0 and 3 match no case, so the loop tries the
			// main file, then the previous copy, then the versioned files, and stops as soon as
			// one parses.
			for ( int x = 0; x < 4 && save == null; ++x )
			{
				switch ( x )
				{
					case 1:
						name = primary.GetPersistent();
						path = dir + '/' + name;
						status = ReadBytesFromFile( path, out buffer );
						if ( status >= 0 )
						{
							string text = BytesToText( buffer );
							// A file that reads but fails to parse leaves save null, so the next
							// fallback is still tried.
							save = XmlToPlayerSave( text );
						}
						if ( save != null ) break;
						name = primary.GetPrevious();
						path = dir + '/' + name;
						status = ReadBytesFromFile( path, out buffer );
						if ( status >= 0 )
						{
							string text = BytesToText( buffer );
							save = XmlToPlayerSave( text );
						}
						break;
					case 2:
						var info = primary;
						// Starts at PlayerSave.RecentVersion and walks down;
						// GetRecentFileBytesByVersion itself skips missing versions, and the
						// decrement here skips a version whose file exists but does not parse.
						for ( ; GetRecentFileBytesByVersion( dir, ref info, out buffer ) >= 0 && save == null; )
						{
							string text = BytesToText( buffer );
							save = XmlToPlayerSave( text );
							info.version -= 1;
						}
						break;
				}
			}

			if ( save != null )
			{
				return save;
			}
			else
			{
				// Runs before the default save is built, so a main file that exists but could not
				// be loaded is reported with its raw text.
				OnCreateNewGame();
				return CreateDefaultPlayerSave();
			}
		}

		void OnCreateNewGame()
		{
			string dir = DirectoryPath;
			var save = GetRecentFileInfoXml( "save" );

			string name = save.GetPersistent();
			string path = dir + '/' + name;
			// A missing main file means a true first start, so nothing is reported.
			if ( File.Exists( path ) )
			{
				string text = File.ReadAllText( path );
				GameSaveEvent.SAVE_BROKEN.Emit( text );
				return;
			}
		}
		#endregion
		#endregion

		#region Writing
		/// <summary>
		/// Writes the new content to the save file.
		/// This process first writes the new content to a temp file.
		/// Once the temp file is written we replace the save file with the new temp file.
		/// If anything goes wrong during the file IO then the correct negative error code is returned.
		/// </summary>
		/// <param name="contents"></param>
		/// <returns></returns>
		public int WritePlayerSaveXml( PlayerSave contents )
		{
			var stopwatch = NativeStopwatch.StartNew();
			// A null save is reported with the serialization code, the same as a failed XML
			// conversion.
			if ( contents == null ) return FILE_SERIALIZATION_EXCEPTION;
			// Access is serialized for the save through this lock
			lock ( contents.SyncRoot )
			{
				byte[] bytes;
				try
				{
					var watch = NativeStopwatch.StartNew();
					// PlayerSaveToXml returns null on its own errors, so TextToBytes yields null
					// and WriteSaveToFile rejects it with FILE_SERIALIZATION_EXCEPTION.
					string xml = PlayerSaveToXml( contents );
					bytes = TextToBytes( xml );
					Debug.Log( "Save Serialization Time: " + watch.Milliseconds + "ms" );
				}
				catch ( Exception e )
				{
					Debug.LogException( e );
					return FILE_SERIALIZATION_EXCEPTION;
				}

				var writeWatch = NativeStopwatch.StartNew();

				var saveFileInfo = GetFileInfoXml( contents.Version );
				// Saves of a visited player are serialized but never written; the call still
				// reports FILE_SUCCESS.
				if ( contents.IsMainPlayer )
				{
					// WriteSaveToFile returns the byte count on success, so only negative values
					// are failures.
					int status = WriteSaveToFile( DirectoryPath, saveFileInfo, bytes, true );
					if ( status < 0 )
					{
						PrintError( "Unable to save player content to main file! error: " + status );
						return status;
					}
				}

				Debug.Log( "Save write to file time: " + writeWatch.Milliseconds + "ms" );
			}
			lastSaveTime = DateTime.Now;
			saveDuration = stopwatch.Elapsed;
			Debug.Log( "Save Date: " + lastSaveTime.ToString( "G" ) + " Duration: " + (int)saveDuration.TotalMilliseconds + "ms" );
			return FILE_SUCCESS;
		}

		public int QuickSave( PlayerSave contents )
		{
			if ( contents == null ) return FILE_SERIALIZATION_EXCEPTION;
			// Access is serialized for the save through this lock
			lock ( contents.SyncRoot )
			{
				byte[] bytes;
				try
				{
					string xml = PlayerSaveToXml( contents );
					bytes = TextToBytes( xml );
				}
				catch ( Exception e )
				{
					Debug.LogException( e );
					return FILE_SERIALIZATION_EXCEPTION;
				}

				// Quick saves use the "quicksave" prefix, so they never rotate or overwrite the
				// regular save and its _prev copy.
				var saveFileInfo = GetQuickSaveInfoXml( contents.Version );

				if ( contents.IsMainPlayer )
				{
					int status = WriteSaveToFile( DirectoryPath, saveFileInfo, bytes, true );
					if ( status < 0 ) return status;
				}
			}
			return FILE_SUCCESS;
		}

		public int WritePlayerSaveXml( Player player )
		{
			return WritePlayerSaveXml( CreatePlayerSaveWithContents( player, true ) );
		}

		public PlayerSave CreatePlayerSaveWithContents( Player value, bool includeGameState = true )
		{
			var save = new PlayerSave( value );
			if ( !includeGameState )
			{
				return save;
			}
			PlayerCity playerCity = save.player.City;
			// With SaveCameraPosition set, the live camera is stored; playerCity is not
			// null-checked on this branch.
			if ( SaveCameraPosition )
			{
				playerCity.Camera = new CameraControl.Preset( CameraControl.Mono )
				{
					dataFlag = CameraSaveFlags
				};
			}
			else if ( playerCity != null )
			{
				if ( playerCity.Map == null )
				{
					Debug.LogError( "playerCity.Map is null " + playerCity.ID );
				}
				else
				{
					playerCity.Camera = new CameraControl.Preset( playerCity.Map.cityMapEntity.cameraPosition )
					{
						dataFlag = CameraSaveFlags
					};
				}
			}
			else
			{
				Debug.LogError( "Player city is null " );
			}
			return save;
		}

		public int GetRecentPlayerID()
		{
			var server = gameService != null ? gameService.Server : null;
			var info = server != null ? server.Activity : null;
			var activity = info != null ? info.GetActivity() : null;
			// An ID from the server activity wins; zero or less falls back to the ID kept in
			// ActivePlayerPrefs.
			if ( activity != null && activity.PlayerID > 0 )
			{
				return activity.PlayerID;
			}
			return ActivePlayerPrefs.ID;
		}

		public PlayerSave CreateNewGameSave()
		{
			return CreateDefaultPlayerSave();
		}

		public PlayerSave CreateDefaultPlayerSave( int playerID )
		{
			// Prefers the bundled default save for the configured version and falls back to an
			// empty Player when that asset is missing, empty or does not parse.
			var save = GetDefaultSaveOfConfig() ?? CreateBarePlayerSave();
			if ( save != null )
			{
				save.player.SetPlayerID( playerID );
				// SetPlayerID is followed by UpdatePlayerID so the new ID reaches what depends on
				// it, not just the field.
				save.player.UpdatePlayerID();
			}
			return save;
		}

		private PlayerSave CreateDefaultPlayerSave()
		{
			return GetDefaultSaveOfConfig() ?? CreateBarePlayerSave();
		}

		private PlayerSave GetDefaultSaveOfConfig()
		{
			MiscConfig config = ConfigFile<MiscConfig>.SafeLoad();
			var version = config.currentSaveVersion;
			var path = GameMigration.GetDefaultSavePath( version );
			var asset = Resources.Load<TextAsset>( path );

			if ( asset == null )
			{
				return null;
			}

			var bytes = asset.bytes;
			if ( bytes == null || bytes.Length <= 0 )
			{
				return null;
			}

			return XmlToPlayerSave( BytesToText( bytes ) );
		}

		public PlayerSave CreateBarePlayerSave()
		{
			return new PlayerSave( new Player() );
		}
		#endregion

		#region Player Contracts
		public PlayerContractsSave GetPlayerContractsSave( int playerID )
		{
			var server = GameFileServer.Active;
			if ( server != null )
			{
				string text = server.GetContractFile( playerID );
				// An empty or unreadable contract file yields a fresh, empty save for that player
				// instead of null.
				var result = TryParsePlayerContracts( text );
				if ( result != null )
				{
					return result;
				}
			}
			return new PlayerContractsSave() { playerID = playerID };
		}

		public void SetPlayerContractsSave( PlayerContractsSave contents )
		{
			if ( contents == null )
			{
				return;
			}
			var server = GameFileServer.Active;
			if ( server != null )
			{
				server.SetContractFile( contents.playerID, PlayerContractsSaveToText( contents ) );
			}
		}

		public string PlayerContractsSaveToText( PlayerContractsSave contents )
		{
			using ( var x = new PlayerContractsSaveXFile() )
			{
				x.contents = contents;
				x.Save();
				return x.Document.ToString();
			}
		}

		public PlayerContractsSave TryParsePlayerContracts( string xml )
		{
			if ( string.IsNullOrEmpty( xml ) )
			{
				return null;
			}
			using ( var x = new PlayerContractsSaveXFile() )
			{
				try
				{
					// Parse and load errors are logged and mapped to null, so callers cannot tell
					// bad XML from no file.
					x.Document = XDocument.Parse( xml );
					x.Load();
					return x.contents;
				}
				catch ( Exception exception )
				{
					Debug.LogException( exception );
					return null;
				}
			}
		}
		#endregion

		#region Convert Save Data
		#region XML
		public string PlayerSaveToXml( PlayerSave playerSave )
		{
			if ( playerSave == null )
				return null;
			PlayerSaveXFile xSave = null;
			try
			{
				xSave = new PlayerSaveXFile();
				xSave.playerSave = playerSave;
				xSave.Save();
				return xSave.Document.ToString();
			}
			catch ( Exception e )
			{
				Debug.LogException( e );
				return null;
			}
			finally
			{
				if ( xSave != null ) xSave.Dispose();
			}
		}

		/// <summary>
		/// Static so GameService can parse raw XML without an injected instance; any parse failure
		/// returns null.
		/// </summary>
		public static PlayerSave XmlToPlayerSave( string xml )
		{
			if ( string.IsNullOrEmpty( xml ) )
			{
				return null;
			}
			PlayerSaveXFile x = null;
			try
			{
				x = new PlayerSaveXFile();
				x.Document = XDocument.Parse( xml );
				x.Load();
				return x.playerSave;
			}
			catch ( Exception e )
			{
				Debug.LogException( e );
				return null;
			}
			finally
			{
				if ( x != null ) x.Dispose();
			}
		}

		public PlayerSave XmlBytesToPlayerSave( byte[] bytes )
		{
			return XmlToPlayerSave( BytesToText( bytes ) );
		}
		#endregion
		#endregion

		#region GetSaveInfo
		/// <summary> Uses the most recent save version, which should be used for loading </summary>
		/// <returns></returns>
		public static SaveFileInfo GetRecentFileInfoXml( string prefix = "save" )
		{
			return new SaveFileInfo()
			{
				prefix = prefix,
				fileType = ".xml",
				version = PlayerSave.RecentVersion
			};
		}

		/// <summary> Specifies a version by number! </summary>
		/// <param name="version"></param>
		/// <returns></returns>
		public static SaveFileInfo GetFileInfoXml( int version )
		{
			return new SaveFileInfo()
			{
				prefix = "save",
				fileType = ".xml",
				version = version
			};
		}

		public static SaveFileInfo GetQuickSaveInfoXml( int version )
		{
			return new SaveFileInfo()
			{
				prefix = "quicksave",
				fileType = ".xml",
				version = version
			};
		}

		/// <summary>
		/// Builds file names from a prefix and a type; for prefix "save" and version 3: save.xml,
		/// save_3.xml, save_temp.xml and save_prev.xml.
		/// </summary>
		public struct SaveFileInfo
		{
			public string prefix;
			public string fileType;
			public int version;

			public string GetPersistent()
			{
				return GetName( SaveInfoType.Default );
			}

			public string GetByVersion()
			{
				return GetName( SaveInfoType.Version );
			}

			public string GetPrevious()
			{
				return GetName( SaveInfoType.Previous );
			}

			public string GetTemporary()
			{
				return GetName( SaveInfoType.Temporary );
			}

			private string GetName( SaveInfoType infoType )
			{
				string p = prefix ?? "save";
				switch ( infoType )
				{
					case SaveInfoType.Temporary:
						return String.Format( "{0}_temp{1}", p, fileType );
					case SaveInfoType.Previous:
						return String.Format( "{0}_prev{1}", p, fileType );
					case SaveInfoType.Version:
						// Version 0 or below has no versioned name and falls through to the plain
						// persistent name.
						if ( version > 0 )
						{
							return String.Format( "{0}_{1}{2}", p, version, fileType );
						}
						break;
				}
				return String.Format( "{0}{1}", p, fileType );
			}

			private enum SaveInfoType : byte
			{
				Default,
				Version,
				Temporary,
				Previous,
			}
		}
		#endregion

		#region StaticMethods
		#region Convert

		/// <summary> Converts the given string into a byte array </summary>
		/// <param name="text">Text data to convert</param>
		/// <returns></returns>
		public static byte[] TextToBytes( string text )
		{
			if ( text == null ) return null;
			// UTF-8 keeps text outside ASCII, and reads files written as ASCII unchanged.
			return Encoding.UTF8.GetBytes( text );
		}

		/// <summary> Converts the given byte data to string text </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static string BytesToText( byte[] bytes )
		{
			if ( bytes == null ) return null;
			return Encoding.UTF8.GetString( bytes );
		}
		#endregion
		#region Read

		/// <summary> Will try and find a save file from the given version and older </summary>
		/// <returns></returns>
		public static int GetRecentFileBytesByVersion( string directory, ref SaveFileInfo info, out byte[] bytes )
		{
			// Versions at or below zero are never tried; info is left at the version that was
			// found so the caller can continue below it.
			while ( info.version > 0 )
			{
				int status;
				string byNameOnly = info.GetByVersion();
				string path = directory + '/' + byNameOnly;
				status = ReadBytesFromFile( path, out bytes );
				if ( status >= 0 )
				{
					return status;
				}
				info.version -= 1;
			}
			bytes = null;
			return FILE_NOT_EXIST;
		}
		#endregion
		#region Write

		/// <summary> This will write the data to the save file </summary>
		/// <param name="bytes">Data to write.</param>
		public static int WriteSaveToFile( SaveFileInfo info, byte[] bytes, bool usePrev )
		{
			return WriteSaveToFile( DirectoryPath, info, bytes, usePrev );
		}

		/// <summary> This will write the data to the save file </summary>
		/// <param name="directory"></param>
		/// <param name="info"></param>
		/// <param name="bytes">Data to write.</param>
		public static int WriteSaveToFile( string directory, SaveFileInfo info, byte[] bytes, bool usePrev )
		{
			// Refuses empty data so a failed serialization can never replace a good save with an
			// empty file.
			if ( bytes == null || bytes.Length == 0 )
			{
				return FILE_SERIALIZATION_EXCEPTION;
			}
			int status;
			string fullPath = directory + '/' + info.GetTemporary();
			// Write to temp file first
			status = WriteBytesToFile( fullPath, bytes );
			// Exit when we have a failure
			if ( status < 0 )
			{
				return status;
			}
			// Move the main to a previous one
			if ( usePrev )
			{
				fullPath = directory + '/' + info.GetPersistent();
				if ( File.Exists( fullPath ) )
				{
					string destFile = directory + '/' + info.GetPrevious();
					try
					{
						FileMoveOrReplace( fullPath, destFile );
					}
					catch ( Exception e )
					{
						Debug.LogException( e );
						PrintError( string.Format( "Unable to create backup of previous save: {0} -> {1}", fullPath, destFile ) );
						// The new data stays only in the temp file, and the main file is left as
						// it was.
						return FILE_MOVE_ERROR;
					}
				}
			}
			// Move the temp to main file
			fullPath = directory + '/' + info.GetTemporary();
			string persistentFile = directory + '/' + info.GetPersistent();
			try
			{
				FileMoveOrReplace( fullPath, persistentFile );
			}
			catch ( Exception e )
			{
				Debug.LogException( e );
				PrintError( string.Format( "Unable to rename new save: {0} -> {1}", fullPath, persistentFile ) );
				return FILE_MOVE_ERROR;
			}
			// Success is the number of bytes written, not FILE_SUCCESS.
			return bytes.Length;
		}

		/// <summary> Writes the given bytes to the file at the given path </summary>
		/// <param name="path"></param>
		/// <param name="bytes"></param>
		/// <returns>Zero on success, or less than zero when something unexpected happens.</returns>
		public static int WriteBytesToFile( string path, byte[] bytes )
		{
			// Throws NullReferenceException on null bytes, before the path check.
			return WriteBytesToFile( path, bytes, 0, bytes.Length );
		}

		/// <summary> Writes the given bytes to the file at the given path </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static int WriteBytesToFile( string path, byte[] bytes, int offset, int count )
		{
			if ( string.IsNullOrEmpty( path ) )
			{
				return FILE_PATH_EMPTY;
			}
			string directory = Path.GetDirectoryName( path );
			if ( !Directory.Exists( directory ) )
			{
				Directory.CreateDirectory( directory );
			}
			// A negative count means the whole buffer, ignoring offset.
			if ( count < 0 )
			{
				count = bytes.Length;
			}
			try
			{
				// FileMode.Create truncates an existing file, so the temp file never keeps bytes
				// from an older, longer write.
				using ( var fileStream = new FileStream( path, FileMode.Create ) )
				{
					fileStream.Write( bytes, offset, count );
				}
				return FILE_SUCCESS;
			}
			catch ( Exception exception )
			{
				Debug.LogException( exception );
				return FILE_EXCEPTION;
			}
		}
		#endregion
		#region Read

		/// <summary> Loads the file data located at the given path </summary>
		/// <param name="path"></param>
		/// <param name="bytes">Filled with the data loaded from the given path.</param>
		public static int ReadBytesFromFile( string path, out byte[] bytes )
		{
			// On every failure path bytes is the empty array, or a partly filled buffer after
			// FILE_BEYOND_EOF, never null.
			bytes = Arrays<byte>.Empty;
			if ( !File.Exists( path ) )
			{
				return FILE_NOT_EXIST;
			}
			FileStream fileStream = null;
			try
			{
				int offset = 0;
				fileStream = new FileStream( path, FileMode.Open );
				// A single array cannot hold more than Int32.MaxValue bytes.
				if ( fileStream.Length > Int32.MaxValue )
				{
					return FILE_TO_BIG;
				}
				var remaining = (int)fileStream.Length;
				bytes = new byte[remaining];
				while ( remaining > 0 )
				{
					var read = fileStream.Read( bytes, offset, remaining );
					// Have we reached the end of the file!?
					if ( read == 0 )
					{
						return FILE_BEYOND_EOF;
					}
					offset += read;
					remaining -= read;
				}
				return FILE_SUCCESS;
			}
			catch ( Exception exception )
			{
				Debug.LogException( exception );
				return FILE_EXCEPTION;
			}
			finally
			{
				if ( fileStream != null )
					fileStream.Dispose();
			}
		}
		#endregion
		#region FileManagement
		/// <summary> Moves the file with the specified source name to the new destination name </summary>
		private static void FileMoveOrReplace( string sourceFile, string destinationFile )
		{
			if ( File.Exists( destinationFile ) )
			{
				// File.Replace needs an existing destination, so a missing one uses File.Move
				// instead.
				File.Replace( sourceFile, destinationFile, null, true );
				return;
			}
			File.Move( sourceFile, destinationFile );
		}
		#endregion
		#region Printing
		/// <summary>
		/// Calls to Print are removed from the build unless GAME_SAVE_SERVICE_DEBUG is defined;
		/// PrintError is always kept.
		/// </summary>
		[Conditional( "GAME_SAVE_SERVICE_DEBUG" )]
		static void Print( string text, bool error = false )
		{
			if ( error ) Debug.LogError( FILE_LOG_PREFIX + text );
			else Debug.Log( FILE_LOG_PREFIX + text );
		}

		static void PrintError( string text )
		{
			Debug.LogError( FILE_LOG_PREFIX + text );
		}
		#endregion
		#endregion
	}
}
