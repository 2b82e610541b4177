/*
 * Drives an NPC's scene object. Pointer events from its own uGUIEventListener, and from any
 * listener added with ListenRemote, go to OnPointerTrace, which focuses the NPC, interacts with it
 * or passes the event on. It also keeps the NavMeshAgent and Animator in step. When hasRootMotion
 * is set, Update hands position control from the agent to OnAnimatorMove, which moves the
 * transform by the animator's root motion and writes the result back to the agent. LateUpdate
 * sends the movement speed to the animator in either mode, and for pets Start adds sound events to
 * animation clips that call back into sound_event.
 */
using UnityEngine;
using HighlightingSystem;
using BRARIMEX;
using BRARIMEX.Utility;
using BRARIMEX.Extensions;
using Brineria;
using Brineria.Game;
using Brineria.MVCS;
using Brineria.UI.uGUI;
using Brineria.Game.UI;
using Brineria.Game.AI;
using Brineria.Game.AI.Runtime;
using Brineria.LiveValues;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Components;

public class NpcComponent : MonoBehaviour
{
    /// <summary>
    /// Divisor for root-motion speed in LateUpdate. It equals the agent speed set in Update when
    /// root motion starts, so a desired velocity of 10 becomes an animator speed of 1.
    /// </summary>
    private const int defaultSpeed = 10;
    public const float MinSizeY = 0.2f;
    public const float ElevationPerUnit = 80f;
    public const float MaxScale = 2.5f;

    public bool hasRootMotion;
    /// <summary>
    /// The last hasRootMotion value applied to the agent. Update compares against it so agent
    /// settings change once per switch, not every frame.
    /// </summary>
    private bool _hasRootMotion;
    public Vector3 lastPosition;

    public float walkSpeed = 2.3f;
    public float runSpeed = 4f;

    public float currentSpeed;

    public RuntimeNpc runtimeNpc;

    public bool isRunning;

    public Transform scaleTransform;
    private Animator _animator;

    private BRARIMEX.ArraySize<Brineria.UI.uGUI.uGUIEventListener> remotes;
    public float animationSpeed;
    /// <summary>
    /// State that Mathf.SmoothDamp keeps between LateUpdate calls; it is not the NPC's movement
    /// velocity.
    /// </summary>
    public float velocity;
    public bool useScaleRange = true;

    /// <summary>
    /// Set by ScaleToMinSize and read in OnAnimatorMove, where it stretches root-motion steps to
    /// match the enlarged model.
    /// </summary>
    [System.NonSerialized]
    public float scale = 1;

    /// <summary>
    /// Must match the sound_event method's name, because Unity calls animation events by function
    /// name. The same value is used to spot events that were already added.
    /// </summary>
    public static string soundEventName = "sound_event";

    void Start ()
    {
        var evtListener = Brineria.UI.uGUI.uGUIEventListener.Get(this.gameObject);
        evtListener.Trace += OnPointerTrace;

        evtListener.MinDeltaDistance = 20;
        // The animator is cached before SetSoundAnimationEvents runs, because that method reads
        // _animator and returns early when it is null.
        _animator = this.gameObject.GetComponent<Animator>();

        if (runtimeNpc.IsPet())
            SetSoundAnimationEvents();
    }

