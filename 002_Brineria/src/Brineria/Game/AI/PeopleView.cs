/*
 * Presents one NPC character in the scene and ties its Animator, status icons, emotions, camera
 * following and transparency to the game's runtime NPC objects. Awake fetches the sibling
 * components and creates the shared shadow and selection objects. Start creates the icon and
 * bubble attach points. OnEnable and OnDisable keep the static ViewCache in step with active
 * views. Each frame, Update measures the distance to the camera, and LateUpdate re-evaluates dirty
 * icons and pushes speed and random values to the Animator. The drag coroutines fly the character
 * along an arc to a waypoint while steering the camera, and they wait on flags that
 * animation-event receivers at the end of the class set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Behave.Runtime;
using CompositeNPC;
using Brineria.Automation;
using Brineria.Game.AI;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Components;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using Brineria.Motion;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using Scripts;
using UnityEngine;

namespace Brineria.Game.AI
{
    /// <summary>
    /// Serves as an automation unit and as its own automation behavior, as a repulsion client whose
    /// transparency is managed in CalculateAlpha, and as a target the camera can follow directly.
    /// </summary>
    public class PeopleView : MonoBehaviour, IAutomationUnit, IAutomationBehavior, IRepulsionAlphaClient, IFollowTarget
    {
        /// <summary>
        /// Animator parameter names are hashed once and shared by every instance, so the per-frame
        /// SetFloat and SetBool calls avoid string lookups.
        /// </summary>
        public static readonly int RandomParam = Animator.StringToHash("random");
        public static readonly int SpeedParam = Animator.StringToHash("speed");
        public static readonly int WavingParam = Animator.StringToHash("waving");
        public static readonly int AngryParam = Animator.StringToHash("angry");
        public static readonly int DraggedParam = Animator.StringToHash("dragged");
        public static readonly int Dragged2Param = Animator.StringToHash("dragged2");
        public static readonly int TalkingParam = Animator.StringToHash("talking");
        public static readonly int SittingParam = Animator.StringToHash("sitting");
        public static readonly int EatingParam = Animator.StringToHash("eating");
        public static readonly int HappyParam = Animator.StringToHash("happy");
        public static readonly int SwimParam = Animator.StringToHash("swim");
        public static readonly int ThrowingParam = Animator.StringToHash("throwing");
        public static readonly int CatchingParam = Animator.StringToHash("catching");
        public static readonly int WrongActionParam = Animator.StringToHash("wrong_action");
        public static readonly int LeftHandPoseParam = Animator.StringToHash("left_hand_pose");
        public static readonly int JetpackParam = Animator.StringToHash("jetpack");
        public static readonly int KickStartParam = Animator.StringToHash("kick_start");
        public static readonly int KickLoopParam = Animator.StringToHash("kick_loop");
        public static readonly int KickLandParam = Animator.StringToHash("kick_land");
        public static readonly int KickTakeOffParam = Animator.StringToHash("kick_take_off");
        public static readonly int DropParam = Animator.StringToHash("drop");
        public static readonly int DropWaterParam = Animator.StringToHash("drop_water");
        public static readonly int SmashSignParam = Animator.StringToHash("smash_sign");

        /// <summary>
        /// A flight lasts distance divided by FlySpeed, capped at MaxFlyTime. For example, 70 units
        /// gives 2 seconds, and 140 units would give 4 but is capped to 3.
        /// </summary>
        protected const float FlySpeed = 35f;
        protected const float MaxFlyTime = 3f;
        /// <summary>
        /// Reported as the camera distance whenever the character is not visible, so invisible
        /// characters rank as far away.
        /// </summary>
        private const float DefaultDistanceToCamera = 1000f;
        protected static readonly IEasing MoveEase = new BackEase { Amplitude = 0.5f, EaseMode = EasingMode.EaseOut };

        /// <summary>
        /// These are single objects shared by all characters and created by the first Awake that
        /// finds them missing. Circle is moved under whichever character was selected last.
        /// </summary>
        public static GameObject Spot;
        private static GameObject Circle;

        protected Animator animator;
        protected string customAnimation = null;
        public float speed;
        public bool ignoreItemChanged;
        public Transform bubbleAttachPoint;
        public NPCHumanoid humanoid;
        public NpcOutfitter outfitter;

        public NpcHeadTracker headTracker;
        protected NPCEngine engine;

        [SerializeField] protected CameraPointViewByLiveBounds cameraPointView;
        protected PeopleViewFocus focuser;

        protected Transform _transform;
        private Transform iconAttachPoint;
        private Transform _emotionAttachPoint;

        private GameObject currentIcon;
        protected Renderer headRenderer;
        public GameObject emotionIcon;

        protected uGUIEventListener uiEvents;

        public bool isWaving;
        public bool isDriving;
        protected CharacterIconType activeIconType = CharacterIconType.None;
        [NonSerialized] public bool debugTestMode = false;

        private EmotionType prevEmotion;
        private bool isTeleporting;

        protected bool inRepulsion;
        protected bool alpha;
        public bool wasSmashed = false;
        private bool wasLanded;
        private float rotateToDecorTime;

        private float landDistance;
        private bool kickStarted = false;

        /// <summary>
        /// This static guard makes the HUD-visibility subscription in Awake happen once per process
        /// rather than once per character.
        /// </summary>
        public static bool yolo;

        /// <summary>
        /// Set by SetIconDirty, by ShowIcon and by the HUD watch. It is consumed and cleared in
        /// LateUpdate through UpdateDirtyIcon.
        /// </summary>
        private bool _isIconDirty = false;

        /// <summary>
        /// Both interfaces report availability through the same Unity liveness check, so a
        /// destroyed view is never available.
        /// </summary>
        bool IAutomationUnit.IsAvailable => IsAutomationAvailable();
        bool IAutomationBehavior.IsAvailable => IsAutomationAvailable();

        IAutomationBehavior IAutomationUnit.Behavior { get { return this; } }

        /// <summary>
        /// Walks the attachments of the runtime NPC's default focus scope and returns the first
        /// action offered by a uGUIWindow that is automation-available and resolves one. Dictionary
        /// enumeration order decides the winner when several windows qualify. With no such window,
        /// it falls back to a mouse click at Vector2.zero.
        /// </summary>
        IUnitAction IAutomationBehavior.Resolve(IAutomationActor actor)
        {
            foreach (KeyValuePair<string, object> pair in humanoid.RuntimeNpc.Focuser.DefaultScope.Attachments)
            {
                object attachment = pair.Value;
                uGUIWindow window = attachment as uGUIWindow;
                if (window == null) continue;
                if (!window.IsAutomationAvailable()) continue;
                IUnitAction action;
                if (window.TryResolve(actor, out action))
                    return action;
            }
            return MouseAutomation.ClickAsync(Vector2.zero).AsUnitAction();
        }

        /// <summary>
        /// Maps a Transform to its view. OnEnable adds entries and OnDisable removes them.
        /// FromTransform also stores lookup results, including a null when the object has no
        /// PeopleView.
        /// </summary>
        public static readonly LazyDictionaryAccess<Transform, PeopleView> ViewCache =
            new Dictionary<Transform, PeopleView>();

        /// <summary>
        /// Caches the GetComponent result on a miss, so repeated queries for the same transform
        /// cost one dictionary lookup. A cached null stays until that object's OnEnable overwrites
        /// it.
        /// </summary>
        public static PeopleView FromTransform(Transform input)
        {
            PeopleView fromTransform;
            if (ViewCache.dictionary.TryGetValue(input, out fromTransform))
                return fromTransform;

            fromTransform = input.GetComponent<PeopleView>();
            ViewCache.dictionary[input] = fromTransform;
            return fromTransform;
        }

        public float DistanceToCamera
        {
            get { return distanceToCamera; }
        }

        protected float distanceToCamera = DefaultDistanceToCamera;

        public Transform Transform
        {
            get { return _transform; }
        }

        /// <summary>
        /// Created in Awake around this transform. The drag routines hand it to the camera as the
        /// look-through target and as the bounds source.
        /// </summary>
        public ObjectWithBounds ObjectWithBounds { get; private set; }

        public Transform HeadBone { get; protected set; }

        public Transform ChestBone { get; protected set; }

        /// <summary>
        /// Runs the one-time HUD subscription, gathers components, creates the shared objects and
        /// sets full opacity. ActivityChanged runs before the animator field is fetched further
        /// down.
        /// </summary>
        protected virtual void Awake()
        {
            if (!yolo)
            {
                yolo = true;
                // When the hidden-HUD state changes, every cached view is flagged dirty so its
                // next LateUpdate re-runs CanDisplayIcon. Destroyed entries compare equal to null
                // and are skipped.
                GameTickets.NotVisibleHUD.HasActiveWatch((sender, args) =>
                {
                    foreach (PeopleView item in ViewCache.values)
                    {
                        if (item == null) continue;
                        item._isIconDirty = true;
                    }
                });
            }

            _transform = GetComponent<Transform>();
            ObjectWithBounds = new ObjectWithBounds(_transform);

            humanoid = GetComponent<NPCHumanoid>();
            engine = this.RequireComponent<NPCEngine>();
            outfitter = GetComponent<NpcOutfitter>();
            headTracker = gameObject.RequireComponent<NpcHeadTracker>();

            // The shadow object is created once with a neutral rotation and starts hidden.
            if (Spot == null)
            {
                Spot = (GameObject)Instantiate(ConfigService.SpawnerConfig.shadow);
                Spot.transform.rotation = Quaternion.identity;
                Spot.TrySetActive(false);
            }
            if (Circle == null)
            {
                Circle = (GameObject)Instantiate(ConfigService.SpawnerConfig.circle);
                Circle.SetActive(false);
            }

            ActivityChanged();

            LODService.InitializeLOD(gameObject);

            // Every character starts fully opaque. CalculateAlpha later fades it through
            // AlphaComponent.Begin.
            AlphaComponent alphaComponent = AlphaComponent.Require(gameObject);
            alphaComponent.shadowPolicy = AlphaComponent.ShadowPolicy.MoreZero;
            alphaComponent.Alpha = 1;

            // The assignment inside the condition uses Unity's object-to-bool conversion, so
            // logWarnings is touched only when an Animator exists.
            if ((animator = GetComponent<Animator>()))
            {
                animator.logWarnings = false;
            }

            // Subscribes to outfit changes and applies the current left-hand item immediately, so
            // the hand pose is right from the first frame.
            if (outfitter)
            {
                outfitter.OnItemChanged += ItemChanged;

                RuntimePeopleItem item = outfitter.GetItem(PeopleItemPosition.LeftItem);
                ItemChanged(item);
            }
        }

        /// <summary>
        /// Releases the camera follow and the container subscription, so neither keeps calling into
        /// this destroyed view. The shared Circle is detached only when it sits under this
        /// character's root, which leaves another character's selection alone.
        /// </summary>
        private void OnDestroy()
        {
            Unfollow(null);
            SetCurrentContainer(null);
            
            if (outfitter)
            {
                outfitter.RemoveAllItems(false);
            }
            if (Circle && Circle.transform.parent == transform.root) Deselect();
        }

        /// <summary>
        /// Attach points and bones are resolved here rather than in Awake. headRenderer found here
        /// is what the Visible property relies on.
        /// </summary>
        protected virtual void Start()
        {
            uiEvents = uGUIEventListener.Get(gameObject);
            uiEvents.MinDeltaDistance = 20;
            iconAttachPoint = GetOrCreateTransform("iconAttachPoint");
            bubbleAttachPoint = GetOrCreateTransform("bubbleAttachPoint");

            if (outfitter)
            {
                HeadBone = outfitter.GetBoneByPosition(PeopleItemPosition.Head);
                ChestBone = outfitter.GetBoneByPosition(PeopleItemPosition.Chest);
            }

            Transform head = _transform.GetByName("head", true);
            if (head)
            {
                headRenderer = head.GetComponent<Renderer>();
            }
        }

        /// <summary>
        /// Returns an existing descendant with the given name, or creates a child with that name 4
        /// units up along the parent's local up axis.
        /// </summary>
        private Transform GetOrCreateTransform(string objectName)
        {
            Transform point = _transform.GetByName(objectName, true);
            if (point != null) return point;

            point = new GameObject(objectName).transform;
            point.SetParent(_transform);
            point.localScale = default(Vector3);
            point.localPosition = Vector3.up*4f;
            point.localEulerAngles = default(Vector3);
            return point;
        }

        /// <summary>
        /// Stores the current emotion when anger turns on and restores it when anger turns off. The
        /// early return on an unchanged Animator bool stops a second SetAngry(true) from
        /// overwriting prevEmotion with Angry.
        /// </summary>
        [Obsolete("use SetEmotion")]
        public void SetAngry(bool value)
        {
            var current = animator.GetBool(AngryParam);
            if (current == value) return;
            animator.SetBool(AngryParam, value);
            if (value)
            {
                prevEmotion = Emotion;
                Emotion = EmotionType.Angry;
            }
            else
            {
                Emotion = prevEmotion;
            }
        }

        /// <summary>
        /// Visible characters measure distance to CameraControl's camera, falling back to
        /// Camera.main. With neither camera present, the distance is 0.
        /// </summary>
        protected virtual void Update()
        {
            if (!Visible)
            {
                distanceToCamera = DefaultDistanceToCamera;
            } else
            {
                CameraControl control = CameraControl.Mono;
                Camera camera = control != null ? control.camera : Camera.main;
                distanceToCamera = camera ? Vector3.Distance(transform.position, camera.transform.position) : 0f;
            }
        }

        /// <summary>
        /// Icons are refreshed here, after Update, so that flags set during this frame's updates
        /// are honoured in the same frame.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (_isIconDirty)
                UpdateDirtyIcon();

            // Send animator parameters
            if (gameObject && animator && sendMecanimProperties)
            {
                // A fresh random value goes to the Animator every frame.
                animator.SetFloat(RandomParam, UnityEngine.Random.value);
                if (!isDriving)
                {
                    // Speed approaches the engine speed by at most deltaTime × transitionSpeed per
                    // frame. For example, going from 0 to 5 with transitionSpeed 10 at deltaTime
                    // 0.02 moves 0.2 per frame and reaches 5 after 25 frames. While driving, the
                    // speed parameter is left untouched.
                    speed = Mathf.MoveTowards(speed, engine.speed, Time.deltaTime * transitionSpeed);
                    animator.SetFloat(SpeedParam, speed * walkSpeedMult);
                }
            }
        }

        /// <summary>
        /// True when the head renderer is being drawn by some camera, or when a status icon exists.
        /// </summary>
        public bool Visible
        {
            get
            {
                return (headRenderer != null && headRenderer.isVisible) || currentIcon != null;
            }
        }

        /// <summary>
        /// walkSpeedMult scales only the value sent to the Animator. The smoothed speed field stays
        /// in engine units.
        /// </summary>
        public float walkSpeedMult = 1f;
        public float transitionSpeed = 10f;
        public bool sendMecanimProperties = true;

        /// <summary>
        /// The Animator bool is also true during a Greet activity regardless of the flag. Because
        /// of the early return, an activity change alone does not refresh the bool here.
        /// </summary>
        public virtual void SetWaving(bool value)
        {
            if (isWaving == value)
                return;
            isWaving = value;
            if (animator == null)
                return;
            Activity activity = humanoid.Activity;
            animator.SetBool(WavingParam, activity == Activity.Greet || isWaving);
        }

        /// <summary>
        /// Returns 0 without an outfitter. Otherwise the outfitter's gender is converted through
        /// its integer value.
        /// </summary>
        public NpcGender Gender
        {
            get { return outfitter == null ? 0 : (NpcGender)(int)outfitter.gender; }
        }

        /// <summary>
        /// Reacts only to left-hand item changes, and only when ignoreItemChanged is off and an
        /// enabled Animator exists. The pose stays 0 while driving or when the held item has no
        /// prefab; otherwise it comes from the item data. The item is re-read from the outfitter
        /// instead of taken from the argument.
        /// </summary>
        protected void ItemChanged(RuntimePeopleItem runtimePeopleItem)
        {
            if (runtimePeopleItem == null)
                return;
            string position = runtimePeopleItem.Position;
            if (ignoreItemChanged || position != PeopleItemPosition.LeftItem || !outfitter)
                return;
            if (!animator || !animator.enabled)
                return;

            // Tells the alpha component that the child hierarchy changed after the outfit change.
            AlphaComponent.Require(gameObject).SetChidrenChanged();
            int pose = 0;
            if (!isDriving)
            {
                RuntimePeopleItem heldItem = outfitter.GetItem(position);
                string prefab = (heldItem != null) ? heldItem.PeopleItemEntity.prefab : null;
                if (!string.IsNullOrEmpty(prefab))
                {
                    pose = GameData.PeopleItems.GetItemPose(prefab);
                }
            }
            animator.SetInteger(LeftHandPoseParam, pose);
        }

        #region Animation

        /// <summary>
        /// Drops any custom animation bool and resets the waving flag, so a later SetWaving(true)
        /// passes its early return again.
        /// </summary>
        public void ActivityChanged()
        {
            SetCustomAnimation(null);
            UpdateAnimation();
            isWaving = false;
        }

        protected virtual void UpdateAnimation()
        {
        }

        /// <summary>
        /// Registering here replaces any null that FromTransform may have cached for this
        /// transform.
        /// </summary>
        protected void OnEnable()
        {
            UpdateAnimation();
            HighlightService.OccluderOn(gameObject);
            ViewCache.dictionary[transform] = this;
        }

        /// <summary>
        /// After removal, FromTransform falls back to GetComponent and caches that result.
        /// </summary>
        protected virtual void OnDisable()
        {
            ViewCache.dictionary.Remove(this.transform);
        }

        /// <summary>
        /// Returns null if the view has been destroyed. Otherwise it raises the "meet_the" bool and
        /// returns a promise tied to a clip whose name contains that text. The bool stays set until
        /// SetCustomAnimation or ActivityChanged clears it.
        /// </summary>
        public virtual IPromise PlayMeetThe()
        {
            if (!this) return null;
            SetCustomAnimation("meet_the");
            AnimatorClipTracker tracker = AnimatorClipTracker.Get(gameObject);
            return tracker.WaitFor("meet_the", AnimationStateSubscription.NameCheckPolicy.Contains, 5f);
        }

        public virtual IPromise PlayYouDaMan()
        {
            if (!this) return null;
            SetCustomAnimation("you_da_man");
            AnimatorClipTracker tracker = AnimatorClipTracker.Get(gameObject);
            return tracker.WaitFor("you_da_man", AnimationStateSubscription.NameCheckPolicy.Contains, 5f);
        }

        /// <summary>
        /// Waits a random 0–1 seconds so that groups do not greet in sync. The character then
        /// switches to a fake flow, turns toward the camera over 0.3 seconds and greets for the
        /// given duration. Afterwards it restores default wandering and moves its behavior
        /// controller to the next behavior.
        /// </summary>
        public IEnumerator SayHelloToCamera(float duration)
        {
            yield return new WaitForSeconds(UnityEngine.Random.value);
            var rNpc = humanoid.RuntimeNpc;
            rNpc.ApplyFakeFlow();
            yield return AITools.HorizontalLookAt(humanoid, () => CameraControl.Mono.camera.transform.position, 0.3f);
            humanoid.Activity = Activity.Greet;
            yield return new WaitForSeconds(duration);
            rNpc.SetDefaultWandering();
            rNpc.BehaviorController.ApplyNextBehavior();
        }

        #endregion

        #region Select & dragging

        /// <summary>
        /// There is only one Circle, so selecting a character moves it away from the previous one.
        /// It is placed slightly above the root origin with world-aligned rotation.
        /// </summary>
        private void Select()
        {
            if (Circle == null) return;
            Circle.SetActive(true);
            Circle.transform.SetParent(transform.root);
            Circle.transform.localPosition = Vector3.up*0.03f;
            Circle.transform.rotation = Quaternion.identity;
        }

        private void Deselect()
        {
            if (!Circle) return;
            Circle.transform.parent = null;
            Circle.SetActive(false);
        }

        #endregion

        #region Icons
        
        /// <summary>
        /// Marks the icon state for re-evaluation in the next LateUpdate.
        /// </summary>
        public void SetIconDirty()
        {
            _isIconDirty = true;
        }
        
        public Transform GetIconAttachPoint()
        {
            return iconAttachPoint;
        }

        public void SetIconVisible(bool value)
        {
            iconAttachPoint.TrySetActive(value);
        }

        private void HideIcon()
        {
            if (currentIcon != null) Destroy(currentIcon);
        }

        /// <summary>
        /// activeIconType is recorded before the prefab lookup, so repeating the same type does
        /// nothing, even if no icon could be created. The icon is created under iconAttachPoint
        /// with zero scale, and pointer traces on it are forwarded to the humanoid.
        /// </summary>
        public void ShowIcon(CharacterIconType iconType)
        {
            if (iconAttachPoint == null) return;
            if (activeIconType == iconType) return;
            activeIconType = iconType;

            HideIcon();
            SetIconDirty();

            if (iconType == CharacterIconType.None)
                return;

            GameObject iconPre = GameData.PeopleIcons.GetStatusIcon(iconType);
            if (iconPre == null)
                return;

            var iconInstance = (GameObject)Instantiate(iconPre);
            iconInstance.transform.parent = iconAttachPoint;
            iconInstance.transform.localScale = Vector3.zero;
            iconInstance.transform.localPosition = Vector3.zero;
            iconInstance.transform.localRotation = Quaternion.identity;
            currentIcon = iconInstance;

            AlphaComponent component = AlphaComponent.Require(gameObject);
            if (component != null)
                component.SetChidrenChanged();

            uGUIEventListener listener = uGUIEventListener.Get(iconInstance);
            listener.Trace += humanoid.OnPointerTrace;
            listener.MinDeltaDistance = 20f;

            SetIconDirty();
        }

        /// <summary>
        /// Icons are suppressed while the HUD is hidden by a ticket, while the talk window is open,
        /// during the tutorial, and while the HUD shows the Editor, Build or ConstructionPreview
        /// layout.
        /// </summary>
        private bool CanDisplayIcon()
        {
            if (GameTickets.NotVisibleHUD.HasActive())
                return false;

            if (WindowService.PeopleTalkWindow.GetVisible())
                return false;

            if (HUDWindow.Mono.IsTutorial)
                return false;

            IHUDWindow hudwindow = WindowService.HUDWindow;
            if (hudwindow.GetVisible())
            {
                switch (hudwindow.Layout) {
                case HUDWindow.Layout.Editor: case HUDWindow.Layout.Build: case HUDWindow.Layout.ConstructionPreview:
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the priority: a bubble hides the icon, and an icon hides the emotion. For example,
        /// with display allowed and both a bubble and an icon present, only the bubble shows. With
        /// display disallowed, all three are hidden.
        /// </summary>
        private void UpdateDirtyIcon()
        {
            bool canDisplay = CanDisplayIcon();

            bool bubbleShowed = false;
            if (humanoid && humanoid.Bubble != null)
            {
                bubbleShowed = true;
                humanoid.Bubble.SetVisible(canDisplay);
            }
            bool iconShowed = currentIcon != null;

            SetIconVisible(canDisplay && !bubbleShowed);
            SetEmotionVisible(canDisplay && !iconShowed);

            _isIconDirty = false;
        }

        #endregion

        #region Emotions

        private EmotionType emotion;

        /// <summary>
        /// Setting a new value mirrors it into the outfitter and then runs the virtual
        /// ApplyEmotionController hook. An unchanged value triggers neither.
        /// </summary>
        public EmotionType Emotion
        {
            get { return emotion; }
            set
            {
                if (emotion == value) return;
                emotion = value;
                if (outfitter)
                {
                    outfitter.Emotion = value;
                }
                ApplyEmotionController();
            }
        }

        public Transform EmotionAttachPoint
        {
            get
            {
                // The lookup result is kept with the C# null-coalescing operator, so a missing
                // attach point is searched for again on every access.
                return _emotionAttachPoint ??
                       (_emotionAttachPoint = _transform.GetByName("emotionAttachPoint", true));
            }
        }

        public void SetEmotionVisible(bool value)
        {
            EmotionAttachPoint.TrySetActive(value);
        }

        protected virtual void ApplyEmotionController()
        {
        }

        #endregion

        #region Drag

        /// <summary>
        /// These helpers map each activity variant to the integer its Animator parameter expects,
        /// with 0 for any other activity.
        /// </summary>
        private int DropValue(Activity activity)
        {
            switch (activity) {
            case Activity.Drop1: return 1;
            case Activity.Drop2: return 2;
            case Activity.Drop3: return 3;
            }
            return 0;
        }

        private int DropWaterValue(Activity activity)
        {
            switch (activity) {
            case Activity.DropWater1: return 1;
            case Activity.DropWater2: return 2;
            }
            return 0;
        }

        private int SmashSignValue(Activity activity)
        {
            switch (activity) {
            case Activity.SmashSign1: return 1;
            case Activity.SmashSign2: return 2;
            }
            return 0;
        }

        private static int KickTakeOffValue(Activity activity)
        {
            switch (activity) {
            case Activity.KickTakeOff1: return 1;
            case Activity.KickTakeOff2: return 2;
            case Activity.KickTakeOff3: return 3;}
            return 0;
        }

        /// <summary>
        /// Three kick variants. Only the first defines mediumJumpActivity, so medium jumps always
        /// pick the first. kickLandingState names the Animator state whose transition the landing
        /// step waits on.
        /// </summary>
        private readonly List<KickConfig> KICK_CONFIGS = new List<KickConfig>()
        {
            new KickConfig()
            {
                mediumJumpActivity = Activity.KickLoop,
                startActivity = Activity.KickTakeOff1,
                kickLandingState = "kick_landing",
            },
            new KickConfig()
            {
                startActivity = Activity.KickTakeOff2,
                kickLandingState = "kick_landing 0",
            },
            new KickConfig()
            {
                startActivity = Activity.KickTakeOff3,
                kickLandingState = "kick_landing 1",
            },
        };

        /// <summary>
        /// The returned promise resolves with the humanoid once the drag finishes, and is rejected
        /// at once when the waypoint is null.
        /// </summary>
        public IPromise<NPCBase> DragCharacterTo(Waypoint wp)
        {
            Deferred<NPCBase> promise = new Deferred<NPCBase>();
            DragCharacterToRoutine(promise, wp).AsPromise();
            return promise;
        }

        /// <summary>
        /// Flies the character to the waypoint with a jump chosen by squared distance, moves the
        /// camera along, and waits on the animation events KickStarted and KickLanded before
        /// restoring control.
        /// </summary>
        private IEnumerator DragCharacterToRoutine(Deferred<NPCBase> promise, Waypoint wp)
        {
            if (wp == null)
            {
                Debug.LogError("Can't find way-point!");
                promise.TryReject("Can't find way-point!");
                yield break;
            }

            SetCurrentContainer(null);

            // dragging
            humanoid.enabled = false;
            // The humanoid is disabled and marked busy for the whole flight. Both are restored at
            // the end.
            humanoid.IsBusy = true;
            engine.Stop();
            var position = wp.position;
            var direction = wp.rotation*Vector3.forward;
            CameraControl cameraView = CameraControl.Mono;

            Vector3 flyDir = (position - transform.position).normalized;
            engine.transform.forward = flyDir;

            CameraLookThrough.Mono.SetTarget(ObjectWithBounds);

            var dragDistange = Vector3.SqrMagnitude(transform.position - position);
            // Distances are squared. Above 2400 (about 49 units) is a long jump, below 500 (about
            // 22.4 units) is extremely short, and anything between is medium. For example, 30
            // units gives 900, a medium jump, which forces the first kick config.
            bool longJump = dragDistange > 2400;
            bool extremelyShorJump = !longJump && (dragDistange < 500f);
            bool mediumJump = !longJump && !extremelyShorJump;

            KickConfig config =
                KICK_CONFIGS.GetRandom(
                    (it) => (!mediumJump || it.mediumJumpActivity.HasValue));

            // A professional whose entity name is "CPROFESSION_ENGINEER" always uses the first
            // kick config.
            var prof = humanoid.RuntimeNpc as RuntimeProfessional;
            if (prof != null && prof.model.Entity.Name == "CPROFESSION_ENGINEER")
            {
                config = KICK_CONFIGS.GetByIndex(0);
            }

            // Holds a squared distance of 9, which is 3 units, unless the LandDistance animation
            // event replaces it during the jump.
            landDistance = 9f;

            // For long jumps, the camera first moves to a view near the reverse of the flight
            // direction and only follows the character after that motion completes.
            if (longJump)
            {
                Vector3 dir = AITools.NearestDir(-flyDir, cameraView.GetDirection(transform.position), 40f, 30f);

                CameraPointViewByLiveBounds flyFollow = CameraPointViewByLiveBounds.Get(true);
                flyFollow.bounds.UseFunction(() => ObjectWithBounds.Value);
                flyFollow.UseZoneUI = false;
                flyFollow.SetMinMaxSize(0.2f, 0.2f);
                flyFollow.Direction = dir;
                flyFollow.SetMaxTime(0.01f);
                cameraView.ViewTo(flyFollow);

                yield return cameraView.WaitForMotionComplete();
                cameraView.Follow(flyFollow);
            }
            // Below a squared distance of 1 the character just walks. Otherwise, extremely short
            // drags use a straight kick, and the rest take their activity from the chosen config.
            humanoid.Activity = extremelyShorJump
                ? (dragDistange < 1f ? Activity.JustWalk : Activity.JumpStraightKick) 
                : config.GetActivity(longJump);

            if (longJump)
            {
                // The flight waits until the take-off animation fires KickStarted. Resetting the
                // flag first ignores events from earlier drags.
                kickStarted = false;
                while (!kickStarted)
                    yield return null;
            }

            // Every flight except an extremely short one switches to KickLoop at its eased
            // midpoint.
            IPromise flyPromise = FlyFromTo(transform.position, position,
                extremelyShorJump? null
                : (Activity?)  Activity.KickLoop).AsPromise();

            // The camera switches to the drop view once the character is within the same 2400
            // squared distance used for the long-jump test.
            while (Vector3.SqrMagnitude(transform.position - position) > 2400)
            {
                yield return null;
            }

            var dropFollow = CameraPointView.Anonymous.Get(true);
            AITools.FollowDrop(dropFollow, humanoid.transform, wp);
            cameraView.Follow(dropFollow);

            if (!extremelyShorJump)
            {
                // The landing animation starts once the remaining squared distance drops to
                // landDistance. The character turns toward the waypoint's facing only after
                // KickLanded sets wasLanded, taking rotateToDecorTime from that event.
                while (Vector3.SqrMagnitude(transform.position - position) > landDistance)
                    yield return null;

                humanoid.Activity = Activity.KickLand;
                wasLanded = false;
                PromiseHelpers.WhenFunc(() => wasLanded).Done(() => {
                    AITools.HorizontalLookAt(humanoid, () => position + direction, rotateToDecorTime);
                });
                var tracker = AnimatorStateTracker.Get(humanoid.gameObject);
                yield return tracker.WaitForTransitionEnd(config.kickLandingState);
            }
            else
            {
                // Short drags have no landing animation, so the routine waits for the flight
                // itself and then pauses 0.3 seconds.
                yield return flyPromise;
                humanoid.Activity = Activity.Stand;
                yield return new WaitForSeconds(0.3f);
            }

            CameraLookThrough.Mono.RemoveTarget(ObjectWithBounds);
            humanoid.Activity = Activity.Stand;

            cameraView.Unfollow();
            humanoid.enabled = true;
            humanoid.IsBusy = false;
            engine.CurrentWaypoint = wp;
            promise.Resolve(this.humanoid);
        }

        /// <summary>
        /// Runs as a plain coroutine with no promise or look-through target. A null waypoint only
        /// logs and ends. The camera frames the arc from the side the waypoint faces.
        /// </summary>
        public IEnumerator DragCharacterToNoFocus(Waypoint wp)
        {
            if (wp == null)
            {
                Debug.LogError("Can't find way-point!");
                yield break;
            }

            // dragging
            humanoid.enabled = false;
            humanoid.IsBusy = true;
            engine.Stop();
            var position = wp.position;
            var direction = wp.rotation*Vector3.forward;

            CameraControl camerView = CameraControl.Mono;

            yield return camerView.WaitForMotionComplete();

            // Samples the start, apex and end of the arc. The plane through them contains the
            // flight path, so its normal looks at the arc side-on.
            var pointA = DragNPCLerp(transform.position, position, 0.0f);
            var pointB = DragNPCLerp(transform.position, position, 0.5f);
            var pointC = DragNPCLerp(transform.position, position, 1.0f);
            var plane = new Plane(pointA, pointB, pointC);

            var dir = plane.normal;
            var middle = (pointA + pointB + pointC)/3;

            // The normal is flipped toward the waypoint's forward direction and tilted upward. The
            // camera sits 40 units out along it from the centroid of the three points, looking
            // back.
            if (Vector3.Dot(dir, direction) < 0f)
                dir = -dir;

            dir = (dir + Vector3.up*0.5f).normalized;
            
            camerView.ViewToPoint(new Ray(middle, dir).GetPoint(40), -dir, 40);

            while (!camerView.IsMotionComplete())
                yield return null;

            camerView.FollowNoLookThru(this);

            humanoid.Activity = Activity.BeingDragged;
            yield return StartCoroutine(FlyFromTo(transform.position, position));
            humanoid.Activity = Activity.Stand;

            // After landing, the engine faces the waypoint's forward direction.
            engine.transform.forward = direction;

            camerView.Unfollow(this);

            humanoid.enabled = true;
            humanoid.IsBusy = false;
            engine.CurrentWaypoint = wp;
        }

        /// <summary>
        /// Moves the transform along the DragNPCLerp arc using sine in-out eased time. The optional
        /// activity is applied once, on the first frame the eased t exceeds 0.5. The position is
        /// written before the loop exits, so the last step is applied.
        /// </summary>
        private IEnumerator FlyFromTo(Vector3 from, Vector3 to, Activity? halfTimeActivity = null)
        {
            float distanceToFly = Vector3.Distance(from, to);
            float flyTime = distanceToFly/FlySpeed;
            if (flyTime > MaxFlyTime)
            {
                flyTime = MaxFlyTime;
            }

            Timeline timeline = new Timeline() { Duration = flyTime };
            timeline.Play();
            SineEase ease = new SineEase { EaseMode = EasingMode.EaseInOut };
            bool setSecondHalfActivity = halfTimeActivity.HasValue;

            while (true)
            {
                bool advance = timeline.Advance(Time.deltaTime);
                float t = timeline.Evaluate(ease);

                transform.position = DragNPCLerp(from, to, t);

                if (setSecondHalfActivity && t > 0.5f)
                {
                    setSecondHalfActivity = false;
                    if (humanoid.Activity != halfTimeActivity.Value)
                    {
                        humanoid.Activity = halfTimeActivity.Value;
                    }
                }

                if (!advance)
                    break;
                yield return null;
            }
        }

        /// <summary>
        /// Adds an arc height of distance/3 × (1 − (2t − 1)²) to the straight lerp, which is zero
        /// at both ends and distance/3 at the midpoint. For example, from (0,0,0) to (30,0,0) gives
        /// (15,10,0) at t = 0.5 and (7.5,7.5,0) at t = 0.25.
        /// </summary>
        public static Vector3 DragNPCLerp(Vector3 from, Vector3 to, float t)
        {
            float distance = Vector3.Distance(from, to);
            Vector3 midwayPoint = Vector3.Lerp(from, to, t);
            midwayPoint.y += distance/3*(-Mathf.Pow(2*(t - 0.5f), 2)) + distance/3;
            return midwayPoint;
        }

        #endregion

        #region Animation

        /// <summary>
        /// Treats the name as an Animator bool, clearing the previous one before setting the new
        /// one. With no enabled Animator, nothing changes, including the stored name.
        /// </summary>
        public virtual void SetCustomAnimation(string value)
        {
            if (animator == null || !animator.enabled)
                return;
            if (customAnimation != null)
            {
                animator.SetBool(customAnimation, false);
            }
            customAnimation = value;
            if (customAnimation != null)
            {
                animator.SetBool(customAnimation, true);
            }
        }

        #endregion

        #region Follow

        /// <summary>
        /// Returns null when there is no engine, no current waypoint, or when the waypoint's alpha
        /// container is not a Decor.
        /// </summary>
        public Decor GetOccupyDecor()
        {
            if (engine == null) return null;
            Waypoint waypoint = engine.CurrentWaypoint;
            if (waypoint == null) return null;
            return waypoint.alphaContainer as Decor;
        }

        /// <summary>
        /// While followed, the character is kept fully opaque and alpha control is switched off.
        /// When the configured bounds collapse to a point within 1e-6, the camera follows this
        /// object directly instead of the bounds view.
        /// </summary>
        public void Follow(bool value, bool force = false)
        {
            SetupFollow();
            AlphaComponent alpha = AlphaComponent.Require(gameObject);
            CameraControl cameraView = CameraControl.Mono;

            Bounds bounds = cameraPointView.bounds.Value;

            if (value)
            {
                alpha.on = false;
                alpha.Alpha = 1;

                bool isPoint = bounds.IsPoint(1e-06f);
                if (!isPoint)
                {
                    cameraView.Follow(cameraPointView);
                }
                else
                {
                    cameraView.Follow(this);
                }
            }
            else
            {
                alpha.on = true;
                Unfollow(cameraView);
            }
        }

        /// <summary>
        /// Both possible follow targets are removed, because either may have been used by Follow.
        /// </summary>
        private void Unfollow(CameraControl cameraView)
        {
            if (cameraView == null) cameraView = CameraControl.Mono;
            if (cameraView == null) return;
            cameraView.Unfollow(cameraPointView);
            cameraView.Unfollow(this);
        }

        /// <summary>
        /// The people-follow preset is applied to cameraPointView first, then the distance limits.
        /// The minimum is always 40, and the maximum is 100 during the tutorial and unlimited
        /// otherwise.
        /// </summary>
        private void SetupFollow()
        {
            CameraViewPresets.SetupPeopleFollow(ref cameraPointView, this);
            var isTutorial = HUDWindow.Mono.IsTutorial;
            cameraPointView.MinDistance = 40f;
            if(isTutorial)
                cameraPointView.MaxDistance = 100f;
            else
                cameraPointView.MaxDistance = null;
        }

        public void SetFollowing(bool value)
        {
            if (value) Select();
            else Deselect();
        }

        #endregion

        /// <summary>
        /// Unity's bool conversion makes this false once the object is destroyed.
        /// </summary>
        protected bool IsAutomationAvailable()
        {
            return this;
        }

        /// <summary>
        /// Takes a pooled "teleport" item, places it at the character's position once it loads, and
        /// releases it back 4 seconds later.
        /// </summary>
        public void PlayTeleportEffect()
        {
            RuntimePeopleItem item = RuntimePeopleItemPool.Mono.Get("teleport");
            if (item != null)
            {
                item.Load();
                item.Promise().Tap((x) => {
                    GameObject effect = x.GameObject;
                    if (effect)
                    {
                        effect.transform.position = transform.position;
                    }
                    4f.Delay().Done(() => {
                        x.Release();
                    });
                });
            }
        }

        /// <summary>
        /// True while the current container's alpha is below 1.
        /// </summary>
        public bool AlphaControllerByContainer { get; protected set; }
        private IAlphaContainer currentAlphaContainer;

        /// <summary>
        /// Moves the alpha subscription to the new container and applies its current alpha
        /// immediately. A null container counts as alpha 1, which means not controlled.
        /// </summary>
        public void SetCurrentContainer(IAlphaContainer value)
        {
            if (currentAlphaContainer == value) return;
            if (currentAlphaContainer != null)
            {
                currentAlphaContainer.OnAlphaChanged -= ContainerAlphaChanged;
            }
            currentAlphaContainer = value;
            if (currentAlphaContainer != null)
            {
                currentAlphaContainer.OnAlphaChanged += ContainerAlphaChanged;
                ContainerAlphaChanged(currentAlphaContainer.Alpha);
            }
            else
            {
                ContainerAlphaChanged(1f);
            }
        }

        /// <summary>
        /// Recomputes only when the value crosses the 1 threshold. For example, 0.5 to 0.3 does
        /// nothing, while 0.9 to 1 releases container control.
        /// </summary>
        private void ContainerAlphaChanged(float value)
        {
            var oldValue = AlphaControllerByContainer;
            var newValue = value < 1f;
            if(oldValue == newValue) return;
            AlphaControllerByContainer = newValue;
            CalculateAlpha();
        }

        /// <summary>
        /// Even when enabled, repulsion is refused while the runtime NPC is in a flow. The setter
        /// stores only the flag.
        /// </summary>
        public bool CanBeRepulsed
        {
            get { return canBeRepulsed && !humanoid.RuntimeNpc.InFlow(); }
            set { canBeRepulsed = value; }
        }

        protected bool canBeRepulsed = true;

        public bool InRepulsion
        {
            get { return inRepulsion; }
            set
            {
                if(inRepulsion == value) return;
                inRepulsion = value;
                CalculateAlpha();
            }
        }

        /// <summary>
        /// True means hidden. A change starts a 0.3 second fade to alpha 0, or back to 1.
        /// </summary>
        public bool Alpha
        {
            get { return alpha; }
            private set
            {
                if(alpha == value) return;
                alpha = value;
                AlphaComponent.Begin(gameObject, value? 0f : 1f, 0.3f, null, false);
            }
        }

        public bool IsTeleporting
        {
            get { return isTeleporting; }
            set
            {
                if(isTeleporting == value) return;
                isTeleporting = value;
                CalculateAlpha();
            }
        }

        /// <summary>
        /// The character hides when a container controls it and no focus is active, when it is in
        /// repulsion, or when it is teleporting. If none of these holds, it becomes visible.
        /// </summary>
        private void CalculateAlpha()
        {
            bool hidden = false;
            if (AlphaControllerByContainer && !humanoid.RuntimeNpc.Focuser.HasFocusOfAny())
            {
                hidden = true;
            }
            if (!hidden && InRepulsion)
            {
                hidden = true;
            }
            if (!hidden && isTeleporting)
            {
                hidden = true;
            }
            Alpha = hidden;
        }

        #region SitInCar

        /// <summary>
        /// Finishes any teleport at once, then blocks repulsion and engine movement and empties the
        /// outfit slots. isDriving freezes the speed parameter and the hand pose.
        /// </summary>
        public void SitInCar(VehicleViewMecanim car)
        {
            engine.FinishTeleportNow();
            CanBeRepulsed = false;
            isDriving = true;
            engine.enabled = false;
            humanoid.IsBusy = true;
            outfitter.EmptyAllSlots();
        }

        /// <summary>
        /// Restores the flags and the engine, but not the outfit items emptied by SitInCar.
        /// </summary>
        public void UnSitFromCar()
        {
            CanBeRepulsed = true;
            isDriving = false;
            engine.enabled = true;
            humanoid.IsBusy = false;
        }

        #endregion

        #region Animation API calls

        private void TurnOn()
        {
            Debug.LogError ("JETPACK API CALLED ");
            animator.SetBool(JetpackParam, true);
        }

        private void TurnOff()
        {
            Debug.LogError ("JETPACK API CALLED ");
            animator.SetBool(JetpackParam, false);
        }

        /// <summary>
        /// This Animation-event receiver releases the long-jump wait in DragCharacterToRoutine.
        /// </summary>
        private void KickStarted(AnimationEvent animationEvent)
        {
            kickStarted = true;
        }

        /// <summary>
        /// The event's float sets how long the post-landing turn lasts. Values at or below 0.001
        /// fall back to 0.3 seconds.
        /// </summary>
        private void KickLanded(AnimationEvent animationEvent)
        {
            rotateToDecorTime = animationEvent.floatParameter;
            if (rotateToDecorTime <= 0.001f)
            {
                rotateToDecorTime = 0.3f;
            }
            wasLanded = true;
        }

        private void SmashExpand(AnimationEvent animationEvent)
        {
            wasSmashed = true;
        }

        /// <summary>
        /// The event gives a distance, which is squared so that it can be compared with
        /// SqrMagnitude. For example, 4 becomes 16, and 0 or a negative value becomes 5, which is
        /// 25.
        /// </summary>
        private void LandDistance(AnimationEvent animationEvent)
        {
            landDistance = animationEvent.floatParameter;
            if (landDistance <= 0f)
                landDistance = 5f;
            landDistance *= landDistance;
        }

        #endregion
    }
}
