using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Brineria.Components;
using Brineria.Game;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.DLC;
using Brineria.Game.UI.Dlc;
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;
using Project.Game.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Brineria.Tests.TestGame;

namespace Brineria.Tests.Game
{
	/// <summary>
	/// The content server stands in a folder: WWW.ServerFolder/dlc-cdn.example is the address the
	/// live DLC index, its packs and its news are read from.
	/// </summary>
	[Collection("Engine")]
	public class DlcTests : IDisposable
	{
		static readonly GameEntity Wood = GameEntity.Item(10001);

		/// <summary>
		/// A GUID in the name gives every test instance its own server folder; xUnit makes a new
		/// instance for each test.
		/// </summary>
		readonly string server = Path.Combine(Path.GetTempPath(), "brineria-server-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Every folder listed here is deleted recursively in Dispose.
		/// </summary>
		readonly List<string> scratch = new List<string>();
		/// <summary>
		/// Error-level log texts from every RunStart of this test accumulate here, so an error from
		/// the first start can still be checked after a second one.
		/// </summary>
		readonly List<string> errors = new List<string>();
		/// <summary>
		/// This is the application's persistent path for every start in this test, so it is what
		/// carries a downloaded pack from one start to the next.
		/// </summary>
		readonly string persistent = Path.Combine(Path.GetTempPath(), "brineria-dlc-" + Guid.NewGuid().ToString("N"));

		public DlcTests()
		{
			Directory.CreateDirectory(server);
			Directory.CreateDirectory(persistent);
			scratch.Add(server);
			scratch.Add(persistent);
		}

		public void Dispose()
		{
			WWW.ServerFolder = null;
			// The pack cache is the process's: an empty index leaves no pack to later tests.
			var dlc = Domain.App.GetObject<DlcService>();
			if (dlc != null)
			{
				// The index is emptied and then saved, so the emptied index is what later tests
				// read back.
				dlc.DlcPacks.Index.Reset();
				dlc.DlcPacks.SaveIndex();
			}
			Unload();
			CachedWindows.Forget();
			foreach (string folder in scratch)
				Directory.Delete(folder, true);
		}

		private class CachedWindows : WindowService
		{
			public static void Forget()
			{
				infoDialog = null;
				loadingWindow = null;
			}
		}

		void Serve(string path, byte[] content)
		{
			// The path is relative to the host subfolder, so "packs/content-2.bin" is written
			// under its packs folder, with missing directories created first.
			string file = Path.Combine(server, "dlc-cdn.example", path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, content);
		}

		void ServeIndex(string pack, string extra = "")
		{
			// The extra text is spliced directly after baseUrl and before the comma, so it must
			// begin with its own comma, as the update test's argument does. The index lists one
			// enabled data pack at version 2 and one EN news file.
			Serve("latest_new.json", Encoding.UTF8.GetBytes(
				"{\"baseUrl\":\"https://dlc-cdn.example/packs\"" + extra + "," +
				"\"packs\":[{\"name\":\"content\",\"filename\":\"" + pack + "\",\"pack_type\":\"data\",\"pack_platform\":\"android\",\"enabled\":1,\"version\":2}]," +
				"\"news\":{\"EN\":{\"filename\":\"news-en.xml\",\"version\":1}}}"));
		}

		/// <summary>
		/// A pack as BinaryPack reads it: the sentinel, the file count, each file's name, size and
		/// offset, then the files.
		/// </summary>
		static byte[] Pack(string name, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream))
			{
				writer.Write(1447450740);
				writer.Write(1);
				// The name is written as its character count followed by its ASCII bytes, so only
				// ASCII names keep the count and the bytes equal.
				writer.Write(name.Length);
				writer.Write(Encoding.ASCII.GetBytes(name));
				writer.Write(data.Length);
				// This is the offset of the file data: 8 bytes for the sentinel and the count, 4
				// for the name length, the name itself, and 8 for the size and the offset. For
				// "_XML_/storageConfig.xml" (23 characters) it comes to 43.
				writer.Write(8 + 4 + name.Length + 8);
				writer.Write(data);
				writer.Flush();
				return stream.ToArray();
			}
		}

