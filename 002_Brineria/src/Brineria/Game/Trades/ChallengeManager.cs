/*
 * Keeps a player's challenges in step with game state. Awake registers the component with the
 * service locator, and Initialize runs its setup once. InitializeChallenges then walks the stored
 * challenges, restores their timers and sends each one through InitializeChallenge.
 * InitializeChallenge either starts a disabled challenge or parks it on a watcher: an availability
 * watcher while its conditions fail, or an activation watcher while it waits for triggers. The
 * watcher callbacks later re-enter InitializeChallenge or StartChallenge. Most state changes only
 * set the dirty bit in flags, and LateUpdate turns that bit into one ValidateChallenges pass.
 * Initialize must run before any watcher code, because it creates both watcher arrays.
 */
using System;
using System.ComponentModel;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.MVCS;
using Brineria.UI;
using Newtonsoft.Json;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using Context = Brineria.MVCS.Context;

namespace Brineria.Game.Trades {
	[RequireEditor(typeof(ChallengeManager))]
	public class ChallengeManager : MonoBehaviour {

		/// <summary>
		/// Bit index in flags that marks challenge statuses for rechecking; many handlers set it,
		/// and only ValidateChallenges clears it.
		/// </summary>
		protected const int CHALLENGE_DIRTY = 0;

		// Singleton instance
		protected static ChallengeManager mono;

		/// <summary>
		/// Asks the service locator on every access until it gets a non-null instance, then caches
		/// it.
		/// </summary>
		public static ChallengeManager Mono { get { if (mono == null) { mono = Services.Get<ChallengeManager>(); } return mono; } }

		/// <summary>
		/// LateUpdate tests the whole value, so any set bit calls Validate, but Validate only acts
		/// on CHALLENGE_DIRTY.
		/// </summary>
		protected Bit8 flags;

		/// <summary>
		/// Each entry's context is the challenge it watches. The lookups in the Subscribe methods
		/// keep each array to at most one watcher per challenge.
		/// </summary>
		private DynamicArray<RuntimeTriggersWatcher> activationWatchers;
		private DynamicArray<RuntimeTriggersWatcher> availabilityWatchers;

		protected void Awake() {
			Services.Bind<ChallengeManager>().ToConstant(this);
		}

		private void LateUpdate() {
			// Check if we should run dirty validation
			if (flags.value != 0) {
				Validate();
			}
		}

		protected bool initialized;
		public void Initialize() {
			// Property.Set returns false when the value was already true, so a second call
			// skips the level-up handler, watcher and challenge setup.
			if (!Property.Set(ref initialized, true)) {
				return;
			}

			// A level-up may newly satisfy challenge conditions, so it only marks the state dirty
			// for the next pass.
			Context.Game.Tie<Player>(Game.Player.LEVEL_UP, OnLevelUp);

			availabilityWatchers = availabilityWatchers ?? new DynamicArray<RuntimeTriggersWatcher>();
			// Any watcher still in an array is disposed before the array is emptied, so it cannot
			// fire callbacks later.
			ClearWatchers(availabilityWatchers);

			activationWatchers = activationWatchers ?? new DynamicArray<RuntimeTriggersWatcher>();
			ClearWatchers(activationWatchers);

			// Makes sure these three challenge types exist for the player, then drops any Tala
			// challenge from the active list.
			Challenges.RequireChallenge(ChallengeType.Maui);
			Challenges.RequireChallenge(ChallengeType.OceanFest);
			Challenges.RequireChallenge(ChallengeType.Kakamora);
			ForceRemoveChallange(ChallengeType.Tala);
		}

		/// <summary>
		/// A type the player does not have is ignored.
		/// </summary>
		protected void ForceRemoveChallange (ChallengeType type)
		{
			var challenge = this.Challenges.GetChallenge (type);
			if (challenge != null) 
				this.Challenges.ActiveChallenges.Remove (challenge);
		}

