/*
 * Runs the level-up presentation as a coroutine. If no scene is available, it opens a notification
 * window and restores the HUD when the window's action fires. Otherwise it plays a staged
 * sequence: hold a flow ticket, unload the UI, move the camera into the scene, fade the NPCs out,
 * play the scene, wait for the congratulations window, then restore the camera, UI and ticket.
 * WarmUp must run first, because it instantiates the scenes that Play picks from. The fields
 * scene, nextLevel, the saved camera state and mayor carry state from LevelUpCameraMovement to
 * SceneFinished. DropLevelupBonus spawns pooled collectibles that ride along with animated
 * drop_item transforms.
 */
using Promises;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using Brineria;
using Brineria.Components;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Components;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Levelup;
using Brineria.LiveValues;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Play sets Playing and later resets to None; ClickedOnScreen sets WaitingForClick once the
/// congratulations window opens.
/// </summary>
public enum LevelUpState {
    None,
    Waypoints,
    Playing,
    WaitingForClick
}

public class LevelUpManager : MonoBehaviour {
    /// <summary>
    /// Cached instance for Mono, which fills it lazily from the service locator on first access.
    /// </summary>
    protected static LevelUpManager mono = null;

    /// <summary>
    /// Shortcut for service locator. Preferred.
    /// </summary>
    public static LevelUpManager Mono {
        get {
            return mono ??
                (mono = Services.Get<LevelUpManager>());
        }
    }

    /// <summary>
    /// Only the first manager to start is bound as the service; any later one logs an error and
    /// stays unregistered, so Mono keeps returning the first.
    /// </summary>
    public void Start() {
        bool exists = Services.Get<LevelUpManager>() != null;
        if (exists == false)
            Services.Bind<LevelUpManager>().ToConstant(this);
        else
            Debug.LogError("There already is a LevelUpManager registered");
    }

    public LevelUpState LevelUpState { get; protected set; }

    protected LevelUpScene normalScene;
    protected LevelUpScene tutorialScene;
    /// <summary>
    /// Chosen per call in Play; the scene methods, ClickedOnScreen and DropLevelupBonus all read
    /// it.
    /// </summary>
    protected LevelUpScene scene; // Points towards normalScene or tutorialScene

    public LevelUpScene normalPrefab;

    //Tutorial Area
    public LevelUpScene tutorialPrefab;

    protected RuntimeSpecialCitizen mayor = null;

