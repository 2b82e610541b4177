/*
 * Reports progress for one loading phase to a shared LoadingSequence: Report forwards intermediate
 * values tagged with the phase, and Dispose reports 1 for the phase only once until Reset clears
 * the completed flag, so the object can wrap a phase in a using block.
 */
using System;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game
{
    public class LoadingProgress : IDisposable, IProgress<float>
    {
        protected int phase;
        protected bool completed;
        protected LoadingSequence sequence;

        public LoadingProgress(int phase, LoadingSequence sequence)
        {
            this.phase = phase;
            this.sequence = sequence;
        }

        public void Report(float progress)
        {
            sequence.Report(phase, progress);
        }

        public void Reset()
        {
            completed = false;
        }

        public void Dispose()
        {
            if (completed)
                return;
            completed = true;
            sequence.Report(phase, 1f);
        }
    }
}