		/// <summary>
		/// Disposes each watcher in the used range, from 0 to size minus 1, and then empties the
		/// array.
		/// </summary>
		private void ClearWatchers(DynamicArray<RuntimeTriggersWatcher> watchers) {
			for (var i = 0; i < watchers.size; i++) {
				watchers.array[i].TryDispose();
			}
			watchers.Clear();
		}

		public PlayerService PlayerService => GameService.ActivePlayerService;
		public Player Player => PlayerService.GetPlayerOrMock();
		private PlayerChallenges Challenges => Player.Challenges;

		/// <summary>
		/// Needs Initialize to have run first, since InitializeChallenge may add to the watcher
		/// arrays that Initialize creates.
		/// </summary>
		public void InitializeChallenges() {
			var challenges = Challenges.ActiveChallenges;
			// Walks backwards so that RemoveAt(n) on a challenge without config does not shift
			// entries that have not been visited yet.
			for (var n = challenges.size - 1; n >= 0; n--) {
				var challenge = challenges.array[n];

				var config = challenge.Config;
				if (config == null) {
					Challenges.ActiveChallenges.RemoveAt(n);
					continue;
				}

				switch (challenge.Status) {
					case ChallengeStatus.Active: {
						// An active challenge restored without a timer gets one from its
						// configured duration; a duration of 0 or less leaves it untimed.
						if (challenge.Timer == null) {
							var duration = ChallengeTools.Mono.ChallengeDuration(config);
							if (duration > 0) {
								challenge.SetDuration(duration);
							}
						}
						break;
					}
					case ChallengeStatus.Disabled: {
						// When the behaviour asks for it, the assigned professional's NPC view is
						// despawned before the assignment is removed.
						if (challenge.Behaviour.ForceRemoveAssignedProf()) {
							var professional = challenge.Behaviour.GetAssignedProf(false);
							if (professional != null) {
								var profRef = NpcManager.Mono.GetProfessional(professional);
								if (profRef != null) {
									profRef.TryDespawnView();
								}
							}
							challenge.Behaviour.RemoveAssignedProf();
						}
						break;
					}
				}

                InitializeChallengeQuests(challenge);
			}

			// This second pass runs after every challenge's quests are initialized. A timer that
			// is already ready calls the completion handler at once; otherwise the handler is
			// registered for later.
			for (var n = challenges.size - 1; n >= 0; n--) {
				var challenge = challenges.array[n];

				var timer = challenge.Timer;
				if (timer != null) {
					if (timer.IsReadyView) {
						OnChallengeTimerComplete(timer, null);
					} else {
						timer.IsReady(OnChallengeTimerComplete);
					}
				}

				InitializeChallenge(challenge);
			}

			// Validates at once instead of waiting for LateUpdate; this also clears the dirty bit.
			ValidateChallenges();
		}

		/// <summary>
		/// A static quest gets its entity looked up again by ID. The entity is assigned only when
		/// ValidateQuestEntity accepts it; otherwise the quest keeps the entity it had. Every quest
		/// is then initialized against the current player.
		/// </summary>
		private void InitializeChallengeQuests(PlayerChallenge challenge)
		{
            for (int i = 0; i < challenge.ActiveTasks.size; ++i)
            {
                var task = challenge.ActiveTasks.array[i];
                var quest = task.quest;

                var staticQuestPair = quest as StaticPlayerQuest;
                if (staticQuestPair != null)
                {
                    var questEntity = GameData.Quests.GetByID(staticQuestPair.QuestEntityId);

                    if (staticQuestPair.ValidateQuestEntity(questEntity))
                    {
                        staticQuestPair.QuestEntity = questEntity;
                    }
                }

                quest.Initialize(Player);
            }
        }

