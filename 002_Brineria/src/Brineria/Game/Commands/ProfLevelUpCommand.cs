/*
 * When a professional's proficiency can level up, this queues the reputation level-up window for
 * that professional. While the window is shown, the camera stays focused on the professional's
 * NPC. After the window closes, the dialog for the reached level plays, if there is one. If there
 * is nothing to level up, the camera only moves to the NPC's view. The queue entry passed to Func
 * as x stays open until x.Complete is called, and every exit path ends by completing it.
 */
using Brineria.Collections;
using Brineria.Game.UI.uGUI.Windows.Levelup;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using System;
using BRARIMEX;
using UnityEngine;
using Brineria.Game;

namespace Brineria.Game.Commands
{
    public class ProfLevelUpCommand : EventCommand<PlayerProf>
    {
        static ProfLevelUpCommand()
        {
            #region Command Factory
            BRARIMEX.Factory.Initialize(typeof(ProfLevelUpCommand), () => new ProfLevelUpCommand());
            #endregion
        }

        public override void Execute(IEvent evt, PlayerProf data)
        {
            // AlreadyHaveInQueue completes every level-up entry already in the window queue and
            // then returns false, so execution always continues past this check.
            if (AlreadyHaveInQueue())
                return;

            var prof = Game.AI.Managers.NpcManager.Mono.GetProfessional(data);
            var canLevelup = data.Proficiency.CanLevelup();
            if (canLevelup)
            {
                WindowSystem.Mono.Queue.Enqueue(new GameQueueObject()
                {
                    Priority = 0,
                    Context = WindowService.ReputationLevelupUI,
                    Func = x =>
                    {
                        var ui = WindowService.ReputationLevelupUI;
                        ui.SetRelatedProf(data);

                        ui.Focus(true);
                        // Focus may leave the window inactive; in that case the entry is completed
                        // at once and no camera focus is taken.
                        if (!ui.IsActive)
                        {
                            x.Complete();
                            return;
                        }

                        IDisposable focus = TaskService.FocusOnEntity(prof.model.Entity, false);

                        ui.Events.AddEvent(uGUIObject.EVENT_CLOSE, (uGUIObject obj) =>
                        {
                            var dialogUI = WindowService.DialogUI;
                            // The level is read when the window closes, so the dialog is chosen
                            // for whatever level the proficiency has at that moment.
                            var level = data.Proficiency.Level;
                            var dialog = data.Proficiency.GetLevelupDialog(level);

                            Action completeAll = () =>
                            {
                                focus.TryDispose();
                                x.Complete();
                            };

                            // With no dialog for that level, or during the primary tutorial, the
                            // sequence ends and the camera focus is released right after the
                            // window closes.
                            if (dialog == null || GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
                            {
                                completeAll();
                                return;
                            }

                            dialogUI.StartDialog(dialog);
                            dialogUI.Focus(true);

                            if (dialogUI.IsActive)
                            {
                                dialogUI.Events.AddEvent(uGUIObject.EVENT_CLOSE, handler =>
                                {
                                    completeAll();
                                }, EventList.Extra.YOLO);
                            }
                            else
                            {
                                completeAll();
                            }
                        }, EventList.Extra.YOLO);
                    }
                });
            }
            else
            {
                // With nothing to level up, only the camera is moved to the professional's view.
                CameraControl.Mono.ViewTo(prof.peopleView, true);
            }
        }

        private bool AlreadyHaveInQueue()
        {
            foreach (var item in WindowSystem.Mono.Queue)
            {
                var levelupUI = item.Context as ReputationLevelupUI;
                if (levelupUI)
                {
                    item.TryComplete();
                }
            }
            return false;
        }
    }
}
