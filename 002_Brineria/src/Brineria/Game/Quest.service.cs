/*
 * Runs quest progress for the active player from static state. Initialize runs once: it builds the
 * static quest line and ties building and player-switch events to handlers. Advance pushes
 * progress into challenges, quests and achievements, and RecalculateCompleteQuests then completes
 * finished quests, queues their completion UI, grants rewards and refreshes the active list. Each
 * quest the player's level allows gets a RuntimeTriggersWatcher in questTriggers, which re-checks
 * the quest when its triggers fire. The assist methods pick the first non-additional active quest
 * and pass it to TaskService, and LockQuests defers that work while quest-related entries are
 * still pending in the window queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Behave.Runtime;
using JetBrains.Annotations;
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Commands;
using Brineria.Game.Controllers;
using Brineria.Game.Events;
using Brineria.Game.UI;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.Data;
using UnityEngine;
using Object = System.Object;
using static BRARIMEX.EventList;
using BRARIMEX.Extensions;
using BRARIMEX.Collections;
using Brineria.Game.Data;
using Brineria.Game.Trades;

namespace Brineria.Game {
	public class QuestService {
		/// <summary>
		/// Static, so the setup in Initialize is gated through Property.Set on this flag for the
		/// whole process rather than per instance.
		/// </summary>
		protected static bool initialized;
		/// <summary>
		/// Picks the static line's minimum level: 0 when true,
		/// GameConstants.TUTORIAL_COMPLETE_LEVEL when false.
		/// </summary>
		protected static bool USE_STATIC_TUTORIAL = true;

		/// <summary>
		/// Initialize fills this with only staticQuestLine, and UpdatePlayerQuests iterates it, so
		/// Initialize must run before any quest update.
		/// </summary>
		private static List<IQuestLine> _questLines;
		public static ContentQuestLine contentQuestLine;
		public static StaticQuestLine staticQuestLine;
		/// <summary>
		/// Holds at most one watcher per quest, because SubscribeQuest returns early on a duplicate
		/// context; UnsubscribeQuest and OnQuestActivate remove and dispose entries.
		/// </summary>
		private static DynamicArray<RuntimeTriggersWatcher> questTriggers;

		/// <summary>
		/// Both properties read GameService on every access, so they follow a player switch without
		/// being reset.
		/// </summary>
		public static PlayerService PlayerService { get { return GameService.ActivePlayerService; } }
		public static Player Player { get { return GameService.ActivePlayer; } }

		public static void Initialize() {
			if (Property.Set(ref initialized, true)) {
				staticQuestLine = new StaticQuestLine();
				// With USE_STATIC_TUTORIAL true, the static line starts offering quests from level
				// 0.
				staticQuestLine.MinLevel = USE_STATIC_TUTORIAL ? 0 : GameConstants.TUTORIAL_COMPLETE_LEVEL;
				staticQuestLine.AllQuests = GameData.Quests;
				_questLines = new List<IQuestLine>() { staticQuestLine };

				questTriggers = new DynamicArray<RuntimeTriggersWatcher>();

				IApplicationContext context = Domain.App;
				// Opening or finishing a construction refreshes quests and assist; adding or
				// removing a building advances the BuildingsCount progress; a player switch
				// resubscribes level quests.
				context.Tie(PlayerBuilding.OPEN_STATE_UPDATE, OnOpenConstruction);
				context.Tie(PlayerBuilding.CONSTRUCTION_DONE, OnOpenConstruction);
				context.Tie<PlayerCity, PlayerBuilding>(PlayerCity.BUILDING_ADDED, OnBuildingCountModified);
				context.Tie<PlayerCity, PlayerBuilding>(PlayerCity.BUILDING_REMOVED, OnBuildingCountModified);
				context.Tie(PlayerEvents.SWITCH, OnPlayerSwitch);
			}
		}

		private static void OnOpenConstruction(PlayerBuilding playerBuilding) {
			UpdatePlayerQuestsAndAssist();
		}

		private static void OnBuildingCountModified(PlayerCity city, PlayerBuilding building) {
			Advance(new ConstructionAdvanceData(ConstractionAction.BuildingsCount));
		}

		private static void OnPlayerSwitch(Player player) {
			SubscribeLevelQuests();
			Advance(new ConstructionAdvanceData(ConstractionAction.BuildingsCount));
		}

		public static void OnPlayerLevelUp() {
			SubscribeLevelQuests();
			UpdatePlayerQuests();
		}

		/// <summary>
		/// Watches each quest the player could still take: quests whose level condition exceeds the
		/// level are skipped (a level 5 player skips a level 6 quest), as are done and already
		/// active ones. Returns with no player.
		/// </summary>
		private static void SubscribeLevelQuests() {
			if (Player == null) { return; }
			PlayerQuestLog playerQuests = Player.Quests;

			foreach (IQuestEntity it in GameData.Quests) {
				if (it.Conditions.PlayerLevelCondition() > Player.Level) { continue; }
				if (playerQuests.HasDone(it)) { continue; }
				if (playerQuests.HasActive(it.ID)) { continue; }
				SubscribeQuest(it);
			}
		}


		public static void OnCityVisit() {
		}

		/// <summary>
		/// After refreshing, it moves assist to the next quest only when quests are active, the
		/// primary tutorial is not running, and there is no unfinished intent task to keep.
		/// </summary>
		public static void UpdatePlayerQuestsAndAssist() {
			UpdatePlayerQuests();

			if (Player.Quests.Active.Count > 0 && !Player.Tutorial.IsPrimaryTutorial()) {
				TaskData task = Player.Quests.FindIntentTaskData();
				if (task == null || task.IsComplete) {
					NextQuestAssist();
				}
			}
		}

		/// <summary>
		/// Quest lines offer new quests first; UpdateActiveQuests then reports completed ones,
		/// whose watchers are dropped before tutorial completion, trades, HUD and NPC icons are
		/// refreshed.
		/// </summary>
		public static void UpdatePlayerQuests() {
			for (int i = 0; i < _questLines.Count; i++) {
				IQuestLine line = _questLines[i];
				if (line != null) { line.GetNextQuests(Player); }
			}

			// Pooled buffer: it is handed back at the Return call below, so it must not be used
			// after that.
			DynamicArray<IQuestEntity> completeQuests = DynamicArray<IQuestEntity>.Lazy.Get();
			Player.Quests.UpdateActiveQuests(completeQuests);
			for (int i = 0; i < completeQuests.size; i++) { UnsubscribeQuest(completeQuests.array[i]); }

			PlayerService.UpdateTutorialComplete(false);

			// Village trades are only invalidated when at least one quest completed in this pass.
			if (completeQuests.size > 0) { TradeManager.Mono.InvalidateVillageTrades(); }
			DynamicArray<IQuestEntity>.Lazy.Return(ref completeQuests);

			IHUDWindow hudScreen = WindowService.HUDWindow;
			if (hudScreen != null) { hudScreen.UpdateQuests(); }

			UpdatePeopleIcons();
		}

		private static void UnsubscribeQuest(IQuestEntity quest) {
			// Iterates backwards so that RemoveAt does not shift an unvisited entry into the
			// current index; every watcher for the quest is disposed before removal.
			for (int i = questTriggers.Count - 1; i >= 0; i--) {
				if (questTriggers[i].context == quest) { questTriggers[i].Dispose(); questTriggers.RemoveAt(i); }
			}
		}

		private static void SubscribeQuest(IQuestEntity quest) {
			for (int i = questTriggers.Count - 1; i >= 0; i--) {
				if (questTriggers[i].context == quest) { return; }
			}

			// A quest the player already satisfies gets no watcher.
			if (quest.Satisfy(Player)) return;
			using (DynamicArray<GameTriggerEntity> triggers = DynamicArray<GameTriggerEntity>.Get()) {
				for (int i = 0; i < quest.Conditions.Count; i++) {
					ITriggerable triggerable = quest.Conditions[i] as ITriggerable;
					if (triggerable == null) { continue; }                            // skip not triggerable conditions
					// Only triggerable conditions add triggers, and StaticQuestCondition instances
					// are left out even when triggerable.
					if (triggerable is StaticQuestCondition) { continue; }            // skip static quest conditions
					triggerable.GetGameTriggers(triggers);
				}

				if (triggers.size < 0) { return; }

				RuntimeTriggersWatcher quests = new RuntimeTriggersWatcher(quest);
				questTriggers.Add(quests);
				quests.Subscribe(triggers, GameService.Active);
				quests.trigger += OnQuestActivate;
			}
		}

		/// <summary>
		/// If the quest is still not satisfied, the watcher stays subscribed so that a later
		/// trigger checks it again; otherwise it is removed and disposed before quests are updated.
		/// </summary>
		private static void OnQuestActivate(RuntimeTriggersWatcher runtimeTriggersWatcher) {
			IQuestEntity quest = runtimeTriggersWatcher.context as IQuestEntity;

			if (quest == null || !quest.Satisfy(Player)) { return; }

			questTriggers.Remove(runtimeTriggersWatcher);
			runtimeTriggersWatcher.Dispose();

			UpdatePlayerQuestsAndAssist();
		}

		/// <summary>
		/// A negative TaskService result falls back to NextTaskAssist(false); passing false keeps
		/// NextTaskAssist from calling NextQuestAssist, which called this method.
		/// </summary>
		public static int QuestAssist(QuestData playerQuest) {
			int value = TaskService.QuestAssist(playerQuest);
			return (value >= 0)
				? value
				: NextTaskAssist(false);
		}

		/// <summary>
		/// Returns the first active quest, in Active order, whose assist entity equals the humanoid
		/// itself or its creature entity; quests with no player data or no assist are skipped;
		/// returns null when none match.
		/// </summary>
		public static QuestData FindAssistableQuest(NPCHumanoid humanoid) {
			PlayerQuestLog quests = Player.Quests;
			List<IQuestEntity> entities = quests.Active;
			GameEntity scienceBunny = GameEntity.Creature(humanoid.creatureID);

			GameEntity humanoidEntity = (GameEntity)(humanoid);

			for (int i = 0; i < entities.Count; i++) {
				IQuestEntity entity = entities[i];
				QuestData quest = quests.GetPlayerQuest(entity, true);
				if (quest == null) { continue; }

				QuestAssist assist = quest.QuestEntity.Assist;
				if (assist == null) { continue; }

				if (!assist.Entity.Equals(humanoidEntity) && !assist.Entity.Equals(scienceBunny)) { continue; }

				return quest;
			}

			return null;
		}

		/// <summary>
		/// Yields false when there is no player or achievements log.
		/// </summary>
		public static bool CollectAchievement(IQuestEntity entity) {
			PlayerAchievementsLog achievements = Player?.achievements;
			return (achievements != null) && CollectAchievement(achievements.GetQuest(entity, true));
		}

		/// <summary>
		/// The reward is granted only when CompleteQuest reports success.
		/// </summary>
		public static bool CollectAchievement(QuestData quest) {
			PlayerAchievementsLog achievements = Player?.achievements;
			if (achievements == null) { return false; }
			if (!achievements.CompleteQuest(quest)) { return false; }

			GiveQuestReward(quest);

			return true;
		}

		/// <summary>
		/// Has three paths: a static quest whose OnComplete trigger TaskService processes with a
		/// non-negative status; a static quest with no prize, which queues a plain entry; otherwise
		/// the quest complete window. Every path clears the intent task and grants the reward at
		/// once, not when the UI closes.
		/// </summary>
		protected static void OnQuestComplete(QuestData playerQuest) {
			IQuestEntity quest = playerQuest.QuestEntity;
			HideQuestHint();

			if (FocusService.Mono.UI.Contains(WindowService.StoreUI)) { FocusService.Mono.UI.Blur(true); }

			if (quest is StaticQuestEntity questStatic) {
				if (questStatic.AllowPostQuestTriggers) {
					EventTrigger eventTrigger = questStatic.GetEventTrigger(TriggerType.OnComplete);
					if (eventTrigger != null) {
						IntentService.Task = null;
						int status = TaskService.ProcessTrigger(
							eventTrigger,
							() => NextQuestAssist()
						);
						// With a negative status, the method falls through to the no-prize check
						// and then to the window path.
						if (status >= 0) {
							GiveQuestReward(playerQuest);
							return;
						}
					}
				}

				if (!questStatic.ShowPrize) {
					IntentService.Task = null;
					// Priority -998 is one of the values LockQuests checks, so recalculation and
					// assist wait until this entry completes and calls NextQuestAssist.
					WindowSystem.Mono.Queue.Enqueue(
						new GameQueueObject {
							Priority = -998,
							Delay = .1f,
							Func = x => {
								x.Complete();
								NextQuestAssist();
							}
						}
					);
					GiveQuestReward(playerQuest);
					return;
				}
			}

			IntentService.Task = null;
			WindowSystem.Mono.Queue.Enqueue(
				new GameQueueObject {
					Priority = -998,
					Context = WindowService.QuestCompleteWindow,
					Delay = .1f,
					Func = queueObject => {
						// Sets the quest on the window, focuses it and creates HUD tickets;
						// closing the window disposes them and completes the queue entry, which
						// lifts that entry's hold on LockQuests.
						if (queueObject.Context is IQuestCompleteWindow target) {
							Tickets.Ticket hasFlow = null;
							target.Data.Quest = quest;
							target.Focus(true);

							BRARIMEX.ServiceLocation.Services.Get<SoundManager>().PlaySound("venturecomplete");
							Tickets.Ticket halfVisibleHUD = GameTickets.HalfVisibleHUD.Create();
							Tickets.Ticket blockConstructionHovers = GameTickets.BlockConstructionHoverHighlight.Create();
							(target as uGUIObject).Events.AddEvent(
								uGUIObject.EVENT_CLOSE,
								x => {
									halfVisibleHUD.TryDispose();
									blockConstructionHovers.TryDispose();
									hasFlow.TryDispose();
									queueObject.Complete();
								},
								Extra.YOLO);
						}
					}
				}
			);
			GiveQuestReward(playerQuest);
		}

		/// <summary>
		/// Deposits each reward transfer computed for the player with Quest genesis and emits one
		/// COLLECT_ITEM event per transfer; allowOverflow is passed straight to the deposit.
		/// </summary>
		public static void GiveQuestReward([NotNull] QuestData quest, bool allowOverflow = true) {
			IList<GameEntityTransfer> reward = quest.CalculateReward(Player);
			for (int i = 0; i < reward.Count; i++) {
				GameEntityTransfer it = reward[i];
				PlayerService.Deposit(it, GameTransferGenesis.Quest, allowOverflow);
				PlayerQuestEvent.COLLECT_ITEM.Emit(new PlayerQuestEvent(Player, quest), it.item);
			}
		}

		/// <summary>
		/// Clears the quest marker on every runtime NPC, then marks the NPC of each assisted active
		/// quest. Static quests take part only if they belong to the trade quest line; non-static
		/// quests always do. Nothing happens without player staff.
		/// </summary>
		public static void UpdatePeopleIcons() {
			NpcManager npcManager = BRARIMEX.ServiceLocation.Services.Get<NpcManager>();
			if (npcManager.playerStaff == null) { return; }

			IEnumerable<RuntimeNpc> runtimes = npcManager.GetAllRuntimeNpcs();
			foreach (RuntimeNpc npc in runtimes) {
				npc.SetQuest(null);
			}

			foreach (IQuestEntity it in Player.Quests.Active) {
				if (it is StaticQuestEntity st) {
					if (!st.IsTradeQuestLine) { continue; }
				}

				QuestAssist qa = it.Assist;
				if (qa == null) { continue; }

				RuntimeNpc npcAssisted = GetQuestNpcAssistant(qa);
				if (npcAssisted == null) { continue; }

				npcAssisted.TrySilentSpawnView();
				// The quest is marked not new and shown only when spawning left the NPC with a
				// view.
				if (npcAssisted.HasView) {
					QuestData pq = Player.Quests.GetPlayerQuest(it, true);
					pq.IsNew = false;
					npcAssisted.SetQuest(it);
				}
			}
		}

		/// <summary>
		/// Only a PlayerProf creature maps to an NPC; no creature or any other type gives null.
		/// Runtime NPCs are refreshed from the model before the lookup.
		/// </summary>
		public static RuntimeNpc GetQuestNpcAssistant(QuestAssist assist) {
			object x = Player.Staff.GetPlayerCreature(assist.Entity);
			if (x == null) { return null; }
			NpcManager npcManager = BRARIMEX.ServiceLocation.Services.Get<NpcManager>();
			npcManager.UpdateRuntimeFromModel();

			if (x is PlayerProf) { return npcManager.GetProfessional(x as PlayerProf); }

			return null;
		}

		/// <summary>
		/// Progress goes to challenges, quests and achievements in that order, before the event is
		/// emitted; returns the completed count, or -1 while quests are locked.
		/// </summary>
		public static int Advance(IAdvanceData advanceData) {
			ChallengeManager.Mono.Advance(advanceData);
			Player.Quests.Advance(advanceData);
			Player.achievements.Advance(advanceData);

			// recalculate quest available from advance action
			Player.achievements.UpdateAvailableQuests();

			((IEventDispatcher)Context.Game).Emit(new PlayerAdvanceEvent() {player = Player, data = advanceData});
			return RecalculateCompleteQuests(advanceData);
		}

		/// <summary>
		/// Returns -1 when locked, otherwise the number completed; with two completed quests it
		/// runs OnQuestComplete twice and returns 2. When nothing completed during the primary
		/// tutorial, only the hint is refreshed.
		/// </summary>
		public static int RecalculateCompleteQuests(IAdvanceData advanceData = null) {
			if (LockQuests()) { return -1; }

			DynamicArray<QuestData> completedQuests = DynamicArray<QuestData>.Lazy.Get();
			Player.Quests.ProcessCompleteQuests(completedQuests);

			if (completedQuests.size == 0) {
				if (Player.Tutorial.IsPrimaryTutorial()) { UpdateQuestHint(); }
			}
			else {
				if (QuestFlowService.Mono != null) { QuestFlowService.Mono.OnQuestAdvance(advanceData, completedQuests); }
				for (int i = 0, count = completedQuests.size; i < count; i++) { OnQuestComplete(completedQuests.array[i]); }
				// Runs after the completion handlers so the active list reflects the quests that
				// just finished.
				UpdatePlayerQuests();
			}

			int completedCount = completedQuests.Count;
			DynamicArray<QuestData>.Lazy.Return(ref completedQuests);
			return completedCount;
		}

		/// <summary>
		/// True when any unfinished queue entry has priority -997 or -998, or has a LevelUpManager
		/// or quest complete window as context; an empty queue returns false at once.
		/// </summary>
		public static bool LockQuests() {
			GameQueue queue = WindowSystem.Mono.Queue;
			if (queue.Count < 1) { return false; }

			foreach (GameQueueObject queueObject in queue) {
				if (queueObject.State != GameQueueObjectState.Complete && queueObject.Priority == -997) { return true; }
				if (queueObject.State != GameQueueObjectState.Complete && queueObject.Context is LevelUpManager) { return true; }
				if (queueObject.State != GameQueueObjectState.Complete && queueObject.Priority == -998) { return true; }
				if (queueObject.State != GameQueueObjectState.Complete && queueObject.Context is IQuestCompleteWindow) { return true; }      // wait for quests processing
			}
			return false;
		}


		/// <summary>
		/// Returns -1 when locked or when no quest qualifies, -2 in visit mode, 2 when an
		/// unfinished intent task is kept, and otherwise the QuestAssist result.
		/// </summary>
		public static int NextQuestAssist() {
			if (LockQuests()) { return -1; }
			if (GameService.Active.View.ViewMode == GameViewMode.Visit) { return -2; }

			TaskData activeTask = Player.Quests.FindIntentTaskData();
			if (activeTask != null && !activeTask.IsComplete) {
				return 2;
			}

			UpdatePlayerQuests();

			List<IQuestEntity> entities = Player.Quests.Active;
			// Non-static quests pass because the cast gives null and falls back to true; static
			// quests pass unless they are additional. For [additional static, normal static] the
			// second is chosen.
			IQuestEntity firstEntity = entities.FirstOrDefault(it => !(it as StaticQuestEntity)?.IsAdditionalQuest ?? true);
			if (firstEntity == null) {
				Debug.LogWarning("No active quests!");
				return -1;
			}

			QuestData quest = Player.Quests.GetPlayerQuest(firstEntity, true);
			return QuestAssist(quest);
		}

		/// <summary>
		/// Returns 0 after assisting an unfinished next task. Otherwise it recalculates completions
		/// and returns any non-zero result (a count or -1 for locked); only a zero result reaches
		/// the fallback.
		/// </summary>
		public static int NextTaskAssist(bool fallbackToQuestAssist = true) {
			if (GameService.Active.View.ViewMode == GameViewMode.Visit) { return -2; }

			UpdatePlayerQuests();
			List<IQuestEntity> entities = Player.Quests.Active;
			IQuestEntity firstEntity = entities.FirstOrDefault(it => !(it as StaticQuestEntity)?.IsAdditionalQuest ?? true);
			if (firstEntity == null) {
				Debug.LogWarning("No active quests!");
				return -1;
			}

			// Unlike NextQuestAssist this passes false, and a null result ends with -2.
			QuestData quest = Player.Quests.GetPlayerQuest(firstEntity, false);
			if (quest == null) { return -2; }

			TaskData activeTask = quest.NextTask();
			if (activeTask != null && !activeTask.IsComplete) {
				TaskService.TaskAssist(activeTask);
				return 0;
			}
			else {
				int completed = RecalculateCompleteQuests();
				if (completed != 0) return completed;
			}

			return fallbackToQuestAssist ? NextQuestAssist() : -1;
		}

		public static void NextQuestAssistDelayed(bool recalculateCompleteQuests = true) {
			NextTaskAssistRoutine(recalculateCompleteQuests).AsPromise();
		}

		/// <summary>
		/// After a 0.1 second wait it works at once if unlocked; otherwise WhenFunc waits until
		/// LockQuests turns false, then recalculates if asked and assists.
		/// </summary>
		private static IEnumerator NextTaskAssistRoutine(bool recalculateCompleteQuests) {
			yield return new WaitForSeconds(.1f);

			if (!LockQuests()) {
				if (recalculateCompleteQuests) RecalculateCompleteQuests();
				NextQuestAssist();
				yield break;
			}

			((BRARIMEX.IFuture) Promises.PromiseHelpers.WhenFunc(() => {
				return !LockQuests();
			}))
			.Done(() => {
				if (recalculateCompleteQuests) RecalculateCompleteQuests();
				NextQuestAssist();
			});
		}

		public static void ClearCaches() {
			contentQuestLine?.ClearCaches();
			staticQuestLine?.ClearCaches();
		}

		/// <summary>
		/// Returns 0 so that other hint methods can return it as their result.
		/// </summary>
		public static int HideQuestHint() {
			((IEventDispatcher)Context.Game).Emit(default(HideQuestHintEvent));
			return 0;
		}

		/// <summary>
		/// The hint is hidden when there is no intent task, its data is missing or complete, or
		/// ShowQuestHint returns a negative code.
		/// </summary>
		public static int UpdateQuestHint() {
			IQuestTaskEntity task = IntentService.Task;
			if (task == null) { return HideQuestHint(); }

			TaskData taskData = Player.Quests.FindIntentTaskData();
			if (taskData == null || taskData.IsComplete) { return HideQuestHint(); }

			int value = ShowQuestHint(task, taskData);
			return (value < 0) ? HideQuestHint() : value;
		}

		/// <summary>
		/// Returns -3 when the quest entity has no hint interface and -4 for an empty hint;
		/// otherwise it emits the hint with the current and maximum step and returns 0.
		/// </summary>
		private static int ShowQuestHint(IQuestTaskEntity taskEntity, TaskData task) {
			IHaveHint data = taskEntity.QuestEntity as IHaveHint;
			if (data == null) { return -3; }
			if (TextUtils.IsNullOrEmpty(data.Hint)) { return -4; }

			((IEventDispatcher)Context.Game).Emit(new ShowQuestHintEvent() {
				data = data,
				step = task.Step,
				maxStep = taskEntity.MaxSteps
			});
			return 0;
		}


		//-----------
		//DEBUG

		public static void ForceCompleteQuest(IQuestEntity questEntity) {
			// Recalculation runs only when the forced completion returns a non-negative result.
			if (Player.Quests.ForceCompleteQuest(questEntity) >= 0) { RecalculateCompleteQuests(); }
		}

		/// <summary>
		/// Returns the first StaticQuestEntity in GameData.Quests tagged TUTORIAL_END, or null if
		/// there is none.
		/// </summary>
		public static StaticQuestEntity TutorialCompleteQuest() {
			StaticQuestEntity quest = null;

			foreach (IQuestEntity questEntity in GameData.Quests) {
				if (!(questEntity is StaticQuestEntity static_quest)) { continue; }
				if (!static_quest.HasTag(GameTags.TUTORIAL_END)) { continue; }
				quest = static_quest;
				break;
			}

			return quest;
		}
	}
}
