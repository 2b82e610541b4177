/*
 * Serializable record of when a job should spawn next and which of the job's generator
 * descriptions drives it. The job and the generator are each stored as an ID or index with a
 * lazily resolved cache. The generator can only resolve after the job does. Assigning an ID or
 * index clears the matching cache.
 */
namespace Brineria.Game.Jobs {
    using System;
    using BRARIMEX;
    using Game.Config;
    using UnityEngine;
    using Random = UnityEngine.Random;

    [Serializable]
    public class PlayerJobTime {
        protected JobEntity             jobEntity;
        protected int                   jobEntityID;
        public TimeSpan                 spawnNext;
        protected JobGeneratorDescription timeGenerator;
        /// <summary>
        /// The default value 0 makes a new instance resolve the job's first generator. An index of
        /// -1 means no generator.
        /// </summary>
        protected int timeGeneratorIndex;

        public JobEntity JobEntity {
            get {
                if (jobEntity != null) return jobEntity;

                if (jobEntityID > 0) {
                    jobEntity = GameData.Jobs.GetByID(jobEntityID);
                }
                return jobEntity;
            }
            set {
                jobEntity = value;
                jobEntityID = value != null ? value.ID : 0;
            }
        }

        public int JobEntityID {
            get {
                return jobEntityID;
            }
            set {
                jobEntityID = value;
                jobEntity = null;
            }
        }

        public JobGeneratorDescription TimeGenerator {
            get {
                if (timeGenerator != null) return timeGenerator;
                // The resolved generator is assigned through the setter, which recomputes the
                // index with IndexOf. The stored index therefore ends up as the generator's actual
                // position in the list.
                if (timeGeneratorIndex > -1 && JobEntity != null &&
                    JobEntity.generatorDescriptions.Count > 0)
                    TimeGenerator =
                        JobEntity.generatorDescriptions.GetClamped(timeGeneratorIndex);

                return timeGenerator;
            }
            set {
                timeGenerator = value;
                // A generator that is not in the job's list, or a missing job, stores -1.
                timeGeneratorIndex = value != null && JobEntity != null ?
                    JobEntity.generatorDescriptions.IndexOf(value) :
                    -1;
            }
        }

        public int TimeGeneratorIndex {
            get { return timeGeneratorIndex; }

            set {
                timeGeneratorIndex = value;
                timeGenerator = null;
            }
        }
    }
}
