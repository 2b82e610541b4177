/*
 * Runs the game headless: it points the engine's paths at the game data folder, runs the
 * BeforeSceneLoad initializers, creates the EntryPoint object, then steps frames until the
 * requested count is reached or a quit is requested, and ends the process.
 */
using System;
using System.IO;
using Brineria.Components;
using UnityEngine;

namespace Brineria.Start
{
	public static class Program
	{
		const int DefaultFrames = 600;

		public static void Main(string[] args)
		{
			int frames = DefaultFrames;
			// A non-numeric first argument stops with exit code 2; a count of zero or below runs
			// no frames.
			if (args.Length > 0 && !int.TryParse(args[0], out frames))
			{
				Console.Error.WriteLine("usage: start [frames] [server folder]");
				Environment.ExitCode = 2;
				return;
			}
			if (args.Length > 1)
			{
				WWW.ServerFolder = Path.GetFullPath(args[1]);
			}

			string data = FindDataFolder();
			string persistent = Path.Combine(AppContext.BaseDirectory, "persistent");
			Directory.CreateDirectory(persistent);
			Application.SetPaths(data, Path.Combine(data, "StreamingAssets"), persistent, Path.Combine(Path.GetTempPath(), "Brineria", "cache"));
			Resources.Folder = Path.Combine(data, "Resources");
			Console.WriteLine("Brineria: data {0}, persistent {1}", data, persistent);

			EngineLoop.RunInitializeOnLoadMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
			new GameObject("EntryPoint").AddComponent<EntryPoint>();

			int frame = 0;
			while (frame < frames && !EngineLoop.QuitRequested)
			{
				EngineLoop.RunFrame();
				frame++;
			}
			Console.WriteLine("Brineria: {0} after {1} frames", EngineLoop.QuitRequested ? "quit" : "stopped", frame);
			// The game's own worker threads (saves) would keep the process alive past the last frame.
			Environment.Exit(0);
		}

		static string FindDataFolder()
		{
			// Walks up from the program folder to the first ancestor holding 002_Brineria with a
			// StreamingAssets folder; if none does, the current directory's 002_Brineria is
			// returned unchecked.
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "002_Brineria");
				if (Directory.Exists(Path.Combine(candidate, "StreamingAssets"))) return candidate;
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "002_Brineria");
		}
	}
}
