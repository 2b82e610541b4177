/*
 * Runs the game's opening sequence as Unity coroutines, after registering the component with the
 * service locator in Awake. Timeline closes every visible window and records the intro start and
 * finish analytics events. MayorDialog makes sure the mayor has a view, gives the mayor a scripted
 * behavior, and limits UI input to the talk window while two dialog lines play. It then frees the
 * camera, advances the quest and sets the mayor back to wandering. IconHider separately keeps NPC
 * icons hidden frame after frame, and a lazily created ticket switches the blocking of building UI
 * events.
 */
using System;
using System.Collections.Generic;
using CinemaDirector;
using Brineria;
using Brineria.Analytics;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Analytics;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using Promises;

[RequireEditor(typeof(IntroManager))]
public class IntroManager : MonoBehaviour
{
    /// <summary>
    /// Created on first use by SetBuildingUIEventsBlock and then reused, so later calls only flip
    /// its IsActive flag.
    /// </summary>
    protected ITicket uiEventsBlock = null;

    private ICancelablePromise iconHider = null;
    protected readonly Reference sequenceRef = Reference.Create(null);

    private Cutscene cutSceneResource = null;
    private Cutscene cutSceneInstance = null;
    
    void Awake()
    {
        Services.Bind<IntroManager>().ToConstant(this);
    }

    public void SetBuildingUIEventsBlock(bool value)
    {
        if(uiEventsBlock == null)
        {
            uiEventsBlock = UIBuildingControl.Global.BlockUIEvents.Create(this);
        }
        uiEventsBlock.IsActive = value;
    }
    
    /// <summary>
    /// Has no exit condition, so it runs until the owner stops the coroutine, hiding icons again on
    /// each frame in case they reappear.
    /// </summary>
    protected System.Collections.IEnumerator IconHider()
    {
        NpcManager manager = Services.Get<NpcManager>();
        while(true)
        {
            foreach(RuntimeNpc humanoid in manager.GetAllRuntimeNpcs())
            {
                if(humanoid == null)continue;
                if(!humanoid.HasView)continue;
                var view = humanoid.peopleView;
                view.SetIconVisible(false);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Both analytics events fire in the same step and the coroutine ends on its first MoveNext
    /// without waiting a frame.
    /// </summary>
    public System.Collections.IEnumerator Timeline(MainPlayerView mainPlayerView, AssetUri introPath)
    {
        {

            var windows = Brineria.UI.UIWindow.GetWindows(x => x.Visible);
            foreach (var window in windows)
            {
                window.Close();
            }

            UnityEngine.Debug.Log("Intro started");

            AnalyticSystem.Event(GameAnalyticEvent.GAMEFLOW_INTRO_START);

            AnalyticSystem.Event(GameAnalyticEvent.GAMEFLOW_INTRO_FINISH);

            UnityEngine.Debug.Log("Intro finished");
        }
        yield break;
    }
    
    public System.Collections.IEnumerator MayorDialog()
    {
        NpcManager manager = Services.Get<NpcManager>();
        if(manager == null) yield break;

        RuntimeSpecialCitizen mayorCitizen = NpcTools.GetMayor();

        if(mayorCitizen == null)
        {
            UnityEngine.Debug.Log("Mayor is null");
            yield break;
        }

        // The view is spawned on demand, and the second HasView check below stops the sequence if
        // spawning did not produce one.
        if(!mayorCitizen.HasView)
        {
            NpcCityManager cityManager = Services.Get<NpcCityManager>();
            cityManager.SpawnView(mayorCitizen);
        }

        if(!mayorCitizen.HasView)
        {
            UnityEngine.Debug.LogError("Mayor is unable to spawn view");
            yield break;
        }
        
        var capitol = BuildingManager.GetCapitol();
        // Stays null when there is no capitol, so only a look-through created here is disposed at
        // the end.
        System.IDisposable lookThru = null;
        if (capitol != null)
        {
            lookThru = AITools.LookThruDisposable(capitol.PlacingWrapper);
        }
        
        mayorCitizen.BehaviorController.SetNextBehavior(new FakeFlowBehaviorDescription());

        mayorCitizen.BehaviorController.ApplyNextBehavior();
        
        SetBuildingUIEventsBlock(false);
        UIBuildingControl.EnableHighlight();

        Tickets.Ticket halfVisibleHud = GameTickets.HalfVisibleHUD.Create();
        Tickets.Ticket blockConstructionHovers = GameTickets.BlockConstructionHoverHighlight.Create();

        var hudWindow = WindowService.HUDWindow as Brineria.Game.UI.uGUI.Windows.uGUIHUDWindow;
        if (hudWindow != null)
        {
            hudWindow.SetTransparent(true);
        }

        // While this hook is in scope, an event passes if the people-talk window is not a
        // uGUIObject; otherwise only pointer events whose raycast hits that window or one of its
        // children pass, and all other events are rejected.
        using (ExecuteEventsHooks.CreateValidation((eventData, type) =>
        {
            var peopleTalk = WindowService.PeopleTalkWindow as uGUIObject;
            if (peopleTalk == null)
                return true;

            var pointer = eventData as UnityEngine.EventSystems.PointerEventData;
            return pointer != null && pointer.pointerCurrentRaycast.gameObject != null && pointer.pointerCurrentRaycast.gameObject.transform.IsChildOf(peopleTalk.transform);
        }))
        {
            NpcDialog mayorDialog = new NpcDialog(mayorCitizen);
            mayorDialog.CorrectCameraXRotation = false;
            yield return mayorDialog.Start("Welcome to Your Country!");
            
            // Clears the queued scripted behavior before the second line, and lookAtCameraTime 0
            // keeps the dialog from turning toward the camera again.
            mayorCitizen.BehaviorController.SetNextBehavior(null);

            mayorDialog = new NpcDialog(mayorCitizen);
            mayorDialog.lookAtCameraTime = 0;
            mayorDialog.CorrectCameraXRotation = false;
            yield return mayorDialog.Start("No time to hesitate! We've got some serious work to do. Let's start with some simple tasks!");

            yield return new WaitForSeconds(0.5f);

            CameraControl.GlobalBlocker.SetBlock(false);

            HUDWindow.Mono.NextQuest();
        }
        
        CameraControl.Mono.SetCameraFloatingActive(true);
        // Queues default wandering, which the ApplyNextBehavior call below makes active, before
        // the HUD tickets and look-through are released.
        Brineria.Game.NpcExtensions.SetDefaultWandering(mayorCitizen);

        mayorCitizen.BehaviorController.ApplyNextBehavior();
        halfVisibleHud.Dispose();
        blockConstructionHovers.Dispose();

        lookThru.TryDispose();
    }


    /// <summary>
    /// Advances the quest only when the window queue holds at most one entry.
    /// </summary>
    private static void NextActionAssist()
    {
        if (Brineria.UI.WindowSystem.Mono.Queue.Count > 1)
            return;

        HUDWindow.Mono.NextQuest();
    }
}
