/*
 * Builds the data behind the Maui challenge window from the player's Maui challenge. Update clears
 * the previous data and refills it: one task entry per active task through FillTaskView, the
 * possible rewards and main chest, the current step with an overall progress fraction, and one
 * entry per configured step. Entries in taskViews are kept as objects between updates and reset in
 * place. The model also wraps the challenge actions: checking whether a chest reward fits,
 * collecting, skipping and speeding up tasks, where a negative result code means failure.
 */
using System;
using Brineria.Game.Trades;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using UnityEngine;

namespace Brineria.Game.UI.Windows.MauiChallenge
{
    public static class MauiChallengeExt
    {
        /// <summary>
        /// Fills taskView for the active task at index from the quest's first task: objective,
        /// completion, requirement (the quest's first objective and the task's current step),
        /// strict rewards and an icon. A pooled array holds the objectives and is returned at the
        /// end.
        /// </summary>
        public static void FillTaskView(this PlayerChallenge challenge, int index, MauiChallengeTaskData taskView)
        {
            var tasks = challenge.ActiveTasks;
            var requirements = DynamicArray<GameEntityCount>.Lazy.Get();

            var task = tasks.array[index];
            var quest = task.quest;
            var questEntity = quest.QuestEntity;
            var taskData = quest.GetTask(questEntity.Tasks[0] as IQuestTaskEntity, true);

            // Size(0) empties the pooled array before the objectives are written into it.
            questEntity.GetGameEntityObjectives(requirements.Size(0));

            taskView.objective = taskData.TaskEntity.Objective.Localize();
            taskView.complete = quest.IsComplete;
            taskView.requirement.require = requirements.GetByIndex(0);
            taskView.requirement.now = taskData.Step;

            taskView.challengeTask = task;

            // Renew rewards
            // We will not have probable rewards for Maui.
            taskView.rewards.Clear();
            var taskEntityReward = questEntity.Reward;
            if (taskEntityReward != null)
            {
                for (int i = 0, end = taskEntityReward.Count; i < end; i++)
                {
                    var reward = taskEntityReward[i];
                    // reward is strictly defined
                    if (reward.IsStrict())
                    {
                        // for player challenge
                        // hack to display correctly on StaticQuestEntity
                        if (reward.delivery.actor.ID == GameConstants.KAKAMORA_EVENT_PROF_ID)
                        {
                            if (reward.Reward.entity == GameEntity.XP)
                            {
                                taskView.rewards.Add(new GameEntityCount(GameEntity.KakamoraReputation, reward.Reward.count));
                                continue;
                            }
                        }

                        taskView.rewards.Add(reward.Reward);
                    }
                }
            }

            // Icon order: the quest's own icon path, then for a StaticQuestEntity the first
            // reward's icon, then the requirement entity's icon. The fallback path is used when
            // the chosen icon is still empty.
            AssetUri icon = AssetUri.Empty;
            var rewardEntity = taskView.rewards.GetByIndex(0);
            var rewardObject = rewardEntity.entity.AsObject() as IHaveIcon;

            if (!questEntity.IconPath.IsEmpty)
            {
                icon = questEntity.IconPath;
            }
            else if (questEntity is StaticQuestEntity && rewardObject != null)
            {
                // weird icon for chests.

                icon = rewardObject.GetIconPath();
            }
            else
            {
                var requireEntityObject = taskView.requirement.require.entity.AsObject() as IHaveIcon;
                if (requireEntityObject != null)
                {
                    icon = requireEntityObject.GetIconPath();
                }
            }
            
            if (icon.IsEmpty)
            {
                icon = AssetUri.Parse("icons/misc/challenge-fallback-icon");
            }

            taskView.icon = icon;

            taskView.task = taskData;

            DynamicArray<GameEntityCount>.Lazy.Return(ref requirements);
        }

        /// <summary>
        /// True only for a non-null challenge that is still Active.
        /// </summary>
        public static bool CanTryExchange(this PlayerChallenge challenge)
        {
            return challenge != null && challenge.Status == ChallengeStatus.Active;
        }
    }

    public class MauiChallengeViewModel : PlayerViewModel
    {
        /// <summary>
        /// Clear resets these entries and sets size to 0 without dropping them, so later updates
        /// can reuse them through RequireByIndex.
        /// </summary>
        public readonly DynamicArray<MauiChallengeTaskData> taskViews;
        public float OverallProgress { get; private set; }
        public int CurrentStep { get; private set; }

        public readonly DynamicArray<GameEntity> possibleRewards;
        public readonly DynamicArray<ChallengeStepData> stepInfos;

        /// <summary>
        /// The chest among the challenge rewards, or GameEntity.Void after Clear when no chest is
        /// found.
        /// </summary>
        public GameEntity mainReward;
        
