// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";

		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
		static string s_LoadedFrom;

		/// <summary>
		/// Values are kept in a text file under persistentDataPath, where Unity uses a platform
		/// store such as the Windows registry.
		/// </summary>
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				// A changed persistentDataPath reloads from the new file and drops any unsaved
				// values.
				if (s_LoadedFrom != path) Load(path);
				return s_Values;
			}
		}

		static void Load(string path)
		{
			s_Values.Clear();
			s_LoadedFrom = path;
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Decode(parts[1]);
				switch (parts[0])
				{
					case "i": s_Values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture); break;
					case "f": s_Values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture); break;
					case "s": s_Values[key] = Decode(parts[2]); break;
				}
			}
		}

		static string Encode(string text) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)); }
		static string Decode(string text) { return Encoding.UTF8.GetString(Convert.FromBase64String(text)); }

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }

		public static void Save()
		{
			string path = FilePath;
			Dictionary<string, object> values = Values;
			var lines = new List<string>();
			foreach (KeyValuePair<string, object> pair in values)
			{
				string key = Encode(pair.Key);
				if (pair.Value is int i) lines.Add("i\t" + key + "\t" + i.ToString(CultureInfo.InvariantCulture));
				else if (pair.Value is float f) lines.Add("f\t" + key + "\t" + f.ToString("R", CultureInfo.InvariantCulture));
				else lines.Add("s\t" + key + "\t" + Encode((string)pair.Value));
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, lines);
		}

		internal static void SaveIfLoaded()
		{
			if (s_LoadedFrom != null) Save();
		}
	}
}
