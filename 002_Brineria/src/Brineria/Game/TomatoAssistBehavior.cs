/*
 * Autonomous state that shows a tutorial finger over the NPC and takes over focus handling: on
 * focus it opens the collections window and applies fake flow to the NPC. Tick does nothing, and
 * Initialize skips the base setup while Deinitialize still runs the base shutdown.
 */
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI.uGUI;
using Brineria.UI;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game
{
    public class TomatoAssistBehavior : AutonomousBehaviorDescription
    {
        private uGUITutorialFinger finger;

        public TomatoAssistBehavior(RuntimeNpc runtimeNpc) : base(runtimeNpc)
        {
        }

        public override void Tick()
        {
        }

        public override void Initialize()
        {
            var camera = CameraControl.Mono;

            finger = uGUIRegistry.Get<uGUITutorialFinger>();
            if (finger != null)
            {
                // The points lie 5 units below and above the bubble attach point and are projected
                // to screen space each time the value is read, so they track the NPC and camera.
                var from = new FunctionValue<Vector2>(() => camera.camera.WorldToScreenPoint(runtimeNpc.peopleView.bubbleAttachPoint.position - new Vector3(0, 5, 0)));
                var to = new FunctionValue<Vector2>(() => camera.camera.WorldToScreenPoint(runtimeNpc.peopleView.bubbleAttachPoint.position + new Vector3(0, 5, 0)));
                finger.SetRotation(135);
                // The motion's start is bound to the upper point and its end to the lower one.
                LiveValue.UseLive(finger.moveMotion.from, to, false);
                LiveValue.UseLive(finger.moveMotion.to, from, false);
                finger.Open();
            }
        }

        public override void Deinitialize()
        {
            base.Deinitialize();
            // The finger is only closed when it was found in Initialize.
            if (finger != null)
                finger.Close();
        }
        
        public override bool FocusOverriden()
        {
            return true;
        }

        public override void ProcessFocus()
        {
            base.ProcessFocus();

            var ui = WindowService.TuiCollectionsUi;

            if (ui != null)
            {
                FocusService.Mono.UI.Attach(FocusService.ContextWindowKey, ui);
                ui.Open(true);
                runtimeNpc.peopleView.Follow(false, false);
            }

            // Fake flow is applied even when the collections window is unavailable.
            this.runtimeNpc.ApplyFakeFlow();
        }
    }
}