        public MauiChallengeViewModel()
        {
            taskViews = new DynamicArray<MauiChallengeTaskData>();
            possibleRewards = new DynamicArray<GameEntity>();
            stepInfos = new DynamicArray<ChallengeStepData>();
        }

        /// <summary>
        /// Zero when there is no Maui challenge or it has no timer.
        /// </summary>
        public TimeSpan GetTimeLeft()
        {
            var challenge = Player.Challenges.MauiChallenge;
            if (challenge == null) return default(TimeSpan);
            var timer = challenge.Timer;
            if(timer == null) return default(TimeSpan);
            return TimeSpan.FromSeconds(timer.TimeLeft);
        }
        
        /// <summary>
        /// Clear runs before refilling, so entries from a previous challenge or a longer task list
        /// do not remain.
        /// </summary>
        public void Update()
        {
            Clear();
            
            UpdateTasks();
        }

        protected void UpdateTasks()
        {
            var myPlayer = Player;
            var myChallenge = myPlayer.Challenges.MauiChallenge;

            if (myChallenge != null && myChallenge.ActiveTasks != null)
            {
                for (int i = 0; i < myChallenge.ActiveTasks.size; i++)
                {
                    myChallenge.FillTaskView(i, taskViews.RequireByIndex(i));
                }
            }

            // UpdateOverallProgress must run before UpdateStepInfos, which marks steps as reached
            // from CurrentStep.
            UpdateRewards();
            UpdateOverallProgress();

            UpdateStepInfos();
        }

        /// <summary>
        /// Adds one entry per configured step, using the icon of its reward view, or an empty icon
        /// when that reward has none. Steps up to and including CurrentStep count as reached, so
        /// with CurrentStep 1 the first two steps are marked.
        /// </summary>
        private void UpdateStepInfos()
        {
            var myPlayer = Player;
            var myChallenge = myPlayer.Challenges.MauiChallenge;
            if (myChallenge == null)
            {
                return;
            }

            var myChallengeConfig = myChallenge.Config;
            if (myChallengeConfig == null)
            {
                return;
            }

            var challengeSteps = myChallengeConfig.steps;
            for (int stepIndex = 0; stepIndex < challengeSteps.Count; stepIndex++)
            {
                var challengeStepConfig = challengeSteps[stepIndex];
                var reward = MauiChallengeBehaviour.GetRewardView(challengeStepConfig);
                var rewardObject = reward.AsObject() as IHaveIcon;

                var icon = rewardObject != null ? rewardObject.GetIconPath() : AssetUri.Empty;

                stepInfos.Add(new ChallengeStepData
                {
                    icon = icon,
                    isReached = stepIndex <= CurrentStep
                });
            }
        }

        /// <summary>
        /// Splits the challenge rewards. A chest becomes mainReward and the entities of its visible
        /// rewards go into possibleRewards. Any other reward entity is added directly, skipping
        /// duplicates.
        /// </summary>
        void UpdateRewards()
        {
            var myPlayer = Player;
            var myChallenge = myPlayer.Challenges.MauiChallenge;
            if (myChallenge == null)
            {
                return;
            }

            var deposits = DynamicArray<GameEntityTransfer>.Lazy.Get();
            myChallenge.GetReward(deposits);

            var iterator = deposits.GetEnumerator();

            while (iterator.MoveNext())
            {
                var deliveryTransfer = iterator.Current;
                var deliveryEntity = deliveryTransfer.item.entity;

                ItemEntity entityAsItem;

                deliveryEntity.AsItem(out entityAsItem);

                if (entityAsItem != null && entityAsItem.IsChest)
                {
                    mainReward = deliveryEntity;
                    var chest = GameData.Chests.Find(repoChest => repoChest.itemId == deliveryEntity.ID);
                    var possibleRewardsList = DynamicArray<GameEntityCount>.Lazy.Get();
                    if (chest != null)
                    {
                        chest.GetVisibleReward(possibleRewardsList, 3, 2);
                    }
                    possibleRewardsList.Map(possibleRewards, count => count.entity);
                    DynamicArray<GameEntityCount>.Lazy.Return(ref possibleRewardsList);
                }
                else
                {
                    AddToPossibleRewards(deliveryEntity);
                }
            }

            DynamicArray<GameEntityTransfer>.Lazy.Return(ref deposits);
        }