    /// <summary>
    /// Must be run as a coroutine; it does not return until the whole sequence, or the fallback
    /// window, has completed.
    /// </summary>
    public IEnumerator Play(int nextLevel) {
        this.nextLevel = nextLevel;
        bool isTutorial = nextLevel == GameConstants.TUTORIAL_COMPLETE_LEVEL;
        // Example: if nextLevel equals TUTORIAL_COMPLETE_LEVEL and a tutorial scene exists, the
        // tutorial scene plays. Any other level, or a missing tutorial scene, falls back to
        // normalScene, which may itself be null.
        this.scene = (isTutorial ? tutorialScene : null) ?? normalScene;
        this.useNofifyWindow = true;

        // With no scene there is nothing to stage, so a window stands in, and its action reopens
        // the HUD that a staged scene would otherwise restore.
        if (scene == null) {
            Command.Anonymous nextAction = new Command.Anonymous();
            Brineria.Game.Player player = GameService.ActivePlayer;
            uGUIWindow window;
            if (useNofifyWindow) {
                uGUINotifyBottomWindow nw = WindowService.NotifyBottomWindow;
                window = nw;
                System.Diagnostics.Debug.Assert(nw.commands != null);
                nw.commands[WindowTools.notify.confirmActionID] = nextAction;
                if (player != null)
                    nw.InfoText = TextService.Common.LevelHooray(player.Level);
                nw.Open();
            }
            else {
                ITutorialCompleteWindow tw = WindowService.TutorialComplete;
                window = tw as uGUIWindow;
                System.Diagnostics.Debug.Assert(tw != null);
                System.Diagnostics.Debug.Assert(tw.Commands != null);
                tw.Commands[WindowTools.tutorialComplete.continueActionID] = nextAction;
                tw.Open();
            }
            if (window) {
                nextAction.canExecute = null; // ignore open/closy states

                // continue on either action from the window or when the window has been explicitly closed
                // After closing an uGUIWindow, Destroy is called, which removes its UI elements. The way we set up
                // its action, all events from inside the window are marked as events we have handed. We do this
                // otherwise, InputManager would not let us tap on the windows's UI while handling events, and not
                // unload the UI afterwards, which in turn effects EventSystemTools. So we here explicitly exclude
                // the window as well as all the items that are being removed when it is closed.
                Deferred windowPromise = new Deferred();
                // Closing the window by any route resolves the promise. TryResolve is used because
                // closing can happen both from the action and from the Always handler below.
                window.Events.AddEvent(uGUIObject.EVENT_CLOSE, x => windowPromise.TryResolve(), EventList.Extra.YOLO);
                windowPromise.Always(() => window.Close());
                ExecuteEventValidation.Anonymous ignoreHandlingOfCloseAnimations =
                    ExecuteEventsHooks.CreateValidation(null);
                ignoreHandlingOfCloseAnimations.function = (x, eventType) => {
                    PointerEventData pev = x as PointerEventData;
                    if (pev == null)
                        return false;
                    RaycastResult rcr = pev.pointerCurrentRaycast;
                    GameObject go = rcr.gameObject;
                    bool isChildOfWindow = go != null && go.transform.IsChildOf(window.transform);
                    return isChildOfWindow;
                };
                // Removes the input validation once the window's promise settles, so it does not
                // keep filtering pointer events after the window is gone.
                windowPromise.Always(() => ignoreHandlingOfCloseAnimations.TryDispose());

                // The action closes the window, which resolves windowPromise through the close
                // event. It then puts the HUD back in Main view mode and reopens the HUD widgets.
                nextAction.SetExecute(x => {
                    if (window)
                        window.Close();
                    IHUDWindow hud = WindowService.HUDWindow;
                    if (hud != null) {
                        hud.ViewMode = GameViewMode.Main;
                        GameTickets.HalfVisibleHUD.NotifyHasActiveModification();
                        hud.Open();
                        hud.UpdateQuests();
                    }
                    WindowService.PlayerPropertiesHUD.Open();
                    WindowService.ContextWidgetHUD.Open();
                });
                yield return windowPromise;
            }
            Debug.LogError("Level up scene not available");
            yield break;
        }
        else {
            // The order matters: the UI is unloaded and input is deactivated before the camera
            // moves, and each of these is reversed, in turn, after the click and the scene finish.
            LevelUpState = LevelUpState.Playing;
            string sfxName = "LevelUp1";
            // The flow ticket is held for the whole sequence and disposed only after the UI is
            // reloaded.
            flowTicket = GameTickets.HasActiveFlow.Create(this);
            UIBuildingControl.Selection = null;
            UIBuildingControl.DisableHighlight();
            CameraLookThrough.Mono.ClearActive();
            GameService.Active.View.ActiveView.UnloadUI();
            // Only NPCs with a view are collected, and this same list is faded out after the
            // camera move and faded back in after the click.
            List<RuntimeNpc> npcRuntimes = NpcManager.Mono.GetAllRuntimeNpcs().Where(x => x.HasView).ToList();
            IPlacingBuilding p = BuildingManager.GetCapitol();
            // The repulsion area in front of the capitol lasts until the player has clicked
            // through the congratulations window.
            if (p != null)
                RepulsionArea.Create(p.PlayerBuildingEntity, RepulsionArea.RepulsionAreaCoverage.Front, null, null);
            // Input stays off during the scene warmup and the camera move, and is reactivated
            // before the scene starts.
            EventSystemTools.Deactivate();
            scene.WarmupScene(nextLevel);
            yield return LevelUpCameraMovement();
            foreach (var n in npcRuntimes)
                n.StartAlpha(0, 0.5f);
            EventSystemTools.Activate();
            // The global blocker keeps the camera still from the scene start until after StopScene
            // completes.
            CameraControl.GlobalBlocker.SetBlock(true);
            scene.StartScene(nextLevel);
            // When the tutorial scene is the one playing, the normal scene is still given the new
            // level so that it matches later level-ups.
            if (scene != normalScene)
                normalScene.SetLevel(nextLevel);
            Services.Get<SoundManager>().PlaySound(sfxName);
            yield return ClickedOnScreen();
            foreach (var n in npcRuntimes)
                n.StartAlpha(1, 1);
            if (p != null)
                RepulsionArea.Remove(p.PlayerBuildingEntity);
            // The camera is sent back before the scene is stopped, and the camera blocker is
            // lifted only after both are done.
            yield return SceneFinished();
            yield return scene.StopScene();
            CameraControl.GlobalBlocker.SetBlock(false);
            GameService.Active.View.ActiveView.LoadUI();
            UIBuildingControl.EnableHighlight();
            flowTicket.TryDispose();
            LevelUpState = LevelUpState.None;
        }
    }

