/*
 * Checks the promise library and the coroutine helpers built on it. Futures and deferreds are
 * tested for chaining, rejection, recovery and settling only once, and a PromiseProcess for how
 * its ticks resolve queued items. Coroutines are wrapped as promises or tickets and driven by the
 * engine frame loop. Facts are checked for dispatch and copying. Tests in the "Engine" collection
 * share static engine state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;
using Promises;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Brineria.Tests.Foundation
{
	[Collection("Engine")]
	public class FutureTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so this reset runs before every test.
		/// EngineLoop and RoutineScheduler.Default are static and would otherwise carry frames or a
		/// scheduler over from an earlier test.
		/// </summary>
		public FutureTests()
		{
			EngineLoop.Reset();
			RoutineScheduler.Default = null;
		}

		[Fact]
		public void ChainedTransformsRunInOrderOnResolve()
		{
			var source = new Future<int>();
			var log = new List<string>();

			// Nothing runs until the source settles. Resolve(21) then runs "double" to give 42 and
			// "text" to give "#42", in that order.
			IFuture<string> chained = source
				.Transform(x => { log.Add("double"); return x * 2; })
				.Transform(x => { log.Add("text"); return "#" + x; });
			string result = null;
			chained.Done(x => result = x);

			Assert.Null(result);
			source.Resolve(21);

			Assert.Equal("#42", result);
			Assert.Equal(new[] { "double", "text" }, log);
			Assert.True(chained.IsResolved());
		}

		[Fact]
		public void RejectionSkipsTransformsAndReachesTheHandlersAtTheEnd()
		{
			var source = new Future<int>();
			bool transformed = false, done = false;
			object reason = null;

			// The rejection passes over the transform, so the reason "broken" reaches the Fail
			// handler unchanged and Done never fires.
			IFuture<int> chained = source.Transform(x => { transformed = true; return x + 1; });
			chained.Done(x => done = true);
			chained.Fail((object r) => reason = r);

			source.Reject("broken");

			Assert.False(transformed);
			Assert.False(done);
			Assert.Equal("broken", reason);
			Assert.True(chained.IsRejected());
		}

		[Fact]
		public void CatchThenRecoversARejectedChain()
		{
			var source = new Future<int>();
			int result = 0;

			// CatchThen turns the rejection reason into the value -1, so the chain after it
			// resolves even though the source was rejected.
			source.CatchThen((object r) => -1).Done(x => result = x);
			source.Reject("missing");

			Assert.Equal(-1, result);
		}

		[Fact]
		public void ThenFollowsTheReturnedPromiseAndPassesARejectionOn()
		{
			var source = new Deferred();
			var inner = new Deferred();
			// The chained promise follows the promise the callback returns, not the source. It
			// stays pending after source.Resolve and rejects only when inner does.
			IPromise chained = source.Then(() => inner);

			source.Resolve();
			Assert.True(chained.IsPending());
			inner.Reject("late");
			Assert.True(chained.IsRejected());

			var failing = new Deferred();
			bool ran = false;
			// The source is rejected, so this callback is skipped and its null return value is
			// never used.
			IPromise skipped = failing.Then(() => { ran = true; return null; });
			failing.Reject("broken");

			Assert.False(ran);
			Assert.True(skipped.IsRejected());
		}

		[Fact]
		public void SecondSettleIsRefused()
		{
			var source = new Future<int>();
			int calls = 0;
			source.Done(x => calls++);

			source.Resolve(1);
			// A second settle throws PromiseStateException and keeps the first result, so the Done
			// handler has run once.
			Assert.Throws<PromiseStateException>(() => source.Reject("late"));

			Assert.Equal(1, calls);
			Assert.True(source.IsResolved());
		}

		[Fact]
		public void ItemQueuedByADueCallbackIsResolvedOnTheNextTick()
		{
			var process = new PromiseProcess();
			var first = new Future();
			var second = new Future();
			var queued = new Future();
			// One Tick resolves both first and second. The item queued by first's callback during
			// that Tick waits for the next Tick, although its time 0 is earlier than theirs.
			first.Done(() => process.ResolveAt(0, queued));
			process.ResolveAt(1, first);
			process.ResolveAt(2, second);

			process.Tick();
			Assert.True(first.IsResolved());
			Assert.True(second.IsResolved());

			process.Tick();
			Assert.True(queued.IsResolved());
		}

		/// <summary>
		/// The routine yields once between its two log entries. With fail set it throws after the
		/// yield, so "second" is never logged.
		/// </summary>
		static IEnumerator Steps(List<string> log, bool fail)
		{
			log.Add("first");
			yield return null;
			if (fail)
				throw new InvalidOperationException("step failed");
			log.Add("second");
		}

		[Fact]
		public void CoroutineAsPromiseResolvesWhenTheRoutineCompletes()
		{
			var log = new List<string>();
			IPromise promise = Steps(log, false).AsPromise();

			EngineLoop.RunFrames(3);

			Assert.Equal(new[] { "first", "second" }, log);
			Assert.True(promise.IsResolved());
		}

		[Fact]
		public void CoroutineThatThrowsRejectsItsPromiseWithStop()
		{
			var log = new List<string>();
			IPromise promise = Steps(log, true).AsPromise();
			object reason = null;
			promise.Fail((object r) => reason = r);

			EngineLoop.RunFrames(3);

			Assert.Equal(new[] { "first" }, log);
			Assert.True(promise.IsRejected());
			// The reason is the string "STOP", not the exception the routine threw.
			Assert.Equal("STOP", reason);
		}

		[Fact]
		public void CoroutineTicketStaysActiveUntilItsRoutineCompletes()
		{
			var log = new List<string>();
			var ticket = new AsyncCoroutineTicket(Steps(log, false));

			Assert.Equal(AsyncTicketStatus.Active, ticket.AsyncTicketStatus);
			EngineLoop.RunFrames(3);

			Assert.Equal(new[] { "first", "second" }, log);
			Assert.Equal(AsyncTicketStatus.Finished, ticket.AsyncTicketStatus);
		}

		[Fact]
		public void CoroutineTicketFinishedByHandStaysFinished()
		{
			var ticket = new AsyncCoroutineTicket(Steps(new List<string>(), false));
			int aborting = 0;
			ticket.Aborting += () => aborting++;

			// Finishing by hand marks the ticket Finished without raising Aborting.
			ticket.Finish();

			Assert.Equal(AsyncTicketStatus.Finished, ticket.AsyncTicketStatus);
			Assert.Equal(0, aborting);
		}

		[Fact]
		public void CopiedFactReachesTheHandlerOfItsArchetype()
		{
			FactArchetype archetype;
			// Copy keeps the archetype of the fact, so the copy reaches the handler mapped to
			// archetype 5 of the "save" scope.
			FactScope.Require("save").Archetype(5, out archetype);
			var map = new FactMap();
			int calls = 0;
			map.Map(archetype, () => calls++);

			map.Dispatch(((Fact)archetype).Copy());

			Assert.Equal(1, calls);
		}
		[Fact]
		public void CopiedFactKeepsItsInfo()
		{
			// The string converts implicitly to a Fact as its Info, and Copy carries that Info
			// over.
			Fact fact = "not enough coins";

			Assert.Equal("not enough coins", fact.Copy().Info);
		}
	}
}
