/*
 * Tracks a player's progress through achievement quest chains taken from GameData.Achievements.
 * doneQuests holds the keys of collected quests, questDict holds live QuestData keyed by entity
 * primary key, and availableQuests lists the chain quests that are neither done nor complete.
 * CollectAvailableQuests rebuilds that list and the quest-to-achievement map. Advance feeds
 * progress into each listed quest, creating its QuestData on demand through RequireQuest.
 * CompleteQuest later moves a finished quest out of questDict into doneQuests. The nested XML
 * converter stores the done keys as a semicolon list and saves only quests with positive progress.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using Brineria.MVCS;
using Brineria.Xml;
using System.Xml.Linq;
using Brineria.Game.Xml;

namespace Brineria.Game
{
    [Serializable]
    public class PlayerAchievementsLog : Player.Component
    {
        /// <summary>
        /// Fires when any achievement state changed
        /// </summary>
        public static readonly EventID AchievementChanged = "AchievementChanged";

        /// <summary>
        /// Keys of quests the player has collected; filled by CompleteQuest and by the XML loader.
        /// </summary>
        protected readonly HashSet<int> doneQuests;
        /// <summary>
        /// Live quest state keyed by IQuestEntity.PrimaryKey; an entry is removed once the quest is
        /// collected.
        /// </summary>
        protected readonly Dictionary<int, QuestData> questDict;
        /// <summary>
        /// Rebuilt only by CollectAvailableQuests; Advance walks it.
        /// </summary>
        protected readonly DynamicArray<IQuestEntity> availableQuests;

        /// <summary>
        /// Maps every quest of every achievement, done or not, to its owning achievement.
        /// </summary>
        protected readonly Dictionary<IQuestEntity, AchievementEntity> questToAchievements;

        public PlayerAchievementsLog(Player player) : base(player)
        {
            doneQuests = new HashSet<int>(BRARIMEX.Int32Comparer.Default);
            questDict = new Dictionary<int, QuestData>(BRARIMEX.Int32Comparer.Default);
            availableQuests = new DynamicArray<IQuestEntity>();

            questToAchievements = new Dictionary<IQuestEntity, AchievementEntity>();
        }

        #region Properties

        public HashSet<int> DoneQuests { get { return doneQuests; } }
        public IList<IQuestEntity> AvailableQuests { get { return availableQuests; } }
        public Dictionary<IQuestEntity, AchievementEntity> QuestToAchievements { get { return questToAchievements; } }

        #endregion

        #region API

        public bool IsQuestDone(int questID)
        {
            // Tests the entity's ID here, while CompleteQuest adds the PrimaryKey to the same set.
            return doneQuests != null && doneQuests.Contains(questID);
        }

        public bool IsQuestDone(IQuestEntity questEntity)
        {
            return IsQuestDone(questEntity.ID);
        }

        /// <summary>
        /// With safe set, the found quest is run through InitializeQuest, which attaches the entity
        /// and default assist if missing. Returns null for a null entity or a quest not yet in
        /// questDict; it never creates one.
        /// </summary>
        public QuestData GetQuest(IQuestEntity entity, bool safe = true)
        {
            if (entity == null)
            {
                return null;
            }

            QuestData quest;
            if (!questDict.TryGetValue(entity.PrimaryKey, out quest))
            {
                return null;
            }

            if (safe)
            {
                InitializeQuest(quest, entity);
            }
            return quest;
        }

        public void Advance(IAdvanceData advanceData)
        {
            // Every advance is reported, even when no quest makes progress.
            AnalyticsReporter.Report(advanceData);
            Boolean changed = false;
            for (Int32 questIndex = 0; questIndex < availableQuests.size; questIndex++)
            {
                IQuestEntity questEntity = availableQuests.array[questIndex];
                // Creates and registers the QuestData if this is the first time the quest is
                // touched.
                QuestData quest = RequireQuest(questEntity);
                if (quest == null || quest.IsComplete)
                {
                    continue;
                }
                // A positive return from QuestData.Advance counts as progress; ACHIEVEMENT_DONE
                // fires only on the step that makes the quest complete.
                if (quest.Advance(player, advanceData) > 0) // some progress made
                {
                    changed = true;
                    if (quest.IsComplete)
                    {
                        AchievementEvent.ACHIEVEMENT_DONE.Emit(quest);
                    }
                }
            }
            // At most one save request per call, however many quests moved.
            if (changed) GameSaveEvent.SAVE_INVOKE.Emit(GameSavePriority.Normal);
        }

        /// <summary>
        /// Returns false and does nothing for a null or incomplete quest. Otherwise the quest
        /// leaves questDict and its key joins doneQuests; collect and save events fire only when
        /// both steps succeed.
        /// </summary>
        public bool CompleteQuest(QuestData quest)
        {
            if (quest == null)
            {
                return false;
            }
            if (!quest.IsComplete)
            {
                return false;
            }

            Int32 key = quest.QuestEntity.PrimaryKey;
            if (!questDict.Remove(key))
            {
                return false;
            }

            if (!doneQuests.Add(key))
            {
                return false;
            }

            AchievementEvent.ACHIEVEMENT_COLLECT.Emit(quest);
            GameSaveEvent.SAVE_INVOKE.Emit(GameSavePriority.Normal);
            return true;
        }

        /// <summary>
        /// Level is the index of the first quest in the chain that is not done; for a chain of
        /// three with the first two done it is 2, and with all done it is 3.
        /// </summary>
        public Int32 GetLevel(AchievementEntity achievement)
        {
            if (achievement == null)
            {
                return 0;
            }

            var questArray = achievement.quests;
            if (questArray == null)
            {
                return 0;
            }

            for (int questIndex = 0; questIndex < questArray.size; questIndex++)
            {
                IQuestEntity questEntity = questArray.array[questIndex];
                if (!IsQuestDone(questEntity))
                {
                    return questIndex;
                }
            }

            return questArray.size;
        }

        public Int32 GetMaxLevel(AchievementEntity achievement)
        {
            if (achievement == null)
            {
                return 0;
            }

            if (achievement.quests == null)
            {
                return 0;
            }

            return achievement.quests.size;
        }

        /// <summary>
        /// Uses the same first-not-done rule as GetLevel but returns the entity, or null when the
        /// whole chain is done.
        /// </summary>
        public IQuestEntity GetNextQuestEntity(AchievementEntity achievement)
        {
            var questArray = achievement.quests;
            for (int questIndex = 0; questIndex < questArray.size; questIndex++)
            {
                IQuestEntity questEntity = questArray.array[questIndex];
                if (!IsQuestDone(questEntity))
                {
                    return questEntity;
                }
            }

            return null;
        }

        public void UpdateAvailableQuests()
        {
            CollectAvailableQuests();
        }

        /// <summary>
        /// Returns the quest from questDict if present; otherwise asks the entity to create one,
        /// stores it and initializes it. A null from CreatePlayerQuest leaves questDict unchanged.
        /// </summary>
        protected QuestData RequireQuest(IQuestEntity entity)
        {
            var quest = GetQuest(entity);
            if (quest != null)
            {
                return quest;
            }

            quest = entity.CreatePlayerQuest(player);
            if (quest == null)
            {
                return null;
            }
            questDict[entity.PrimaryKey] = quest;
            InitializeQuest(quest, entity);
            if (quest.IsNew)
            {
                AchievementEntity achievement;
                if (entity.IsAchievementQuest(out achievement))
                {
                    // Unlock fires only when the player has finished at least the first quest of
                    // the chain, so the opening quest never raises an unlock.
                    if (GetLevel(achievement) > 0) // more than first quest
                        AchievementEvent.ACHIEVEMENT_UNLOCK.Emit(quest);
                }
                // Clearing IsNew makes the unlock check run once per created quest.
                quest.IsNew = false;
            }

            return quest;
        }

        protected void CollectAvailableQuests()
        {
            availableQuests.Clear();
            // Both collections are rebuilt from scratch on every call.
            questToAchievements.Clear();
            var achievements = GameData.Achievements;

            var enumerator = achievements.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var achievement = enumerator.value;
                var quests = achievement.quests;
                for (int questIndex = 0; questIndex < quests.size; questIndex++)
                {
                    var questEntity = quests.array[questIndex];
                    // Dictionary.Add throws if the same quest entity belongs to two achievements.
                    questToAchievements.Add(questEntity, achievement);
                    if (IsQuestDone(questEntity))
                    {
                        continue;
                    }

                    // Looks the quest up without initializing it, since the scan only needs to
                    // know whether it is complete.
                    var quest = GetQuest(questEntity, false);
                    if (quest != null && quest.IsComplete)
                    {
                        continue;
                    }

                    availableQuests.Add(questEntity);
                }
            }
        }

        private void InitializeQuest(QuestData quest, IQuestEntity entity)
        {
            // The need to initialize is decided before the entity and assist are filled in, so a
            // quest missing either still gets Initialize afterwards.
            Boolean init = (quest.QuestEntity == null || quest.QuestEntity.Assist == null || quest.TasksCount < 1);
            if (!init)
            {
                var tasks = quest.GetTasks();
                init = (tasks == null || tasks.Count < 1);
            }

            if (quest.QuestEntity == null)
            {
                quest.QuestEntity = entity;
            }

            if (quest.QuestEntity.Assist == null)
            {
                // An entity without an assist gets its default one; this changes the shared
                // entity, not only this quest.
                quest.QuestEntity.Assist = quest.QuestEntity.DefaultQuestAssist();
            }

            if (init)
            {
                quest.Initialize(player);
            }
        }

        /// <summary>
        /// Only StaticPlayerQuest entries are kept, keyed by their own PrimaryKey; a later entry
        /// with the same key replaces an earlier one.
        /// </summary>
        private void SubmitQuests(IList<QuestData> collection)
        {
            if (collection == null)
            {
                return;
            }
            for (int index = 0, count = collection.Count; index < count; index++)
            {
                QuestData quest = collection[index];
                StaticPlayerQuest staticQuest = quest as StaticPlayerQuest;
                if (staticQuest == null)
                {
                    continue;
                }
                int key = staticQuest.PrimaryKey;
                questDict[key] = quest;
            }
        }

        private void GetQuestsToSave(ICollection<QuestData> buffer)
        {
            foreach (var pair in questDict)
            {
                var quest = pair.Value;
                if (quest == null)
                {
                    continue;
                }
                // Quests with no progress are not written, so they are recreated fresh through
                // RequireQuest after loading.
                if (quest.Progress <= 0)
                {
                    continue;
                }
                buffer.Add(quest);
            }
        }

        #endregion

        #region XML Serializer


        public class XML : XConverter<PlayerAchievementsLog>
        {
            public XName xQuests = "Quests";
            public XName xDoneQuests = "DoneQuests";
            public XConverter<QuestData> questXml;

            public static readonly XML Default = new XML();

            public XML()
                : this("AchievementsLog")
            {
            }

            public XML(XName name)
                : base(name)
            {
                questXml = new PlayerQuestXml("Quest");
            }

            #region Overrides

            public override PlayerAchievementsLog ToObject(XElement xml)
            {
                // Built with a null player; an absent element yields an empty log.
                PlayerAchievementsLog playerLog = new PlayerAchievementsLog(null);
                if (xml == null) return playerLog;

                BRARIMEX.TextPiece piece = (String)xml.Element(xDoneQuests);
                // Parses the semicolon-separated keys with TryInt32 straight into the new log's
                // doneQuests.
                piece.ParseCSV(";", BRARIMEX.TextPiece.TryInt32, playerLog.doneQuests);

                // Pooled buffer taken from Lazy and handed back once the quests are copied into
                // questDict.
                DynamicArray<QuestData> quests = DynamicArray<QuestData>.Lazy.Get();
                questXml.ToObjects(xml.Element(xQuests), quests);
                playerLog.SubmitQuests(quests);
                DynamicArray<QuestData>.Lazy.Return(ref quests);
                return playerLog;
            }

            public override XElement ToXml(PlayerAchievementsLog value)
            {
                if (value == null)
                {
                    return null;
                }
                XElement xml = new XElement(XName);

                if (value.doneQuests != null)
                {
                    XElement xDone = new XElement(xDoneQuests);
                    // Written with the same ';' separator that ToObject parses.
                    xDone.Value = XmlFormat.ToCSV(value.doneQuests, ';') ?? string.Empty;
                    xml.Add(xDone);
                }
                if (value.questDict != null)
                {
                    XElement xQuests = new XElement(this.xQuests);
                    DynamicArray<QuestData> buffer = DynamicArray<QuestData>.Lazy.Get();
                    value.GetQuestsToSave(buffer);
                    questXml.SerializeTo(xQuests, buffer);
                    DynamicArray<QuestData>.Lazy.Return(ref buffer);
                    xml.Add(xQuests);
                }
                return xml;
            }

            #endregion
        }

        #endregion

    }

    #region EVENTS

    public struct AchievementEvent
    {
        private static readonly IEventScope events = EventScopeFactory.OfType(typeof(AchievementEvent), null);
        /// <summary>
        /// Every route below is joined under the "game/player/achievement" prefix.
        /// </summary>
        private static readonly IEventScope routes = events.Prefix("game/player/achievement");

        /// <summary>
        /// QuestData | Achievement was claimed as done
        /// </summary>
        public static readonly EventTemplate<QuestData> ACHIEVEMENT_COLLECT = routes.Require("/collect");

        /// <summary>
        /// QuestData | Achievement was done
        /// </summary>
        public static readonly EventTemplate<QuestData> ACHIEVEMENT_DONE = routes.Require("/done");

        /// <summary>
        /// QuestData | Achievement was unlocked
        /// </summary>
        public static readonly EventTemplate<QuestData> ACHIEVEMENT_UNLOCK = routes.Require("/unlock");
    }

    #endregion
}