		/// <summary>
		/// What start/Program.cs does, until the player is there and a few frames more; each start
		/// of a test on the same persistent folder.
		/// </summary>
		Player RunStart(Action arrange = null)
		{
			string data = SettingsTests.DataFolder();
			// The paths are set before Unload, so this start and any later one in the test use the
			// same data and persistent folders.
			Application.SetPaths(data, Path.Combine(data, "StreamingAssets"), persistent, Path.Combine(persistent, "cache"));
			Resources.Folder = Path.Combine(data, "Resources");
			// The previous start's game and its cached windows are dropped, so only the persistent
			// folder carries over between starts.
			Unload();
			CachedWindows.Forget();

			Application.LogCallback onLog = (text, stack, type) =>
			{
				if (type == LogType.Error) errors.Add(text);
			};
			Application.logMessageReceived += onLog;
			try
			{
				// The arrange callback runs before the entry point exists, so the objects it
				// makes, such as the popup or the dialog, are already in the scene when the start
				// looks for them.
				arrange?.Invoke();
				new GameObject("EntryPoint").AddComponent<EntryPoint>();
				// Frames run until the app domain and an active player both exist, with at most
				// 120 frames.
				for (int frame = 0; frame < 120 && (Domain.App == null || GameService.ActivePlayer == null); frame++)
					EngineLoop.RunFrame();
				for (int frame = 0; frame < 3; frame++)
					EngineLoop.RunFrame();
			}
			finally
			{
				// The handler is removed even if a frame throws, so later logs do not land in this
				// instance's list.
				Application.logMessageReceived -= onLog;
			}
			return GameService.ActivePlayer;
		}

		[Fact]
		public void PackFromTheContentServerIsDownloadedByTheDlcCheckAndItsStorageConfigIsThePlayersOnTheNextStart()
		{
			ServeIndex("content-2.bin");
			Serve("packs/content-2.bin", Pack("_XML_/storageConfig.xml",
				"<Storages><Storage id=\"1\" type=\"1\"><Level level=\"1\" capacity=\"80\" /></Storage></Storages>"));
			WWW.ServerFolder = server;

			// The first start still uses the shipped capacity of 50 while it downloads the pack;
			// the second start reads the pack's capacity of 80.
			Assert.Equal(50, RunStart().Inventory.RequireStorage(Wood).Capacity);
			Assert.Equal(80, RunStart().Inventory.RequireStorage(Wood).Capacity);
		}

		[Fact]
		public void PackDownloadShowsItsProgressInTheUpdatePopup()
		{
			ServeIndex("content-4.bin");
			Serve("packs/content-4.bin", Pack("_XML_/storageConfig.xml", "<Storages />"));
			WWW.ServerFolder = server;
			DlcUpdatePopup popup = null;
			var stderr = new StringWriter();
			var console = Console.Error;
			// Standard error is captured so the assertion below can look for an unhandled promise
			// message; the finally block restores it.
			Console.SetError(stderr);
			try
			{
				RunStart(() =>
				{
					// The popup as its prefab holds it.
					var root = new GameObject("dlc-update", typeof(RectTransform));
					// The popup must survive the scene load that the start performs.
					UnityEngine.Object.DontDestroyOnLoad(root);
					Child(root, "TITLE-TEXT", typeof(Text));
					Child(Child(root, "CLOSE-BUTTON", typeof(Button)), "label", typeof(Text));
					var progress = Child(root, "PROGRESS");
					Child(progress, "VALUE-TEXT", typeof(Text));
					Child(progress, "slider", typeof(Slider));
					popup = root.AddComponent<DlcUpdatePopup>();
				});
			}
			finally
			{
				Console.SetError(console);
			}

			// The folder's download ends at once, so the popup's turn in the window queue is over before
			// it comes; what that turn does is done here.
			Assert.DoesNotContain("Unhanded promise exception", stderr.ToString());
			Assert.False(popup.Visible);
			popup.Visible = true;
			// A report of 512 KiB of 2048 KiB gives 25%, shown as 0.5/2.0 MB, and a slider value
			// of 0.25.
			popup.ReportDownloadProgress(512 * 1024, 2048 * 1024);
			EngineLoop.RunFrame();
			Assert.Equal("25% (0.5/2.0 MB)", popup.transform.Find("PROGRESS/VALUE-TEXT").GetComponent<Text>().text);
			Assert.Equal(0.25f, popup.transform.Find("PROGRESS/slider").GetComponent<Slider>().value);
		}