    /// <summary>
    /// Pairs the i-th animated drop_item in the scene with the i-th generated content. Example:
    /// five drop items and three contents give three drops, and the last two items are skipped.
    /// </summary>
    protected void DropLevelupBonus() {
        List<Transform> itemDrops = UnityTools.FindMany(scene.transform, x => x.name.StartsWith("drop_item") && x.GetComponent<Animator>() != null);
        List<DropContent> contents = GenerateContents();
        for (int i = 0; i < itemDrops.Count; i++) {
            if (contents.Count <= i)
                break;
            Transform dropItem = itemDrops[i];
            Animator anim = dropItem.GetComponent<Animator>();
            ItemDropSettings settings = anim.GetComponent<ItemDropSettings>();
            // Without ItemDropSettings, the defaults are a 0.5 s grow tween, a maximum scale of
            // 0.6 and a 0.1 s start delay.
            float tweenLength = settings == null ? 0.5f : settings.time;
            float maxSize = settings == null ? 0.6f : settings.maxSize;
            float startOffset = settings == null ? 0.1f : settings.offset;
            // An existing tracker is reused, so repeated calls do not stack trackers on the same
            // object.
            var tracker = dropItem.gameObject.GetComponent<AnimatorStateTracker>() ?? dropItem.gameObject.AddComponent<AnimatorStateTracker>();
            // The for-loop variable is shared across iterations, so the callback needs its own
            // copy to index the right content.
            int index = i;
            // A boxed flag is shared between the two callbacks: the end-of-transition callback
            // sets it, and the follow loop polls it.
            var done = new Box<bool>();
            tracker.WaitForTransitionEnd("drop").Done(() => done.value = true);
            // When the drop transition starts, a collectible is spawned and grown to maxSize after
            // startOffset. Until the transition ends, it copies the drop item's position and
            // rotation each step.
            tracker.WaitForTransitionStart("drop").Done(
                () => {
                    DropContent c = contents[index];
                    UICollectible drop = Drop(c);
                    ScaleToCamera scale = drop.GetComponent<ScaleToCamera>();
                    PromiseHelpers.Delay(startOffset).Done(
                        () => PromiseHelpers.TweenFloat(0, maxSize, tweenLength, x => scale.baseScale = new Vector3(x,x,x))
                    );
                    PromiseHelpers.While(
                        () => !done.value,
                        () => {
                            if (drop != null && dropItem != null) {
                                drop.transform.position = dropItem.transform.position;
                                drop.transform.rotation = dropItem.transform.rotation;
                            }
                        }
                        );
                }
                );
        }

    }