		/// <summary>
		/// Called at startup, by ValidateChallenges for each disabled challenge, after a stop and
		/// when an availability watcher fires. Repeated calls are tolerated because the Subscribe
		/// methods skip a challenge that already has a watcher.
		/// </summary>
		public void InitializeChallenge(PlayerChallenge challenge) {
			var config = challenge.Config;
			if (config == null) {
				Debug.LogError("can't find challenge config " + challenge.Type);
				return;
			}

            challenge.Behaviour.OnInitializeHandler();

            // Example: a disabled challenge whose conditions hold and that has AutoStartChallenge
            // starts at once; without that setting it waits on an activation watcher. If the
            // conditions fail, it gets an availability watcher whatever its status.
            if (config.conditions.SatisfyAll(Player)) {
				if (challenge.Status == ChallengeStatus.Disabled) {
					if (config.AutoStartChallenge) {
						// During the primary tutorial nothing starts and no watcher is added; a
						// later validation pass tries again.
						var canStart = challenge.Status == ChallengeStatus.Disabled && !Player.Tutorial.IsPrimaryTutorial();
						if (canStart)
							StartChallenge(challenge);
					}
					else {
						SubscribeActivation(challenge);
					}
				}
			}
			else {
				SubscribeAvailability(challenge);
			}

			// A task whose skip cooldown has already finished is handled now; any other task with
			// a skip timer gets a callback for when its timer is ready.
			if (challenge.Status != ChallengeStatus.Disabled) {
				for (var i = 0; i < challenge.ActiveTasks.size; ++i) {
					var task = challenge.ActiveTasks.array[i];
					if (task.SkipTimer != null) {
						if (task.SkipTimer.Data.IsReady) {
							OnTaskCooldown(task);
						}
						else {
							task.SkipTimer.IsReady((sender, args) => {
								OnTaskCooldown(task);
							});
						}
					}
				}
			}

			// Emitted on every call, including the repeated calls from validation passes.
			PlayerChallengeEvent.INITIALIZED.Emit(challenge);
		}

		// == Availability watchers ==

		private void SubscribeAvailability(PlayerChallenge challenge) {
			var config = challenge.Config;

			for (var n = 0; n < availabilityWatchers.size; ++n) {
				var watcher = availabilityWatchers.array[n];
				if (watcher.context == challenge) return;
			}

			// Pooled list, given back to the pool at the end of the method.
			var triggerEntities = DynamicArray<GameTriggerEntity>.Lazy.Get();

			// Conditions that are not ITriggerable add no triggers. If no condition adds one, no
			// watcher is made, and the challenge is only rechecked when InitializeChallenge runs
			// again, for example from ValidateChallenges while it is disabled.
			for (var i = 0; i < config.conditions.size; ++i) {
				var triggerable = config.conditions.array[i] as ITriggerable;
				if (triggerable != null) {
					var result = triggerable.GetGameTriggers(triggerEntities);
					if (!result) {
						Debug.LogError("Trigger: Can't convert " + triggerable + "to trigger");
					}
				}
			}

			if (triggerEntities.size > 0) {
				var watcher = new RuntimeTriggersWatcher(challenge);
				availabilityWatchers.Add(watcher);
				watcher.trigger += OnChallengeAvailableTriggered;
				watcher.Subscribe(triggerEntities, GameService.Active);
			}

			DynamicArray<GameTriggerEntity>.Lazy.Return(ref triggerEntities);
		}

		// == Availability handlers ==

		private void OnChallengeAvailableTriggered(RuntimeTriggersWatcher watcher) {
			var challenge = watcher.context as PlayerChallenge;
			// A trigger can fire before all conditions hold; in that case the watcher stays
			// registered until SatisfyAll passes.
			if (challenge == null || !challenge.Config.conditions.SatisfyAll(Player)) return;
			availabilityWatchers.Remove(watcher);
			InitializeChallenge(challenge);
			watcher.TryDispose();
		}

		// == Activation watchers ==

		private void SubscribeActivation(PlayerChallenge challenge) {
			for (var n = 0; n < activationWatchers.size; ++n) {
				var watcher = activationWatchers.array[n];
				if (watcher.context == challenge) return;
			}

			// Unlike the availability path, this subscribes to config.gameTriggers directly, even
			// when that list is empty.
			var config = challenge.Config;
			var newWatcher = new RuntimeTriggersWatcher(challenge);
			activationWatchers.Add(newWatcher);
			newWatcher.trigger += OnChallengeActiveTriggered;
			newWatcher.Subscribe(config.gameTriggers, GameService.Active);
		}

