/*
 * Moves the camera to a character with a quest. It then either clicks the quest icon above them
 * or, for an accurate strategy with an assistable quest, focuses the character directly. Warmup
 * caches the camera, talk window and target view. CheckExecution refuses to run when any of them
 * is missing. DoExecute chains the steps as a promise handed to ExecuteAsync.
 */
using Brineria.Automation;
using Brineria.Game.AI;
using Brineria.Game.Quests;
using Brineria.UI;
using Promises;
using System.Linq;
using BRARIMEX;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.Game.Automation
{
	public class VisitQuestGiver : UnitActionBase
	{
		protected IUIWindow window;
		protected PeopleView peopleView;
		protected CameraControl cameraView;
		
		protected override void Warmup(IAutomationActor actor)
		{
			base.Warmup(actor);
			cameraView = CameraControl.Mono;
			window = WindowService.PeopleTalkWindow;
			// Takes the first cached view whose NPC has a quest entity; null when none does.
			peopleView =  PeopleView.ViewCache.values.FirstOrDefault(x => x.humanoid.RuntimeNpc.QuestEntity != null);
		}

		protected override int CheckExecution(IAutomationActor actor)
		{
			int result = base.CheckExecution(actor);
			// Negative codes mean the action cannot run: the base result passes through first,
			// then -2 means no window, -3 no quest character and -4 no camera.
			if(result < 0)
				return result;
			
			if(window == null)
				return -2;

			if(peopleView == null)
				return -3;

			if(cameraView == null)
				return -4;

			return 0;
		}
		
		protected override int DoExecute(IAutomationActor actor)
		{
			// get close to the character
			cameraView.ViewToPoint(peopleView.transform.position, 30f);
			var viewMotionComplete = cameraView.WaitForMotionComplete();

			var knownPolicy = actor.GetKnownPolicy();
			if (knownPolicy.type != KnownPolicy.Type.Accurate)
			{ //normal quest-following approach
				viewMotionComplete = viewMotionComplete.Then(QuestIconClick);
			}
			else
			{ //accurate approach - interact with the person who has an inbound quest
				// With no assistable quest, the promise only waits for the camera motion.
				var assistableQuest = QuestService.FindAssistableQuest(peopleView.humanoid);

				if(assistableQuest != null)
				{ // skips having to follow a trail and directly interacts with the quest-giving character
					viewMotionComplete = viewMotionComplete.ThenPerformAction(() =>
					{
						peopleView.humanoid.RuntimeNpc.Focuser.Focus();
					});
				}
			}

			return ExecuteAsync(this, viewMotionComplete);
		}
		
		protected IPromise QuestIconClick()
		{
			var attachpt = peopleView.GetIconAttachPoint();
			var screenPos = cameraView.camera.WorldToScreenPoint(attachpt.position);
			
			// simulate a left button single click
			return MouseAutomation.ClickAsync(PointerEventData.InputButton.Left, screenPos);
		}
	}
}