    /// <summary>
    /// Returns a fixed list every time: 2000 money, 1 XP and 1 corn material, in that order, which
    /// sets which drop item gets which content.
    /// </summary>
    protected List<DropContent> GenerateContents() {
        List<DropContent> retVal = new List<DropContent> {
            new DropContent {
                Count = 2000,
                Type = DropType.Money
            },
            new DropContent {
                Count=1,
                Type=DropType.XP
            },
            new DropContent {
                Count = 1,
                Type = DropType.Material,
                ItemID = GameEntity.CORN_ID
            }
        };
        return retVal;
    }

    /// <summary>
    /// Takes a collectible from the shared pool. Only material drops get a raw-material name; every
    /// other type passes an empty name.
    /// </summary>
    public UICollectible Drop(DropContent content) {
        UICollectible c = UICollectiblePool.Single.Get();
        string matName = string.Empty;

        if(content.Type == DropType.Material) {
            matName = DropContent.GetRawMaterialName(content.ItemID);
        }

        c.SetContent(content, matName);
        c.SetVisible(true);
        c.SetActive(true);
        // Collecting the drop deposits its content into the active player's account as gathered
        // from the world.
        c.Collected += collectible => {
            var playerService = GameService.ActivePlayerService;
            playerService.Deposit(collectible.content, GameTransferGenesis.GatheredFromWorld, false);
        };
        ScaleToCamera scale = c.RequireComponent<ScaleToCamera>();
        scale.baseScale = new Vector3(0.6f, 0.6f, 0.6f);
        scale.factor = 0.4f;
        // The base scale ends at zero, so the collectible stays invisible until a tween such as
        // the one in DropLevelupBonus grows it. The scale is then clamped between 0.5 and 1.5.
        scale.baseScale = Vector3.zero;
        scale.minScale = Vector3.one * 0.5f;
        scale.maxScale = Vector3.one * 1.5f;
        scale.useMinMaxScale = true;
        scale.enabled = true;
        c.idleTime = 10; //horrible delay until it moves
        return c;
    }


    /// <summary>
    /// Blocks input for a short while, then opens the level up congratulations window.
    /// </summary>
    /// <returns>A promise that resoleves after the congrats window or level aniamtions complete</returns>
    public IPromise ClickedOnScreen() {
        // The earliest acceleration time is now plus the scene's minimumTimeToShow.
        float nextTime = Time.time;
        Deferred retVal = new Deferred();
        Brineria.Game.Player player = GameService.ActivePlayer;
        if (scene != null)
            nextTime += scene.minimumTimeToShow;

        bool accelerated = false;
        bool finished = false;
        bool closedCongrats = false;

        // The scene's finish callback unhooks itself after the first call. It resolves the promise
        // only when finished, accelerated and closedCongrats are all true.
        scene.onFinished = () => {
            finished = true;
            scene.onFinished = null;
            if (finished && accelerated && closedCongrats) {
                retVal.TryResolve();
            }
        };
        // Accelerates the scene at most once, and only after the minimum show time has passed.
        Command.Anonymous command = Command.Create(
            x => {
                if (accelerated == false) {
                    accelerated = true;
                    scene.Accelerate();
                }
                if (finished && accelerated && closedCongrats) {
                    retVal.TryResolve();
                }
            },
            x => Time.time > nextTime && accelerated == false
        );

        // This validation rejects every event, which blocks all input until the congratulations
        // delay ends.
        ExecuteEventValidation.Anonymous block = ExecuteEventsHooks.CreateValidation(null);
        block.function = (x, eventType) => false;


        // After congratsWindowDelay seconds, input is unblocked and the congratulations window
        // opens in front. Its first success resolves the promise and replaces the handler with a
        // no-op, so repeated successes do nothing.
        PromiseHelpers.Delay(congratsWindowDelay).Always(() => {
            block.Dispose();
            LevelupUI congrats = WindowService.LevelupUI;
            congrats.onSuccess = () => {
                congrats.onSuccess = () => { };
                retVal.TryResolve();
            };
            LevelUpState = LevelUpState.WaitingForClick;
            congrats.Open().ToFront();
        });
        return retVal;
    }