    /// <summary>
    /// Builds two parallel lists from the animator's settings, with group name and clip name at the
    /// same index. Each controller clip without a sound_event then gets one at time 0, carrying the
    /// group of the first entry with its clip name. Clips with no matching entry or an empty group
    /// get nothing, and clips that already carry a sound_event are skipped, so repeated calls don't
    /// stack events.
    /// </summary>
    private void SetSoundAnimationEvents()
    {
        if (_animator == null)
            return;

        if (_animator.runtimeAnimatorController == null)
            return;

        var settings = AnimatorSettings.Instance.GetByName(_animator.runtimeAnimatorController.name);
        if (settings == null)
            return;

        var soundsList = BRARIMEX.Collections.DynamicArray<string>.Lazy.Get();
        var clipsList = BRARIMEX.Collections.DynamicArray<string>.Lazy.Get();
        for (int i = 0; i < settings.groupInfos.Count; ++i)
        {
            var groupInfo = settings.groupInfos[i];
            var group = groupInfo.groupName;

            foreach (var state in groupInfo.states)
            {
                var clipsName = state.clipName;
                soundsList.Add(group);
                clipsList.Add(clipsName);
            }
        }

        for (int i = 0; i < _animator.runtimeAnimatorController.animationClips.Length; ++i)
        {
            var clip = _animator.runtimeAnimatorController.animationClips[i];
            bool hasEvent = false;
            for (int j = 0; j < clip.events.Length; ++j)
            {
                var evt = clip.events[j];
                if (evt.functionName == soundEventName)
                    hasEvent = true;
            }

            if (hasEvent)
                continue;

            int indexOfClip = clipsList.IndexOf(clip.name);
            if (indexOfClip < 0)
                continue;

            string sound = soundsList.GetByIndex(indexOfClip);
            if (string.IsNullOrEmpty(sound))
                continue;

            var evtCopy = new AnimationEvent();
            evtCopy.time = 0;
            evtCopy.functionName = soundEventName;
            evtCopy.stringParameter = sound;
            evtCopy.objectReferenceParameter = this;

            clip.AddEvent(evtCopy);
        }
        // The loop only uses continue, so the pooled lists are returned on every path past the
        // settings check.
        BRARIMEX.Collections.DynamicArray<string>.Lazy.Return(ref soundsList);
        BRARIMEX.Collections.DynamicArray<string>.Lazy.Return(ref clipsList);
    }

    /// <summary>
    /// Called by Unity for the events added above. The clip's group name becomes the animationType
    /// of an sfx view event.
    /// </summary>
    public void sound_event(AnimationEvent animationEvent)
    {
        ViewAnimationEvent.EVENT.Emit( new ViewAnimationEvent()
        {
            eventType = "sfx",
            view = this,
            animationType = animationEvent.stringParameter
        });
    }

    public void OnPointerTrace(Brineria.UI.uGUI.uGUIEventListener source)
    {
        var info = new GameEventInfo(this, GameEventReceiver.Human, source);
        var npc = gameObject.GetComponent<PeopleView>();
        bool isFocused = runtimeNpc.Focuser.IsFocused;
        // An unfocused NPC drops the event when verification returns a negative result; a focused
        // NPC skips verification.
        if (isFocused == false && GameEventVerify.Default.Verify(info, UIGenericEvents.Process) < 0)
            return;

        switch (source.EventType)
        {
            case UnityEngine.EventSystems.EventTriggerType.PointerClick:
                // Clicking a focused NPC blurs focus, except during the tutorial. Only a left
                // click on an unfocused NPC that can be interacted with starts an interaction;
                // everything else goes to generic processing.
                if (isFocused)
                {
                    if(!HUDWindow.Mono.IsTutorial) FocusService.Mono.UI.Blur(true);
                    break;
                }
                else if (source.PointerData.IsLeftMouse() && NpcExtensions.CanInteractWithNpc())
                    NpcComponent.InteractWithNpc(runtimeNpc);

                else UIGenericEvents.ProcessEvent(source);
                break;

            default:
                UIGenericEvents.ProcessEvent(source);
                break;
        }
    }

    /// <summary>
    /// Lets another listener forward its pointer events here. The listener is kept in the list so
    /// OnDestroy can unsubscribe it.
    /// </summary>
    public void ListenRemote (Brineria.UI.uGUI.uGUIEventListener remote)
    {
        if (remote == null)
            return;

        Arrays.Add(ref remotes.array, ref remotes.size, remote);
        remote.TrySubscribe(OnPointerTrace);
    }

    /// <summary>
    /// Does nothing outside the Main and CityVisit view modes. Otherwise the NPC is focused, and a
    /// professional without a quest also emits ProfEvent.INTERACT with its ProfId.
    /// </summary>
    public static void InteractWithNpc (RuntimeNpc runtimeNpc)
    {
        switch (GameService.Active.View.ViewMode)
        {
            case GameViewMode.Main:
            case GameViewMode.CityVisit:
                break;
            default:
                return;

        }

        runtimeNpc.Focuser.Focus();

        if (runtimeNpc.HasQuest())
            return;

        var prof = runtimeNpc as RuntimeProfessional;
        if (prof != null)
            ProfEvent.INTERACT.Emit(prof.model.ProfId);
    }

