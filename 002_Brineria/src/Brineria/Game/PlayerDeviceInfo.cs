/*
 * Serializable snapshot of the running device: OS, model, platform name, memory, GPU, screen
 * density and display resolution. Fields start at type defaults until ToDefaults fills them from
 * Unity's SystemInfo, Screen and Display.main. DefaultValue attributes tell serializers such as
 * Json.NET which values count as default, and graphicsType is written as its enum name.
 */
using System;
using System.ComponentModel;
using Brineria.ResourceSystem;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.Rendering;

namespace Brineria.Game
{
	[Serializable]
	public class PlayerDeviceInfo
	{
		[DefaultValue(null)]
		public string os;

		[DefaultValue(null)]
		public string model;

		[DefaultValue(null)]
		public string platform;

		[DefaultValue(default(int))]
		// @Convertible: MB
		public int systemMemory;
		
		[DefaultValue(null)]
		public string graphicsName;

		[DefaultValue(-1)]
		[JsonConverter(typeof(StringEnumConverter))]
		public GraphicsDeviceType graphicsType;

		[DefaultValue(default(int))]
		public int density;

		[DefaultValue(default(int))]
		public int screenWidth;

		[DefaultValue(default(int))]
		public int screenHeight;

		public PlayerDeviceInfo()
		{ }

		public void ToDefaults()
		{
			os = SystemInfo.operatingSystem;
			model = SystemInfo.deviceModel;

			var platformDescription = ResourcePlatform.GetPlatform();
			platform = platformDescription.name;

			// Unity reports this in megabytes.
			systemMemory = SystemInfo.systemMemorySize;
			graphicsName = SystemInfo.graphicsDeviceName;
			graphicsType = SystemInfo.graphicsDeviceType;
			
			// Screen.dpi is a float and is 0 when unknown. The cast truncates, so 401.6 becomes
			// 401.
			density = (int) Screen.dpi;

			var main = Display.main;
			// systemWidth and systemHeight give the display's native resolution, not the window
			// size.
			screenWidth = main.systemWidth;
			screenHeight = main.systemHeight;
		}
	}
}
