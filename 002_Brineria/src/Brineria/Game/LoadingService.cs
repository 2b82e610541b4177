/*
 * Passes loading events through the current LoadingSequence. Each handled event advances the
 * sequence, is stamped with the sequence's latest step name and its progress, and is emitted
 * again. When no sequence is set, events are ignored.
 */
using Brineria.MVCS;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.Game.Events;
using Brineria.Game.Routing;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game
{
	public class LoadingService : EventCommand<LoadingEvent>
	{
		static LoadingService()
		{
			Factory.Initialize(typeof(LoadingService), () => new LoadingService());
		}

		public LoadingSequence sequence;

		public void StartSequence(LoadingSequence value)
		{
			sequence = value;
			if (sequence == null)
			{
				return;
			}

			sequence.Reset();
		}

		public override void Execute(IEvent evt, LoadingEvent e)
		{
			if (sequence == null)
			{
				return;
			}
			sequence.Update(e);
			e.name = sequence.Recent;
			e.progress = sequence.GetProgress();
			e.Emit();
		}
	}
}
