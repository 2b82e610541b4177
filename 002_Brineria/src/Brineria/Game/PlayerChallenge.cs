/*
 * Runs one challenge of a given type for a player. A challenge is a set of quest-backed tasks plus
 * an optional countdown kept as a commerce game contract, stored only by its ID. StartChallenge
 * clears the earlier tasks and timer, takes the new tasks, links each back to this challenge,
 * starts the timer and emits the step and per-task start events. StopChallenge emits the expire or
 * stop event first and then clears the same state. Status and the progress figures are worked out
 * from the tasks' quests on each read, and advancing and rewards are handed to a behaviour
 * resolved from Type.
 */
using Brineria.MVCS;

using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Serialization;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game
{
    public class PlayerChallenge : Player.Component, ICommerceAgent
    {
        #region fields

        protected ChallengeBehaviour behaviour;

        protected DynamicArray<PlayerChallengeTask> activeTasks;

        public IPackObject Extra;

        #endregion

        #region constructors / destructors

        public PlayerChallenge(Player player)
            : base(player)
        {
            activeTasks = new DynamicArray<PlayerChallengeTask>();
            Extra = PackFactory.Create();
        }

        #endregion

        #region methods

        public ChallengeBehaviour Behaviour
        {
            get
            {
                // Resolved from the factory on first use and cached, so changing Type afterwards
                // keeps the earlier behaviour. The back-reference lets the behaviour reach this
                // challenge.
                if (behaviour == null)
                {
                    behaviour = ChallengeBehaviorFactory.Resolve(Type);
                    behaviour.Challenge = this;
                }
                return behaviour;
            }
        }

        /// <summary>
        /// Тип челленджа [Maui, Tala, Oceanfest, Kakamora]
        /// </summary>
        public ChallengeType Type { get; set; }

        /// <summary>
        /// Текущий шаг
        /// </summary>
        public int CurrentStep { get; protected set; }

        /// <summary>
        /// Ссылка на конфиг [Challenges.xml => ChallengeConfig]
        /// </summary>
        public ChallengeConfig Config { get { return GameData.GetActualChallange(Type); } }

        /// <summary>
        /// Ссылка на описание шага [Challenges.xml => ChallengeConfig.Steps[]]
        /// </summary>
        public ChallengeStepConfig StepConfig { get { return Config.GetStep(CurrentStep); } }

        /// <summary>
        /// ID контракта [PlayerGameContract] для Timer
        /// </summary>
        public int TimerID { get; protected set; }

        public void SetTimerID(int value) { TimerID = value; }

        /// <summary>
        /// Указатель м таймер времени челленджа
        /// </summary>
        public PlayerGameContract Timer 
        {
            // Looked up through the player's commerce on every read. An ID of 0 or less means no
            // timer, and assigning null stores 0.
            get { return TimerID > 0 ? Player.Commerce.GetGameContractByID(TimerID) : null; } 
            set { TimerID = value != null ? value.ID : 0; } 
        }

        /// <summary>
        /// Список активных квестов челленджа
        /// </summary>
        public DynamicArray<PlayerChallengeTask> ActiveTasks
        {
            get { return activeTasks; }
        }

        /// <summary>
        /// Состояние челленджа
        /// </summary>
        public ChallengeStatus Status
        {
            get
            {
                // Disabled when there are no tasks, Active while any task is incomplete, and
                // ReadyToCollect once all are complete. A task with no quest counts as incomplete.
                if (activeTasks == null || activeTasks.size < 1)
                    return ChallengeStatus.Disabled;

                for (int i = 0; i < activeTasks.size; i++)
                {
                    PlayerChallengeTask activeTask = activeTasks.array[i];
                    if (!activeTask.IsComplete)
                        return ChallengeStatus.Active;
                }

                return ChallengeStatus.ReadyToCollect;
            }
        }

        public float ActiveTasksProgress
        {
            get
            {
                if (activeTasks == null)
                    return 0;

                // Returning here also covers an empty task array, so the division below never
                // divides by zero.
                if (Status == ChallengeStatus.Disabled)
                    return 0;

                // Mean of the quests' progress over all tasks. A task without a quest adds nothing
                // but still counts in the divisor: tasks at 0.5 and 1.0 give 0.75, and a third one
                // without a quest brings it down to 0.5.
                float value = 0;
                for (int i = 0; i < activeTasks.size; i++)
                {
                    PlayerChallengeTask activeTask = activeTasks.array[i];
                    if (activeTask.quest != null)
                        value += activeTask.quest.Progress;
                }
                return value / activeTasks.size;
            }
        }

        public float CompleteTasksCount
        {
            get
            {
                if (activeTasks == null)
                    return 0;

                if (Status == ChallengeStatus.Disabled)
                    return 0;

                // Counts completed tasks; the result is always a whole number even though the type
                // is float.
                int value = 0;
                for (int i = 0; i < activeTasks.size; i++)
                {
                    PlayerChallengeTask activeTask = activeTasks.array[i];
                    if (activeTask.IsComplete)
                        value ++;
                }
                return value;
            }
        }

        /// <summary>
        /// Начать челлендж
        /// </summary>
        /// <param name="tasks"></param>
        /// <param name="time">продолжительность челленджа в секундах</param>
        public void StartChallenge(DynamicArray<PlayerChallengeTask> tasks, int time)
        {
            // Clears the earlier tasks and deletes the earlier timer without emitting a stop or
            // expire event.
            InternalStopChallange();

            // The new tasks are appended to this challenge's own array, which is now empty.
            // SetActiveQuests then links each task back to this challenge, so the task's Player
            // resolves.
            activeTasks.AddRange(tasks);
            SetActiveQuests(activeTasks);
            SetDuration(time);

            // Step start is emitted before the task starts, and only after the tasks and timer are
            // in place, so handlers can read both.
            PlayerChallengeEvent.STEP_START.Emit(this);
            
            for (int i = 0; i < tasks.size; i++)
            {
                PlayerChallengeEvent.TASK_START.Emit(new PlayerChallengeEvent(this, tasks.array[i]));
            }
        }
        
        public void SetDuration(int duration)
        {
            // A negative duration creates no timer. Zero or more creates a contract of that many
            // seconds, which is validated and saved before it is started and its ID stored.
            if (duration < 0)
            {
                return;
            }

            var timer = Player.Commerce.CreateGameContract(GameTime.FromSeconds(duration));
            Player.Commerce.ValidateContract(timer);
            Player.Commerce.SaveContract(timer);

            timer.Start();

            Timer = timer;
        }

        /// <summary>
        /// Завершить челлендж
        /// </summary>
        /// <param name="expired">истек выделенное время? при выключении выбирают одну из двух логих шагов</param>
        public void StopChallenge(bool expired = false)
        {
            // The event is emitted before the state is cleared, so handlers still see the tasks
            // and timer that were active.
            if (expired)
            {
                PlayerChallengeEvent.EXPIRE.Emit(this);
            }
            else
            {
                PlayerChallengeEvent.STEP_STOP.Emit(this);
            }

            InternalStopChallange();
        }

        private void InternalStopChallange()
        {
            activeTasks.Clear();
            ClearTimer();
        }

        protected void ClearTimer()
        {
            // Deletes the contract from the player's commerce and then sets the stored ID to 0.
            if (Timer != null)
            {
                Player.Commerce.DeleteContract(Timer);
                Timer = null;
            }
        }

        public bool IsActiveQuest(QuestData quest)
        {
            if (activeTasks == null || quest == null)
            {
                return false;
            }

            // Compares quest references, so only the exact QuestData instance held by a task
            // matches.
            for (int i = 0; i < activeTasks.size; i++)
            {
                if (activeTasks.array[i].quest == quest)
                {
                    return true;
                }
            }

            return false;
        }

        public void SetActiveQuests(DynamicArray<PlayerChallengeTask> value)
        {
            // Takes the array itself rather than a copy. A null array leaves the challenge with no
            // task array at all.
            activeTasks = value;

            if (activeTasks == null)
            {
                return;
            }
            
            for (int i = 0; i < activeTasks.size; i++)
            {
                PlayerChallengeTask playerChallengeTask = activeTasks.array[i];
                playerChallengeTask.Challenge = this;
            }
        }

        public void SetCurrentStep(int value, bool silent = false)
        {
            // Setting the same step again does nothing and emits nothing. With silent set, the
            // step changes without the STEP event.
            if (value == CurrentStep)
                return;

            CurrentStep = value;
            if (!silent)
                PlayerChallengeEvent.STEP.Emit(this);
        }
        
        public void Advance(IAdvanceData advanceData)
        {
            // Reading Behaviour creates the behaviour if needed, and the cached field is used
            // after that.
            if (Behaviour != null)
                behaviour.Advance(advanceData);
        }

        /// <summary>
        /// A challenge adds nothing to the price buffer.
        /// </summary>
        public void GetPrice(DynamicArray<GameEntityCount> buffer)
        {
        }

        public void GetReward(DynamicArray<GameEntityTransfer> reward)
        {
            Behaviour.GetReward(reward);
        }

        #endregion
    }

    public class PlayerChallengeTask
    {
        #region Constructors

        public PlayerChallengeTask()
        {
        }

        #endregion

        #region fields

        public QuestData quest;

        #endregion

        #region properties

        public PlayerChallenge Challenge { get; set; }

        /// <summary>
        /// Needs Challenge set; SetActiveQuests sets it for each task passed to it.
        /// </summary>
        public Player Player { get { return Challenge.Player; } }

        /// <summary>
        /// A task with no quest can always be skipped. Otherwise it can be skipped only while its
        /// quest is incomplete and the quest's entity is not a StaticQuestEntity.
        /// </summary>
        public bool IsSkippable { get { return quest == null || !IsComplete && !(quest.QuestEntity is StaticQuestEntity); } }

        public bool IsComplete { get { return quest != null && quest.IsComplete; } }

        public int SkipTimerID { get; protected set; }

        /// <summary>
        /// Stored by ID like the challenge timer: 0 means none, and each read looks the contract up
        /// through the player's commerce.
        /// </summary>
        public PlayerGameContract SkipTimer { get { return SkipTimerID > 0 ? Player.Commerce.GetGameContractByID(SkipTimerID) : null; } set { SkipTimerID = value != null ? value.ID : 0; } }

        public void SetSkipTimerID(int value) 
        { 
            SkipTimerID = value; 
        }
        #endregion
    }
}
