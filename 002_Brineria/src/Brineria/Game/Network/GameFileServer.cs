/*
 * Manages player data on disk under one root directory: numbered player files in players/,
 * contract text in contracts/ and an activity.xml file. Init sets these paths and runs Refresh;
 * the paths are null until Init is called. Refresh rescans the player files into an ID-to-path map
 * and reloads activity. Player bytes are looked up first in the persistent folder, then in
 * streaming assets, then in Resources. Default players parsed from streaming assets are cached by
 * ID for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Brineria.ResourceSystem;
using Brineria.Xml;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Unity.Compatibility;
using UnityEngine;
using UnityEngine.Assertions;

namespace Brineria.Game.Network
{
	public class GameFileServer
	{
		public const bool USE_ACTIVITY_FILE = false;

		/// <summary>
		/// Highest numeric file name seen by the last Refresh; 0 when there are none.
		/// </summary>
		protected int maxPlayerID;

		protected string rootDirectory;
		protected string playersDirectory;
		protected string contractsDirectory;
		protected string activityFile;

		/// <summary> Player ID key / file path value  </summary>
		protected Dictionary<int, string> players;

		/// <summary> Player ID key / <see cref="Player"/> </summary>
		protected Dictionary<int, Player> playerCache;

		/// <summary>
		/// Replaced wholesale by LoadActivity when activity.xml has content.
		/// </summary>
		protected PlayerActivities activity = new PlayerActivities();
		/// <summary>
		/// Used both as a folder under streaming assets and as a Resources path.
		/// </summary>
		private const string STREAMING_ASSETS_HOST = "Host/Players";

		public GameFileServer()
		{
			players = new Dictionary<int, string>();
			// Refresh clears players but not this cache, so a parsed default player is kept until
			// the instance is dropped.
			playerCache = new Dictionary<int, Player>(Int32Comparer.Default);
		}

		public static GameFileServer Active { get; set; }

		public PlayerActivities Activity
		{
			get { return activity; }
			set { activity = value; }
		}

		public Dictionary<int, string> Players { get { return players; } }
		public string RootDirectory { get { return rootDirectory; } }
		public string PlayersDirectory { get { return playersDirectory; } }
		public string ContractsDirectory { get { return contractsDirectory; } }
		
		public int MaxPlayerID
		{
			get { return maxPlayerID; }
			set { maxPlayerID = value; }
		}

		public int PlayerCount { get { return players.Count; } }

		public void Init(string directoryPath)
		{
			rootDirectory = directoryPath;
			playersDirectory = $"{rootDirectory}/players";
			contractsDirectory = $"{rootDirectory}/contracts";

			activityFile = $"{rootDirectory}/activity.xml";

			Refresh();
		}

		/// <summary>
		/// Scans without changing any state. Returns -1 when the folder is missing or holds no
		/// numeric names, while Refresh starts from 0. For example, 3.xml, 12.xml and notes.txt
		/// give 12.
		/// </summary>
		public int GetMaxPlayerID()
		{
			int maxPlayerID = -1;
			if ( !Directory.Exists(playersDirectory) ) return -1;

			string[] playerFiles = Directory.GetFiles(playersDirectory);
			for ( int i=0,n=playerFiles.Length; i<n; i++ )
			{
				int id;
				string filename = playerFiles[i];
				if ( !int.TryParse(Path.GetFileNameWithoutExtension(filename), out id) ) continue;
				maxPlayerID = Mathf.Max(maxPlayerID, id);
			}
			return maxPlayerID;
		}

		public bool HasPlayer(int playerID)
		{
			return File.Exists(GetPlayerFilePath(playerID));
		}

		public void DeletePlayer(int playerID)
		{
			// Removes both the player file and the contract file. The players map keeps the ID
			// until the next Refresh.
			FileUtility.DeleteFile(GetPlayerFilePath(playerID));
			FileUtility.DeleteFile(GetContractFileName(playerID));
		}

		public void Refresh()
		{
			players.Clear();
			// With an empty or missing folder, MaxPlayerID ends at 0.
			maxPlayerID = 0;
			
			if ( Directory.Exists(playersDirectory) )
			{
				string[] playerFiles = Directory.GetFiles(playersDirectory);
				for ( int i=0,n=playerFiles.Length; i<n; i++ )
				{
					int id;
					string filename = playerFiles[i];
					// Names that are not numbers are skipped. If 5.xml and 5.bak both exist, the
					// one listed later sets the path for ID 5.
					if ( !int.TryParse(Path.GetFileNameWithoutExtension(filename), out id) ) continue;
					MaxPlayerID = Mathf.Max(MaxPlayerID, id);
					players[id] = filename;
				}
			}

			// Activity is reloaded on every rescan, not only in Init.
			LoadActivity();
		}
		
		public void Save()
		{
			SaveActivity();
		}

		public string[] GetDefaultPlayers()
		{
			string path = $"{Application.streamingAssetsPath}/{STREAMING_ASSETS_HOST}";
			// Returns null, not an empty array, when the folder is missing.
			return Directory.Exists(path) ? Directory.GetFiles(path) : null;
		}

		/// <summary>
		/// Appends to the caller's buffer without clearing it. Files that are meta files, have
		/// non-numeric names or fail to read are skipped. Uncached files are also skipped while
		/// GameService.Active is null, but cached players are still added.
		/// </summary>
		public void GetDefaultPlayers(DynamicArray<Player> buffer)
		{
			var files = GetDefaultPlayers();
			if ( files == null ) return;
			for ( int i=0, n=files.Length; i<n; i++ )
			{
				var file = files[i];
				// Skip meta files
				if ( file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) ) continue;

				int playerID;
				if ( !int.TryParse(Path.GetFileNameWithoutExtension(file), out playerID) ) continue;

				Player p;
				if ( !playerCache.TryGetValue(playerID, out p) )
				{
					var saveService = GameService.Active;
					if ( saveService == null ) continue;

					byte[] bytes;
					// A negative result means the read failed, so the file is left out.
					if ( GameSaveService.ReadBytesFromFile(files[i], out bytes) < 0 )
					{
						continue;
					}
					p = saveService.ParsePlayer(bytes);

					playerCache[playerID] = p;
				}

				buffer.Add(p);
			}
		}

		public byte[] GetPlayerFile(int playerID)
		{
			string filename;
			return GetPlayerFile(playerID, out filename);
		}
		public byte[] GetPlayerFile(int playerID, out string filename)
		{
			byte[] bytes;

			// The persistent lookup uses the save-info file name, while the two fallbacks use the
			// bare prefix plus .xml. For example, ID 7 tries Host/Players/7.xml.
			var fileInfo = GetPlayerFileInfo(playerID);

			// First, look in the persistent folder
			filename = $"{playersDirectory}/{fileInfo.GetPersistent()}";
			if ( GameSaveService.ReadBytesFromFile(filename, out bytes) >= 0 )
			{
				return bytes;
			}

			// Then try in the streaming assets
			filename = $"{Application.streamingAssetsPath}/{STREAMING_ASSETS_HOST}/{fileInfo.prefix}.xml";
			if ( GameSaveService.ReadBytesFromFile(filename, out bytes) >= 0 )
			{
				return bytes;
			}

			// Then try the resources folder
			filename = $"{STREAMING_ASSETS_HOST}/{fileInfo.prefix}.xml";
			var asset = UnityEngine.Resources.Load<TextAsset>(filename);
			if (asset != null)
			{
				return asset.bytes;
			}

			// The out name is set to the source that succeeded, or null with null bytes when none
			// did.
			filename = null;
			return null;
		}

		public int WritePlayerByID(int playerID, byte[] bytes)
		{
			var fileInfo = GetPlayerFileInfo(playerID);
			// Writes into the players folder but leaves the players map untouched until the next
			// Refresh.
			return GameSaveService.WriteSaveToFile(playersDirectory, fileInfo, bytes, false);
		}

		public string GetPlayerLocalFileName(int playerID)
		{
			// The "D" format gives plain decimal digits, such as 42 for "42" or -3 for "-3".
			return playerID.ToString("D");
		}

		public GameSaveService.SaveFileInfo GetPlayerFileInfo(int playerID)
		{
			var p = new GameSaveService.SaveFileInfo();
			p.prefix = GetPlayerLocalFileName(playerID);
			p.fileType = null;
			// Every path built here names the newest save version.
			p.version = PlayerSave.RecentVersion;
			return p;
		}

		private string GetPlayerFilePath(int playerID)
		{
			return $"{playersDirectory}/{GetPlayerFileInfo(playerID).GetPersistent()}";
		}

		#region Collaboration Support

		public string GetContractFile(int playerID)
		{
			string path = GetContractFileName(playerID);
			// Returns null when the contract file is missing.
			return File.Exists(path) ? UnityFile.ReadAllText(path) : null;
		}
		public void SetContractFile(int playerID, string contents)
		{
			string path = GetContractFileName(playerID);
			// Replaces any existing contents.
			UnityFile.WriteAllText(path, contents);
		}

		public string GetContractFileName(int playerID)
		{
			return $"{contractsDirectory}/{GetContractLocalFileName(playerID)}";
		}

		public string GetContractLocalFileName(int playerID)
		{
			return playerID.ToString("D");
		}

		#endregion

		public void LoadActivity()
		{
			// A missing file leaves the current activity unchanged.
			if ( !File.Exists(activityFile) ) return;

			string text;
			// FileShare.ReadWrite lets this read go ahead while another handle has the file open.
			// This first read only checks for emptiness, and the parse below reads the file again.
			using ( var stream = File.Open(activityFile, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite) )
			{
				using ( var reader = new StreamReader(stream) )
				{
					text = reader.ReadToEnd();
				}
			}
			// An empty file also leaves the current activity unchanged.
			if ( string.IsNullOrEmpty(text) ) return;

			var document = XDocument.Parse(UnityFile.ReadAllText(activityFile));
			using ( var xml = new PlayerActivities.XML() )
			{
				activity = xml.ToObject(document.Root);
			}
		}

		public void SaveActivity()
		{ }

		public class PlayerActivities
		{
			protected List<PlayerActivity> activities = new List<PlayerActivity>();

			public PlayerActivities()
			{ }

			public List<PlayerActivity> Activities { get { return activities; } }

			/// <summary>
			/// Returns the first activity, creating and storing one if the list is empty, so
			/// repeated calls return the same object.
			/// </summary>
			public PlayerActivity GetActivity()
			{
				var activity = GetDefaultActivityByDeviceID();
				if ( activity != null ) return activity;

				activities.Add(activity = PlayerActivity.CreateActivity());
				return activity;
			}

			public PlayerActivity GetActivityByDeviceID(string identity)
			{
				// Matches by Equals on each stored DeviceID and returns null when none matches.
				return activities.Find(x => x.DeviceID.Equals(identity));
			}

			public PlayerActivity GetDefaultActivityByDeviceID()
			{
				return activities.FirstOrDefault();
			}

			public class XML : XConverter<PlayerActivities>
			{
				public XML() : this("Activities")
				{ }

				public XML(XName name) : base(name)
				{ }

				public XConverter<PlayerActivity> activityXml = new PlayerActivity.XML();

				public override PlayerActivities ToObject(XElement xml)
				{
					var value = new PlayerActivities();

					// Base Case
					if ( xml == null ) return value;

					// An empty list stands in when the converter yields null, so activities is
					// never null after parsing.
					value.activities = activityXml.ToObjectList(xml) ?? new List<PlayerActivity>(0);
					return value;
				}

				public override XElement ToXml(PlayerActivities value)
				{
					var xml = new XElement(XName);

					// Base Case
					if ( value == null )
						return xml;

					XConverterExtensions.SerializeTo(activityXml, xml, value.activities);

					return xml;
				}
			}
		}

		public class PlayerActivity
		{
			protected string deviceID;
			protected int playerID;

			public PlayerActivity()
			{ }

			public static PlayerActivity CreateActivity()
			{
				return new PlayerActivity();
			}

			public string DeviceID
			{
				get { return deviceID; }
				set { deviceID = value; }
			}

			public int PlayerID
			{
				get { return playerID; }
				set { playerID = value; }
			}

			public class XML : XConverter<PlayerActivity>
			{
				public XML() : this("Activity")
				{ }

				public XML(XName name) : base(name)
				{ }

				public XName deviceID = "deviceID";
				public XName playerID = "playerID";

				public override PlayerActivity ToObject(XElement xml)
				{
					var value = new PlayerActivity();

					// Base Case
					if ( xml == null ) return value;

					// Only playerID is read. A missing attribute leaves it at 0.
					value.playerID = (int?)xml.Attribute(this.playerID) ?? value.playerID;

					return value;
				}

				public override XElement ToXml(PlayerActivity value)
				{
					var xml = new XElement(XName);

					// Base Case
					if ( value == null ) return xml;

					// Only playerID is written, so DeviceID does not survive a round trip through
					// XML.
					xml.Add(new XAttribute(playerID, value.playerID));

					return xml;
				}
			}
		}
	}
}
