/*
 * Describes a job state. The running job and its initiator are stored together, the job is
 * reported as the target, and the state is always CustomAction.
 */
using System;

namespace Brineria.Game
{
	using Jobs;
	using BRARIMEX;

    [Serializable]
	public class JobBehaviorDescription : BehaviorActionDescription
	{
		public RuntimeJob runtimeJob;
        public JobInitiator jobInitiator;

        public JobBehaviorDescription(RuntimeJob runtimeJob, JobInitiator jobInitiator)
        {
            this.runtimeJob = runtimeJob;
            this.jobInitiator = jobInitiator;
        }

		[ViewField]
		public override NpcBehaviorState State { get { return NpcBehaviorState.CustomAction; } }

		[ViewField]
		public override object ActionTarget { get { return runtimeJob; } }
	}
}