		private void UnsubcribeActivation(PlayerChallenge challenge) {
			// Disposes and removes only the first watcher found for the challenge; if there is
			// none, nothing happens.
			for (int i = activationWatchers.size - 1; i >= 0; i--) {
				var watcher = activationWatchers.array[i];
				if (watcher.context == challenge) {
					watcher.TryDispose();
					activationWatchers.RemoveAt(i);
					break;
				}
			}
		}

		// == Activation handlers ==

		private void OnChallengeActiveTriggered(RuntimeTriggersWatcher watcher) {
			// Removing the watcher first means the UnsubcribeActivation call inside StartChallenge
			// cannot find and dispose it; this handler decides what happens to it below.
			activationWatchers.Remove(watcher);
			var challenge = watcher.context as PlayerChallenge;
			if (challenge != null) {
				StartChallenge(challenge);
				// A start that did not happen keeps the watcher subscribed for a later trigger.
				if (challenge.Status == ChallengeStatus.Disabled) {
					activationWatchers.Add(watcher);
					return;
				}
			}
			watcher.Dispose();
		}

		/// <summary>
		/// Starts only a disabled challenge that has a config and whose behaviour allows the start.
		/// Each quest generated by ChallengeTools becomes a task holding an initialized
		/// ContentPlayerQuest, and the behaviour receives the whole task list. If generation yields
		/// nothing, an error is logged and the challenge stays disabled.
		/// </summary>
		public void StartChallenge(PlayerChallenge challenge) {
			if (challenge.Status != ChallengeStatus.Disabled) return;

			var config = challenge.Config;
			if (config == null) {
				Debug.LogError("can't find challenge config " + challenge.Type);
				return;
			}

			if (!challenge.Behaviour.CanStart()) {
				Debug.Log("Challeng's behaviour blocked challenge start " + challenge.Type);
				return;
			}

			var quests = DynamicArray<ContentQuestEntity>.Lazy.Get();
			ChallengeTools.Mono.GenerateChallenge(challenge, quests);

			// The pooled list is returned on this early exit as well.
			if (quests.size <= 0) {
				DynamicArray<ContentQuestEntity>.Lazy.Return(ref quests);
				Debug.LogError("can't generate challenge " + challenge.Type);
				return;
			}

			var playerChallengeTasks = DynamicArray<PlayerChallengeTask>.Lazy.Get();
			for (var i = 0; i < quests.size; ++i) {
				var questEntity = quests.array[i];
				var quest = new ContentPlayerQuest(questEntity);
				quest.Initialize(Player);
				var task = new PlayerChallengeTask { quest = quest };

				playerChallengeTasks.Add(task);
			}

			DynamicArray<ContentQuestEntity>.Lazy.Return(ref quests);
			UnsubcribeActivation(challenge);

			challenge.Behaviour.StartChallenge(playerChallengeTasks);
            QuestService.Advance(InventoryAdvanceData.HaveItem(GameEntityCount.Void));

            DynamicArray<PlayerChallengeTask>.Lazy.Return(ref playerChallengeTasks);

			// The timer is read after the behaviour has started the challenge, so a timer that the
			// start created also gets the completion handler.
			if (challenge.Timer != null) {
				challenge.Timer.IsReady(OnChallengeTimerComplete);
			}

			flags[CHALLENGE_DIRTY] = true;
		}

		/// <summary>
		/// Only marks the state dirty; ValidateChallenges deals with the expired timer on the next
		/// LateUpdate.
		/// </summary>
		private void OnChallengeTimerComplete(object sender, PropertyChangedEventArgs args) {
			flags[CHALLENGE_DIRTY] = true;
		}

		public void Advance(IAdvanceData advanceData) {
			Challenges.Advance(advanceData);
		}

