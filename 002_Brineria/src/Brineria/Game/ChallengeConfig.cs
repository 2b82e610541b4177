// ReSharper disable LocalizableElement
using Brineria.Game.Jobs;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Brineria.Game
{
    public class ChallengeConfig:IHaveID, IHaveName, IHaveEventTriggers, IHaveTags
    {
        public ObjectWithTags tags;

        /// <summary>
        /// Exposes the same `tags` object through the tag interface.
        /// </summary>
        public IObjectWithTags Tags { get { return tags; } }

        public int duration;
        public ChallengeType type;

        public DynamicArray<ChallengeTaskConfig> tasks;
        /// <summary>
        /// How to start challenge
        /// </summary>
        public DynamicArray<GameTriggerEntity> gameTriggers;

        /// <summary>
        /// how to start individual task after challenge started
        /// </summary>
        public DynamicArray<IGameConditionEntity> conditions;

        /// <summary>
        /// for quests; 
        /// </summary>
        public DynamicArray<ChallengeStepConfig> steps;

        /// <summary>
        /// for paid challenge
        /// </summary>
        public DynamicArray<ChallengeLevelsConfig> levels;

        public bool AutoStartChallenge
        {
            // With no triggers configured, or a null list, the challenge starts on its own.
            get { return gameTriggers == null || gameTriggers.size <= 0; }
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public DynamicArray<EventTrigger> EventTriggers { get; set; }

        /// <summary>
        /// Returns null only when there are no steps.
        /// </summary>
        public ChallengeStepConfig GetStep(int step) {
            if (steps == null || steps.size <= 0) {
                return null;
            }

            ChallengeStepConfig result = steps.Get(step);
            // When `Get` gives null for the index, the last entry is returned instead; with three
            // steps that is index 2.
            if (result != null)
                return result;

            return steps.Get(steps.size - 1);
        }
    }

    public class ChallengeTaskConfig {
        public AdvanceableBase objective;
        public DynamicArray<IGameConditionEntity> conditions;
        public RangeFloat count;
        public AssetUri icon;
        public bool perHour;
    }

    public class ChallengeLevelsConfig : IHaveBorder {
        public float level;
        public DynamicArray<ProbableRewardItem> reward;
        public int taskDuration;

        /// <summary>
        /// The border is the level value itself.
        /// </summary>
        public float Border {
            get { return level; }
        }
    }

    public class ChallengeStepConfig : IHaveID {
        public int value;
        public int duration;
        public DynamicArray<GameEntityChance> reward;

        public int ID { get; set; }
    }
}
