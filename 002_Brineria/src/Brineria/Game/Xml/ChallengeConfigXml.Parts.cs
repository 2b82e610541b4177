/*
 * Read-only XML converters for challenge configuration. Each one turns a single element's
 * attributes into a step, task or level config, and a missing attribute becomes zero, false or an
 * empty collection. ToXml always throws NotSupportedException, so none of these configs can be
 * written back. Each class has a Default instance that is built on first access and then reused.
 * Nested converters built in the constructors read reward lists and objectives from the same
 * element.
 */
using System;
using System.Xml.Linq;
using Brineria.Game.Jobs;
using Brineria.ResourceSystem;
using Brineria.Xml;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.Xml
{
	public class ChallengeStepConfigXml : XConverter<ChallengeStepConfig>
	{
		protected static ChallengeStepConfigXml defaultConverter;

		public ChallengeStepConfigXml()
			: this("Step")
		{
		}

		public XName xID = "id";
		public XName xValue = "value";
		public XName xDuration = "duration";

		private GameEntityChanceXml probableRewardItemXml;

		public ChallengeStepConfigXml(string name)
			: base(name)
		{
			// Step rewards are Reward children. Each one takes its chance from the probability
			// attribute and its entity id from objectid, and its count is 1 when none is given.
			probableRewardItemXml = new GameEntityChanceXml("Reward") {xChance = "probability", defaultCount = 1, gameEntityXml = {xID = "objectid"}};
		}

		public static ChallengeStepConfigXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new ChallengeStepConfigXml()); }
		}

		public override ChallengeStepConfig ToObject(XElement xml)
		{
			var challengeStep = new ChallengeStepConfig();
			challengeStep.ID = xml.Attribute(xID).AsInt() ?? 0;
			challengeStep.value = xml.Attribute(xValue).AsInt() ?? 0;
			challengeStep.duration = xml.Attribute(xDuration).AsInt() ?? 0;
			// If ToDynamicArray yields null, the step gets an empty array, so reward is never left
			// null by this converter.
			challengeStep.reward = probableRewardItemXml.ToDynamicArray(xml) ?? new DynamicArray<GameEntityChance>();
			return challengeStep;
		}

		public override XElement ToXml(ChallengeStepConfig value)
		{
			throw new NotSupportedException();
		}
	}

	public class ChallengeTaskConfigXml : XConverter<ChallengeTaskConfig>
	{
		protected static ChallengeTaskConfigXml defaultConverter;

		public ChallengeTaskConfigXml()
			: this("config")
		{
		}

		public AdvanceableXml objectiveXml;
		public XName xCount = "count";
		public XName xPerHour = "per_hour";
		public XName xLevelCondition = "min_level";
		public XName xDifficulty = "difficulty";
		public XName xIcon = "icon_path";

		public ChallengeTaskConfigXml(string name)
			: base(name)
		{
			// The objective is read from the same config element, with its task type taken from
			// the subtask attribute.
			objectiveXml = new AdvanceableXml {xTaskType ="subtask"};
		}

		public static ChallengeTaskConfigXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new ChallengeTaskConfigXml()); }
		}

		public override ChallengeTaskConfig ToObject(XElement xml)
		{
			var taskConfig = new ChallengeTaskConfig();

			taskConfig.objective = objectiveXml.ToObject(xml);

			// count holds a min-max pair split on a hyphen. "3-5" becomes RangeFloat(3, 5). "4"
			// gives RangeFloat(4, 0) before FixMaxValue runs. A missing attribute gives (0, 0).
			TextPiece textPieceArray = (string)xml.Attribute(xCount) ?? string.Empty;
			var arr = DynamicArray<float>.Lazy.Get();
			textPieceArray.ParseCSV<float>("-", TextPiece.TryFloat, arr);

			taskConfig.count = new RangeFloat(arr.size > 0 ? arr[0] : 0f, arr.size > 1 ? arr[1] : 0f);
			taskConfig.count.FixMaxValue();

			taskConfig.perHour = xml.Attribute(xPerHour).AsBool() ?? false;
			// The array from Lazy.Get is returned only after both values were copied into count,
			// and arr is not read after Return.
			DynamicArray<float>.Lazy.Return(ref arr);

			taskConfig.icon = AssetUri.Parse((string)xml.Attribute(xIcon) ?? string.Empty);
			taskConfig.conditions = new DynamicArray<IGameConditionEntity>();
			// A level condition is always added, even when min_level is missing and the level is
			// 0.
			taskConfig.conditions.Add(new PlayerCondition(PlayerConditionType.Level, xml.Attribute(xLevelCondition).AsInt() ?? 0));

			return taskConfig;

		}

		public override XElement ToXml(ChallengeTaskConfig value)
		{
			throw new NotSupportedException();
		}
	}

	public class ChallengeLevelsConfigXml : XConverter<ChallengeLevelsConfig>
	{
		protected static ChallengeLevelsConfigXml defaultConverter;

		public ChallengeLevelsConfigXml()
			: this("levels")
		{
		}

		public ChallengeLevelsConfigXml(XName name)
			: base(name)
		{
		}

		public static ChallengeLevelsConfigXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new ChallengeLevelsConfigXml()); }
		}

		public override ChallengeLevelsConfig ToObject(XElement xml)
		{
			var balanceLevel = new ChallengeLevelsConfig();
			balanceLevel.taskDuration = xml.Attribute("task_time").AsInt() ?? 0;
			balanceLevel.level = xml.Attribute("level").AsInt() ?? 0;

			balanceLevel.reward = new DynamicArray<ProbableRewardItem>();

			// Rewards come only from positive values, so a missing or zero exp adds no XP entry.
			int exp = xml.Attribute("exp").AsInt() ?? 0;
			if (exp > 0)
			{
				balanceLevel.reward.Add(ProbableRewardItem.Player(GameEntity.XP, exp, true));
			}
			
			// A reputation reward needs a positive prof_reputation_id, and its amount defaults to
			// 1. For example, id 12 with no prof_reputation_count adds an XP reward of 1 tied to
			// item 12.
			int professionId = xml.Attribute("prof_reputation_id").AsInt() ?? 0;
			if (professionId > 0)
			{
				int amount = xml.Attribute("prof_reputation_count").AsInt() ?? 1;
				balanceLevel.reward.Add(ProbableRewardItem.Actor(GameEntity.XP, amount, GameEntity.Item(professionId), true));
			}

			return balanceLevel;
		}

		public override XElement ToXml(ChallengeLevelsConfig value)
		{
			throw new NotSupportedException();
		}
	}
	
}