		/// <summary>
		/// Returns -1 when the challenge is not active and passes on any negative result from the
		/// behaviour. On success it registers the cooldown callback on the task's skip timer, if
		/// there is one.
		/// </summary>
		public int SkipTask(PlayerChallengeTask task) {
			var challenge = task.Challenge;
			if (challenge.Status != ChallengeStatus.Active) return -1;

			var result = challenge.Behaviour.SkipTask(task);
			if (result < 0) return result;

			if (task.SkipTimer != null) {
				task.SkipTimer.IsReady((sender, args) => {
					OnTaskCooldown(task);
				});
			}

			return result;
		}

		/// <summary>
		/// Emits TASK_SPEEDUP only for a forced expiration, deletes the timer's contract and clears
		/// it. The behaviour is told about the cooldown even when the task had no timer.
		/// </summary>
		private void OnTaskCooldown(PlayerChallengeTask task) {
			if (task.SkipTimer != null) {
				if (task.SkipTimer.Data.HasForceExpiration) {
					PlayerChallengeEvent.TASK_SPEEDUP.Emit(new PlayerChallengeEvent(task.Challenge, task));
				}
				Player.Commerce.DeleteContract(task.SkipTimer);
				task.SkipTimer = null;
			}
			task.Challenge.Behaviour.OnTaskCooldown(task);
		}

		public void DispatchChallengeComplete(PlayerChallenge challenge) {
			QuestService.Advance(ChallengeAdvanceData.Complete((int)challenge.Type));
			PlayerChallengeEvent.STEP_DONE.Emit(challenge);
			flags[CHALLENGE_DIRTY] = true;
		}

		// Returns 0 for success
		public int CollectChallengeReward(PlayerChallenge challenge, bool force = false) {
			// force skips the status check.
			if (!force && challenge.Status != ChallengeStatus.ReadyToCollect) {
				return -1;
			}

			using (var transfers = DynamicArray<GameEntityTransfer>.Get()) {
				challenge.GetReward(transfers);

				// Every transfer is checked before any deposit, so a reward is paid in full or not
				// at all. Example: with three transfers where the second cannot be deposited, the
				// method returns ~1, which is -2, and deposits nothing.
				for (var i = 0; i < transfers.size; ++i) {
					var transfer = transfers.array[i];
					if (!Player.CanDeposit(transfer)) {
						// Return the complement of the index of the first item we cannot handle.
						return ~i;
					}
				}

				for (var i = 0; i < transfers.size; ++i) {
					var transfer = transfers.array[i];
					PlayerService.Deposit(transfer, GameTransferGenesis.Reward, false);
				}

				ChallengeTools.Mono.DispatchEarnItems(challenge, transfers);
			}

			if (challenge.Type == ChallengeType.Maui) {
				// Advance the UIAdvanceData once per collect
				QuestService.Advance(UIAdvanceData.OpenMauiChallenge(Player.City));
			}

			PlayerChallengeEvent.COLLECT.Emit(challenge);
			QuestService.Advance(ChallengeAdvanceData.CollectReward((int)challenge.Type));
			// Stopping runs InitializeChallenge again, so the challenge may restart or get a
			// watcher straight away.
			StopChallange(challenge);

			flags[CHALLENGE_DIRTY] = true;
			return 0;
		}

		public void StopChallange(PlayerChallenge challenge) {
			// The behaviour's stop handler runs before the challenge's own stop.
			challenge.Behaviour.StopChallengeHandler();
			challenge.StopChallenge();

			InitializeChallenge(challenge);

			flags[CHALLENGE_DIRTY] = true;
		}

		// == Level watchers ==

		private void OnLevelUp(Player player) {
			flags[CHALLENGE_DIRTY] = true;
		}

		public void Invalidate() {
			flags[CHALLENGE_DIRTY] = true;
		}

		private void Validate() {
			if (flags[CHALLENGE_DIRTY]) ValidateChallenges();
		}

