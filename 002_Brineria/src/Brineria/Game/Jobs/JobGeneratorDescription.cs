/*
 * Serialized settings for one way a job can be generated, with its probability.
 */
namespace Brineria.Game.Jobs {
    using System;
    [Serializable]
    public class JobGeneratorDescription {
        public JobGenerationType jobGenerationType;
        public float val1;
        public float val2;
        public float probability;
    }
}
