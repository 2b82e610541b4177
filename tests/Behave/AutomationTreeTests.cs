/*
 * Builds BLAutomation trees around agents whose actions return preset results, ticks them, and
 * checks which actions the tree reached and in what order. RecordingBot logs the action behind
 * each generic Tick. TickUntilDone drives a tree until it stops reporting Running. The last test
 * binds a plain IAgent, whose Tick<Name>Action methods are called by name.
 */
using System.Collections.Generic;
using Behave.Runtime;
using Xunit;

namespace Brineria.Tests.Behave
{
	public class AutomationTreeTests
	{
		/// <summary>
		/// Any action with no entry in results fails, so a test marks only the actions it needs to
		/// succeed.
		/// </summary>
		class RecordingBot : BAAutomation_BLAutomation
		{
			public readonly List<BLAutomation.ActionType> ticked = new List<BLAutomation.ActionType>();
			public readonly Dictionary<BLAutomation.ActionType, BehaveResult> results = new Dictionary<BLAutomation.ActionType, BehaveResult>();

			public override BehaveResult Tick(Tree sender)
			{
				// The log relies on the tree's active id being the action's ActionType value.
				var action = (BLAutomation.ActionType)sender.ActiveID;
				ticked.Add(action);
				return results.TryGetValue(action, out var result) ? result : BehaveResult.Failure;
			}
		}

		/// <summary>
		/// Stops at the first result other than Running. If the tree is still Running after limit
		/// ticks, Running is returned so the assertion fails instead of looping forever.
		/// </summary>
		static BehaveResult TickUntilDone(Tree tree, int limit = 200)
		{
			var result = BehaveResult.Running;
			for (int i = 0; i < limit && result == BehaveResult.Running; i++)
				result = tree.Tick();
			return result;
		}

		[Fact]
		public void SimpleTreeResolvesWindowsBeforeTappingFocusedObjects()
		{
			var bot = new RecordingBot();
			bot.results[BLAutomation.ActionType.TapOnFocusedDecor] = BehaveResult.Success;
			var tree = BLAutomation.InstantiateTree(BLAutomation.TreeType.Simple, bot);
			tree.ActiveCollection = BLAutomation.InstantiateCollection(BLAutomation.CollectionType.NewCollection1);
			tree.Reset();

			Assert.Equal(BehaveResult.Success, TickUntilDone(tree));
			Assert.Equal(BLAutomation.ActionType.ResolveNotEnoughResources, bot.ticked[0]);
			Assert.Contains(BLAutomation.ActionType.LevelupPlaying, bot.ticked);
			// The last two ticks must be the building tap followed by the decor tap. Because decor
			// is the only action that succeeds, that tap is what ends the run in Success.
			Assert.Equal(new[] { BLAutomation.ActionType.TapOnFocusedBuilding, BLAutomation.ActionType.TapOnFocusedDecor },
				bot.ticked.GetRange(bot.ticked.Count - 2, 2));
			Assert.DoesNotContain(BLAutomation.ActionType.AutoclickerLogic, bot.ticked);
		}

		[Fact]
		public void QuestsLeadTheSimpleTreeIntoVillageTradesAndItsActions()
		{
			var bot = new RecordingBot();
			bot.results[BLAutomation.ActionType.AutoclickerLogic] = BehaveResult.Success;
			var tree = BLAutomation.InstantiateTree(BLAutomation.TreeType.Simple, bot);

			// Only AutoclickerLogic succeeds here and no collection is set, and the whole tree
			// must still end in Failure.
			Assert.Equal(BehaveResult.Failure, TickUntilDone(tree));
			int logic = bot.ticked.IndexOf(BLAutomation.ActionType.AutoclickerLogic);
			int trades = bot.ticked.IndexOf(BLAutomation.ActionType.AnyFulfilledTrades);
			int actions = bot.ticked.IndexOf(BLAutomation.ActionType.HasActions);
			// The check logic >= 0 matters because IndexOf gives -1 for a missing action; once
			// logic is 0 or more, a missing trades or actions value (-1) also fails the
			// comparison.
			Assert.True(logic >= 0 && logic < trades && trades < actions);
			Assert.Equal(new[] { BLAutomation.ActionType.CanBuildRandomBuilding, BLAutomation.ActionType.ResetAutomation },
				bot.ticked.GetRange(bot.ticked.Count - 2, 2));
		}

		[Fact]
		public void StartContractPlantsOnceWhileItsSubTreeRuns()
		{
			var bot = new RecordingBot();
			bot.results[BLAutomation.ActionType.Plant] = BehaveResult.Success;
			bot.results[BLAutomation.ActionType.TestStartContract] = BehaveResult.Running;
			var tree = BLAutomation.InstantiateTree(BLAutomation.TreeType.StartContract, bot);

			// On the first tick Plant succeeds and TestStartContract keeps running, so the tree
			// itself reports Running.
			Assert.Equal(BehaveResult.Running, tree.Tick());
			bot.results[BLAutomation.ActionType.Plant] = BehaveResult.Failure;
			bot.results[BLAutomation.ActionType.TestStartContract] = BehaveResult.Success;
			bot.results[BLAutomation.ActionType.SelectVTStartContract] = BehaveResult.Success;

			Assert.Equal(BehaveResult.Success, tree.Tick());
			// By this point Plant would fail, yet it appears exactly once. The second tick
			// therefore resumed the running sub-tree without planting again.
			Assert.Single(bot.ticked, BLAutomation.ActionType.Plant);
		}

		class TerritoryAgent : IAgent
		{
			public readonly List<string> calls = new List<string>();

			public BehaveResult Tick(Tree sender) { calls.Add("Tick"); return BehaveResult.Failure; }
			public void Reset(Tree sender) { }
			/// <summary>
			/// The tree calls these by action name; the generic Tick is never expected to be
			/// called.
			/// </summary>
			public BehaveResult TickFindTerritoryToUnlockAction(Tree sender) { calls.Add("Find"); return BehaveResult.Success; }
			public BehaveResult TickUnlockTerritoryAction(Tree sender) { calls.Add("Unlock"); return BehaveResult.Success; }
		}

		[Fact]
		public void PlainAgentIsBoundToTheTreeByActionNames()
		{
			var agent = new TerritoryAgent();
			// The cast passes the agent typed as IAgent for overload resolution.
			var tree = BLAutomation.InstantiateTree(BLAutomation.TreeType.TerritoryUnlock, (IAgent)agent);

			Assert.Equal(BehaveResult.Success, TickUntilDone(tree));
			Assert.Equal(new[] { "Find", "Unlock" }, agent.calls);
		}
	}
}