		private void ValidateChallenges() {
			// The flag is cleared first, so a handler in this pass that sets it again schedules
			// another pass for the next LateUpdate instead of being lost.
			flags[CHALLENGE_DIRTY] = false;

			var challenges = Challenges.ActiveChallenges;
			for (var i = 0; i < challenges.size; ++i) {
				var challenge = challenges.array[i];

				// A disabled challenge is routed again, which may start it. An active challenge
				// with a ready timer expires. A collectable one expires only if its behaviour asks
				// for it. Any other status is ignored.
				switch (challenge.Status) {
					case ChallengeStatus.Disabled: {
						InitializeChallenge(challenge);
						break;
					}
					case ChallengeStatus.Active: {
                        if (challenge.Timer != null && challenge.Timer.Data.IsReady) {
                            challenge.Behaviour.OnTimerExpired();
                        }
                        break;
					}
					case ChallengeStatus.ReadyToCollect: {
                        if (challenge.Behaviour.ForceCloseExpiredChallenge())
                        {
                            if (challenge.Timer != null && challenge.Timer.Data.IsReady)
                            {
                                challenge.Behaviour.OnTimerExpired();
                            }
                        }

                        break;
					}
                } 
			}
		}

		/// <summary>
		/// debug method for forcing the maui challenge to be availiable by quest
		/// </summary>
		/// <param name="tagID"></param>
		public void ForceActivateMauiChallengeByQuest(int tagID) {
			var playerChallenge = Challenges.MauiChallenge;
			if (playerChallenge == null || playerChallenge.Status == ChallengeStatus.ReadyToCollect) {
				return;
			}

            // Example: tagID 3 gives the tag "MAUIS_CHALLENGE_3". The method returns early when
            // every active task already carries the tag. Otherwise every static quest with the tag
            // becomes a task, and the behaviour is started directly, without StartChallenge's
            // checks.
            var tag = (Tag)("MAUIS_CHALLENGE_" + tagID);

			if (playerChallenge.Status == ChallengeStatus.Active) {
				bool findAll = true;

				// A task whose quest entity is not a StaticQuestEntity counts as a mismatch and
				// ends the scan.
				for (int i = 0; findAll && i < playerChallenge.ActiveTasks.size; ++i) {
					var activeTask = playerChallenge.ActiveTasks.array[i];
					var quest = activeTask.quest.QuestEntity as StaticQuestEntity;
					if (quest != null) {
						findAll &= quest.HasTag(tag);
					}
					else {
						findAll = false;
					}
				}

				if (findAll) {
					return;
				}
			}
			
			var tasks = DynamicArray<PlayerChallengeTask>.Lazy.Get();
			var e = GameData.Quests.GetEnumerator();
			while (e.MoveNext()) {
				var quest = e.Current as StaticQuestEntity;
				if (quest == null || !quest.HasTag(tag)) {
					continue;
				}

				var questData = new StaticPlayerQuest(quest);
				questData.Initialize(Player);
				var task = new PlayerChallengeTask {quest = questData};
				tasks.Add(task);
			}

			UnsubcribeActivation(playerChallenge);
			playerChallenge.Behaviour.StartChallenge(tasks);
			QuestService.Advance(InventoryAdvanceData.HaveItem(GameEntityCount.Void));

			DynamicArray<PlayerChallengeTask>.Lazy.Return(ref tasks);
		}


		/// <summary>
		/// Only for an active challenge: sets every task of every active quest to its MaxSteps,
		/// then tells the behaviour that all quests are complete.
		/// </summary>
		public void ForceCompleteChallenge(PlayerChallenge playerChallenge) {
			if (playerChallenge == null || playerChallenge.Status != ChallengeStatus.Active) {
				return;
			}

			for (int i = 0; i < playerChallenge.ActiveTasks.size; ++i) {

				var quest = playerChallenge.ActiveTasks.array[i].quest;
				for (int j = 0; j < quest.QuestEntity.Tasks.Count; j++) {
					var task = quest.QuestEntity.Tasks[j] as IQuestTaskEntity;
					var questTask = quest.GetTask(task, true);
					if (questTask != null) {
						questTask.SetStep(questTask.MaxSteps);
					}
				}
			}

			playerChallenge.Behaviour.OnAllQuestsComplete();
		}

	}
}
