/*
 * Reads challenge configurations from "Challenge" elements. Scalars come from attributes.
 * Conditions, tasks, levels, event triggers and game triggers are read from the challenge element
 * itself, while steps are read from its "Steps" child. The condition, runtime-trigger and
 * event-trigger converters belong to each instance and are created in the constructor; the other
 * lists use shared Default converters. A positive startDate adds a time trigger, and every game
 * trigger ends with LookIntoThePast set.
 */
namespace Brineria.Game.Xml
{
    using System;
    using Brineria;
    using Brineria.Xml;
    using UnityEngine;
    using System.Xml.Linq;

    public class ChallengeConfigXml : XConverter<ChallengeConfig>
    {
        protected static ChallengeConfigXml defaultConverter;
        public GameConditionEntityXml conditionEntityXml;
        public GameTriggerEntityXml triggerEntityXml;
        private EventTriggerXml eventTriggerXml;

        public ChallengeConfigXml() : this("Challenge")
        {
        }

        public XName xID = "id";
        public XName xType = "type";
        public XName xDuration = "duration";
        public XName xName = "name";
        public XName xSteps = "Steps";
        public XName xStartDate = "startDate";

        public ChallengeConfigXml(string name) : base(name)
        {
            // These names set which child elements the instance's own converters read.
            conditionEntityXml = new GameConditionEntityXml("conditions");
            triggerEntityXml = new GameTriggerEntityXml("runtimeTrigger") { xType = "type" };
			eventTriggerXml = new EventTriggerXml("trigger");
        }

        public static ChallengeConfigXml Default
        {
            get
            {
                return defaultConverter ?? (defaultConverter = new ChallengeConfigXml());
            }
        }

        public override ChallengeConfig ToObject(XElement xml)
        {
            var entity = new ChallengeConfig()
            {
                ID = xml.Attribute(this.xID).AsInt() ?? 0,
                type = (ChallengeType)(xml.Attribute(this.xType).AsInt() ?? 0),
                duration = xml.Attribute(this.xDuration).AsInt() ?? 0,
                Name = (string)xml.Attribute(this.xName),
            };

            // Steps are looked up inside the "Steps" child rather than directly under the
            // challenge.
            var stepsElement = xml.Element(xSteps);
            // EventTriggers and gameTriggers get no empty-array fallback and may stay null, unlike
            // the lists below.
            entity.EventTriggers = eventTriggerXml.ToDynamicArray(xml);
            entity.conditions = conditionEntityXml.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<IGameConditionEntity>();
            entity.tasks = ChallengeTaskConfigXml.Default.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<ChallengeTaskConfig>();
            entity.levels = ChallengeLevelsConfigXml.Default.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<ChallengeLevelsConfig>();
            entity.steps = ChallengeStepConfigXml.Default.ToDynamicArray(stepsElement) ?? new BRARIMEX.Collections.DynamicArray<ChallengeStepConfig>();
            entity.gameTriggers = triggerEntityXml.ToDynamicArray(xml);
            
            // Only a positive startDate adds a UnixTime trigger, creating the trigger array if
            // none was parsed. A missing, zero or negative value adds nothing.
            var startDate = xml.Attribute(xStartDate).AsInt();
            if (startDate.HasValue && 0 < startDate.Value)
            {
                if (entity.gameTriggers == null)
                {
                    entity.gameTriggers = new BRARIMEX.Collections.DynamicArray<GameTriggerEntity>();
                }

                entity.gameTriggers.Add(new GameTimeTriggerEntity()
                {
                    type = GameTimeTriggerEntity.GameTimeTriggerType.UnixTime,
                    value = startDate.Value, LookIntoThePast = true,
                });
            }

            // This sets LookIntoThePast on every trigger, including those parsed from XML and not
            // just the start-date trigger.
            if (entity.gameTriggers != null)
            {
	            for (int idx = 0; idx < entity.gameTriggers.size; idx++)
	            {
		            var gameTrigger = entity.gameTriggers.array[idx];
		            gameTrigger.LookIntoThePast = true;
	            }
            }

            return entity;
        }
    }
}
