/*
 * Telemetry record for a player: device info, player ID, game and Unity versions, and quality. The
 * shared Default instance is built once, when the class is first used, by filling this record and
 * then its device from the running game.
 */
using System;
using System.ComponentModel;
using UnityEngine;

namespace Brineria.Game
{
	[Serializable]
	public class PlayerTelemetry
	{
		public PlayerTelemetry()
		{
			device = new PlayerDeviceInfo();
		}

		public readonly PlayerDeviceInfo device;

		[DefaultValue(default(int))]
		public int playerID;

		[DefaultValue(default(string))]
		public string version;

		[DefaultValue(default(string))]
		public string unityVersion;

		[DefaultValue(-1)]
		public int quality;
		

		public static readonly PlayerTelemetry Default = CreateDefault();

		public void ToDefaults()
		{
			// Set to -1 on every call to ToDefaults.
			quality = -1;
			unityVersion = Application.unityVersion;

			var gameService = GameService.Active;
			if ( gameService != null )
			{
				var saveService = GameService.Active.SaveService;
				if ( saveService != null )
				{
					// When there is no GameService or SaveService, playerID stays at 0.
					playerID = saveService.GetRecentPlayerID();
				}
			}

			VersionInfo info = GameInfo.Version;
			// Without a version name, version stays null.
			if (info.HasVersionName)
				version = info.GetVersionName(true);
		}

		private static PlayerTelemetry CreateDefault()
		{
			var resource = new PlayerTelemetry();
			resource.ToDefaults();
			resource.device.ToDefaults();
			return resource;
		}
	}
}
