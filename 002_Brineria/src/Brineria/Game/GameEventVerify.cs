/*
 * Decides whether an input event may proceed, returning 0 to allow it and -1 to deny it. Verify
 * checks modes in priority order: photo mode first, then, if there is an active player, the
 * primary tutorial and then NPC dragging. Outside all of these modes every event is allowed, and
 * each mode has its own list of receiver types it accepts.
 */
using CityBuilder.Buildings.Data;
using Brineria.UI.uGUI;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game 
{
    public class GameEventVerify
    {
        public static readonly GameEventVerify Default = new GameEventVerify();
        
        /// <summary>
        /// Overwritten with the active player on each Verify call that gets past the photo mode
        /// check.
        /// </summary>
        protected Player player;
        
        public int Verify(GameEventInfo info, System.Action<uGUIEventListener> onError)
        {
            int result = Verify(info);

            // The callback receives the listener that raised the event, which is null when the
            // info was built without one.
            if (result < 0 && onError != null)
                onError(info.source);
            return result;
        }

        public int Verify(GameEventInfo info)
        {
            var service = GameService.Active;
            var view = service?.View;

            // in photo mode allow interactions only with Terrain
            if (view != null && view.PhotoView.Active)
                return VerifyEventInPhotoMode(info);

            player = GameService.ActivePlayer;

            if (player != null)
            {
                // allow only currently acive tutorial quest items
                if (player.Tutorial.IsPrimaryTutorial())
                {
                    return VerifyEventInTutorial(info);
                }
                // dragging and input is possible
                else if ( NpcDragManager.DraggedNpc != null )
                {
                    return VerifyfEventInDragMode(info);
                }
            }

            return 0;
        }

        protected int VerifyEventInTutorial(GameEventInfo info)
        {
            switch (info.receiverType)
            {
                case GameEventReceiver.Human:

                    var component = info.receiver as NpcComponent;
                    if (component == null)
                        return -1;

                    // During the tutorial a human is accepted only while its current behavior is a
                    // TomatoAssistBehavior; other humans, and receivers that are not an
                    // NpcComponent, are denied.
                    var allow = component.runtimeNpc.BehaviorController.CurrentBehavior is TomatoAssistBehavior;
                    // allow tomato human collection
                    if (allow)
                        return 0;

                    return -1;

                case GameEventReceiver.QuestGiver:
                case GameEventReceiver.Environment:
                    return 0;

                case GameEventReceiver.Construction:
                    {
                        var uuiBuilding = info.receiver as Game.UI.UIBuildingControl;

                        if (uuiBuilding != null)
                        {
                            // is a focus target
                            if (uuiBuilding.Focuser.IsFocused)
                                return 0;
                            if (uuiBuilding.BuildingObject.HasRunningFlow())
                                return 0;
                        }   
                    }
                    // A construction that is neither focused nor running a flow, or a receiver
                    // that is not a UIBuildingControl, breaks out here and is denied below.
                    break;

                case GameEventReceiver.Decoration:
                    {
                        var decor = info.receiver as Decor;
                        // A receiver that is not a Decor gives null here and is denied, as is a
                        // decoration with no world-based job.
                        var waypointJob = decor?.GetWorldBasedJob();
                        return waypointJob != null ? 0 : -1;
                    }
            }

            return -1;
        }

        protected int VerifyfEventInDragMode(GameEventInfo info)
        {
            switch (info.receiverType)
            {
                case GameEventReceiver.Human:

                    // Only the humanoid of the NPC being dragged is accepted; every other
                    // receiver, including other humans, is denied.
                    if(object.Equals(info.receiver,NpcDragManager.DraggedNpc.humanoid))
                        return 0;

                    break;
            }

            return -1;
        }

        protected int VerifyEventInPhotoMode(GameEventInfo info)
        {
            switch (info.receiverType)
            {
                case GameEventReceiver.Environment:
                    return 0;
            }

            return -1;
        }
    }
}
