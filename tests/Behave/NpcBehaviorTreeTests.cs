/*
 * Runs two NPC trees against agents whose action results are fixed or counted down, and checks the
 * exact sequence of actions each tree calls. Boat's Move needs three calls to finish, and the
 * villager idles while ContinueIdling allows it. Both tests tick for up to 50 ticks while the
 * result is Running and expect Success.
 */
using System.Collections.Generic;
using Behave.Runtime;
using Xunit;

namespace Brineria.Tests.Behave
{
	public class NpcBehaviorTreeTests
	{
		/// <summary>
		/// Every action without its own override goes through Tick and succeeds.
		/// </summary>
		class Boat : BABrineriaBehaviorCollection_Fishing
		{
			public readonly List<string> calls = new List<string>();
			int moves;

			public override BehaveResult Tick(Tree sender)
			{
				calls.Add(((BLBrineriaBehaviorCollection.ActionType)sender.ActiveID).ToString());
				return BehaveResult.Success;
			}

			public override BehaveResult TickMoveAction(Tree sender)
			{
				calls.Add("Move");
				// The pre-increment gives moves 1 and 2 on the first two calls, which return
				// Active, and 3 on the third, which returns Success. That is why Move appears
				// three times in the expected list.
				return ++moves < 3 ? BehaveResult.Active : BehaveResult.Success;
			}
		}

		[Fact]
		public void BoatSailsToItsSpotBeforeFishing()
		{
			var boat = new Boat();
			var tree = BLBrineriaBehaviorCollection.InstantiateTree(BLBrineriaBehaviorCollection.TreeType.FishingBehavior, boat);

			var result = BehaveResult.Running;
			// The limit of 50 keeps a tree that never finishes from hanging the test.
			for (int i = 0; i < 50 && result == BehaveResult.Running; i++)
				result = tree.Tick();

			Assert.Equal(BehaveResult.Success, result);
			Assert.Equal(new[] { "FindSpot", "CalculatePath", "BlockSpot", "StartMovement", "Move", "Move", "Move", "StartFishing", "Fish", "FinishFishing" }, boat.calls);
		}

		/// <summary>
		/// Actions without their own override fail through the generic Tick.
		/// </summary>
		class Villager : BABrineriaBehaviorCollection_BP
		{
			public readonly List<string> calls = new List<string>();
			public bool forcedIdle = true;
			public int idleTicks = 2;

			public override BehaveResult Tick(Tree sender)
			{
				calls.Add(((BLBrineriaBehaviorCollection.ActionType)sender.ActiveID).ToString());
				return BehaveResult.Failure;
			}

			public override BehaveResult TickIdleForcedAction(Tree sender)
			{
				calls.Add("IdleForced");
				// Only the first call succeeds, because the flag is cleared after it is read.
				var result = forcedIdle ? BehaveResult.Success : BehaveResult.Failure;
				forcedIdle = false;
				return result;
			}

			public override BehaveResult TickStartIdleAction(Tree sender) { calls.Add("StartIdle"); return BehaveResult.Success; }
			/// <summary>
			/// The post-decrement compares the old value. With idleTicks at 2 and then 1 the action
			/// succeeds; at 0 it fails. So it runs three times and only the third call fails.
			/// </summary>
			public override BehaveResult TickContinueIdlingAction(Tree sender) { calls.Add("ContinueIdling"); return idleTicks-- > 0 ? BehaveResult.Success : BehaveResult.Failure; }
			public override BehaveResult TickIdleNoInterruptAction(Tree sender) { calls.Add("IdleNoInterrupt"); return BehaveResult.Success; }
			public override BehaveResult TickInIdleAction(Tree sender) { calls.Add("InIdle"); return BehaveResult.Active; }
			public override BehaveResult TickFinishIdleAction(Tree sender) { calls.Add("FinishIdle"); return BehaveResult.Success; }
		}

		[Fact]
		public void ForcedIdleVillagerIdlesUntilItsTimeRunsOut()
		{
			var villager = new Villager();
			var tree = BLBrineriaBehaviorCollection.InstantiateTree(BLBrineriaBehaviorCollection.TreeType.DefautlNPCBehavior, villager);

			var result = BehaveResult.Running;
			for (int i = 0; i < 50 && result == BehaveResult.Running; i++)
				result = tree.Tick();

			Assert.Equal(BehaveResult.Success, result);
			// Each round is ContinueIdling, IdleNoInterrupt and the Active InIdle. After two
			// rounds the failing third ContinueIdling leads to FinishIdle.
			Assert.Equal(new[] { "IdleForced", "StartIdle",
				"ContinueIdling", "IdleNoInterrupt", "InIdle",
				"ContinueIdling", "IdleNoInterrupt", "InIdle",
				"ContinueIdling", "FinishIdle" }, villager.calls);
		}
	}
}