    private void OnAnimatorMove()
    {
        if (runtimeNpc == null)
            return;

        if (runtimeNpc.navMeshAgent == null)
            return;

        if(hasRootMotion)
        {
            if (_animator == null)
                return;
            
            // The root-motion step is multiplied by scale. With scale 2 and a root position 0.5
            // ahead, newPos = root + 0.5 * 1, which lands 1.0 ahead of the current position.
            var newPos = _animator.rootPosition;
            newPos += (newPos - this.transform.position) * (scale - 1);

            // A NaN position is never written to the transform or the agent.
            if (float.IsNaN(newPos.x) || float.IsNaN(newPos.y) || float.IsNaN(newPos.z))
                return;

            // hasRootMotion만 가능. AI move 에 영향을 끼치지 않게 별도로 처리.
            animationSpeed = (transform.position - _animator.rootPosition).magnitude;

            // The agent's updatePosition is off in root-motion mode, so setting nextPosition keeps
            // its internal position in step with the transform.
            runtimeNpc.navMeshAgent.nextPosition = newPos;
            this.transform.position = newPos;
        }
    }

    private void Update()
    {
        if (runtimeNpc == null)
            return;

        if (runtimeNpc.navMeshAgent == null)
            return;

        // The agent is tuned on the switch into root motion. On the switch back, the agent moves
        // the object again.
        if (hasRootMotion != _hasRootMotion)
        {
            if (hasRootMotion)
            {
                runtimeNpc.navMeshAgent.acceleration = 20;
                runtimeNpc.navMeshAgent.speed = 10;
                runtimeNpc.navMeshAgent.angularSpeed = 720;
                runtimeNpc.navMeshAgent.stoppingDistance = 4;
                runtimeNpc.navMeshAgent.updatePosition = false;
                runtimeNpc.navMeshAgent.autoBraking = false;
            }
            else
            {
                runtimeNpc.navMeshAgent.updatePosition = true;
            }

            _hasRootMotion = hasRootMotion;
        }
    }

    void LateUpdate()
    {
        if (runtimeNpc == null)
            return;

        if (runtimeNpc.navMeshAgent == null)
            return;

        float animSpeed = 0 ;
        if (!hasRootMotion)
        {
            float speed = runtimeNpc.GetSpeed();
            // Without root motion the animator gets agent speed divided by runSpeed: 2 units/s
            // with runSpeed 4 gives 0.5.
            animSpeed = speed / runSpeed;

            var animator = this.gameObject.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetFloat("const_movespeed", animSpeed);
            }
        }
        else
        {
            // With root motion the target is desired speed divided by defaultSpeed, eased over
            // about 0.1 s, so a desired 5 units/s moves currentSpeed toward 0.5.
            float speed = runtimeNpc.navMeshAgent.desiredVelocity.magnitude;
            currentSpeed = Mathf.SmoothDamp(currentSpeed , speed / defaultSpeed, ref velocity, 0.1f);
            if (_animator != null)
            {
                _animator.SetFloat("const_movespeed", currentSpeed);
            }
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes from every remote added by ListenRemote before the pooled array is
        // disposed.
        for(int i = 0; i < remotes.size; ++i)
            remotes.array[i].TryUnsubscribe(-1, OnPointerTrace);

        remotes.Dispose();
    }

    /// <summary>
    /// Pets, and objects with useScaleRange off, keep their current scale.
    /// </summary>
    void UpdateScale()
    {
        if (!useScaleRange)
            return;

        if (runtimeNpc is RuntimePet)
            return;

        ScaleToMinSize();
    }

    /// <summary>
    /// Scales the Main child by the camera's height above the NPC divided by ElevationPerUnit,
    /// clamped to 1..MaxScale. A camera 120 above gives 1.5, 300 above gives 2.5 after clamping,
    /// and 80 or less stays at 1. Without a Main child, scale is reset to 1 and nothing is resized.
    /// </summary>
    void ScaleToMinSize()
    {
        CameraControl cameraControl = CameraControl.Mono;
        scale = 1;

        if (scaleTransform == null)
            scaleTransform = transform.Find("Main");

        if (scaleTransform == null)
            return;

        var position = transform.position;
        float diff = cameraControl.GetPosition().y - position.y;

        if (diff > ElevationPerUnit)
            scale = diff / ElevationPerUnit;

        if (scale < 1)
            scale = 1;

        else if (scale > MaxScale)
            scale = MaxScale;

        scaleTransform.localScale = new Vector3(scale, scale, scale);
    }
}
