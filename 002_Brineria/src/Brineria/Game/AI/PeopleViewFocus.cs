using System;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Building.Editing;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Data;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Dialogs;
using Brineria.Game.UI.uGUI.Windows.WorldMap;
using Brineria.MVCS;
using Brineria.UI;
using Promises;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.AI {
	/// <summary>
	/// Focus handling of a person/pet in the world.
	/// A transport focuses its building instead.
	/// Otherwise the view is followed and, outside the tutorial, the player can drag the agent out.
	/// A quest assist or an overriding behavior takes the focus first,
	/// else the agent greets the player unless it is at work.
	/// </summary>
	public class PeopleViewFocus : FocusObject, IFocusProxy {
		public readonly RuntimeNpc runtimeNpc;
		protected ISceneBuildingEditor editor;

		public PeopleViewFocus(RuntimeNpc runtimeNpc) {
			this.runtimeNpc = runtimeNpc;
			defaultScope = FocusService.Mono.UI;
			editor = Services.Get<ISceneBuildingEditor>();
		}

		protected PeopleView peopleView => runtimeNpc.peopleView;

		public object FocusElement => peopleView;

		public System.Collections.IEnumerator OutfitChange(IPrefabSpawnActions spawnActions, Action onComplete) {
			if (peopleView != null && peopleView.humanoid != null) {
				yield return spawnActions.Spawn(peopleView.humanoid.gameObject);
			}
			if (onComplete != null) {
				onComplete();
			}
		}

		public override bool CanGetFocus(FocusScope scope) {
			if (!base.CanGetFocus(scope)) {
				return false;
			}
			return CanGetFocus();
		}

		public bool CanGetFocus() {
			if (editor.InEditMode) {
				return false;
			}
			var hudWindow = WindowService.HUDWindow;
			if (hudWindow != null) {
				switch (hudWindow.Layout) {
				case HUDWindow.Layout.Build: case HUDWindow.Layout.ConstructionPreview:
					return false;
				}
			}
			return true;
		}

		public override bool CanLoseFocus(FocusScope scope, object other) {
			var r = base.CanLoseFocus(scope, other);
			if (!r) {
				return false;
			}
			//We want drag operation immune to focus fighters
			var reason = scope.Reason as UIFocusReason;
			if (reason != null) {
				switch (reason.FocusEventID) {
				case UIFocusEventType.PointerDrag:
					return false;
				}
			}
			return true;
		}

		protected override void GotFocus(FocusScope scope) {
			base.GotFocus(scope);
			if (peopleView == null) {
				return;
			}
			// A transport hands focus to its building's focuser, so nothing below runs: no follow,
			// no drag-out, no greeting.
			if (FocusBuilding()) {
				//windows focus over
				return;
			}
			var behaviorDescription = runtimeNpc.BehaviorController.CurrentBehavior;
			// While the agent is being dragged, following or greeting would fight the drag, so
			// focus is taken without acting.
			if (behaviorDescription != null && behaviorDescription.IsDragged()) {
				//damn, there's a special case
				return;
			}
			peopleView.Follow(true, false);
			if (!HUDWindow.Mono.IsTutorial) {
				// One DragOut is shared by all agents; each focus rebinds its callback and target,
				// so only the latest focused agent is tracked.
				if (PeopleViewFocus.dragOut == null) {
					PeopleViewFocus.dragOut = new DragOut();
				}
				PeopleViewFocus.dragOut.onDragOut = () => Blur();
				// The target is read through a function so the drag-out follows the agent as it
				// moves.
				PeopleViewFocus.dragOut.targetPos.UseFunction(() => peopleView.ObjectWithBounds.GetBounds().BottomCenter());
				PeopleViewFocus.dragOut.Activate();
			}
			// The quest event is emitted even when no assist is shown, so listeners see every
			// focus of an agent with a quest.
			if (runtimeNpc.HasQuest()) {
				RuntimeNpcEvent.QUEST.Emit(runtimeNpc);
				if (ShowQuestAssist()) {
					return;
				}
			}
			// A behavior that overrides focus handles it itself and suppresses the greeting.
			if (behaviorDescription != null && behaviorDescription.FocusOverriden()) {
				behaviorDescription.ProcessFocus();
				return;
			}
			//Override: the greeting is offered unless the NPC is at work.
			bool alwaysOver = true;
			var jobBehavior = behaviorDescription as JobBehaviorDescription;
			if (jobBehavior != null) {
				alwaysOver = false;
			}
			if (alwaysOver) {
				// A placeholder behavior is applied so the greeting is not overwritten by the
				// agent's normal behavior while it plays.
				var behavior = new FakeFlowBehaviorDescription();
				runtimeNpc.BehaviorController.SetNextBehavior(behavior);
				runtimeNpc.BehaviorController.ApplyNextBehavior();
				if (!runtimeNpc.IsBoat()) {
					var normal = runtimeNpc.npcViewSettings.outfitEntity.idleEuler;
					runtimeNpc.GameObject.transform.SetHorizontalEuler(normal, .3f).AsPromise();
				}
				var preferredName = "greet";
				// If the greeting is already playing, no new behavior exit is scheduled; the
				// running one ends it.
				if (!runtimeNpc.animationPlayer.IsPlaying(preferredName)) {
					var found = runtimeNpc.animationPlayer.ForceNext(preferredName, null);
					if (found != null) {
						var idleName = "idle";
						runtimeNpc.animationPlayer.Play(preferredName, idleName, false).AsPromise().Always(
							() => {
								// Default wandering is restored only if nothing replaced the
								// placeholder meanwhile, so a later behavior is not cut short.
								if (runtimeNpc.BehaviorController.CurrentBehavior == behavior) {
									runtimeNpc.SetDefaultWandering(); //quit the behavior.
									runtimeNpc.BehaviorController.ApplyNextBehavior();
								}
							});
					} else {
						//no preferred animation found.
						PromiseHelpers.Delay(3).Always(
							() => {
								if (runtimeNpc.BehaviorController.CurrentBehavior == behavior) {
									runtimeNpc.SetDefaultWandering(); //quit the behavior.
									runtimeNpc.BehaviorController.ApplyNextBehavior();
								}
							});
					}
				}
			}
		}

		bool ShowQuestAssist()
		{
			IQuestEntity statQuestEntity = runtimeNpc.QuestEntity;
			if (statQuestEntity == null) {
				return false;
			}
			QuestData questData = GameService.ActivePlayer.Quests.GetPlayerQuest(statQuestEntity, true);
			var trade = statQuestEntity as StaticQuestEntity;
			if (trade != null) {
				//allow the player to see extraordinary buy speech whenever possible instead of the quest action
				if (trade.IsTradeQuestLine) {
					if (questData != null) {
						TaskData nextTask = questData.NextTask();
						var npc = runtimeNpc as RuntimeProfessional;
						var nextTaskManim = nextTask == null || nextTask.TaskEntity == null ? null : nextTask.TaskEntity.Objective as CreatureObjective;
						// A professional's trader speech is shown unless the next task is a retrieve
						// action, and the method then returns false so no quest assist is added.
						if ((nextTaskManim == null || nextTaskManim.Action != CreatureAction.Hunt) && npc != null) {
							var window = WindowService.ProfBubble;
							var speech = npc.model.Entity == null ? null : npc.model.Entity.GetVillageTraderSpeech();
							window.SetData(new ProfBubbleData {
								prof = npc.model,
									profView = npc,
									speech = TextService.GetText(speech)
							});
							window.Open(true);
							return false;
						}
						// If this agent is already the focused NPC attachment, no assist is
						// offered again.
						PeopleView peopleView = FocusService.Mono.UI.GetAttachment(FocusService.NpcKey) as PeopleView;
						if (peopleView == runtimeNpc.peopleView) {
							return false;
						}
						// Assist indices below zero mean no assist was started.
						if (TaskService.TaskAssist(nextTask) >= 0) {
							return true;
						}
					}
				}
			}
			if (questData != null) {
				return TaskService.QuestAssist(questData) >= 0;
			}
			return TaskService.QuestAssist(statQuestEntity, null) >= 0;
		}

		bool FocusBuilding() {
			if (peopleView == null) {
				return false;
			}
			if (peopleView.humanoid == null) {
				return false;
			}
			if (peopleView.humanoid.RuntimeNpc == null) {
				return false;
			}
			var runtimeTransport = peopleView.humanoid.RuntimeNpc as RuntimeTransport;
			if (runtimeTransport == null) {
				return false;
			}
			var entity = runtimeTransport.model.PlayerBuilding;
			if (entity == null) {
				return false;
			}
			//if it's contracting, show help instead of focusing on it.
			if (entity.Contract != null) {
				//that is, the help is in the primary focus layer.
				//we focus on the entity when the window is close
				//that's undesired unless we'll do a primary-blocking focus
				return false;
			}
			var placingBuilding = entity.GetPlacingBuilding();
			placingBuilding.BuildingIconManager.Focuser.Focus();
			return true;
		}

		protected override void LostFocus(FocusScope scope) {
			base.LostFocus(scope);
			// The shared drag-out is deactivated on any loss of focus, whichever agent activated
			// it.
			if (PeopleViewFocus.dragOut != null) {
				PeopleViewFocus.dragOut.Deactivate();
			}
			if (peopleView != null) {
				peopleView.Follow(false, false);
			}
			var prof = runtimeNpc as RuntimeProfessional;
			if (prof != null) {
				// Professionals get a stop event so their interaction state ends with the focus.
				ProfEvent.STOP_INTERACT.Emit(prof.model.ProfId);
			}
		}

		public static DragOut dragOut;
 	}
}