        /// <summary>
        /// Maps the current step and its progress to an overall fraction. On step 0 it is progress
        /// / (duration + 1) * 0.5 + 0.1: duration 9 and progress 5 give 0.35, and full progress
        /// gives 0.55. On step 1 the same ratio is shifted by 0.5 and capped at 1, so progress 5
        /// gives 0.75. Later steps give 1, and a zero duration gives 0 or 0.5. When the challenge,
        /// config or behaviour is missing, OverallProgress keeps its previous value, since Clear
        /// does not reset it.
        /// </summary>
        private void UpdateOverallProgress()
        {
            var myPlayer = Player;
            var myChallenge = myPlayer.Challenges.MauiChallenge;
            if (myChallenge == null)
            {
                return;
            }

            var myChallengeConfig = myChallenge.Config;
            if (myChallengeConfig == null)
            {
                return;
            }

            CurrentStep = myChallenge.CurrentStep;

            var challengeBehaviour = myChallenge.Behaviour as MauiChallengeBehaviour;
            if (challengeBehaviour == null)
            {
                return;
            }

            var stepDuration = myChallenge.StepConfig.duration;
            var stepProgress = challengeBehaviour.Progress;
            switch (CurrentStep)
            {
                case 0:
                    if (stepDuration == 0)
                    {
                        OverallProgress = 0;
                    }
                    else
                    {
                        OverallProgress = stepProgress / (stepDuration + 1f) * 0.5f + 0.1f;
                    }

                    break;

                case 1:
                    if (stepDuration == 0)
                    {
                        OverallProgress = 0.5f;
                    }
                    else
                    {
                        OverallProgress = stepProgress / (stepDuration + 1f) * 0.5f + 0.5f;
                        if (OverallProgress > 1f)
                        {
                            OverallProgress = 1f;
                        }
                    }
                    break;

                default:
                    OverallProgress = 1f;
                    break;
            }
        }

        void AddToPossibleRewards(GameEntity entity)
        {
            if (!possibleRewards.Contains(entity))
            {
                possibleRewards.Add(entity);
            }
        }

        /// <summary>
        /// A negative result from the challenge manager counts as failure.
        /// </summary>
        public bool Collect()
        {
            int collectChallenge = ChallengeManager.Mono.CollectChallengeReward(Player.Challenges.MauiChallenge, false);
            return collectChallenge >= 0;
        }

        /// <summary>
        /// False when the player or challenge is missing, or when any chest reward cannot be
        /// deposited. Rewards that are not chests never block, and a challenge with no rewards
        /// gives true.
        /// </summary>
        public bool CanDepositChest()
        {
            var canDepositRewards = true;
            
            var myPlayer = Player;
            if (myPlayer == null)
            {
                return false;
            }
            
            var myChallenge = myPlayer.Challenges.MauiChallenge;
            if (myChallenge == null)
            {
                return false;
            }

            var deposits = DynamicArray<GameEntityTransfer>.Lazy.Get();
            myChallenge.GetReward(deposits);
            var iterator = deposits.GetEnumerator();
            while (iterator.MoveNext())
            {
                var deliveryTransfer = iterator.Current;
                if (myPlayer.CanDeposit(deliveryTransfer))
                {
                    continue;
                }

                ItemEntity item;
                if (deliveryTransfer.item.entity.AsItem(out item) && item.IsChest)
                {
                    canDepositRewards = false;
                    break;
                }
            }
            DynamicArray<GameEntityTransfer>.Lazy.Return(ref deposits);
            return canDepositRewards;
        }

        public bool CanCollectChallenge()
        {
            var challenge = Player.Challenges.MauiChallenge;
            return challenge != null && challenge.Status == ChallengeStatus.ReadyToCollect;
        }

        /// <summary>
        /// Leaving is refused during the primary tutorial.
        /// </summary>
        public bool CanExit()
        {
            return !Player.Tutorial.IsPrimaryTutorial();
        }

        /// <summary>
        /// Task entries are reset in place rather than dropped, null slots are skipped, and
        /// mainReward is set to GameEntity.Void.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < taskViews.size; ++i)
            {
                if (taskViews.array[i] != null)
                {
                    taskViews.array[i].Clear();
                }
            }

            taskViews.size = 0;
            possibleRewards.Clear();
            stepInfos.Clear();
            
            mainReward = GameEntity.Void;
        }

        /// <summary>
        /// A failure is only logged with its negative error code; nothing is returned to the
        /// caller.
        /// </summary>
        public void SkipTask(MauiChallengeTaskData data)
        {
            int skipResult = ChallengeManager.Mono.SkipTask(data.challengeTask);
            if (skipResult < 0)
            {
                Debug.LogError("Can't skip Maui's challenge task. Error code: " + skipResult);
            }
        }

        /// <summary>
        /// Forces the task's skip timer; a negative result is only logged. MauiChallengeUI calls it
        /// from the exchange's success callback.
        /// </summary>
        public void SpeedUpTask(MauiChallengeTaskData data)
        {
            int speedUpResult = GameService.ActivePlayerService.ForceContract(data.challengeTask.SkipTimer, true);
            if(speedUpResult < 0)
            {
                Debug.LogError("Can't speedup Maui's challenge task. Error code: " + speedUpResult);
            }
        }
    }
}