    /// <summary>
    /// Seconds of blocked input before the congratulations window appears.
    /// </summary>
    public float congratsWindowDelay = 3;

    /// <summary>
    /// Rebuilds both scenes from their prefabs. Any existing instance is destroyed first, and each
    /// new one is zeroed locally, set to playerLevel and initialized.
    /// </summary>
    public void WarmUp(int playerLevel) {
        IPlacingBuilding p = BuildingManager.GetCapitol();
        if (p == null)
            Debug.LogWarning("LevelUpManager could not find capitol");
        p = null;

        if (normalScene != null) {
            normalScene.Destroy();
            normalScene = null;
        }
        if (normalPrefab != null)
            normalScene = Instantiate(normalPrefab);
        if (normalScene != null) {
            if (p != null)
                normalScene.transform.parent = p.PlacingWrapper.RootGameObject.transform;
            normalScene.transform.localPosition = Vector3.zero;
            normalScene.transform.localRotation = Quaternion.identity;
            normalScene.SetLevel(playerLevel);
            normalScene.Initialize();
        }

        if (tutorialScene != null) {
            tutorialScene.Destroy();
            tutorialScene = null;
        }
        if (tutorialPrefab != null)
            tutorialScene = tutorialPrefab != normalPrefab ? Instantiate(tutorialPrefab) : null;
        if (tutorialScene != null) {
            if (p != null)
                tutorialScene.transform.parent = p.PlacingWrapper.RootGameObject.transform;
            tutorialScene.transform.localPosition = Vector3.zero;
            tutorialScene.transform.localRotation = Quaternion.identity;
            tutorialScene.SetLevel(playerLevel);
            tutorialScene.Initialize();
        }
    }

    /// <summary>
    /// Fades the mayor out and saves the camera view and unbound settings for SceneFinished. It
    /// then aims the camera at scene.cameraPosition, following its position and forward direction
    /// from a distance of 0.1.
    /// </summary>
    IEnumerator LevelUpCameraMovement() {
        if (scene == null)
            yield break;
        var npcManager = Services.Get<NpcManager>();
        if (npcManager != null)
            mayor = NpcTools.GetMayor();
        if (mayor == null) {
            Debug.LogWarning("LevelUpManager could not find mayor");
        }
        else {
            mayor.StartAlpha(0, 0.3f);
        }

        Debug.Log("Started playing level up");
        CameraControl camera = CameraControl.Mono;
        if (camera == null)
            yield break;
        camera.Unfollow();
        camera.Touch.RevokeGesture(CameraGestureType.All);
        // These three saved values are restored by SceneFinished.
        startCameraState = camera.GetCurrentViewState();
        savedBoundActive = camera.Settings.unboundCamera.active;
        savedBoundTerrain = camera.Settings.unboundCamera.unboundTerrain;
        // Unbound camera movement stays off for the whole scene.
        camera.Settings.unboundCamera.active = false;
        camera.Settings.unboundCamera.unboundTerrain = false;

        if (useViewTo) {
            yield return new WaitForSeconds(0.01f);
        }
        var follow = CameraPointView.Anonymous.Get();
        follow.point.UseLiveAs<TransformLiveValue>().UsePosition(scene.cameraPosition.transform);
        follow.pivot.UseLiveAs<TransformLiveValue>().UsePosition(scene.cameraPosition.transform);
        var directionLive = LiveValue.Create(
            () => scene.cameraPosition.transform.forward
        );
        follow.direction.UseLive(directionLive, false);
        follow.distance.UseConstant(0.1f, false);
        follow.SetConstraints(constraints);

        Brineria.MVCS.EventTemplateExtensions.Emit(CameraEvent.ViewTo,
            new CameraEvent("level-up")
        );
        // ViewTo waits for the camera motion to complete. Follow instead waits a fixed second
        // after turning off the minimum distance limit.
        if (useViewTo) {
            camera.ViewTo(follow);
            yield return camera.WaitForMotionComplete();
        }
        else {
            camera.followLimits.useMinDistanceLimit = false;
            camera.Follow(follow);
            yield return new WaitForSeconds(1); // give the camera some time to move there
        }
    }
    /// <summary>
    /// By default, camera moves toward the scene are capped at 0.5 s and a velocity of 100.
    /// </summary>
    public CameraPointViewConstraints constraints = new CameraPointViewConstraints {
        defaults = new CameraPointViewConstraint {
            maxTime = 0.5f,
            maxVelocity = 100,
        }
    };

