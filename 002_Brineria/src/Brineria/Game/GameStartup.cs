/*
 * Lazily loads the startup configuration from a JSON file in streaming assets and keeps the first
 * successful parse in a static field for later reads. It also offers a case-insensitive enum
 * parser that returns false and a null output on a null or unparsable value.
 */
using System;
using Newtonsoft.Json;
using BRARIMEX;
using BRARIMEX.Serialization;
using UnityEngine;

namespace Brineria.Game
{
	public class GameStartup
	{
		#region Static Functions
		static StartupConfig config;

		static string GetFilePath()
		{
			return "startupconfig.json";
		}

		public static StartupConfig Config
		{
			get
			{
				if ( config != null )
				{
					return config;
				}
				// When the file cannot be read or fails to parse, a fresh empty config is returned
				// but not stored, so every later read of Config tries the file again.
				var json = GameInfo.LoadFromStreamingAssets( GetFilePath(), 1000 );
				if ( json != null )
				{
					Debug.Log( "loaded startup.json : " + json );
					try
					{
						var pack = JsonConvert.DeserializeObject<LazyPack>( json );
						return config = new StartupConfig( pack );
					}
					catch ( Exception exception )
					{
						Debug.LogError( "startup.json parse error" );
						Debug.LogException( exception );
					}
				}
				return new StartupConfig( new LazyPack() );
			}
		}

		public static void Save( string configFile )
		{
			// Don't override the config!
		}

		public static bool TryParse( Type enumType, string value, out object output )
		{
			if ( value == null )
			{
				output = null;
				return false;
			}
			try
			{
				output = Enum.Parse( enumType, value, true );
				return true;
			}
			catch ( Exception e )
			{
				output = null;
				Debug.LogException( e );
				return false;
			}
		}
		#endregion
	}
}
