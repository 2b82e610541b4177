/*
 * Runs timed contracts: TimeContract holds the real deadline, while a Timeline animates a separate
 * view of progress after a forced completion. Start and CompleteByTime reset the view and set the
 * deadline. ForceContract flags forced expiration, snapshots current progress as the view's
 * starting point and plays the timeline. Each OnUpdate advances the timeline and publishes the
 * view's readiness as the IsReady property. Subclasses only supply GetDuration. PlayerGameContract
 * adds creator and executer participants, maps clock or view to a ContractState and prices
 * boosting from the seconds left. TimeContract keeps its flags in a Bit8 and reads time from
 * GameTime.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Brineria.Motion;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Reactive;


namespace Brineria.Game
{
    public abstract class GameContract : RuntimeComponent, INotifyPropertyChanged, IUpdateComponent
    {
        /// <summary>
        /// FORCE_COMPLETE is fetched by name from the PlayerContract event scope and is emitted by
        /// ForceContract with the forced contract as payload.
        /// </summary>
        private static readonly IEventScope route = EventScopeFactory.OfType(typeof(PlayerContract));
        public static readonly EventTemplate<GameContract> FORCE_COMPLETE = (EventTemplate<GameContract>) route.Require("FORCE_COMPLETE");
        /// <summary>
        /// Set by ForceContract and reset by ClearView (via Start, CompleteByTime and Clear). While
        /// set, readiness, activity, progress and time left come from the timeline instead of the
        /// contract clock.
        /// </summary>
        protected bool useView;
        /// <summary>
        /// Real progress fraction (0 to 1) captured by FillView at the moment of forcing; the view
        /// animates from this value up to 1.
        /// </summary>
        protected float viewNormalize;
        /// <summary>
        /// Backing value that OnUpdate passes by reference to reactive.SetProperty together with
        /// the current IsReadyView.
        /// </summary>
        protected bool wasReady;
        protected readonly TimeContract contract;
        protected readonly ReactiveProxy reactive;
        public readonly Timeline timeline;
        public static readonly string IsReadyProperty = "IsReady";

        #region Get/Set
        public TimeContract Data
        {
            get { return contract; }
        }
        #endregion

        #region Constructors

        protected GameContract() : this(new TimeContract())
        {
        }

        /// <summary>
        /// Passes true to the RuntimeComponent base. The timeline and the reactive proxy are
        /// created here, and Dispose releases the proxy.
        /// </summary>
        protected GameContract(TimeContract contract) : base(true)
        {
            this.contract = contract;
            timeline = new Timeline();
            reactive = new ReactiveProxy(this);
        }

        #endregion

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Handlers are attached to the ReactiveProxy, which is the object OnUpdate uses to report
        /// IsReady changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged {
            add { reactive.PropertyChanged += value; }
            remove { reactive.PropertyChanged -= value; }
        }

        #endregion

        /// <summary>
        /// Contract whose duration is read from a live value on every call; while the value is
        /// unset the duration is zero, so progress and deadlines use zero.
        /// </summary>
        public class Anonymous : GameContract
        {
            public readonly LiveValueProxy<TimeSpan> duration;

            public Anonymous()
            {
                duration = new LiveValueProxy<TimeSpan>();
            }

            public override TimeSpan GetDuration()
            {
                return duration.HasValue ? duration.Value : TimeSpan.Zero;
            }

            /// <summary>
            /// The live duration is released only on an explicit dispose, after the base class has
            /// disposed.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if (disposing) {
                    duration.UseNone();
                }
            }
        }

        public abstract TimeSpan GetDuration();

        /// <summary>
        /// Clears the view first so readiness and progress read the real clock again. It then sets
        /// the deadline to now plus the current GetDuration().
        /// </summary>
        public void Start()
        {
            ClearView();
            contract.Start(GetDuration());
        }

        /// <summary>
        /// Expects an absolute Unix deadline. Zero or negative values are ignored and leave the
        /// contract untouched. Otherwise flags are cleared (the completion lock survives), the view
        /// is reset and the deadline is set.
        /// </summary>
        public void CompleteByTime(TimeSpan unix)
        {
            if (unix <= default(TimeSpan))
                return;
            
            ClearView();
            contract.CompleteByTime(unix);
        }

        /// <summary>
        /// Returns false without changing anything only when the contract is ready, the view is on
        /// and the timeline has finished. Otherwise it sets the force flag, which makes
        /// TimeContract ready at once. It then resumes or plays the timeline, turns the view on,
        /// snapshots current progress and emits FORCE_COMPLETE.
        /// </summary>
        public bool ForceContract()
        {
            if (contract.IsReady & useView && timeline.IsComplete) {
                return false;
            }
            
            contract.HasForceExpiration = true;
            timeline.ContinueOrPlay(true);
            useView = true;
            FillView();
            FORCE_COMPLETE.Emit(this);
            return true;
        }

        /// <summary>
        /// Real progress from the contract clock, ignoring the view: 0 before Start, otherwise
        /// clamped to 0 to 1.
        /// </summary>
        public float Progress {
            get { return contract.NormalizeDuration(GetDuration()); }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing) {
                reactive.TryDispose();
            }
        }

        public virtual void Clear()
        {
            contract.Clear();
            ClearView();
        }

        #region Alter

        /// <summary>
        /// With the view on, it is ready only after the timeline reaches 1 and reports completion.
        /// Without the view it uses the contract's IsReady, which already includes forced
        /// expiration.
        /// </summary>
        public bool IsReadyView {
            get {
                return useView ? timeline.Normalized >= 1f && timeline.IsComplete : contract.IsReady;
            }
        }

        /// <summary>
        /// A contract with a deadline counts as active even after the deadline passes. Without a
        /// deadline, it is active only while a forced view is still animating.
        /// </summary>
        public bool IsActiveView {
            get {
                if (contract.IsRunning)
                    return true;

                if (!useView)
                    return false;

                return !timeline.IsComplete;
            }
        }

        /// <returns>
        /// From 0f (start) to 1f (ready)
        /// </returns>
        public float ViewProgress {
            // With the view on, progress goes from the snapshot to 1 along the timeline. Example:
            // forced at 0.4 with the timeline at 0.5 gives 0.4 + 0.6 × 0.5 = 0.7. Without the
            // view, a ready contract reports 1, otherwise its clock fraction.
            get {
                return useView
                    ? timeline.IsComplete ? 1f : viewNormalize + (1f - viewNormalize) * timeline.Normalized
                    : contract.IsReady
                        ? 1f
                        : contract.NormalizeDuration(GetDuration());
            }
        }


        public TimeSpan ViewDuration()
        {
            return GetDuration();
        }

        /// <summary>
        /// With the view on, the full duration is scaled by the view's remaining fraction. Example:
        /// a 100 s duration, snapshot 0.4 and timeline 0.5 give a fraction of 0.3 and 30 s left.
        /// </summary>
        public TimeSpan ViewTimeLeft()
        {
            if (!useView) return contract.TimeLeft;
            var duration = GetDuration().Ticks;
            var unit = 1d - (viewNormalize + (1f - viewNormalize) * timeline.Normalized);

            return new TimeSpan((long) (duration * unit));
        }

        /// <summary>
        /// ForceContract calls this after setting the force flag and starting the timeline, so the
        /// view begins where the real clock stood.
        /// </summary>
        protected void FillView()
        {
            viewNormalize = contract.NormalizeDuration(GetDuration());
        }

        protected void ClearView()
        {
            useView = false;
            viewNormalize = 0f;
        }

        #endregion

        /// <summary>
        /// Advances the timeline by Unity's frame delta, then hands IsReadyView to the proxy under
        /// IsReadyProperty, which is the name watched through the IsReady extension.
        /// </summary>
        public void OnUpdate()
        {
            timeline.Advance(UnityEngine.Time.deltaTime);
            reactive.SetProperty(ref wasReady, IsReadyView, IsReadyProperty);
        }
    }

    /// <summary>
    /// Duration comes from the public field; the parameterless constructor leaves it at
    /// TimeSpan.Zero.
    /// </summary>
    public class ConstantContract : GameContract
    {
        public TimeSpan duration;

        public ConstantContract()
        {
            
        }

        public ConstantContract(TimeSpan duration)
        {
            this.duration = duration;
        }

        public override TimeSpan GetDuration()
        {
            return duration;
        }
    }

    public static class TimeContractExtensions
    {
        /// <summary>
        /// Watches the IsReadyProperty name that OnUpdate reports; immediately is passed straight
        /// to WatchProperty.
        /// </summary>
        public static PropertyWatch IsReady(this GameContract o, PropertyChangedEventHandler e, bool immediately = false)
        {
            return o.WatchProperty(GameContract.IsReadyProperty, e, immediately);
        }
    }

    public class PlayerGameContract : GameContract, ICloneable, IHaveID, IHavePlayer, ICommerceAgent,
        IEquatable<PlayerGameContract>, ICanCopy<PlayerGameContract>, ICloneable<PlayerGameContract>
    {
        public static readonly UID<int> UID = new UIDInt();
        public TimeSpan duration;
        protected Player player;
        protected Player creator;
        protected Player executer;
        protected int creatorID;
        protected int executerID;

        #region ICloneable interface
        
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
        #region Get/Set

        /// <summary>
        /// Reads the active game service's player, or a mock, on every access, so the Player
        /// constructor depends on GameService.Active being available.
        /// </summary>
        protected static UID<int> GameContractUID {
            get { return GameService.Active.GetPlayerOrMock().GameContractUID; }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Draws the next unique ID from that source before storing the player.
        /// </summary>
        public PlayerGameContract(Player player) : this(GameContractUID.Next())
        {
            this.player = player;
        }

        public PlayerGameContract(int uniqueID)
        {
            ID = uniqueID;
        }
        
        #endregion

        public override  TimeSpan GetDuration()
        {
            return duration;
        }
        public int ID { get; set; }
        public Player Player {
            get { return player; }
            set { player = value; }
        }

        /// <summary>
        /// Setting an ID that differs from the cached Creator drops that reference, so the object
        /// and the ID never disagree; setting the same ID keeps it.
        /// </summary>
        public int CreatorID
        {
            get { return creatorID; }
            set
            {
                creatorID = value;
                if (creator != null && !creator.HasSameID(value))
                {
                    creator = null;
                }
            }
        }

        public int ExecuterID
        {
            get { return executerID; }
            set
            {
                executerID = value;
                if (executer != null && !executer.HasSameID(value))
                {
                    executer = null;
                }
            }
        }

        /// <summary>
        /// Sets the reference and its ID together; assigning null resets the ID to 0.
        /// </summary>
        public Player Creator {
            get { return creator; }
            set {
                creator = value;
                creatorID = value != null ? value.ID : 0;
            }
        }

        public Player Executer {
            get { return executer; }
            set {
                executer = value;
                executerID = value != null ? value.ID : 0;
            }
        }
        
        /// <summary>
        /// Checked in priority order: reward used gives Complete, then ready (expired or forced)
        /// gives Ready, then a deadline set gives Working, else Pending.
        /// </summary>
        public ContractState DataState {
            get {
                if (Data.Used) {
                    return ContractState.Complete;
                }

                if (Data.IsReady) {
                    return ContractState.Ready;
                }

                if (Data.IsRunning) {
                    return ContractState.Working;
                }

                return ContractState.Pending;
            }
        }

        /// <summary>
        /// Same order as DataState but uses the view. A forced contract therefore shows Working
        /// until its timeline finishes, while DataState already reports Ready.
        /// </summary>
        public ContractState ViewState {
            get {
                if (Data.Used) {
                    return ContractState.Complete;
                }

                if (IsReadyView) {
                    return ContractState.Ready;
                }

                if (IsActiveView) {
                    return ContractState.Working;
                }

                return ContractState.Pending;
            }
        }

        public bool FinishedByBoosting {
            get { return Data.HasForceExpiration; }
        }

        /// <summary>
        /// Remaining whole seconds, truncated; both force prices are computed from this value.
        /// </summary>
        public int TimeLeft {
            get { return (int)Data.TimeLeft.TotalSeconds; }
        }

        public void UpdateEntity() {
            
        }

        /// <summary>
        /// Resets only the participants. It hides rather than overrides GameContract.Clear, so the
        /// clock and view are reset only when Clear is called through a GameContract reference.
        /// </summary>
        public void Clear()
        {
            creatorID = 0;
            executerID = 0;
            creator = null;
            executer = null;
        }

        /// <summary>
        /// Compares the owning player against the stored ID, so player must be set through the
        /// Player constructor or the Player property.
        /// </summary>
        public bool IsCreator()
        {
            return player.HasSameID(creatorID);
        }

        public bool IsExecuter()
        {
            return player.HasSameID(executerID);
        }

        /// <summary>
        /// True unless the owning player is both creator and executer.
        /// </summary>
        public bool IsExtern()
        {
            return !(IsCreator() && IsExecuter());
        }

        public bool HasCreator(int playerID)
        {
            return creatorID == playerID;
        }

        public bool HasExecuter(int playerID)
        {
            return executerID == playerID;
        }

        public bool TakesPart(Player participant)
        {
            return participant.HasSameID(creatorID) || participant.HasSameID(executerID);
        }

        public int CompleteTime {
            get { return (int) Data.CompleteTime.TotalSeconds; }
        }

        public int GetCoinsPriceToForce()
        {
            return GameBalance.Mono.GetTimeCoinsPrice(TimeLeft);
        }

        public int GetMoneyPriceToForce()
        {
            return GameBalance.Mono.GetTimeMoneyPrice(TimeLeft);
        }

        /// <summary>
        /// Only creator and executer IDs are compared; ID, duration and timing are ignored.
        /// </summary>
        public bool Equals(PlayerGameContract other)
        {
            if (creatorID != other.creatorID)
                return false;

            if (executerID != other.executerID)
                return false;

            return true;
        }

        /// <summary>
        /// Copies participants and duration only; ID, owning player and TimeContract state stay as
        /// they are.
        /// </summary>
        public void Copy(PlayerGameContract other)
        {
            creator = other.creator;
            creatorID = other.creatorID;
            executer = other.executer;
            executerID = other.executerID;
            duration = other.duration;
        }

        /// <summary>
        /// Goes through the Player constructor, so the clone receives a fresh ID from the active
        /// player's UID source rather than this contract's ID.
        /// </summary>
        public PlayerGameContract Clone()
        {
            var c = new PlayerGameContract(player);
            c.Copy(this);
            return c;
        }

        /// <summary>
        /// Appends one coin entry at the current force price without clearing the buffer.
        /// </summary>
        public void GetPrice(DynamicArray<GameEntityCount> buffer)
        {
            buffer.Add(new GameEntityCount(GameEntity.Coins, GetCoinsPriceToForce()));
        }

        public void GetReward(DynamicArray<GameEntityTransfer> buffer)
        {
            
        }
    }

    /// <summary>
    /// Deadline timer: completeTime is an absolute Unix time span, where zero means not started.
    /// state keeps flags in bits 0 (reward received), 6 (forced expiration) and 7 (completion
    /// lock).
    /// </summary>
    public class TimeContract : ICanCopy<TimeContract>
    {
        protected const int REWARD_RECEIVED_STATE_BIT = 0;
        protected const int FORCE_EXPIRATION_STATE_BIT = 6;
        protected const int LOCK_COMPLETION_STATE_BIT = 7;
        private const string CHEAT_TIME = "CHEAT_TIME";

        protected Bit8 state;
        protected TimeSpan completeTime;

        #region Get/Set

        /// <summary>
        /// True whenever a deadline is set, including after it has passed.
        /// </summary>
        public bool IsRunning {
            get { return completeTime.Ticks > 0L; }
        }

        /// <summary>
        /// A forced expiration makes the contract ready regardless of the clock.
        /// </summary>
        public bool IsReady {
            get { return state[FORCE_EXPIRATION_STATE_BIT] || Expired; }
        }

        /// <summary>
        /// Requires a deadline. While the completion lock holds TimeLeft at one second, this stays
        /// false.
        /// </summary>
        public bool Expired {
            get { return completeTime.Ticks > 0L && TimeLeft.Ticks <= 0L; }
        }

        public bool Used {
            get { return state[REWARD_RECEIVED_STATE_BIT]; }
            set { state[REWARD_RECEIVED_STATE_BIT] = value; }
        }

        public bool HasForceExpiration {
            get { return state[FORCE_EXPIRATION_STATE_BIT]; }
            set { state[FORCE_EXPIRATION_STATE_BIT] = value; }
        }

        public bool HasCompletionLock {
            get { return state[LOCK_COMPLETION_STATE_BIT]; }
            set { state[LOCK_COMPLETION_STATE_BIT] = value; }
        }

        public TimeSpan CompleteTime {
            get { return completeTime; }
        }

        /// <summary>
        /// Zero once the deadline has passed, unless the completion lock is on without forced
        /// expiration; then it never drops below one second. Example: 0.3 s left while locked
        /// reports 1 s.
        /// </summary>
        public TimeSpan TimeLeft {
            get {
                var unixNow = GameTime.UnixTime();
                var left = completeTime.CompareTo(unixNow) <= 0 ? TimeSpan.Zero : (completeTime - unixNow);
                var locked = HasCompletionLock && !HasForceExpiration;
                if (locked && left.Ticks < GameTime.TICKS_IN_SECOND)
                    return new TimeSpan(GameTime.TICKS_IN_SECOND);
                return left;
            }
        }

        /// <summary>
        /// Computed as deadline minus remaining time. While time remains this equals the current
        /// Unix time, and after expiry it equals the deadline.
        /// </summary>
        public TimeSpan StartTime {
            get { return CompleteTime - TimeLeft; }
        }

        #endregion

        #region Execution

        /// <summary>
        /// Clears all flags except the completion lock before setting the deadline to
        /// GameTime.UnixNextTime(duration).
        /// </summary>
        public void Start(TimeSpan duration)
        {
            Clear();
            completeTime = GameTime.UnixNextTime(duration);
        }

        public void CompleteByTime(TimeSpan unix)
        {
            Clear();
            completeTime = unix;
        }

        /// <summary>
        /// Removes only the deadline; flags such as Used or forced expiration are kept.
        /// </summary>
        public void Stop()
        {
            completeTime = TimeSpan.Zero;
        }

        /// <summary>
        /// The completion lock is saved before all bits are zeroed and written back afterwards, so
        /// only this flag survives a reset.
        /// </summary>
        public void Clear()
        {
            var lockComplete = HasCompletionLock;
            state.value = 0;
            HasCompletionLock = lockComplete;
            completeTime = TimeSpan.Zero;
        }

        /// <summary>
        /// A negative duration gives 1 and no deadline gives 0. Otherwise the result is 1 −
        /// TimeLeft / duration, clamped to 0 to 1. Example: a 60 s duration with 15 s left gives
        /// 0.75.
        /// </summary>
        public float NormalizeDuration(TimeSpan duration)
        {
            var d = duration.Ticks;
            if (d < 0L)
                return 1f;
            long s = completeTime.Ticks;
            if (s <= 0L)
                return 0f;
            var n = 1d - ((double) TimeLeft.Ticks / d);
            return n <= 0d ? 0f : n >= 1d ? 1f : (float) n;
        }

        /// <summary>
        /// Both Conditional attributes mean calls to this method are compiled only when CHEAT_TIME
        /// or UNITY_EDITOR is defined.
        /// </summary>
        [Conditional(CHEAT_TIME)]
        [Conditional("UNITY_EDITOR")]
        public void AccumulateOffset(TimeSpan delta)
        {
        }

        #endregion

        /// <summary>
        /// Copies the flag byte and the deadline from the other contract.
        /// </summary>
        public void Copy(TimeContract other)
        {
            state = other.state;
            completeTime = other.completeTime;
        }
    }
}
