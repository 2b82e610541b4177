/*
 * Builds triggers on the player's level and quest progress. Each runtime trigger picks the player
 * to watch: entity.ID when it is positive, otherwise the local player. It then ties a handler to
 * the matching game event and offers UpdateTrigger to test the active player directly. None of
 * them keeps an edge flag or releases its tie on firing, so each qualifying event or poll
 * dispatches again.
 */
using System;
using Brineria.Game;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Extensions;
using UnityEngine;

namespace Brineria.Game
{
    public sealed class PlayerTriggerEntity : GameTriggerEntity
    {
        // Data
        public PlayerTriggerType type = PlayerTriggerType.LevelEqual;
        /// <summary>
        /// A positive ID selects the player to watch; zero or a negative ID means the local player.
        /// </summary>
        public GameEntity entity;
        /// <summary>
        /// The required level for level triggers, or the quest ID for quest triggers.
        /// </summary>
        public int value = 0;

        protected override RuntimeTrigger GetRuntimeTrigger(GameService service)
        {
            switch(type)
            {
                case PlayerTriggerType.LevelEqual:
                    // Both level types reuse one class with a different comparison.
                    return new PlayerLevelTrigger(service, this.entity, this.value, CompareType.Equal);
                case PlayerTriggerType.LevelGreaterOrEqual:
                    return new PlayerLevelTrigger(service, this.entity, this.value, CompareType.GreaterOrEqual);
                case PlayerTriggerType.CompleteQuest:
                    return new PlayerQuestCompleteTrigger(service, this.entity, this.value);
                case PlayerTriggerType.StartQuest:
                    return new PlayerQuestStartTrigger(service, this.entity, this.value);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #region // Runtime triggers

        internal sealed class PlayerLevelTrigger : RuntimeTrigger
        {
            protected readonly int level;
            private readonly CompareType _compareType;
            protected EventActionRef actionRef;
            protected int playerID = 0;

            public PlayerLevelTrigger(GameService service, GameEntity entity, int level, CompareType compareType)
            {
                this.level = level;
                this._compareType = compareType;

                // Example: entity.ID 42 watches player 42, and entity.ID 0 watches the local
                // player.
                playerID = entity.ID > 0 ? entity.ID : service.PlayerService.Player.ID;

                actionRef = Context.Game.Tie<Player>(Brineria.Game.Player.LEVEL_UP, OnLevelUp);
            }

            /// <summary>
            /// Uses the player from the event, so level-ups of other players fail the ID check.
            /// </summary>
            void OnLevelUp(Player player) => Update(player);

            public override void UpdateTrigger() => Update(GameService.ActivePlayer);

            void Update(Player player)
            {
                // With Equal and level 5, only a check at exactly level 5 fires; with
                // GreaterOrEqual, every later level-up fires too.
                if(player != null && player.ID == playerID && Compare(player.Level, this.level))
                    this.Dispatch();
            }

            private bool Compare(int a, int b)
            {
                // Less, Greater and LessOrEqual are handled, but no trigger type in this file maps
                // to them.
                switch(this._compareType)
                {
                    case CompareType.Less:
                        return a < b;
                    case CompareType.Equal:
                        return a == b;
                    case CompareType.Greater:
                        return a > b;
                    case CompareType.LessOrEqual:
                        return a <= b;
                    case CompareType.GreaterOrEqual:
                        return a >= b;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            public override void Dispose()
            {
                this.actionRef.Dispose();
            }
        }

        internal sealed class PlayerQuestStartTrigger : RuntimeTrigger
        {
            protected readonly int questID;
            protected int playerID = 0;
            protected EventActionRef actionRef;

            public PlayerQuestStartTrigger(GameService service, GameEntity entity, int questID)
            {
                this.questID = questID;
                this.playerID = entity.ID > 0 ? entity.ID : service.PlayerService.Player.ID;

                // Only activation events reach the handler.
                actionRef = Context.Game.Tie<PlayerQuestEvent>(PlayerQuestEvent.ACTIVATE, OnQuestChange);
            }

            void OnQuestChange(PlayerQuestEvent data)
            {
                var quest = data.quest.QuestEntity;
                // Events whose quest has no entity are ignored.
                if(quest == null)
                    return;

                if(data.player.ID == playerID && quest.ID == questID)
                    this.Dispatch();
            }

            public override void UpdateTrigger()
            {
                var player = GameService.ActivePlayer;
                if(player == null || player.ID != playerID)
                    return;

                // A quest already done also counts as started, so polling after completion still
                // fires.
                if(player.Quests.HasActive(questID) ||
                        player.Quests.HasDone(questID))
                    Dispatch();
            }

            public override void Dispose()
            {
                this.actionRef.Dispose();
            }
        }

        internal sealed class PlayerQuestCompleteTrigger : RuntimeTrigger
        {
            protected readonly int questID;
            protected int playerID = 0;
            protected EventActionRef actionRef;

            public PlayerQuestCompleteTrigger(GameService service, GameEntity entity, int questID)
            {
                this.questID = questID;
                this.playerID = entity.ID > 0 ? entity.ID : service.PlayerService.Player.ID;

                // Fires on completion events for the matching player and quest.
                actionRef = Context.Game.Tie<PlayerQuestEvent>(PlayerQuestEvent.DONE, OnQuestComplete);
            }

            void OnQuestComplete(PlayerQuestEvent data)
            {
                var quest = data.quest.QuestEntity;
                if(quest == null)
                    return;

                if(data.player.ID == playerID && quest.ID == questID)
                    this.Dispatch();
            }

            public override void UpdateTrigger()
            {
                var player = GameService.ActivePlayer;
                if(player == null || player.ID != playerID)
                    return;

                // Quests that are active but unfinished don't count.
                if(player.Quests.HasDone(questID))
                    Dispatch();
            }

            public override void Dispose()
            {
                this.actionRef.Dispose();
            }
        }

        #endregion

        // Enums

        #region // PlayerTriggerType

        public enum PlayerTriggerType
        {
            /// <summary>
            /// Explicit values; StartQuest and CompleteQuest sit between the two level types.
            /// </summary>
            LevelEqual = 1,
            StartQuest = 2,
            CompleteQuest = 3,
            LevelGreaterOrEqual = 4
        }

        #endregion
    }
}
