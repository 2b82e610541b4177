/*
 * Tests the MVCS application context and its service locator. Each test's constructor points
 * Unity's paths at the shipped data folder and a fresh temporary persistent folder. It then kills
 * any running domain and starts a new GameContext, which Dispose kills again. The tests check
 * bindings, loading progress events, named bindings, frame ticking and the language switch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.Game.IAP;
using Brineria.MVCS;
using Brineria.Tests.Game;
using BRARIMEX.ServiceLocation;
using Project.Game.L10n;
using Project.Game.Services;
using UnityEngine;
using Xunit;

namespace Brineria.Tests.MVCS
{
	[Collection("Engine")]
	public class GameContextTests : IDisposable
	{
		readonly IApplicationContext context;

		public GameContextTests()
		{
			string data = SettingsTests.DataFolder();
			// A new GUID folder per test keeps saved state from one test out of another.
			string persistent = Path.Combine(Path.GetTempPath(), "brineria-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(persistent);
			Application.SetPaths(data, Path.Combine(data, "StreamingAssets"), persistent, Path.Combine(persistent, "cache"));
			Resources.Folder = Path.Combine(data, "Resources");
			// Killing first clears any domain left by an earlier test before Run starts this one.
			Domain.Kill();
			context = Domain.Run<GameContext>();
		}

		public void Dispose()
		{
			Domain.Kill();
		}

		[Fact]
		public void ContextStartsAsTheAppAndHandsOutWhatGameContextBinds()
		{
			Assert.Same(context, Domain.App);
			Assert.IsType<GooglePlayStore>(context.Get<IStoreService>());
			// Repeated Get calls must return the same instance, so these services are bound as
			// single instances.
			Assert.Same(context.Get<IStoreService>(), context.Get<IStoreService>());
			Assert.IsType<LocaleService>(context.Get<ILocaleService>());
			Assert.Same(context.Get<ILocaleService>(), context.Get<ILocaleService>());
			Assert.IsType<PreciseLocaleProvider>(context.Get<ILocaleProvider>());
			Assert.IsType<AndroidActivity>(context.Get<INativeActivity>());

			var loading = context.Get<LoadingController>();
			Assert.Same(loading, context.Get<LoadingController>());
			var shown = new List<LoadingEvent>();
			context.Tie<LoadingEvent>(LoadingEvent.VIEW_PROGRESS, shown.Add);
			var sequence = new LoadingSequence(7, "LOADING_USER", "LOADING_CONTENT");
			loading.StartSequence(sequence);
			sequence.Report(1, 0.5f);
			// After the start and one report, the handler has seen two progress events; the second
			// carries the second step's name and progress 0.25.
			Assert.Equal(2, shown.Count);
			Assert.Equal("LOADING_CONTENT", shown[1].name);
			Assert.Equal(0.25f, shown[1].progress);
		}

		private interface INamedService { }

		private class NamedService : INamedService { }

		[Fact]
		public void UnbindingOneNamedBindingKeepsTheOtherOfItsType()
		{
			var kept = new NamedService();
			Services.Bind<INamedService>().ToConstant(kept).WithName("kept");
			var dropped = (IBinding)Services.Bind<INamedService>().ToConstant(new NamedService()).WithName("dropped");

			// Unbinding through the binding object removes only that named binding.
			Services.Unbind(dropped);

			Assert.Same(kept, Services.Get<INamedService>("kept"));
			Assert.Null(Services.Get<INamedService>("dropped"));
			// Services is static, so both bindings are removed to keep them out of later tests.
			Services.Unbind<INamedService>();
		}

		[Fact]
		public void EngineFramesTickTheServicesGameContextSubmits()
		{
			var hours = new List<GameTimeEvent>();
			context.Tie<GameTimeEvent>(GameTimeEvent.EVERY_HOUR, hours.Add);
			EngineLoop.RunFrame();
			// One engine frame must be enough to emit at least one hourly game-time event.
			Assert.NotEmpty(hours);
		}

		[Fact]
		public void SwitchLanguageEventStoresTheLocaleAndReloadsTheTexts()
		{
			Language.Lang = new Language();
			context.Emit(new SwitchLanguageEvent { languageId = "fr-FR" });
			Assert.Equal("fr-FR", context.Get<LanguageService>().Locale);
			// No French file ships, so the texts come from the English fallback.
			Assert.Equal("First steps", Lang.GetText("QUEST_FIRST"));
		}
	}
}