		[Fact]
		public void BrokenPackIsRefusedAndTheShippedConfigStays()
		{
			ServeIndex("content-3.bin");
			// The served file is plain text, not in the layout that Pack writes.
			Serve("packs/content-3.bin", Encoding.UTF8.GetBytes("<Storages />"));
			WWW.ServerFolder = server;

			RunStart();
			// The failed move is logged during the first start, and the second start still reports
			// the shipped capacity.
			Assert.Contains(errors, e => e.Contains("Failed to move file to the target location"));
			Assert.Equal(50, RunStart().Inventory.RequireStorage(Wood).Capacity);
		}

		[Fact]
		public void NewsFeedNamedByTheIndexIsLoaded()
		{
			ServeIndex("content-2.bin");
			Serve("packs/news_new/news-en.xml", Encoding.UTF8.GetBytes(
				"<feed><news><new id=\"7\" title=\"Harbour festival\" text=\"Boats at the pier\" is_active=\"true\" date=\"0\" image_name=\"boats.png\" /></news></feed>"));
			WWW.ServerFolder = server;
			RunStart();

			var news = Context.Game.Get<NewsHubService>();
			// The feed is asked for some frames after the service is made, as the HUD's news button does.
			EngineLoop.RunFrame();
			var loaded = false;
			// The flag is checked without running any frames, so the load settles within this call
			// here.
			news.LoadNews().Done(() => loaded = true);

			Assert.True(loaded);
			var item = Assert.Single(news.news);
			Assert.Equal("Harbour festival", item.title);
			// The image URI is the index's baseUrl joined with news_new/images and the item's
			// image_name.
			Assert.Equal("https://dlc-cdn.example/packs/news_new/images/boats.png", item.imageUri);
			Assert.True(news.HasAnyNewItems);
		}

		[Fact]
		public void NewsFeedThatIsNotXmlFailsTheLoad()
		{
			ServeIndex("content-2.bin");
			Serve("packs/news_new/news-en.xml", Encoding.UTF8.GetBytes("503 Service Unavailable"));
			WWW.ServerFolder = server;
			RunStart();

			EngineLoop.RunFrame();
			var failed = false;
			// The body is not XML, so the promise rejects and does not resolve with an empty feed.
			Context.Game.Get<NewsHubService>().LoadNews().Fail(_ => failed = true);

			Assert.True(failed);
		}

		[Fact]
		public void NewsForAPlatformTheGameDoesNotKnowIsLeftOut()
		{
			ServeIndex("content-2.bin");
			Serve("packs/news_new/news-en.xml", Encoding.UTF8.GetBytes("<feed><news>" +
				"<new id=\"7\" title=\"Harbour festival\" is_active=\"true\" date=\"0\" />" +
				"<new id=\"8\" title=\"Console launch\" is_active=\"true\" date=\"0\" platform_ids=\"99\" /></news></feed>"));
			WWW.ServerFolder = server;
			RunStart();

			var news = Context.Game.Get<NewsHubService>();
			EngineLoop.RunFrame();
			news.LoadNews();

			// The item with platform_ids 99 is dropped, so only item 7 remains.
			Assert.Equal(7, Assert.Single(news.news).id);
		}

		[Fact]
		public void StartAsksForTheUpdateWhenTheIndexNamesAVersionAtOrAboveTheInstalledOneForcedFirst()
		{
			// Only the update version qualifies on this start, so the dialog stays optional and
			// shows its Later button.
			ServeIndex("content-2.bin", ",\"force_update\":\"0.9.0\",\"update\":\"1.0.0\"");
			WWW.ServerFolder = server;
			// A new process holds no texts before its start loads the language.
			Language.Lang = new Language();
			InfoDialogWindow dialog = null;
			RunStart(() => dialog = InfoDialog());

			// The dialog belongs to the game that this start made, not to an earlier one.
			Assert.True(dialog.HasOwner(GameService.Active));
			Assert.True(dialog.transform.Find("orange-button").gameObject.activeSelf);
			foreach (var (path, text) in new[] { ("title-text", "Update"), ("description-text", "A new version of the game is out. Update to keep building!"),
				("blue-button/label", "Update"), ("orange-button/label", "Later") })
				Assert.Equal(text, dialog.transform.Find(path).GetComponent<Text>().text);

			// Now the forced version qualifies as well, so the next start hides Later and the
			// update cannot be put off.
			ServeIndex("content-2.bin", ",\"force_update\":\"1.0.0\",\"update\":\"1.0.0\"");
			RunStart(() => dialog = InfoDialog());

			Assert.True(dialog.HasOwner(GameService.Active));
			Assert.False(dialog.transform.Find("orange-button").gameObject.activeSelf);
		}
	}
}