    /// <summary>
    /// Returns a rejected promise if there is no camera. Otherwise it returns a one-second delay
    /// after restoring the camera view, the unbound settings and the mayor.
    /// </summary>
    IPromise SceneFinished() {
        Debug.Log("Finished playing level up");

        CameraControl camera = CameraControl.Mono;
        if (camera == null)
            return Defer.Reject();

        bool useSavedViewState = GameService.Active.SaveService.SaveCameraPosition;
        // Below the tutorial-complete level, the saved view is retargeted onto Moana when she
        // exists, and the saved view is then used whatever the save setting says.
        if (nextLevel < GameConstants.TUTORIAL_COMPLETE_LEVEL) {
            CameraPointView.Anonymous anonymous = startCameraState as CameraPointView.Anonymous;
            if (anonymous != null) {
                RuntimeProfessional moana = NpcTools.GetMoana();
                if (moana != null) {
                    anonymous.point.UseConstant(moana.GameObject.transform.position, false);
                    var anonDir = anonymous.GetDirection();
                    Vector3? cameraNormal = anonDir;
                    var anonDist = anonymous.GetDistance();
                    // This is the camera position implied by the saved view. Example: a point of
                    // (10,0,10), a direction of (0,-1,0) and a distance of 20 give (10,20,10).
                    Vector3? optimalIn = anonymous.GetPoint() -
                                         (anonDir * anonDist);
                    Vector3? optimal = optimalIn;

                    if (optimal.HasValue) {
                        Vector3 constraintRotation;
                        camera.surveySettings.RecalculateCameraRotation(
                            optimal.Value,
                            Quaternion.LookRotation(cameraNormal.Value).eulerAngles,
                            out constraintRotation
                        );
                        // The direction is replaced with the rotation that the survey settings
                        // recalculate for that camera position.
                        anonymous.direction.UseConstant(Quaternion.Euler(constraintRotation) * Vector3.forward, false);
                    }
                    useSavedViewState = true;
                }
            }
        }

        camera.Unfollow();
        // Without a saved view state, the camera falls back to the city's camera preset.
        if (useSavedViewState)
            camera.ViewTo(startCameraState);
        else
            camera.ApplyPreset(GameService.ActivePlayer.City.Camera);

        camera.Settings.unboundCamera.active = savedBoundActive;
        camera.Settings.unboundCamera.unboundTerrain = savedBoundTerrain;

        if (mayor != null) {
            mayor.StartAlpha(1, 1f);

        }

        return PromiseHelpers.Delay(1);
    }

    ICameraPointView startCameraState;
    int nextLevel;
    /// <summary>
    /// Picks between the bottom notification window and the tutorial-complete window in the
    /// fallback path of Play.
    /// </summary>
    bool useNofifyWindow;

    bool savedBoundTerrain;
    bool savedBoundActive;
    /// <summary>
    /// Chooses between ViewTo with a wait for motion completion and Follow with a fixed one-second
    /// wait in LevelUpCameraMovement.
    /// </summary>
    public bool useViewTo;
    /// <summary>
    /// Created in Play and disposed at the end of the staged sequence.
    /// </summary>
    protected Tickets.Ticket flowTicket=null;
}
