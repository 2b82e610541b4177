/*
 * Interned platform names: Require returns one shared instance per name, matched ignoring case, so
 * Require("WIN") yields Windows. The static constructor creates Cache before the five built-in
 * platforms, because Require needs it. GetPlatform() always answers Android, and
 * GetPlatform(RuntimePlatform) maps five player types and returns null for any other, such as the
 * editor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brineria.ResourceSystem
{
	public class ResourcePlatform
	{
		public const string WIN_PLATFORM = "win";

		public const string OSX_PLATFORM = "osx";

		public const string IOS_PLATFORM = "ios";

		public const string ANDROID_PLATFORM = "android";

		public const string WEBGL_PLATFORM = "webgl";

		/// <summary>
		/// Same name as ANDROID_PLATFORM, matching the parameterless GetPlatform.
		/// </summary>
		public const string PLATFORM_NAME = "android";

		public static readonly ResourcePlatform Windows;

		public static readonly ResourcePlatform OSX;

		public static readonly ResourcePlatform WebGL;

		public static readonly ResourcePlatform iOS;

		public static readonly ResourcePlatform Android;

		public static readonly ResourcePlatform[] Platforms;

		public static readonly Dictionary<string, ResourcePlatform> Cache;

		public readonly string name;

		public ResourcePlatform(string name)
		{
			this.name = name;
		}

		static ResourcePlatform()
		{
			Cache = new Dictionary<string, ResourcePlatform>(StringComparer.OrdinalIgnoreCase);
			Platforms = new ResourcePlatform[5]
			{
				(Windows = Require("win")),
				(OSX = Require("osx")),
				(iOS = Require("ios")),
				(Android = Require("android")),
				(WebGL = Require("webgl"))
			};
		}

		public static ResourcePlatform GetPlatform()
		{
			return Android;
		}

		public static ResourcePlatform GetPlatform(RuntimePlatform platform)
		{
			switch (platform)
			{
			case RuntimePlatform.Android:
				return Android;
			case RuntimePlatform.IPhonePlayer:
				return iOS;
			case RuntimePlatform.WebGLPlayer:
				return WebGL;
			case RuntimePlatform.WindowsPlayer:
				return Windows;
			case RuntimePlatform.OSXPlayer:
				return OSX;
			default:
				return null;
			}
		}

		/// <summary>
		/// Creates and stores a platform on its first request; later calls with any casing of the
		/// name return that same instance.
		/// </summary>
		public static ResourcePlatform Require(string name)
		{
			ResourcePlatform value;
			if (Cache.TryGetValue(name, out value))
			{
				return value;
			}
			value = new ResourcePlatform(name);
			Cache[name] = value;
			return value;
		}
	}
}
