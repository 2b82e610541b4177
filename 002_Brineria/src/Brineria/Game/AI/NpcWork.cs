/*
 * Handles a player's click on a decor waypoint by assigning its job to this NPC. OnDecor takes the
 * waypoint's existing job or asks DecorManager to create one, and stops if neither exists. Only
 * professionals who are not busy go on; a busy one just takes focus. If the shared professional
 * context window exists, the NPC walks over when its action is clicked; otherwise the NPC speaks a
 * line and then walks. Every path that starts the job queues a player-initiated
 * JobBehaviorDescription before applying it, so the job replaces the current behavior.
 */
using Brineria.Game.AI.Runtime;
using Brineria.Game.Jobs;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using Brineria.UI;
using Promises;
using UnityEngine;
using Brineria.ResourceSystem;
using RuntimeProfessional=Brineria.Game.AI.Runtime.RuntimeProfessional;

namespace Brineria.Game.AI
{
	public class NpcWork {
		public readonly RuntimeNpc runtimeNpc;

		public NpcWork(RuntimeNpc runtimeNpc) {
			this.runtimeNpc = runtimeNpc;
		}

		public RuntimeProfessional RuntimeProfessional {
			get { return runtimeNpc as RuntimeProfessional; }
		}

		public void OnDecor(Waypoint waypoint) {
			var humanoid = runtimeNpc.humanoid;

			// A waypoint without a stored job gets one from DecorManager; a null from both ends
			// the method with an error.
			var outcome = waypoint.RuntimeJob;
			if(outcome == null) {
				outcome = DecorManager.Mono.AutoCreateJob(waypoint);
			}

			if( outcome == null ) {
				Debug.LogError("UNABLE TO RETRIEVE RUNTIME JOB FROM DECOR");
				return;	
			}
			
			var decor = outcome.decor;


			// Holding right Shift drags the character to the job's own waypoint and starts the
			// job. The method carries on below either way.
			if( Input.GetKey(KeyCode.RightShift) ) {
				humanoid.view.DragCharacterTo(outcome.waypoint).Done(() => {
					runtimeNpc.BehaviorController.SetNextBehavior(
						new JobBehaviorDescription(outcome, JobInitiator.Player)
					);
					runtimeNpc.BehaviorController.ApplyNextBehavior();
				});
			}

			if( RuntimeProfessional == null ) {
				Debug.LogError("TODO: only profs can work now");
				return;	
			}

			var runtimeProf = RuntimeProfessional;
			
			// A busy professional only takes camera focus, and no job is queued.
			if(runtimeProf.model.OccupationStatus == OccupationStatus.Busy) {
				runtimeNpc.Focuser.Focus();
				return;
			}

			var window = InitProfWindow(runtimeProf, decor);
			if( window != null ) {
				// The handler clears itself first, so a second click cannot start another drag.
				// Switching the layout to Moving happens before the drag begins.
				window.OnDoClick = () => {
					window.OnDoClick = null;
					window.Layout = uGUIProfContextWindow.LayoutType.Moving;	
					humanoid.view.DragCharacterTo(waypoint).ThenPerformAction(() => {
					    runtimeNpc.Focuser.Focus();
						
					    runtimeNpc.BehaviorController.SetNextBehavior(
					        new JobBehaviorDescription(outcome, JobInitiator.Player)
					    );
					    runtimeNpc.BehaviorController.ApplyNextBehavior();
					});
				};
				// Marks a non-flow window as open in the shared game state before the window takes
				// focus.
				GameStateService.Mono.Union.SetValue(
					GameStateProperties.NON_FLOW_WINDOW_OPEN, true
				);
				window.Focus();
			} else {
				// Blurring before the drag lets the walk run with no focus on the NPC.
				NpcDialog.Talk(runtimeNpc, "I can help you fix it!").ThenPerformAction(() => {
					runtimeNpc.Focuser.Blur();
					humanoid.view.DragCharacterTo(waypoint).Done(() => {
						runtimeNpc.BehaviorController.SetNextBehavior(
							new JobBehaviorDescription(outcome, JobInitiator.Player)
						);
						runtimeNpc.BehaviorController.ApplyNextBehavior();
					});
				});
			}
		}
		
		/// <summary>
		/// Returns the shared context window from WindowService. A null here sends OnDecor down the
		/// dialog path.
		/// </summary>
		private static uGUIProfContextWindow InitProfWindow(RuntimeProfessional prof, Decor decor) {
			var window = WindowService.ProfContextWindow;
			if(window == null) {
				return null;
			}

		    return window;
		}
	}

}
