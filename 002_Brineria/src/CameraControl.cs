/*
 * Drives a layered camera rig for a city view. Keyboard keys, edge scrolling, smoothed momentum
 * and timeline tweens move one transform, while pitch and yaw are split across two others, and
 * switches between perspective, fisheye and orthographic projection are eased matrix blends. Each
 * frame Update reads keys and calls UpdateMovement, which advances tweens and auto-scroll, applies
 * following of an ICameraPointView, corrects for bounds, terrain distance and terrain height, then
 * folds stray local offsets and rotations back onto the right transforms. A global blocker and a
 * per-instance blocker gate input and motions, and a Deferred promise reports when the move and
 * rotate tweens have finished. A child offset camera and an unbounds camera add a separate offset
 * that is eased back, or dropped onto the rig, depending on game state.
 */
using BRARIMEX;
using BRARIMEX.Collections;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Scripts;
using BRARIMEX.Utility;
using Promises;
using Brineria;
using Brineria.Game;
using Brineria.IO;
using CityBuilder.Buildings.Data;
using Brineria.Motion;
using Brineria.Game.Components;
using Brineria.Game.UI;

public class CameraControl : MonoBehaviour {
    /// <summary>
    /// Default and Fisheye both blend to perspective matrices. Only Orthographic switches the
    /// camera's orthographic flag and near plane when a transition ends, in the exit handler set up
    /// in Awake.
    /// </summary>
    public enum CameraProjectionType {
        Default,
        Fisheye,
        Orthographic,
    }

    #region Constants
    /// <summary>
    /// Used as a squared-length threshold for offsets, and in FixMovement as a per-axis distance
    /// threshold.
    /// </summary>
    private const float SQR_MAGNITUDE_MIN = 0.01f;
    private const float MOVE_DELTA_SMOOTH_TIME = 0.15f;
    private const float ROTATION_DELTA_SMOOTH_TIME = 0.15f;
    private const float FOLLOW_OFFSET_SMOOTH_TIME = 0.25f;
    private const float FOLLOW_DISTANCE_SMOOTH_TIME = 0.25f;
    private const float FOLLOW_DIRECTION_SMOOTH_TIME = 0.25f;
    private const float NEAR_CLIP_PLANE_PERSPECTIVE = 1;
    /// <summary>
    /// A negative near plane stretches the orthographic box behind the camera position, so geometry
    /// just behind it is still inside the view volume.
    /// </summary>
    private const float NEAR_CLIP_PLANE_ORTHOGRAPHIC = -1000;
    /// <summary>
    /// Lowest pitch in degrees that MinMaxRotation allows in orthographic mode. FollowNoLookThru
    /// also uses it as the default minimum follow distance.
    /// </summary>
    private const float MIN_ORTHOGRAPHIC_EULER_X = 20;
    /// <summary>
    /// Per-axis screen delta that DeltaMoveUI and CalculateDeltaMove treat as no input.
    /// </summary>
    private const float MOVE_THRESHOLD = 0.05f;
    #endregion

    #region Static variables
    /// <summary>
    /// Holds the last instance to run Awake. A second instance is logged but still replaces the
    /// first.
    /// </summary>
    protected static CameraControl mono;
    protected static Plane xzPlane = new Plane(Vector3.up, Vector3.zero);
    /// <summary>
    /// ApplyPreset replaces this with a clone of every non-null preset it receives.
    /// </summary>
    public static Preset defaultPreset = new Preset();
    protected static CameraSettings settings;
    protected static CameraControlConfig config;
    /// <summary>
    /// Shared by all instances. HasBlock and HasAnyBlock check it before the per-instance Blocker.
    /// </summary>
    public static readonly CameraBlocker GlobalBlocker = new CameraBlocker();
    #endregion

    #region Public properties
    public static CameraControl Mono {
        get { return mono; }
    }
    /// <summary>
    /// Loaded once on first access and cached in the static field, so every instance shares the
    /// same config.
    /// </summary>
    public CameraControlConfig Config {
        get {
            if (config)
                return config;
            return config = ConfigFile<CameraControlConfig>.SafeLoad();
        }
    }

    public CameraSettings Settings {
        // Copied from GameData.CameraSettings on first access and cached statically.
        get { return settings ?? (settings = GameData.CameraSettings); }
    }
    public CameraTouch Touch {
        get { return touch; }
    }
    public ICameraPointView FollowObject {
        get { return followObject; }
    }
    public CameraPointViewInfo FollowDeviation {
        get { return _followDeviation; }
    }
    public IMotionValue<Vector3> ActiveMove {
        get { return activeMove; }
    }
    public IMotionValue<Vector3> ActiveRotate {
        get { return activeRotate; }
    }
    /// <summary>
    /// Also true while an orthographic transition is still blending. projectionType changes as soon
    /// as a transition starts, but camera.orthographic is only set by the exit handler when the
    /// blend ends.
    /// </summary>
    protected bool Orthographic {
        get { return projectionType == CameraProjectionType.Orthographic || camera.orthographic; }
    }
    #endregion

    #region Constructors
    protected CameraControl() {
        touch = new CameraTouch(this);
        // Its own promise: a motion resets and rejects it, which must not touch the shared resolved one.
        motionPromise = new Deferred();
        // Starting resolved means WaitForMotionComplete returns an already finished promise while
        // nothing is moving.
        motionPromise.Resolve();
        rotatePivot = new LiveValueProxy<Vector3>();
        // The pivot has no value until an obsolete Follow call binds it to a target, so
        // GetPivotByRotatePivot reports false until then.
        LiveValue.UseNone(rotatePivot);
    }
    #endregion

    #region Public delegates and events
    [Obsolete]
    public static event Action<Transform> OnTargetChanged;
    #endregion
    #region Public constant or readonly variables
    /// <summary>
    /// Unfollow clears these limits, so axis unlocks and distance limits never carry over to the
    /// next follow.
    /// </summary>
    public readonly CameraFollowLimits followLimits = new CameraFollowLimits();
    #endregion
    #region Private and Protected variables
    /// <summary>
    /// Last applied zoom on the zoomSettings scale. SetZoom compares against it to skip unchanged
    /// values.
    /// </summary>
    protected float zoomValue = 100.0f;
    protected readonly CameraTouch touch;
    protected ICameraPointView followObject;
    protected float fromPerspectiveZoom;
    protected float fromOrthographicZoom;
    protected Vector3 prevMousePosition;
    protected CameraBlocker blocker;
    /// <summary>
    /// Ticket taken from Blocker during a smooth Move. UpdateMoveMomentum releases it once the move
    /// timeline stops.
    /// </summary>
    protected CameraBlocker.Temporary moveTweenBlock;
    protected Deferred motionPromise;
    protected Vector3 offsetPositionVelocity;
    private Vector3 offsetRotationVelocity;
    /// <summary>
    /// SmoothDamp velocities for the followed point, distance and direction. UpdateFollow zeroes
    /// each channel that was not driven in a frame.
    /// </summary>
    protected CameraPointViewInfo followVelocity;
    /// <summary>
    /// Difference between the view actually applied and the wanted view on the last followed frame.
    /// </summary>
    private CameraPointViewInfo _followDeviation;
    protected bool isDeltaTween;
    protected bool isRotateSelf;
    protected UnityEngine.Space deltaSpace;

    public Camera camera;
    public Transform moveTransform;
    public Transform zoomTransform;
    public Transform xRotateTransform;
    public Transform yRotateTransform;

    /// <summary>
    /// Mask for Raycast. The default selects only layer 0.
    /// </summary>
    public LayerMask surfaceLayer = 1 << 0;

    public MoveSettings moveSettings = new MoveSettings();
    public RotationSettings rotationSettings = new RotationSettings();
    public ScrollSettings scrollSettings = new ScrollSettings();
    /// <summary>
    /// Range SetZoom clamps to. The neutral value 100 of PerspectiveZoom and OrthographicZoom lies
    /// inside it.
    /// </summary>
    public MinMax zoomSettings = new MinMax() { min = 5, max = 200 };
    public SurveySettings surveySettings = new SurveySettings();
    public SensitivitySettings sensitivity = new SensitivitySettings();
    public PerspectiveZoom perspective = new PerspectiveZoom();
    public OrthographicZoom orthographic = new OrthographicZoom();
    public TweenSettings tweenSettings = new TweenSettings();
    /// <summary>
    /// When true, move and rotate timelines keep advancing even while Move or Rotate input is
    /// blocked, so a started tween can finish.
    /// </summary>
    public bool forceTween = true;
    public CameraViewRestrictions viewRestrictions = CameraViewRestrictions.Default;
    /// <summary>
    /// Move and rotate tweens run on separate timelines, so HasAnyActiveTween and UpdateFollow can
    /// test each channel on its own.
    /// </summary>
    public readonly Timeline moveTimeline = new Timeline();
    public readonly MotionValue<Vector3> defaultMove = new MotionValue<Vector3>();
    public readonly MotionValue<Vector3> defaultRotate = new MotionValue<Vector3>() { evaluation = Vector3Evaluation.Euler };
    public readonly Timeline rotateTimeline = new Timeline();
    public readonly LiveValueProxy<Vector3> rotatePivot;
    /// <summary>
    /// Easing for projection matrix blends. UpdateProjectionTransitionEase rewrites it for each
    /// transition.
    /// </summary>
    [SerializeField] protected UniversalEase projectionEase = new UniversalEase { EaseType = EaseType.Sine, EaseMode = EasingMode.EaseInOut };
    public DoubleScreenOverlay overlay;
    public Animator floatingAnimator;
    public UnboundsCamera unboundCamera;
    public Transform offsetCameraTransform;
    protected IMotionValue<Vector3> activeMove;

    /// <summary>
    /// Pending distance to move along the view. UpdateMoveMomentum drains it through Shift a share
    /// per frame.
    /// </summary>
    [NonSerialized] public float shiftDelta;
    /// <summary>
    /// Pending world-space movement that ApplyMovementDelta drains a share per frame.
    /// </summary>
    [NonSerialized] public Vector3 movementDelta;
    protected float shiftVelocity;
    protected Vector3 movementDeltaVelocity;
    protected IMotionValue<Vector3> activeRotate;
    [NonSerialized] public Vector3 rotationDelta;
    /// <summary>
    /// Target projection. Each To...Matrix call sets it at the start, before the blend finishes.
    /// </summary>
    protected CameraProjectionType projectionType;
    protected float defaultFieldOfView;
    protected float toFieldOfView;
    protected float toOrthoSize;
    protected AnonymousMotion projectionMotion;
    protected MotionValue<Matrix4x4> projectionValue;
    /// <summary>
    /// SmoothDamp velocities for the three position limits. UpdateMovement zeroes each one on
    /// frames when its limit did not act, so the next correction starts from rest.
    /// </summary>
    protected Vector3 terrainDistanceLimitVelocity = new Vector3();
    protected Vector3 terrainOffsetLimitVelocity = new Vector3();
    protected Vector3 outOfBoundsLimitVelocity = new Vector3();

    private Vector3 surveyRotationDelta;

    /// <summary>
    /// Linear 0..1 curve. While the tween is active, UpdateTween feeds its current value to
    /// SetZoom.
    /// </summary>
    private FloatTween zoomTween = new FloatTween {
        Animation = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1))
    };

    protected List<TerrainPhysicsLayer> terrainPhysicsLayers = new List<TerrainPhysicsLayer>();
    #endregion

    #region Public Methods
    public CameraBlocker Blocker {
        // Created on first access. HasBlock treats a blocker that was never created as no block.
        get { return blocker ?? (blocker = new CameraBlocker()); }
    }
    public float ZoomValue { get { return 0; } set { Debug.LogException(new NotImplementedException(), this); } }
    public float MinZoom { get { return zoomSettings.min; } }
    public float MaxZoom { get { return zoomSettings.max; } }
    public List<TerrainPhysicsLayer> TerrainPhysicsLayers { get { return terrainPhysicsLayers; } }

    /// <summary>
    /// Returns -1 with empty bounds when there is no construction or icon manager. Otherwise it
    /// forwards the icon manager's result code and bounds.
    /// </summary>
    public static int GetConstructionBounds(IPlacingBuilding construction, out Bounds bounds) {
        bounds = new Bounds();
        if (construction == null || construction.BuildingIconManager == null)
            return -1;
        return construction.BuildingIconManager.GetBoundsForCamera(out bounds);
    }

    protected void Awake() {
        // If no camera is assigned in the inspector, the camera component on this object is used
        // here; OnEnable does the same fallback.
        if (camera == null)
            camera = UnityTools.GetComponentQuick<Camera>(this);

        if (mono != null && mono != this)
            Debug.Log("Multiply camera control instance!", gameObject);
        mono = this;

        // The starting field of view is what ToOrthoMatrix and ToDefaultMatrix restore.
        defaultFieldOfView = toFieldOfView = camera.fieldOfView;
        var matrix = camera.projectionMatrix;
        projectionValue = new MotionValue<Matrix4x4> { easing = projectionEase };
        // Both ends start at the current matrix, so playing the motion before any transition
        // leaves the projection unchanged.
        LiveValue.UseConstant(projectionValue.from, matrix);
        LiveValue.UseConstant(projectionValue.to, matrix);

        projectionMotion = gameObject.AddComponent<AnonymousMotion>();
        // Each tick writes the blended matrix straight to camera.projectionMatrix.
        projectionMotion.Driver = new AnonymousMotionDriver<Matrix4x4>(projectionValue, null, x => camera.projectionMatrix = x);
        // Runs when a projection blend ends and commits the target field of view, size,
        // orthographic flag and near plane. Default and Orthographic return to Unity's own
        // projection by resetting the matrix, while Fisheye keeps the blended custom matrix. Only
        // Default recovers the LOD bias that the transitions raised.
        projectionMotion.exit = x => {
            // Skipped when the camera has already been destroyed.
            if (camera == null)
                return;

            camera.fieldOfView = toFieldOfView;
            camera.orthographic = projectionType == CameraProjectionType.Orthographic;
            camera.orthographicSize = toOrthoSize;
            camera.nearClipPlane = projectionType == CameraProjectionType.Orthographic ? NEAR_CLIP_PLANE_ORTHOGRAPHIC : NEAR_CLIP_PLANE_PERSPECTIVE;
            switch (projectionType) {
                case CameraProjectionType.Default:
                    camera.ResetProjectionMatrix();
                    LODService.Bias.Recover();
                    break;
                case CameraProjectionType.Orthographic:
                    camera.ResetProjectionMatrix();
                    break;
            }
        };
    }

    protected void OnEnable() {
        if (camera == null)
            camera = GetComponent<Camera>();

        if (camera != null) {
            // Any rig transform left unassigned falls back to the camera's own transform, so a
            // single-object camera works with all four roles on one transform.
            if (moveTransform == null) moveTransform = camera.transform;
            if (zoomTransform == null) zoomTransform = camera.transform;
            if (xRotateTransform == null) xRotateTransform = camera.transform;
            if (yRotateTransform == null) yRotateTransform = camera.transform;
            if (unboundCamera == null) unboundCamera = GetComponentInChildren<UnboundsCamera>(true);
            // The unbounds camera stays disabled until ActivateUnboundCamera turns it on.
            if (unboundCamera != null) unboundCamera.enabled = false;
        } else {
            Debug.LogError("No camera!", gameObject);
        }

        ClearOffsetCamera();
    }

    protected void Update() {
        // A full block stops keyboard input and UpdateMovement alike, so tweens, following and
        // limits also pause.
        if (HasBlock(CameraBlockFlags.All))
            return;

        int moveSens = sensitivity.moveKeySens;
        int rotateSens = sensitivity.rotateKeySens;

        if (!HasBlock(CameraBlockFlags.Move)) {
            Vector2 move = Vector2.zero;
            // Keys build a screen-style delta that DeltaMoveUI maps through the moveSettings axes.
            // With the default axes, W's (0,-1) becomes (0,0,1) before it is turned into
            // moveTransform's local frame.
            if (GetKeyDown(KeyCode.W)) move += new Vector2(0, -1);
            if (GetKeyDown(KeyCode.A)) move += new Vector2(1, 0);
            if (GetKeyDown(KeyCode.S)) move += new Vector2(0, 1);
            if (GetKeyDown(KeyCode.D)) move += new Vector2(-1, 0);
            if (move != Vector2.zero) {
                // World units are switched off only for this call, so key steps are in axis units,
                // for example moveKeySens 150 at 0.016 s per frame moves 2.4 units. The saved
                // setting is then restored.
                bool worldUnits = moveSettings.worldUnits;
                moveSettings.worldUnits = false;
                DeltaMoveUI(move * (moveSens * Time.smoothDeltaTime), false);
                moveSettings.worldUnits = worldUnits;
            }

            // O and L move straight up or down at 5 units per second through DeltaMove.
            bool? up = null;
            if (GetKeyDown(KeyCode.O)) up = true;
            if (GetKeyDown(KeyCode.L)) up = false;
            if (up.HasValue)
                DeltaMove(new Vector3(0, up.Value ? 1 : -1, 0) * 5f * Time.deltaTime, false);
        }

        if (!HasBlock(CameraBlockFlags.Rotate)) {
            Vector3 rotate = Vector3.zero;
            // Arrow keys orbit around the pivot point. Q, E, PageUp and PageDown below rotate in
            // place through DeltaRotateSelf.
            if (GetKeyDown(KeyCode.UpArrow)) rotate += -Vector3.right;
            if (GetKeyDown(KeyCode.LeftArrow)) rotate += -Vector3.up;
            if (GetKeyDown(KeyCode.DownArrow)) rotate += Vector3.right;
            if (GetKeyDown(KeyCode.RightArrow)) rotate += Vector3.up;
            if (rotate != Vector3.zero)
                DeltaRotate(rotate * (rotateSens * Time.smoothDeltaTime), false);

            rotate = Vector3.zero;
            if (GetKeyDown(KeyCode.Q)) rotate += Vector3.down;
            if (GetKeyDown(KeyCode.E)) rotate += Vector3.up;
            if (GetKeyDown(KeyCode.PageUp)) rotate += Vector3.left;
            if (GetKeyDown(KeyCode.PageDown)) rotate += Vector3.right;
            if (rotate != Vector3.zero)
                DeltaRotateSelf(rotate * rotateSens * Time.smoothDeltaTime, false);
        }

        // Keypad plus yields a negative delta, which Shift turns into a step backward or a larger
        // orthographic size. Minus does the opposite, at 300 units per second either way.
        if (!Input.GetKeyDown(KeyCode.LeftControl)) {
            float shift = 0;
            if (GetKeyDown(KeyCode.KeypadPlus)) shift -= 100;
            if (GetKeyDown(KeyCode.KeypadMinus)) shift += 100;
            if (!Mathf.Approximately(shift, 0))
                Shift(shift * Time.smoothDeltaTime * 3f);
        }

        UpdateMovement();
    }

    protected void UpdateMovement() {
        // xRotateTransform is the reference for the field-of-view height and for the final fix-up
        // steps.
        Transform t = xRotateTransform;
        // Order matters: tweens and scrolling move the rig first, following then overrides the
        // pose, and the limits below correct whatever results.
        UpdateTween();
        UpdateAutoScroll();

        if (surveySettings.recalculateFov) {
            // Field of view follows camera height through fovRule, clamped to 20..90 degrees.
            float fov = surveySettings.fovRule.Evaluate(t.position.y);
            camera.fieldOfView = BRARIMEXMath.Clamp(fov, 20, 90);
        }

        UpdateFollow();

        // The distance limit is skipped while out of bounds. The terrain-offset limit is skipped
        // only when the distance limit acted, so it can run in the same frame as the bounds
        // correction.
        bool outOfBounds = UpdateOutOfBoundsLimit(ref outOfBoundsLimitVelocity);
        bool distanceLimited = !outOfBounds && UpdateDistanceLimit(ref terrainDistanceLimitVelocity);
        bool terrainOffsetLimited = !distanceLimited && UpdateTerrainOffsetLimit(ref terrainOffsetLimitVelocity);
        if (!outOfBounds)
            outOfBoundsLimitVelocity = default(Vector3);
        if (!terrainOffsetLimited)
            terrainOffsetLimitVelocity = default(Vector3);
        if (!distanceLimited)
            terrainDistanceLimitVelocity = default(Vector3);

        // Runs after all movement, so offsets left on child transforms are folded back into
        // moveTransform and yRotateTransform.
        FixMovement(t);
        FixRotation(t);
    }

    private void UpdateFollow() {
        bool hasDistance = false;
        bool hasDirection = false;
        bool hasPoint = false;

        // Following pauses entirely while any move or rotate tween plays.
        if (followObject != null && followObject.Enabled && !HasAnyActiveTween()) {
            followObject.Recalculate(this);
            float deltaTime = Time.deltaTime;
            float maxTime, maxVelocity;

            var wanted = default(CameraPointViewInfo);
            // Each getter reports whether the follow object constrains that channel. Unconstrained
            // channels fall back to the camera's current values below.
            hasPoint = followObject.GetPoint(out wanted.point);
            hasDistance = followObject.GetDistance(out wanted.distance);
            hasDirection = followObject.GetDirection(out wanted.direction);

            var current = default(CameraPointViewInfo);
            Vector3 cameraPosition = xRotateTransform.position;
            // Current distance and direction are measured toward the wanted point when one exists,
            // else toward the view point.
            current.point = hasPoint ? wanted.point : GetViewPoint();
            current.distance = GetDistance(current.point);
            current.direction = GetDirection();
            CameraPointViewInfo next = current;

            // A channel whose kind of tween is running is not followed.
            hasPoint &= !HasAnyActiveTween(CameraBlockFlags.Move);
            hasDistance &= !HasAnyActiveTween(CameraBlockFlags.Move);
            hasDirection &= !HasAnyActiveTween(CameraBlockFlags.Rotate);
            bool hasAll = hasPoint && hasDistance && hasDirection;

            if (!hasPoint) wanted.point = current.point;
            if (!hasDistance) wanted.distance = current.distance;
            if (!hasDirection) wanted.direction = current.direction;

            // An unlocked axis copies the current yaw or pitch into the wanted direction, leaving
            // that axis to the player.
            if (hasDirection && followLimits.HasAxisUnlock) {
                Vector3 currentEuler = Quaternion.LookRotation(current.direction).eulerAngles;
                Vector3 wantedEuler = Quaternion.LookRotation(wanted.direction).eulerAngles;
                if (followLimits.unlockHorizontal)
                    wantedEuler.y = currentEuler.y;
                if (followLimits.unlockVertical)
                    wantedEuler.x = currentEuler.x;
                wanted.direction = Quaternion.Euler(wantedEuler) * Vector3.forward;
            }

            if (hasDirection) {
                // Without limits from the follow object, smoothing takes 0.25 s and speed is
                // unlimited.
                if (!followObject.GetMaxTime(CameraPointViewConstraintType.Direction, out maxTime))
                    maxTime = FOLLOW_DIRECTION_SMOOTH_TIME;
                if (!followObject.GetMaxVelocity(CameraPointViewConstraintType.Direction, out maxVelocity))
                    maxVelocity = float.PositiveInfinity;

                // While the player rotates by touch, direction following stops unless a
                // maxDeltaEulerY limit exists and StrictHorizontalDirection reports that it
                // adjusted the wanted direction.
                if (touch.HasRotate()) {
                    hasDirection = false;
                    float maxDeltaEulerY;
                    hasDirection |= followLimits.maxDeltaEulerY.TryGet(out maxDeltaEulerY)
                        && CameraFollowLimits.StrictHorizontalDirection(next.direction, maxDeltaEulerY, ref wanted.direction);
                }

                if (hasDirection)
                    next.direction = BRARIMEXMath.SmoothDampDirection(next.direction, wanted.direction, ref followVelocity.direction, maxTime, maxVelocity, deltaTime);
            }

            if (hasPoint || hasDistance) {
                if (!followObject.GetMaxTime(CameraPointViewConstraintType.Point, out maxTime))
                    maxTime = FOLLOW_DISTANCE_SMOOTH_TIME;
                if (!followObject.GetMaxVelocity(CameraPointViewConstraintType.Point, out maxVelocity))
                    maxVelocity = float.PositiveInfinity;

                // The camera position itself is smoothed toward the point that lies the wanted
                // distance behind the wanted point. next then holds that position with zero
                // distance, so ViewTo below places the camera exactly there.
                Vector3 position = cameraPosition;
                Vector3 wantedPosition = new Ray(wanted.point, -wanted.direction).GetPoint(wanted.distance);
                position = BRARIMEXMath.SmoothDamp(position, wantedPosition, ref followVelocity.point, maxTime, maxVelocity, deltaTime);
                next.point = position;
                next.distance = 0;
            }

            // When all three channels are followed, the camera is instead put on the line from its
            // old position through the wanted point, at the smoothed distance from that point.
            // next.point becomes the point that same distance ahead along the smoothed direction.
            // For example, if the smoothed position is now 80 from a target that was 100 away, the
            // camera sits 80 from the target on that line.
            if (hasAll) {
                Vector3 toPoint = wanted.point - cameraPosition;
                next.distance = Vector3.Distance(next.point, wanted.point);
                Vector3 from = new Ray(wanted.point, toPoint).GetPoint(-next.distance);
                next.point = new Ray(from, next.direction).GetPoint(next.distance);
            }

            // The minimum terrain distance is tested at the camera position implied by next. Any
            // push-back is added to the distance, so the camera moves back while the look point
            // stays.
            if (followLimits.useMinDistanceLimit) {
                Vector3 unlimited, limited;
                unlimited = limited = new Ray(next.point, next.direction).GetPoint(-next.distance);
                ApplyMinDistanceLimit(ref limited);
                next.distance += Vector3.Distance(unlimited, limited);
            }

            // ViewTo sets the position and rotation at once, because the smoothing has already
            // been done above.
            ViewTo(next);
            StopCurrentBoundDetection();
            // The subtraction is CameraPointViewInfo's own operator.
            _followDeviation = next - wanted;
        }

        // Velocities of channels not driven this frame are zeroed, so a resumed follow starts
        // without stale momentum.
        if (!hasPoint && !hasDistance)
            followVelocity.point = default(Vector3);
        if (!hasDistance)
            followVelocity.distance = 0;
        if (!hasDirection)
            followVelocity.direction = default(Vector3);
    }

    /// <summary>
    /// Skipped in orthographic mode, while following and while any tween plays.
    /// </summary>
    private bool UpdateDistanceLimit(ref Vector3 velocity) {
        if (Orthographic)
            return false;
        if (followObject != null && followObject.Enabled)
            return false;
        if (HasAnyActiveTween())
            return false;

        Vector3 limited, position;
        limited = position = moveTransform.position;
        if (!ApplyMinDistanceLimit(ref limited))
            return false;

        // Eases toward the limited position with a 0.5 s smoothing time instead of snapping.
        moveTransform.position = BRARIMEXMath.SmoothDamp(position, limited, ref velocity, 0.5f, float.PositiveInfinity);
        return true;
    }

    private bool ApplyMinDistanceLimit(ref Vector3 position) {
        Vector3 pivot;
        // Casts against any terrain layer the raycast accepts, not only the terrain itself.
        if (!GetPivotByTerrain(position, out pivot, false))
            return false;

        float distance = Vector3.Distance(position, pivot);
        // Example: with minDistanceToTerrain 20 and a hit 15 away, delta is -5, so the position
        // moves 5.1 units back along the look ray and ends up 20.1 away.
        float delta = distance - viewRestrictions.minDistanceToTerrain;
        if (delta >= 0)
            return false;

        Ray ray = CreateLookRay(position);
        position = ray.GetPoint(delta - 0.1f);
        return true;
    }

    private bool UpdateTerrainOffsetLimit(ref Vector3 velocity) {
        Vector3 position = moveTransform.position;
        float terrainHeight = TerrainManager.StaticHeight(position, false);
        // A negative offset means the camera is below terrain height plus terrainOffset. With the
        // default -30, terrain at 10 and y at -25, offset is -5 and the target height becomes -20.
        float offset = position.y - moveSettings.terrainOffset - terrainHeight;
        if (offset >= 0)
            return false;

        Vector3 target = position;
        target.y -= offset;
        moveTransform.position = BRARIMEXMath.SmoothDamp(position, target, ref velocity, 0.5f, float.PositiveInfinity);
        return true;
    }

    private bool UpdateOutOfBoundsLimit(ref Vector3 velocity) {
        // Does nothing unless keepWithinBounds is set.
        if (!moveSettings.keepWithinBounds)
            return false;

        Vector3 position = moveTransform.position;
        Bounds bounds = moveSettings.worldBounds;
        if (bounds.Contains(position))
            return false;

        float enter;
        Vector3? target = null;
        Vector3 max = bounds.max;
        Ray ray = CreateLookRay();
        // Above the box, the point where the look ray enters it is used, so the camera comes down
        // along its view. Otherwise, or when the ray misses, the nearest point of the box is used.
        if (position.y > max.y && bounds.IntersectRay(ray, out enter))
            target = ray.GetPoint(enter);

        if (!target.HasValue)
            target = bounds.ClosestPoint(position);

        moveTransform.position = BRARIMEXMath.SmoothDamp(position, target.Value, ref velocity, 0.25f, float.PositiveInfinity);
        return true;
    }

    public bool HasBlock(CameraBlockFlags block) {
        // Global blocks are checked first. The instance blocker only counts once it has been
        // created.
        return GlobalBlocker.HasBlock(block) || (blocker != null && blocker.HasBlock(block));
    }

    public bool HasAnyBlock() {
        return GlobalBlocker.HasAnyBlock() || (blocker != null && blocker.HasAnyBlock());
    }
    /// <summary>
    /// Время для camera.position и camera.eulerAngles
    /// </summary>
    public bool HasAnyActiveTween() {
        return HasAnyActiveTween(CameraBlockFlags.All);
    }

    public bool HasAnyActiveTween(CameraBlockFlags tweens) {
        // Only the Move and Rotate bits are consulted. zoomTween and the projection motion are not
        // counted.
        if (tweens.HasFlags(CameraBlockFlags.Move) && moveTimeline.IsPlaying) return true;
        if (tweens.HasFlags(CameraBlockFlags.Rotate) && rotateTimeline.IsPlaying) return true;

        return false;
    }

    public bool CanMoveBy(Vector3 delta) { return CanMoveTo(moveTransform.position + delta); }

    /// <summary>
    /// A position passes when it is at or above terrain height plus terrainOffset, the same rule
    /// UpdateTerrainOffsetLimit restores. Without terrain, every position passes.
    /// </summary>
    public bool CanMoveTo(Vector3 position) {
        if (TerrainManager.HasTerrain) {
            float terrainHeight = TerrainManager.StaticHeight(position, false) + moveSettings.terrainOffset;
            return position.y >= terrainHeight;
        }

        return true;
    }

    /// <summary>
    /// When the position fails CanMoveTo, casts down from 1000 units above against terrain only and
    /// returns the point 5 units above the hit. False means either the position was already allowed
    /// or nothing was hit.
    /// </summary>
    protected bool CollideTerrain(Vector3 position, out Vector3 newPosition) {
        newPosition = default(Vector3);

        if (CanMoveTo(position))
            return false;

        var ray = new Ray(position + Vector3.up * 1000, Vector3.down);
        RaycastHit hit;
        if (!CameraService.RaycastTerrainOnly(ray, out hit, Mathf.Infinity))
            return false;

        newPosition = ray.GetPoint(hit.distance - 5f);

        return true;
    }

    public void Move(Vector3 position, bool smooth, bool force = false) {
        if (!force && HasBlock(CameraBlockFlags.Move))
            return;
        // A new move rejects the previous motion's pending promise, so anyone waiting on it learns
        // it did not complete.
        if (motionPromise != null && motionPromise.IsPending())
            motionPromise.Reject();

        Vector3 collided;
        if (CollideTerrain(position, out collided))
            position = collided;

        // Smooth moves also take the optional move-block ticket, which is released when the move
        // timeline stops.
        if (smooth) {
            isDeltaTween = false;
            ActivateMoveTweenBlock(true);

            PlayDefaultMoveMotion(moveTransform.position, position);
        } else {
            // Instant moves are dropped while any tween runs, so they never fight a timeline.
            if (HasAnyActiveTween(CameraBlockFlags.All))
                return;

            if (camera != null)
                moveTransform.position = position;
        }
    }

    public void DeltaMove(Vector3 delta) { DeltaMove(delta, true); }
    /// <summary>
    /// The target is offset from this component's transform, not from moveTransform.
    /// </summary>
    public void DeltaMove(Vector3 delta, bool smooth) { Move(transform.position + delta, smooth); }
    public void DeltaMoveUI(Vector2 delta) {
        DeltaMoveUI(delta, true);
    }
    public void DeltaMoveUI(Vector2 delta, bool smooth) {
        // Ignored only when both axes are within 0.05 of zero.
        if (BRARIMEXMath.IsZero(delta.x, MOVE_THRESHOLD) && BRARIMEXMath.IsZero(delta.y, MOVE_THRESHOLD))
            return;
        if (HasBlock(CameraBlockFlags.Move)) return;
        if (HasAnyActiveTween(CameraBlockFlags.All)) return;

        Vector3 d = CalculateDeltaMove(delta);
        // Marks in game state that the player moved the camera. Key and edge-scroll moves pass
        // through here as well.
        GameStateService.Mono.Union
            .SetValue(GameStateProperties.PLAYER_MOVE_CAMERA, true);

        if (!smooth) {
            moveTransform.position += d;
            return;
        }

        // Smooth UI moves reuse defaultMove with uiMoveOptions at a forced 1 s duration. They keep
        // whatever easing defaultMove last had.
        activeMove = defaultMove;
        LiveValue.UseConstant(defaultMove.from, moveTransform.position);
        LiveValue.UseConstant(defaultMove.to, moveTransform.position + d);
        var op = tweenSettings.uiMoveOptions;
        op.duration = 1f;
        moveTimeline.LazyPlayback.Copy(op);
        moveTimeline.Play(true);
    }

    public bool IsPointVisible(Vector3 point) {
        // A point counts as visible when its viewport x and y both lie in 0..1.
        point = camera.WorldToViewportPoint(point);

        return point.x >= 0 && point.x <= 1
            && point.y >= 0 && point.y <= 1;
    }

    public bool IsAnyPointVisible(DynamicArray<Vector3> points) {
        for (int i = 0; i < points.size; ++i) {
            Vector3 p = camera.WorldToViewportPoint(points.array[i]);
            if (p.x >= 0 && p.x <= 1 && p.y >= 0 && p.y <= 1)
                return true;
        }

        return false;
    }

    public bool IsObjectVisible(Bounds bounds) {
        // The pooled array is borrowed and handed back before returning. The result is true when
        // any corner of the bounds projects inside the viewport.
        var points = DynamicArray<Vector3>.Lazy.Get();
        BoundsTools.GetCornerPoints(bounds, points);
        bool isVisible = IsAnyPointVisible(points);
        DynamicArray<Vector3>.Lazy.Return(ref points);
        return isVisible;
    }

    /// <summary>
    /// Constant endpoints make the tween a fixed path, which UpdateMoveMomentum evaluates every
    /// frame.
    /// </summary>
    private void PlayDefaultMoveMotion(Vector3 from, Vector3 to) {
        activeMove = defaultMove;
        LiveValue.UseConstant(defaultMove.from, from);
        LiveValue.UseConstant(defaultMove.to, to);
        defaultMove.easing = tweenSettings.moveEase;
        moveTimeline.LazyPlayback.Copy(tweenSettings.moveOptions);
        moveTimeline.Play();
    }

    private void PlayDefaultRotateMotion(Vector3 from, Vector3 to) {
        activeRotate = defaultRotate;
        LiveValue.UseConstant(defaultRotate.from, BRARIMEXMath.Euler(from));
        LiveValue.UseConstant(defaultRotate.to, BRARIMEXMath.Euler(to));
        defaultRotate.easing = tweenSettings.rotateEase;
        rotateTimeline.LazyPlayback.Copy(tweenSettings.rotateOptions);
        rotateTimeline.Play();
    }

    public bool AutoScroll() {
        Vector3 mouse = Input.mousePosition;
        // Unity's mouse y grows upward. Flipping it makes y grow downward from the top edge,
        // matching staticView.
        mouse.y = Screen.height - mouse.y;

        return AutoScroll((Vector2)mouse);
    }
    public bool AutoScroll(Vector2 mouse) {
        Vector2 delta = Vector2.zero;
        // staticView is in 0..1 screen fractions. With the default 0.075 margins on a
        // 1000-pixel-wide screen, x below 75 scrolls left and x above 925 scrolls right.
        float xMin = Screen.width * scrollSettings.staticView.xMin;
        float xMax = Screen.width * scrollSettings.staticView.xMax;
        float yMin = Screen.height * scrollSettings.staticView.yMin;
        float yMax = Screen.height * scrollSettings.staticView.yMax;

        if (mouse.x < xMin) delta.x = -1;
        else if (mouse.x > xMax) delta.x = 1;

        // Near the top edge (small flipped y) delta.y is +1, and near the bottom edge it is -1.
        if (mouse.y < yMin) delta.y = 1;
        else if (mouse.y > yMax) delta.y = -1;

        if (delta == Vector2.zero) return false;
        // Speed is scrollSpeed screen units per second, for example 300 × 0.016 ≈ 4.8 per frame,
        // passed to DeltaMoveUI without smoothing.
        delta *= Time.deltaTime * scrollSettings.scrollSpeed;
        DeltaMoveUI(delta, false);

        return true;
    }

    protected void Rotate(Vector3 euler) { Rotate(euler, true); }
    /// <summary>
    /// Smooth absolute rotations clear isRotateSelf. The pivot is chosen in DoRotate.
    /// </summary>
    protected void Rotate(Vector3 euler, bool smooth) {
        if (HasBlock(CameraBlockFlags.Rotate))
            return;
        if (!smooth && HasAnyActiveTween(CameraBlockFlags.All))
            return;

        if (smooth)
            isRotateSelf = false;
        DoRotate(euler, false, smooth);
    }

    public void DeltaRotate(Vector3 deltaEuler) { DeltaRotate(deltaEuler, true); }
    /// <summary>
    /// Adds pitch and yaw around the pivot point. Instant calls are refused while any tween runs.
    /// </summary>
    public void DeltaRotate(Vector3 deltaEuler, bool smooth) {
        if (HasBlock(CameraBlockFlags.Rotate))
            return;
        if (!smooth && HasAnyActiveTween(CameraBlockFlags.All))
            return;

        DoDeltaRotate(deltaEuler, false, smooth);
    }
    public void DeltaRotateSelf(Vector3 deltaEuler) { DeltaRotateSelf(deltaEuler, true); }
    /// <summary>
    /// Same as DeltaRotate, but the rotation turns around the camera's own position.
    /// </summary>
    protected void DeltaRotateSelf(Vector3 deltaEuler, bool smooth) {
        if (HasBlock(CameraBlockFlags.Rotate))
            return;
        if (!smooth && HasAnyActiveTween(CameraBlockFlags.All))
            return;
        DoDeltaRotate(deltaEuler, true, smooth);
    }

    protected void Zoom(float zoom) { Debug.LogException(new NotImplementedException(), this); }
    protected void Zoom(float zoom, bool smooth) { Debug.LogException(new NotImplementedException(), this); }
    public void DeltaZoom(float deltaZoom) { Debug.LogException(new NotImplementedException(), this); }
    /// <summary>
    /// Stops the projection, move, rotate and zoom motions, then rejects a pending motion promise
    /// so waiters learn the motion did not finish.
    /// </summary>
    public void StopTween() {
        projectionMotion.Stop();
        moveTimeline.Stop();
        rotateTimeline.Stop();
        zoomTween.Active = false;

        motionPromise.TryReject();

        StopCurrentBoundDetection();
    }

    public void ApplyPreset(int index) {
        // The config resolves the index. ApplyPreset ignores a null preset.
        ApplyPreset(Config.GetPreset(index));
    }

    public void ApplyPreset(Preset preset) {
        ApplyPreset(preset, true);
    }

    public void ApplyPreset(Preset preset, bool smooth) {
        if (preset == null)
            return;

        // Only the Position bit and the three rotation bits are read here. Zoom and View are not
        // applied.
        DataFlag backupFlags = preset.dataFlag;
        // The clone becomes the static default before anything moves.
        defaultPreset = preset.Clone();
        if ((backupFlags & DataFlag.Position) == DataFlag.Position)
            Move(preset.position, smooth);

        // Unflagged axes keep the current rotation. For example, Ry alone changes only yaw and
        // keeps pitch and roll.
        Vector3 euler = xRotateTransform.eulerAngles;
        if ((backupFlags & DataFlag.Rx) == DataFlag.Rx)
            euler.x = preset.rotation.x;
        if ((backupFlags & DataFlag.Ry) == DataFlag.Ry)
            euler.y = preset.rotation.y;
        if ((backupFlags & DataFlag.Rz) == DataFlag.Rz)
            euler.z = preset.rotation.z;
        // The instant path sets xRotateTransform directly without range clamping. The smooth path
        // goes through DoRotate, which clamps.
        if (smooth) DoRotate(euler, false, true);
        else xRotateTransform.eulerAngles = euler;
    }

    public void NextPreset() {
        ApplyPreset(Config.Next());
    }

    public void SwitchWorldUnits() {
        moveSettings.worldUnits = !moveSettings.worldUnits;
    }

    /// <summary>
    /// Clamps each axis into worldBounds when keepWithinBounds is set, with no smoothing.
    /// </summary>
    protected Vector3 WithinBounds(Vector3 position) {
        if (!moveSettings.keepWithinBounds)
            return position;

        if (moveSettings.worldBounds.Contains(position))
            return position;

        Vector3 min = moveSettings.worldBounds.min;
        Vector3 max = moveSettings.worldBounds.max;
        for (int i = 0; i < 3; i++)
            position[i] = Mathf.Clamp(position[i], min[i], max[i]);

        return position;
    }

    protected void UpdateTween() {
        float deltaTime = Time.deltaTime;
        // Move momentum and the offset camera update before rotation, so the rotation pivot uses
        // this frame's position.
        UpdateMoveMomentum(deltaTime);
        FlyOnBuildings();

        // forceTween lets a running rotation finish even while Rotate is blocked.
        if (forceTween || !HasBlock(CameraBlockFlags.Rotate)) {
            if (rotateTimeline.Advance(deltaTime))
                RotateTo(
                    activeRotate.AdvanceTo(camera.transform.eulerAngles, rotateTimeline.Normalized),
                    GetPivotPoint(true));
        }
        if (zoomTween.Advance(deltaTime)) SetZoom(zoomTween.Now, false);
        // Bound detection is stopped on every frame of a projection blend.
        if (projectionMotion.IsPlaying()) StopCurrentBoundDetection();

        // Resolving last lets the promise see the timelines already advanced this frame.
        UpdateMotionPromise();
    }

    private void UpdateMoveMomentum(float deltaTime) {
        if (forceTween || !HasBlock(CameraBlockFlags.Move)) {
            // AdvanceTo receives the current position and the normalized time 0..1.
            if (moveTimeline.Advance(deltaTime) && activeMove != null) {
                Vector3 p = activeMove.AdvanceTo(moveTransform.position, moveTimeline.Normalized);
                float moveDistance = (activeMove.To - activeMove.From).magnitude;
                // Long moves arc upward. A 200-unit move with extraYFactor 0.2 allows up to 40
                // extra height, shaped over the tween by moveExtraYEase and capped at maxExtraY
                // (100). Moves of 30 units or less stay flat.
                if (moveDistance > tweenSettings.extraYthreshold) {
                    float extraMaxY = moveDistance * tweenSettings.extraYFactor;
                    float extraY = tweenSettings.moveExtraYEase.Ease(moveTimeline.Normalized) * extraMaxY;
                    extraY = BRARIMEXMath.Clamp(extraY, 0, tweenSettings.maxExtraY);
                    p.y += extraY;
                }
                moveTransform.position = p;

                // Once the timeline stops, the move block is released and input returns.
                if (moveTimeline.IsComplete ||
                    !moveTimeline.IsPlaying)
                    ActivateMoveTweenBlock(false);
            }

            // Within 0.1 of zero, or while Move is blocked, shiftDelta is left as it is and only
            // its velocity is cleared.
            if (BRARIMEXMath.Approximately(shiftDelta, 0f, 0.1f) || HasBlock(CameraBlockFlags.Move)) {
                shiftVelocity = 0;
            } else {
                // Each frame shifts by the share that SmoothDamp removes, so shiftDelta decays
                // toward zero over roughly 0.15 s, with the largest steps first.
                float delta = shiftDelta - Mathf.SmoothDamp(shiftDelta, 0, ref shiftVelocity, MOVE_DELTA_SMOOTH_TIME);
                Shift(delta);
                shiftDelta -= delta;
            }

            ApplyMovementDelta(ref movementDelta, ref movementDeltaVelocity);
        }
    }

    private void FlyOnBuildings() {
        bool drop = false;
        bool offsetByLocal = false;
        // unboundCamera.offset is treated as a world position, which is converted into
        // xRotateTransform's local space below.
        Vector3 offset = unboundCamera.offset;
        float dropBack = Settings.unboundCamera.dropBackDistance;
        Vector3 localOffset = offsetCameraTransform.localPosition;
        // In these states the offset camera belongs on the rig. Its offset is eased back to zero,
        // or dropped at once when dropBackDistance is 0 or less.
        if (GameTickets.HasActiveFlow.HasActive() ||
            HasBuildingFocus() ||
            HasAnyActiveTween() ||
            HasFollowTarget() ||
            Orthographic) {
            if (localOffset.sqrMagnitude > SQR_MAGNITUDE_MIN) {
                //Back to zero
                if (dropBack > 0.0f) {
                    offsetCameraTransform.localPosition = Vector3.SmoothDamp(localOffset, Vector3.zero, ref offsetPositionVelocity, 0.2f);
                    offsetByLocal = true;
                } else drop = true;
            }
        } else {
            // Otherwise the offset camera eases toward the unbounds offset, or back to zero when
            // there is no offset but a local one remains. With no offset and no drop-back, the
            // offset is dropped.
            bool hasOffset = offset.sqrMagnitude > SQR_MAGNITUDE_MIN;
            if (hasOffset || localOffset.sqrMagnitude > SQR_MAGNITUDE_MIN) {
                //Back to offset
                if (hasOffset || dropBack > 0.0f) {
                    Vector3 wanted = offset != Vector3.zero ? xRotateTransform.InverseTransformPoint(offset) : Vector3.zero;
                    offsetCameraTransform.localPosition = Vector3.SmoothDamp(localOffset, wanted, ref offsetPositionVelocity, 0.2f);
                    offsetByLocal = true;
                } else drop = true;
            }
        }

        if (drop) {
            // Dropping keeps the view where it is: the rig takes over the offset camera's world
            // pose, then the offset is cleared.
            xRotateTransform.position = offsetCameraTransform.position;
            xRotateTransform.rotation = offsetCameraTransform.rotation;
            ClearOffsetCamera();
        } else if (offsetByLocal) {
            // While displaced, the offset camera keeps looking at the rig's view point.
            offsetCameraTransform.LookAt(GetViewPoint());
        }
    }

    protected void UpdateAutoScroll() {
        // Runs every frame in auto mode, or once when useOnce is set.
        if (!scrollSettings.auto && !scrollSettings.useOnce)
            return;

        if (scrollSettings.auto && !scrollSettings.useOnce) {
            // In pure auto mode, any touch or held mouse button 0, 1 or 2 suspends edge scrolling
            // for this frame.
            bool anyInput = Input.touchCount > 0;
            for (int i = 0; !anyInput && i <= 2; anyInput |= Input.GetMouseButton(i), ++i) ;
            if (anyInput) return;
        }

        Vector3 mouse = Input.mousePosition;
        mouse.y = Screen.height - mouse.y;
        AutoScroll((Vector2)mouse);

        // Cleared after one pass, so a useOnce request scrolls for a single frame.
        scrollSettings.useOnce = false;
    }

    public void SetLookPoint(Vector3 point, bool smooth = true) {
        // Keeps the current view direction.
        SetLookPoint(point, GetDirection(), smooth);
    }

    public void SetLookPoint(Vector3 point, Vector3 direction, bool smooth = true) {
        Move(GetLookPointMove(point, direction, null), smooth);
    }

    public float Elevation() {
        return Elevation(moveTransform.position);
    }
    public float Elevation(Vector3 point) {
        // Height above terrain at the point, from StaticHeight with its second argument set to
        // true.
        return point.y - TerrainManager.StaticHeight(point, true);
    }

    public float GetDistance(Vector3 point) {
        return Vector3.Distance(xRotateTransform.position, point);
    }

    public float GetSqrDistance(Vector3 point) {
        return Vector3.SqrMagnitude(xRotateTransform.position - point);
    }

    public Vector3 GetPosition() {
        return xRotateTransform.position;
    }

    /// <summary>
    /// Returns the length along the view to reach the point's height. The vertical gap between
    /// camera and point is divided by the cosine of the angle that BRARIMEXMath.Angle returns
    /// between that vertical and the backward view axis. The sign is dropped, so points above and
    /// below both give positive distances.
    /// </summary>
    public float GetProjectionDistance(Vector3 viewPoint) {
        var p1 = xRotateTransform.position;
        var n1 = -xRotateTransform.forward;
        var p2 = viewPoint;
        p2.y = p1.y;
        var n2 = p2 - viewPoint;
        if (n2.y < 0)
            n2.y = -n2.y;
        var angle = BRARIMEXMath.Angle(n2, n1);
        var distance = (float)(n2.y / System.Math.Cos(angle));
        return distance >= 0 ? distance : -distance;
    }

    /// <summary>
    /// Forward of the camera object itself. GetDirection uses xRotateTransform instead.
    /// </summary>
    public Vector3 GetRawDirection() {
        return camera.transform.forward;
    }

    public Vector3 GetDirection() {
        return xRotateTransform.forward;
    }

    public Vector3 GetDirection(Vector3 point) {
        return Vector3.Normalize(point - xRotateTransform.position);
    }

    /// <summary>
    /// Finds a camera position from which point lies ahead along direction. The point's offset from
    /// the camera splits into a part along direction and a perpendicular part n. Adding n to the
    /// camera gives result, and point lies along the projected line from result. A dot product
    /// below -0.99 means the point is behind that line, and lookDistance then comes from a crossing
    /// of a horizontal line with the projected one. An optional minMaxDistance can override
    /// lookDistance.
    /// </summary>
    public Vector3 GetLookPointMove(Vector3 point, Vector3 direction, Func<float, float> minMaxDistance = null) {
        Vector3 collidePivot;
        Transform t = xRotateTransform;
        Vector3 cameraPosition = t.position;
        Vector3 relative = point - cameraPosition;
        direction.Normalize();
        var project = Vector3.Project(relative, direction);
        var intersection = cameraPosition + project;

        var n = point - intersection;
        var result = cameraPosition + n;
        // A height change between result and the camera selects the line-crossing path below,
        // instead of backing off by lookDistance.
        bool toTargetHasLevelChange = !Mathf.Approximately(cameraPosition.y, result.y);
        float angle = Vector3.Dot(Vector3.Normalize(point - result), direction);
        float lookDistance = -1f;
        if (angle < -0.99f) {
            var point2 = new Vector3(result.x, cameraPosition.y, result.z);
            var relative2 = point - point2;
            var direction2 = relative2.normalized;
            direction2.y = 0;
            if (BRARIMEXMath.CoplanarLineLineCross(point2, direction2, result, project.normalized, out collidePivot) >= 0) {
                lookDistance = (point - collidePivot).magnitude;
            } else {
                lookDistance = n.magnitude;
            }
        } else if (minMaxDistance != null) {
            lookDistance = (point - result).magnitude;
        }

        if (minMaxDistance != null) {
            float fixedDistance = minMaxDistance(lookDistance);
            // An accepted override also cancels the level-change path, so result becomes point
            // minus direction times the clamped distance.
            if (fixedDistance > 0 && !Mathf.Approximately(fixedDistance, lookDistance)) {
                toTargetHasLevelChange = false;
                lookDistance = fixedDistance;
            }
        }

        if (toTargetHasLevelChange) {
            collidePivot = Vector3.zero;
            var target2 = point;
            var from2 = result;
            var hc = cameraPosition.y - TerrainManager.StaticHeight(cameraPosition, false);
            var ht = TerrainManager.StaticHeight(point, false) - TerrainManager.StaticHeight(cameraPosition, false);
            var hd = point.y - result.y;
            bool hasCross = false;
            // Tries up to three horizontal lines at rising heights and keeps the first that
            // crosses the line through point along point minus result. If none crosses, result
            // stays as computed above.
            for (var i = 0; i < 3 && !hasCross; ++i) {
                var y = cameraPosition.y;
                if (i > 0)
                    y += hd + ht;
                if (i > 1)
                    y += hc * i - 1;
                target2.y = from2.y = y;
                var direction2 = from2 - target2;
                direction2.Normalize();

                hasCross = BRARIMEXMath.CoplanarLineLineCross(target2, direction2, point, (point - result).normalized, out collidePivot) >= 0;
            }
            if (hasCross) {
                result = collidePivot;
            }
        } else {
            result = point - direction * lookDistance;
        }

        return result;
    }
    public Vector3 GetLookPointDeltaMove(Vector3 point, Vector3 direction, Func<float, float> minMaxDistance = null) {
        // Same target as GetLookPointMove, expressed as an offset from the camera.
        return GetLookPointMove(point, direction, minMaxDistance) - xRotateTransform.position;
    }
    /// <param name="actors">3 point</param>
    /// <param name="angle">degree</param>
    public Vector3 GetPositionToScene(List<Vector3> actors, IPlacingBuilding building, float angle, float distance) {
        // Needs at least two actor points and a building, otherwise returns Vector3.zero.
        if (actors == null || actors.Count < 2 || building == null)
            return Vector3.zero;

        var buildingRotation = building.PlacingWrapper.RootGameObject.transform.rotation;

        // With two actors, a third point 8 units above their midpoint is appended to the caller's
        // list, so that a plane can be formed.
        if (actors.Count == 2) {
            var centerPoint = actors[0] + actors[actors.Count - 1];
            centerPoint /= 2;

            actors.Add(centerPoint + Vector3.up * 8);
        }

        Vector3 centerSum = Vector3.zero;
        foreach (var a in actors)
            centerSum += a;
        Vector3 center = centerSum / actors.Count;
        // The plane goes through the first three points. Any further actors only shift the center.
        var plane = new Plane(actors[0], actors[1], actors[2]);
        var normal = plane.normal.normalized;

        var q1 = Quaternion.LookRotation(normal, Vector3.up);
        var q2 = Quaternion.LookRotation(-normal, Vector3.up);
        var a1 = Quaternion.Angle(q1, buildingRotation);
        var a2 = Quaternion.Angle(q2, buildingRotation);
        // The normal is flipped to whichever side has a look rotation closer to the building's
        // rotation.
        if (a2 < a1) {
            normal = -normal;
        }

        // The normal is flattened, then tilted by angle degrees around the horizontal axis
        // perpendicular to it. The result lies distance along that tilted vector from the actors'
        // center.
        normal.y = 0;
        var axis = Vector3.Cross(normal, Vector3.up);
        var fixedNormal = Quaternion.AngleAxis(angle, axis) * normal;
        return center + fixedNormal * distance;
    }

    public Vector3 CalculateDeltaMove(Vector2 screenDelta) {
        if (BRARIMEXMath.IsZero(screenDelta.x, MOVE_THRESHOLD) && BRARIMEXMath.IsZero(screenDelta.y, MOVE_THRESHOLD))
            return Vector3.zero;

        Vector3 axisX, axisY;
        if (moveSettings.worldUnits) {
            axisX = moveSettings.axisX.normalized;
            axisY = moveSettings.axisY.normalized;
        } else {
            axisX = moveSettings.axisX;
            axisY = moveSettings.axisY;
        }

        // The two minus signs cancel, giving axisX times x plus axisY times y. With the default
        // axes, (10, 0) becomes (-10, 0, 0) before any scaling.
        Vector3 delta = axisX * screenDelta.x - axisY * -screenDelta.y;
        if (moveSettings.worldUnits) ApplyWorldUnits(ref delta);
        // The sum is passed through UnityTools.Translation relative to moveTransform in Self
        // space.
        delta = BRARIMEX.Utility.UnityTools.Translation(moveTransform, delta, UnityEngine.Space.Self);

        return delta;
    }

    public Vector3 GetDeltaMove2D(Vector2 delta2D) {
        // Projects the screen center shifted by delta2D to the look distance, then steps back
        // along the view by that distance. The result is the horizontal offset that would bring
        // that screen point to the center, with any vertical change discarded.
        float lookDistance = GetLookDistance();
        Rect rect = new Rect(0, 0, Brineria.ScreenWatch.width, Brineria.ScreenWatch.height);
        Vector2 center = rect.center;
        var k = center + delta2D;
        var newPoint = camera.ScreenToWorldPoint(new Vector3(k.x, k.y, lookDistance));
        var viewPoint = GetRawDirection();
        var target = newPoint + -viewPoint * lookDistance;
        var result = target - camera.transform.position;
        result.y = 0;
        return result;
    }

    protected void Shift(float delta) {
        // In orthographic mode the size changes instead of the position, clamped to 10..150. A
        // positive delta shrinks the size.
        if (Orthographic) {
            camera.orthographicSize = BRARIMEXMath.Clamp(camera.orthographicSize - delta, 10, 150);
        } else {
            var ray = new Ray(xRotateTransform.position, xRotateTransform.forward);
            var distance = Vector3.Distance(ray.origin, GetViewPoint());
            if (followObject == null || !followObject.Enabled) {
                // Outside following, forward shifts are trimmed so the camera stays at least
                // minDistanceToTerrain from the view point.
                delta = FixShiftDeltaDistance(distance, delta, viewRestrictions.minDistanceToTerrain);
            }

            // The new position is taken from xRotateTransform's position along its forward; a
            // positive delta moves forward.
            moveTransform.position = ray.GetPoint(delta);
        }
    }


    /// <summary>
    /// Backward (negative) deltas pass unchanged, and forward ones are capped so now minus delta
    /// stays at or above min. Example: now 50, delta 45, min 10 gives 40, leaving 10. If already
    /// closer than min, for example now 5, the result is -5, which moves back out to min.
    /// </summary>
    protected static float FixShiftDeltaDistance(float now, float delta, float min) {
        if (delta < 0) {
            return delta;
        }

        var next = now - delta;
        if (next >= min) {
            return delta;
        }

        return BRARIMEXMath.Min(delta, (now - min));
    }
    public void Translate(float delta) {
        // Moves along the view forward with no limits or blockers applied.
        moveTransform.position += delta * xRotateTransform.forward;
    }

    public void Translate(float delta, Vector3 direction) {
        moveTransform.position += direction * delta;
    }
    public void Translate(Vector3 delta, Vector3 direction) {
        // direction holds Euler angles that rotate delta; it is not a direction vector.
        moveTransform.position += Quaternion.Euler(direction) * delta;
    }

    /// <summary>
    /// Direction is applied first, as a rotation around the camera's own position. The position is
    /// then the point backed off along that direction by the view's distance, or by the projection
    /// distance when the view gives none, pushed back by the minimum terrain distance and passed to
    /// Move. Returns -1 for a null view and 0 otherwise, whether or not anything moved.
    /// </summary>
    public int ViewTo(ICameraPointView view, bool smooth = true, bool force = false) {
        if (view == null)
            return -1;

        view.Recalculate(this);
        Vector3? point = view.GetPoint();
        float? distance = view.GetDistance();
        Vector3? direction = view.GetDirection();
        if (direction != null) {
            DoRotate(Quaternion.LookRotation(direction.Value).eulerAngles, true, smooth);
        }

        if (point != null) {
            var ray = new Ray(point.Value, direction != null ? direction.Value : GetDirection());
            var pos = ray.GetPoint(distance != null ? -distance.Value : -GetProjectionDistance(point.Value));

            ApplyMinDistanceLimit(ref pos);
            Move(pos, smooth, force);
        }

        return 0;
    }

    protected void ViewTo(CameraPointViewInfo info) {
        ViewTo(info.point, info.direction, info.distance);
    }

    /// <summary>
    /// Sets the pose directly with no tween: the camera sits distance behind point along direction,
    /// facing direction with world up.
    /// </summary>
    protected void ViewTo(Vector3 point, Vector3 direction, float distance) {
        SetPosition(new Ray(point, direction).GetPoint(-distance));
        RotateTo(Quaternion.LookRotation(direction, Vector3.up).eulerAngles);
    }


    public void ViewToPoint(Vector3 point, float distance) {
        ViewToPoint(point, GetDirection(), distance, false);
    }
    public int ViewToPoint(Vector3 point, Vector3 direction, float distance, bool force = false) {
        // A shared, lazily created view is overwritten on each call. A negative code from
        // CameraService is returned unchanged.
        var view = CameraPointView.Anonymous.Lazy;
        var result = CameraService.ViewToPoint(view, point, direction, distance);
        if (result < 0)
            return result;

        return ViewTo(view, true, force);
    }

    public int ViewToByRelativeSize(Bounds bounds, float minSize, float maxSize) {
        return ViewToByRelativeSize(bounds, GetDirection(), minSize, maxSize);
    }

    public int ViewToByRelativeSize(Bounds bounds, Vector3 direction, float minSize, float maxSize) {
        // The shared bounds view is reconfigured on every call, and the bounds are stored as a
        // constant live value.
        var view = CameraPointViewByLiveBounds.Lazy;
        view.UseZoneUI = false;
        view.Direction = direction;
        view.SetMinMaxSize(minSize, maxSize);
        LiveValue.UseConstant(view.bounds, bounds);

        return ViewTo(view, true, false);
    }

    public int FocusToConstructionByZone(Bounds bounds, Vector3 direction, float min = 0.5f, float max = 1f) {
        var view = CameraPointViewByLiveBounds.Lazy;
        // A negative code from the service or from ViewTo ends the call. Success returns 0.
        var result = CameraService.FocusToConstructionByZonePointView(view, bounds, direction, min, max);
        if (result < 0)
            return result;

        // fixUp is passed as ViewTo's smooth argument and fixForce as its force argument.
        var fixUp = true;
        var fixForce = false;
        result = ViewTo(view, fixUp, fixForce);
        if (result < 0)
            return result;

        return 0;
    }

    public int FocusToConstructionByZone(IPlacingBuilding construction, float minSize = 0.5f, float maxSize = 1) {
        return FocusToConstructionByZone(construction, GetDirection(), minSize, maxSize);
    }

    public int FocusToConstructionByZone(IPlacingBuilding construction, Vector3 direction, float min = 0.5f, float max = 1f) {
        var view = CameraPointViewByLiveBounds.Lazy;
        var result = CameraService.FocusToConstructionByZonePointView(view, construction, direction, min, max);
        if (result < 0)
            return result;

        var fixUp = true;
        var fixForce = false;
        return ViewTo(view, fixUp, fixForce);
    }

    public int FocusToConstructionFaceByZone(IPlacingBuilding construction, float rotateX = 30, float deltaRotateY = -30, float minSize = 0.5f, float maxSize = 1) {
        var view = CameraPointViewByLiveBounds.Lazy;
        var result = CameraService.FocusToConstructionByZonePointView(view, construction, rotateX, deltaRotateY, minSize, maxSize);
        if (result < 0)
            return result;

        var fixUp = true;
        var fixForce = false;
        result = ViewTo(view, fixUp, fixForce);
        if (result < 0)
            return result;

        return 0;
    }
    public void Follow(ICameraPointView follow) {
        // Following the same view again while it is enabled does nothing. Otherwise the previous
        // view is released through Unfollow first.
        if (followObject == follow && followObject.Enabled)
            return;

        if (followObject != null)
            Unfollow();

        followObject = follow;
        // A new view starts from the rig itself, so any offset-camera displacement is cleared.
        if (follow != null)
            ClearOffsetCamera();
    }

    public void Unfollow(ICameraPointView follow) {
        if (follow == null || follow != followObject)
            return;
        Unfollow();
    }

    public void Unfollow() {
        if (followObject == null)
            return;

        // Only target-based views carry extra state to undo: the following flag, the look-through
        // target, and a rotation pivot bound to that target's transform.
        var nowTargetView = followObject as CameraPointViewByTarget;
        if (nowTargetView != null && nowTargetView.target != null) {
            nowTargetView.target.SetFollowing(false);
            CameraLookThrough.Mono.RemoveTarget(nowTargetView.target.ObjectWithBounds);
            var lt = rotatePivot.Live as Brineria.LiveValues.TransformLiveValue;
            if (lt != null) {
                if (lt.Transform == nowTargetView.target.Transform)
                    LiveValue.UseNone(rotatePivot);
            }
        }

        followObject = null;
        followLimits.Clear();

        if (OnTargetChanged != null)
            OnTargetChanged(null);

        StopCurrentBoundDetection();
    }

    public bool HasFollowTarget() {
        return followObject != null && followObject.Enabled;
    }
    public void ViewTo(IFollowTarget target, bool smooth = true) {
        // Borrows the shared Default view for one call and clears its target afterwards. Default
        // has move and look off, so only the point is constrained and the distance is the current
        // one.
        CameraPointViewByTarget.Default.target = target;
        ViewTo(CameraPointViewByTarget.Default, smooth);
        CameraPointViewByTarget.Default.target = null;
    }

    [Obsolete]
    public void Follow(IFollowTarget target, bool move = true, bool look = false, float? minDistance = null, float? maxDistance = null) {
        // Returns early when this target is already followed. Otherwise the previous target view,
        // if any, is unfollowed and then reused with new settings; a new one is made only when
        // none exists.
        var pv = followObject as CameraPointViewByTarget;
        if (pv != null && pv.target == target)
            return;

        Unfollow();
        if (pv == null) pv = new CameraPointViewByTarget();
        pv.target = target;
        pv.move = move;
        pv.look = look;
        // Defaults: 0.75 s smoothing and a follow distance of 40..100.
        pv.maxTime = 0.75f;
        pv.minDistance = minDistance ?? 40;
        pv.maxDistance = maxDistance ?? 100;
        // Rotations then pivot around the target's transform position.
        LiveValue.UseLiveAs<Brineria.LiveValues.TransformLiveValue>(rotatePivot).UsePosition(target.Transform);
        target.SetFollowing(true);
        UIBuildingControl.DisableHighlight();
        CameraLookThrough.Mono.SetTarget(target.ObjectWithBounds);

        if (OnTargetChanged != null)
            OnTargetChanged(target.Transform);

        Follow(pv);
    }
    [Obsolete]
    public void FollowNoLookThru(IFollowTarget target, bool move = true, bool look = false, float? minDistance = null, float? maxDistance = null) {
        var pv = followObject as CameraPointViewByTarget;
        if (pv != null && pv.target == target)
            return;

        Unfollow();
        if (pv == null) pv = new CameraPointViewByTarget();
        pv.target = target;
        pv.move = move;
        pv.look = look;
        // Same as Follow without the look-through target, with faster 0.2 s smoothing.
        pv.maxTime = 0.2f;
        pv.minDistance = minDistance ?? MIN_ORTHOGRAPHIC_EULER_X;
        pv.maxDistance = maxDistance ?? 100;
        LiveValue.UseLiveAs<Brineria.LiveValues.TransformLiveValue>(rotatePivot).UsePosition(target.Transform);
        target.SetFollowing(true);
        UIBuildingControl.DisableHighlight();

        if (OnTargetChanged != null)
            OnTargetChanged(target.Transform);

        Follow(pv);
    }

    [Obsolete]
    public void Unfollow(IFollowTarget target) {
        var pv = followObject as CameraPointViewByTarget;
        if (pv != null && pv.target == target)
            Unfollow();
    }

    /// <summary>
    /// A follow view built from an IFollowTarget. Point and pivot are the target's position,
    /// direction is given only when look is set, and the distance rule depends on move.
    /// </summary>
    private class CameraPointViewByTarget : CameraPointView {
        public IFollowTarget target;
        public bool move;
        public bool look;
        public float? maxTime;
        public float? minDistance;
        public float? maxDistance;

        public static readonly CameraPointViewByTarget Default = new CameraPointViewByTarget();
        public override bool GetMaxTime(CameraPointViewConstraintType type, out float value) {
            // The same time limit applies to every constraint type. With no value set, the
            // caller's default is used.
            return maxTime.TryGet(out value);
        }

        public override bool GetPoint(out Vector3 value) {
            value = default(Vector3);
            if (target == null)
                return false;

            var t = target.Transform;
            if (t == null)
                return false;

            value = t.position;
            return true;
        }

        public override bool GetPivot(out Vector3 value) {
            return GetPoint(out value);
        }

        public override bool GetDirection(out Vector3 value) {
            value = default(Vector3);
            if (!look)
                return false;

            if (target == null)
                return false;

            var t = target.Transform;
            if (t == null)
                return false;

            value = cameraView.GetDirection(t.position);
            return true;
        }

        public override bool GetDistance(out float value) {
            value = 0;
            if (target == null)
                return false;

            var t = target.Transform;
            if (t == null)
                return false;

            // Without move, the distance is what cameraView.GetDistance measures to the target.
            // With move, the projection distance is clamped: 30 with min 40 becomes 40, and 150
            // with max 100 becomes 100. With move but neither bound, distance is left
            // unconstrained.
            if (!move) {
                value = cameraView.GetDistance(t.position);
            } else {
                if (!minDistance.HasValue && !maxDistance.HasValue)
                    return false;
                value = cameraView.GetProjectionDistance(t.position);
                if (minDistance.HasValue)
                    value = BRARIMEXMath.Max(value, minDistance.Value);
                if (maxDistance.HasValue)
                    value = BRARIMEXMath.Min(value, maxDistance.Value);
            }

            return true;
        }
    }

    /// <summary>
    /// Only the move and rotate timelines count. Zoom and projection motions do not delay
    /// completion.
    /// </summary>
    public bool IsMotionComplete() {
        if (moveTimeline != null && moveTimeline.IsPlaying)
            return false;

        if (rotateTimeline != null && rotateTimeline.IsPlaying)
            return false;
        return true;
    }

    public IPromise WaitForMotionComplete() {
        // A settled promise is reset to pending only while a motion runs. Calling while idle
        // returns the promise already resolved or rejected.
        if (!IsMotionComplete() && !motionPromise.IsPending()) motionPromise.Reset();
        return motionPromise;
    }

    protected void UpdateMotionPromise() {
        // Called every frame from UpdateTween. It resolves once both timelines have stopped.
        if (!IsMotionComplete()) return;
        if (!motionPromise.IsPending()) return;

        motionPromise.Resolve();

        StopCurrentBoundDetection();
    }

    #endregion
    #region Protected and Private Methods
    protected bool Raycast(Ray ray, out RaycastHit hit) {
        // Restricted to surfaceLayer, with unlimited range.
        return Physics.Raycast(ray, out hit, Mathf.Infinity, surfaceLayer);
    }

    /// <summary>
    /// Despite the name, this tests the held state. It rejects the key while left Control or left
    /// Shift is held, unless the key is that modifier.
    /// </summary>
    protected bool GetKeyDown(KeyCode key) {
        if (!Input.GetKey(key)) return false;

        if (key != KeyCode.LeftControl && Input.GetKey(KeyCode.LeftControl)) return false;
        if (key != KeyCode.LeftShift && Input.GetKey(KeyCode.LeftShift)) return false;

        return true;
    }

    protected void SetPosition(Vector3 position) {
        moveTransform.position = position;
    }

    protected bool ApplyWorldUnits(ref Vector3 delta) {
        // Scales delta by the world width of one screen pixel at the look distance. If pixels 0
        // and 1 at that depth lie 0.2 apart, a delta of 10 becomes 2. Returns false and leaves
        // delta unchanged when the look distance is 0 or less.
        float pivotDistance = GetLookDistance();
        if (pivotDistance <= 0) return false;
        Vector3 unitLeft = camera.ScreenToWorldPoint(new Vector3(0, 0, pivotDistance));
        Vector3 unitRight = camera.ScreenToWorldPoint(new Vector3(1, 0, pivotDistance));
        delta *= Vector3.Distance(unitRight, unitLeft);
        return true;
    }

    protected void FixMovement(Transform t) {
        // Only acts when moveTransform differs from t. Then any local offset of at least 0.01 on
        // some axis of this component's transform moves onto moveTransform in its own space, and
        // the local position is reset to zero.
        if (t == moveTransform)
            return;
        float innerDistance;
        var l = transform.localPosition;
        for (int i = 0; i < 3; i++) {
            innerDistance = Mathf.Abs(l[i]);
            if (innerDistance < SQR_MAGNITUDE_MIN)
                continue;

            transform.localPosition = Vector3.zero;
            moveTransform.Translate(l, UnityEngine.Space.Self);
            break;
        }
    }

    protected void ApplyMovementDelta(ref Vector3 accumulator, ref Vector3 velocity) {
        // The stop test compares the squared length with a tolerance of 0.15, which reuses
        // MOVE_DELTA_SMOOTH_TIME. A Move block also discards the remainder.
        if (BRARIMEXMath.IsZero(accumulator.sqrMagnitude, MOVE_DELTA_SMOOTH_TIME) || HasBlock(CameraBlockFlags.Move)) {
            accumulator = default(Vector3);
            velocity = default(Vector3);
            return;
        }

        // Moves the share that SmoothDamp removes this frame and keeps the rest for later frames.
        Vector3 delta = accumulator - Vector3.SmoothDamp(accumulator, default(Vector3), ref velocity, MOVE_DELTA_SMOOTH_TIME);
        moveTransform.position += delta;
        accumulator = accumulator - delta;
    }

    protected void SetRotation(Vector3 euler) {
        // Pitch lives on xRotateTransform and yaw on yRotateTransform. Roll is dropped.
        xRotateTransform.rotation = Quaternion.Euler(euler.x, 0, 0);
        yRotateTransform.rotation = Quaternion.Euler(0, euler.y, 0);
    }

    protected void RotateBy(Vector3 deltaEuler) {
        xRotateTransform.rotation *= Quaternion.Euler(deltaEuler.x, 0, 0);
        yRotateTransform.rotation *= Quaternion.Euler(0, deltaEuler.y, 0);
    }

    /// <summary>
    /// Orbits the rig around pivot. First comes pitch around the camera's right axis. Any pitch
    /// that landed on yRotateTransform is then moved onto xRotateTransform so the yaw transform
    /// stays level. Last comes yaw around world up through the pivot.
    /// </summary>
    protected void RotateBy(Vector3 deltaEuler, Vector3 pivot) {
        yRotateTransform.RotateAround(pivot, xRotateTransform.right, deltaEuler.x);

        Vector3 r = yRotateTransform.eulerAngles;
        xRotateTransform.rotation = xRotateTransform.rotation * Quaternion.Euler(r.x, 0, 0);
        r.x = 0;
        yRotateTransform.eulerAngles = r;

        yRotateTransform.RotateAround(pivot, Vector3.up, deltaEuler.y);
    }

    protected void RotateTo(Vector3 euler) {
        // Turns an absolute target into a delta from xRotateTransform's current world angles.
        RotateBy(BRARIMEXMath.DeltaEuler(xRotateTransform.eulerAngles, euler));
    }

    protected void RotateTo(Vector3 euler, Vector3 pivot) {
        RotateBy(BRARIMEXMath.DeltaEuler(xRotateTransform.eulerAngles, euler), pivot);
    }

    protected void FixRotation(Transform t) {
        // Keeps only pitch on t, and moves any yaw found on t onto yRotateTransform's yaw.
        Vector3 euler = t.localEulerAngles;
        t.localRotation = Quaternion.Euler(euler.x, 0, 0);

        if (t != yRotateTransform) {
            Quaternion rotation = Quaternion.Euler(0, yRotateTransform.localEulerAngles.y, 0);
            if (!BRARIMEXMath.IsZero(euler.y))
                rotation *= Quaternion.Euler(0, euler.y, 0);
            yRotateTransform.localRotation = rotation;
        }
    }

    /// <summary>
    /// Clamps first. Smooth rotations tween from the current angles, while instant ones orbit
    /// around the pivot point, or the camera's own position when self is set.
    /// </summary>
    public void DoRotate(Vector3 euler, bool self, bool smooth) {
        euler = MinMaxRotation(euler);
        if (smooth) {
            isRotateSelf = self;
            PlayDefaultRotateMotion(xRotateTransform.eulerAngles, euler);
        } else {
            RotateTo(euler, GetPivotPoint(self));
        }
    }

    protected void DoDeltaRotate(Vector3 deltaEuler, bool self, bool smooth) {
        // The delta is added to xRotateTransform's world angles, and DoRotate then clamps the sum.
        DoRotate(xRotateTransform.eulerAngles + deltaEuler, self, smooth);
    }

    protected Vector3 MinMaxRotation(Vector3 euler) {
        if (!rotationSettings.enableRange)
            return euler;
        // Angles pass through BRARIMEXMath.Angle before clamping. In orthographic mode pitch is at
        // least 20 instead of xMin.
        euler.x = BRARIMEXMath.Clamp(BRARIMEXMath.Angle(euler.x), Orthographic ? MIN_ORTHOGRAPHIC_EULER_X : rotationSettings.xMin, rotationSettings.xMax);
        euler.y = BRARIMEXMath.Clamp(BRARIMEXMath.Angle(euler.y), rotationSettings.yMin, rotationSettings.yMax);
        return euler;
    }

    /// <summary>
    /// Clamps to zoomSettings (5..200 by default), and unless force is set, an unchanged value does
    /// nothing. The active projection is applied first, and a refusal there leaves everything
    /// unchanged. The other projection is then updated as well, so both hold the same zoom.
    /// </summary>
    protected void SetZoom(float value, bool force) {
        if (camera == null)
            return;

        value = Mathf.Clamp(value, zoomSettings.min, zoomSettings.max);

        if (!force && (Mathf.Approximately(zoomValue, value)))
            return;

        if (!ApplyZoom(value, Orthographic)) return;
        ApplyZoom(value, !Orthographic);
        zoomValue = value;
    }

    protected bool ApplyZoom(float zoom, bool isOrthoGraphic) {
        if (isOrthoGraphic) {
            camera.orthographicSize = orthographic.CalculateSize(zoom);
        } else {
            // Perspective zoom moves the camera along its view. For example, look distance 150 and
            // zoom 200 give a target distance of 75, so the camera advances 75. The move is
            // refused when the new position fails CanMoveTo.
            float lookDistance = GetLookDistance();
            if (lookDistance < 0) return false;
            float destinationDistance = lookDistance - perspective.CalculateDistance(zoom);
            var position = moveTransform.position + xRotateTransform.forward * destinationDistance;

            if (!CanMoveTo(position)) return false;

            moveTransform.position = position;
        }

        return true;
    }

    protected float CalculateZoom(bool isOrthoGraphic) {
        return isOrthoGraphic ?
        orthographic.CalculateZoom(camera.orthographicSize)
        : perspective.CalculateZoom(GetLookDistance());
    }

    protected void RefreshZoom() {
        // Reads the zoom implied by the current size or distance. Out-of-range values go through
        // SetZoom, which clamps and moves; in-range values are only recorded.
        float calculatedZoom = CalculateZoom(Orthographic);
        if (calculatedZoom < zoomSettings.min || calculatedZoom > zoomSettings.max)
            SetZoom(calculatedZoom, false);
        else
            zoomValue = calculatedZoom;
    }

    protected float GetLookDistance() {
        return GetDistance(GetViewPoint());
    }
    /// <summary>
    /// Picks the first source available: the follow object's point, the rotation pivot projected
    /// onto the look ray, the terrain hit along the look ray, and finally the camera position
    /// itself.
    /// </summary>
    public Vector3 GetViewPoint() {
        Vector3 point;
        if (GetViewPointByFollowObject(out point)) {
            return point;
        }

        if (GetPivotByRotatePivot(out point)) {
            return point;
        }

        if (GetPivotByTerrain(out point)) {
            return point;
        }

        return xRotateTransform.position;
    }

    /// <summary>
    /// Like GetViewPoint, but uses the follow object's pivot projected onto the look ray. Setting
    /// self skips every source and returns the camera position.
    /// </summary>
    public Vector3 GetPivotPoint(bool self = false) {
        if (!self) {
            Vector3 pivot;
            if (GetPivotByFollowObject(out pivot)) {
                return pivot;
            }

            if (GetPivotByRotatePivot(out pivot)) {
                return pivot;
            }

            if (GetPivotByTerrain(out pivot)) {
                return pivot;
            }
        }

        return xRotateTransform.position;
    }

    protected Ray CreateLookRay() {
        return new Ray(xRotateTransform.position, xRotateTransform.forward);
    }
    protected Ray CreateLookRay(Vector3 origin) {
        return new Ray(origin, xRotateTransform.forward);
    }

    protected bool GetViewPointByFollowObject(out Vector3 point) {
        point = default(Vector3);

        if (followObject == null)
            return false;
        if (!followObject.Enabled)
            return false;

        return followObject.GetPoint(out point);
    }
    protected bool GetPivotByFollowObject(out Vector3 pivot) {
        pivot = default(Vector3);

        if (followObject == null)
            return false;
        if (!followObject.Enabled)
            return false;

        if (!followObject.GetPivot(out pivot))
            return false;

        // The pivot becomes the point on the look ray at the projection distance of the followed
        // pivot.
        pivot = CreateLookRay().GetPoint(GetProjectionDistance(pivot));
        return true;
    }

    protected bool GetPivotByRotatePivot(out Vector3 point) {
        point = default(Vector3);

        if (!rotatePivot.HasValue)
            return false;

        point = rotatePivot.Value;
        float enter;
        var r = CreateLookRay();
        // The look ray is intersected with the horizontal plane at the pivot's height. If they do
        // not meet, the raw pivot is returned.
        if (new Plane(Vector3.up, point).Raycast(r, out enter)) {
            point = r.GetPoint(enter);
        }
        return true;
    }

    public bool GetPivotByTerrain(out Vector3 point, bool raycastOnlyTerrain = false) {
        return GetPivotByTerrain(xRotateTransform.position, out point, raycastOnlyTerrain);
    }

    public bool GetPivotByTerrain(Vector3 origin, out Vector3 point, bool raycastOnlyTerrain = false) {
        RaycastHit hit;
        var ray = CreateLookRay(origin);
        // Terrain-only casts skip the other terrain physics layers. In both modes, point is copied
        // from the hit whether or not anything was hit.
        if (raycastOnlyTerrain) {
            bool state = CameraService.RaycastTerrainOnly(ray, out hit, Mathf.Infinity);
            point = hit.point;
            return state;
        }

        TerrainPhysicsLayer terrainLayer;
        var result = CameraService.RaycastTerrain(ray, out hit, out terrainLayer, Mathf.Infinity);
        point = hit.point;
        return result;
    }

    public Vector3? GetPivotByTerrain(bool raycastOnlyTerrain = false) {
        Vector3 point;
        if (GetPivotByTerrain(out point, raycastOnlyTerrain))
            return point;

        return null;
    }
    #endregion

    [Serializable] public class MoveSettings {
        public UnityEngine.Space space;
        /// <summary>
        /// axisX and axisY map screen x and y to local movement. terrainOffset is the height
        /// relative to the terrain below which the camera may not go, -30 by default.
        /// </summary>
        public Vector3 axisX = new Vector3(-1, 0, 0);
        public Vector3 axisY = new Vector3(0, 0, -1);
        public Bounds worldBounds;
        public bool keepWithinBounds;
        public bool worldUnits = true;
        public float terrainOffset = -30;
        public bool useMouseEvents = true;

        public MoveSettings() { }
    }

    /// <summary>
    /// Ranges in degrees, which MinMaxRotation applies only when enableRange is set.
    /// </summary>
    [Serializable] public class RotationSettings {
        public bool enableRange;
        public float yMin;
        public float xMin = 5;
        public float inactiveXMin = 3;
        public float xMax = 90;
        public float yMax = 360;

        public RotationSettings() { }
    }
    [Serializable] public enum ZoomLevel { Level1, Level2, Level3 }

    [Serializable, Obsolete] public class PerspectiveZoom {
        public float zoomDistance = 150f;

        public PerspectiveZoom() { }

        /// <summary>
        /// Zoom 100 means zoomDistance. Closer distances rise inversely (with 150, distance 75
        /// gives 200), and farther ones fall linearly to 0 at twice zoomDistance (225 gives 50).
        /// CalculateDistance inverts both branches: 200 gives 75 and 50 gives 225.
        /// </summary>
        public float CalculateZoom(float distance) {
            if (distance < zoomDistance) {
                return zoomDistance / distance * 100;
            }
            return (1 - (distance - zoomDistance) / zoomDistance) * 100;
        }

        public float CalculateDistance(float zoom) {
            if (zoom > 100) {
                return zoomDistance - zoomDistance * (zoom - 100) / zoom;
            }
            return (2 * zoomDistance) - zoomDistance * zoom / 100;
        }
    }

    [Serializable, Obsolete] public class OrthographicZoom {
        public bool floating = false;
        public float zoomSize = 20f;

        public OrthographicZoom() { }

        /// <summary>
        /// Same mapping for orthographic size. With zoomSize 20, size 10 gives 200 and size 30
        /// gives 50, and CalculateSize returns 10 and 30 for those zooms.
        /// </summary>
        public float CalculateZoom(float orthographicSize) {
            return orthographicSize < zoomSize ? zoomSize / orthographicSize * 100 : (2 - orthographicSize / zoomSize) * 100;
        }

        public float CalculateSize(float zoom) {
            return zoom <= 100 ? zoomSize + zoomSize * (1 - zoom / 100) : zoomSize - zoomSize * (zoom - 100) / zoom;
        }
    }

    [Serializable]
    public class ScrollSettings {
        public bool auto = false;

        /// <summary>
        /// Not saved. Setting it requests a single frame of edge scrolling.
        /// </summary>
        [NonSerialized] public bool useOnce = false;
        public static readonly float ViewX = 0.075f;
        public static readonly float ViewY = 0.075f;
        public float scrollSpeed = 300;
        /// <summary>
        /// An inner rect with 7.5% margins on every side: (0.075, 0.075, 0.85, 0.85).
        /// </summary>
        public Rect staticView = new Rect(ViewX, ViewY, 1f - 2f * ViewX, 1f - 2f * ViewY);

        public ScrollSettings() { }
    }

    [Serializable] public class TweenSettings {
        /// <summary>
        /// Blocks taken during a smooth Move. ActivateMoveTweenBlock sets this to None when it
        /// releases the ticket.
        /// </summary>
        public CameraBlockFlags blockWhenMove;

        /// <summary>
        /// DeltaMoveUI copies these options with the duration set to 1.
        /// </summary>
        [NonSerialized] public PlaybackOptions uiMoveOptions = new PlaybackOptions(0);
        [NonSerialized] public Easing uiMoveEase = new SineEase { EaseMode = EasingMode.EaseOut };
        public PlaybackOptions moveOptions = new PlaybackOptions(0.9f);
        public UniversalEase moveEase = new UniversalEase { EaseMode = EasingMode.EaseOut, EaseType = EaseType.Sine };
        public UniversalEase moveExtraYEase = new UniversalEase { EaseMode = EasingMode.EaseInOut, EaseType = EaseType.Curve };
        /// <summary>
        /// These three values shape the upward arc added in UpdateMoveMomentum.
        /// </summary>
        public float extraYFactor = 0.2f;
        public float maxExtraY = 100;
        public float extraYthreshold = 30;
        public PlaybackOptions rotateOptions = new PlaybackOptions(0.9f);
        public UniversalEase rotateEase = new UniversalEase { EaseMode = EasingMode.EaseOut, EaseType = EaseType.Sine };

        public TweenSettings() { }
    }

    [Serializable]
    public class SensitivitySettings {
        public int moveKeySens = 150;
        public int rotateKeySens = 50;

        public SensitivitySettings() { }
    }

    /// <summary>
    /// Bits choose which preset fields ApplyPreset uses; it reads Position and the three rotation
    /// axes.
    /// </summary>
    [Flags] public enum DataFlag {
        None = 0x00,
        Rx = 0x01, Ry = 0x02, Rz = 0x04,
        Position = 0x08,
        Zoom = 0x10,
        View = 0x20
    }

    [Serializable]
    public class Preset {
        [FlagProperty] public DataFlag dataFlag;
        public Vector3 position;
        public Vector3 rotation;
        public float zoom;
        public bool isOrthographic;

        public Preset() { }
        public Preset(Preset preset) {
            this.dataFlag = preset.dataFlag;
            this.position = preset.position;
            this.rotation = preset.rotation;
            this.zoom = preset.zoom;
            this.isOrthographic = preset.isOrthographic;
        }

        /// <summary>
        /// Captures the current pose but leaves dataFlag at None, so applying it changes nothing
        /// until flags are set.
        /// </summary>
        public Preset(CameraControl control) {
            position = control.moveTransform.position;
            rotation = control.xRotateTransform.eulerAngles;
            zoom = control.ZoomValue;
            isOrthographic = control.Orthographic;
        }

        /// <summary>
        /// Sets flags only for the values present. A rotation sets all three axis bits.
        /// </summary>
        public Preset(TransformEntity cameraDefaultPosition) {
            position = cameraDefaultPosition.position ?? default(Vector3);
            rotation = cameraDefaultPosition.eulerRotation ?? default(Vector3);
            if (cameraDefaultPosition.position != null)
                dataFlag |= DataFlag.Position;
            if (cameraDefaultPosition.eulerRotation != null)
                dataFlag |= DataFlag.Rx | DataFlag.Ry | DataFlag.Rz;
        }

        public Preset Clone() {
            return new Preset(this);
        }

        public bool HasFlags(DataFlag flags) {
            // True only when every requested bit is set.
            return (dataFlag & flags) == flags;
        }

        public override string ToString() {
            return string.Format("Flags: {0} P:{1} R{2} Z:{3} V:{4}", dataFlag, position, rotation, zoom, isOrthographic ? "Orthographic" : "Perspective");
        }
    }

    [Serializable]
    public class ZoomPreset {
        public ZoomLevel level;
        public float cameraDistance;
        public int rotationX;
        public int minDistance;
        public int maxDistance;
    }

    [Serializable] public class MinMax {
        public float min;
        public float max = 1;

        /// <summary>
        /// Null when neither bound is positive.
        /// </summary>
        public Func<float, float> GetMinMaxFunc() {
            if (min > 0 || max > 0)
                return MinMaxDistance;
            return null;
        }

        /// <summary>
        /// A bound of 0 or less is ignored. With min 5 and max 200, 3 gives 5 and 250 gives 200.
        /// </summary>
        public float MinMaxDistance(float value) {
            if (min > 0 && max > 0) {
                return Mathf.Clamp(value, min, max);
            } else if (min > 0) {
                return Mathf.Max(value, min);
            } else if (max > 0) {
                return Mathf.Min(value, max);
            }

            return value;
        }
    }

    [Serializable]
    public class SurveySettings {
        public bool recalculateXAngle;
        public AnimationCurve xAngleRule;
        public bool recalculateFov;
        public AnimationCurve fovRule;
        public bool RecalculateCameraRotation(Transform position, out Vector3 eulerAngle) {
            Vector3 translation = position.position;
            Vector3 rotation = position.eulerAngles;
            return RecalculateCameraRotation(translation, rotation, out eulerAngle);
        }

        /// <summary>
        /// Pitch comes from xAngleRule at the position's height. Returns false when the current
        /// pitch is already within 0.001 of it.
        /// </summary>
        public bool RecalculateCameraRotation(Vector3 position, Vector3 eulerAngles, out Vector3 newEulerAngle) {
            float xAngle = xAngleRule.Evaluate(position.y);
            newEulerAngle = eulerAngles;
            if (BRARIMEXMath.Approximately(eulerAngles.x, xAngle, 0.001f)) {
                return false;
            }
            newEulerAngle.x = xAngle;
            return true;
        }
    }

    protected void UpdateProjectionTransitionEase(CameraProjectionType from, CameraProjectionType to) {
        // A curve configured for this from/to pair replaces the easing. Otherwise sine ease in-out
        // is used.
        var curve = Config.GetProjectionTransitionCurve(from, to);
        if (curve != null)
            EaseTools.UseCurveEase(projectionEase, curve);
        else
            EaseTools.UseSineEase(projectionEase, EasingMode.EaseInOut);
    }

    /// <summary>
    /// Blends from the current matrix to a perspective matrix with the given field of view, 90 when
    /// null. The orthographic flag and near plane change at once, while the exit handler commits
    /// the field of view and size after the blend.
    /// </summary>
    public void ToFisheyeMatrix(float? fov) {
        var oldProjectionType = projectionType;
        projectionType = CameraProjectionType.Fisheye;
        toFieldOfView = fov.HasValue ? fov.Value : 90;
        toOrthoSize = camera.orthographicSize;
        var to = Matrix4x4.Perspective(toFieldOfView, camera.aspect, NEAR_CLIP_PLANE_PERSPECTIVE, camera.farClipPlane);
        LiveValue.UseConstant(projectionValue.to, to);
        LiveValue.UseConstant(projectionValue.from, camera.projectionMatrix);
        projectionMotion.PlayMotion(true);
        camera.orthographic = false;
        if (oldProjectionType == CameraProjectionType.Orthographic)
            camera.nearClipPlane = NEAR_CLIP_PLANE_PERSPECTIVE;

        UpdateProjectionTransitionEase(oldProjectionType, projectionType);
    }

    /// <summary>
    /// Builds an orthographic box with half height size (the current size when null), widened by
    /// the aspect, using the negative near plane. The camera stays non-orthographic until the blend
    /// ends. Re-running DoRotate with the current angles tweens the pitch into the orthographic
    /// minimum of 20. The LOD bias is raised fourfold and stays raised until a Default transition
    /// ends.
    /// </summary>
    public void ToOrthoMatrix(float? size) {
        var oldProjectionType = projectionType;
        projectionType = CameraProjectionType.Orthographic;

        toOrthoSize = size.HasValue ? size.Value : camera.orthographicSize;
        toFieldOfView = defaultFieldOfView;
        float aspect = camera.aspect;
        var viewMatrix = Matrix4x4.Ortho(-toOrthoSize * aspect, toOrthoSize * aspect, -toOrthoSize, toOrthoSize, NEAR_CLIP_PLANE_ORTHOGRAPHIC, camera.farClipPlane);
        LiveValue.UseConstant(projectionValue.from, camera.projectionMatrix);
        LiveValue.UseConstant(projectionValue.to, viewMatrix);
        projectionMotion.PlayMotion(true);
        DoRotate(xRotateTransform.eulerAngles, false, true);
        LODService.Bias.Redifine(LODService.Bias.Initial * 4);
        UpdateProjectionTransitionEase(oldProjectionType, projectionType);
    }

    /// <summary>
    /// Stores the default perspective matrix as from and the current matrix as to, and plays with
    /// false. The exit handler then resets the projection matrix and recovers the LOD bias.
    /// </summary>
    public void ToDefaultMatrix() {
        var oldProjectionType = projectionType;
        projectionType = CameraProjectionType.Default;
        toOrthoSize = camera.orthographicSize;
        toFieldOfView = defaultFieldOfView;
        var from = Matrix4x4.Perspective(toFieldOfView, camera.aspect, NEAR_CLIP_PLANE_PERSPECTIVE, camera.farClipPlane);
        LiveValue.UseConstant(projectionValue.from, from);
        LiveValue.UseConstant(projectionValue.to, camera.projectionMatrix);
        projectionMotion.PlayMotion(false);
        camera.orthographic = false;
        camera.nearClipPlane = NEAR_CLIP_PLANE_PERSPECTIVE;
        LODService.Bias.Redifine(LODService.Bias.Initial * 4);

        if (oldProjectionType == CameraProjectionType.Orthographic)
            camera.nearClipPlane = NEAR_CLIP_PLANE_PERSPECTIVE;
        UpdateProjectionTransitionEase(oldProjectionType, projectionType);
    }

    /// <summary>
    /// A ticket is taken only when none is held and blockWhenMove is not None. Releasing disposes
    /// it and also sets blockWhenMove to None, so later smooth moves take no ticket until it is set
    /// again.
    /// </summary>
    private void ActivateMoveTweenBlock(bool isTurnOn) {
        if (isTurnOn) {
            if (moveTweenBlock == null && tweenSettings.blockWhenMove != CameraBlockFlags.None) {
                moveTweenBlock = Blocker.Ticket(tweenSettings.blockWhenMove);
            }
        } else if (moveTweenBlock != null) {
            tweenSettings.blockWhenMove = CameraBlockFlags.None;
            moveTweenBlock.Dispose();
            moveTweenBlock = null;
        }
    }

    public void ActivateUnboundCamera() {
        // Any running bound detection is stopped before the unbounds camera is enabled.
        StopCurrentBoundDetection();
        unboundCamera.enabled = true;
    }

    #region Following, Offset and UnboundCam
    /// <summary>
    /// Resets the unbounds camera and puts the offset camera back on the rig. It then watches the
    /// active-flow tickets and stops bound detection when none are active; a new watcher is
    /// registered on every call.
    /// </summary>
    public void ClearOffsetCamera() {

        unboundCamera.Reset();
        offsetCameraTransform.localPosition = Vector3.zero;
        offsetCameraTransform.localRotation = Quaternion.identity;
        GameTickets.HasActiveFlow.HasActiveWatch(delegate(object x, PropertyChangedEventArgs e) {
            var tickets = x as Tickets;
            if (tickets == null || tickets.HasActive())
                return;
            StopCurrentBoundDetection();
        });
    }

    protected void StopCurrentBoundDetection() {
        unboundCamera.StopCollision(0.3f);
    }

    /// <summary>
    /// Ends an unbounds collision, and does nothing without a meaningful offset. After resetting
    /// the unbounds camera, it continues only when dropBackDistance is positive, the offset camera
    /// is displaced and shiftDelta is not positive. It then moves the rig a dropBack fraction of
    /// the way from the offset camera toward the rig, for example a quarter of the way for 0.25,
    /// and turns it toward the view point.
    /// </summary>
    public void CurrentBoundStopped() {
        if (unboundCamera.offset.sqrMagnitude < SQR_MAGNITUDE_MIN)
            return;

        unboundCamera.Reset();
        var dropBack = Settings.unboundCamera.dropBackDistance;
        if (dropBack <= 0.0f) return;

        if (offsetCameraTransform.localPosition.sqrMagnitude < SQR_MAGNITUDE_MIN)
            return;

        if (shiftDelta > 0)
            return;

        var newPosition = BRARIMEXMath.Lerp(offsetCameraTransform.position, xRotateTransform.position, dropBack);
        var pivot = GetViewPoint();
        var parent = offsetCameraTransform.parent;
        // Detaching keeps the offset camera at its world pose while the rig moves and turns, and
        // reattaching leaves it where it was.
        offsetCameraTransform.SetParent(null);
        xRotateTransform.position = newPosition;
        xRotateTransform.LookAt(pivot);
        offsetCameraTransform.SetParent(parent);
    }

    private static bool HasBuildingFocus() {
        // True while any UIBuildingControl is among the focus service's UI entries.
        return Brineria.FocusService.Mono.UI.FindOfType(typeof(UIBuildingControl)) != null;
    }

    public void SetCameraFloatingActive(bool state) {
        if (floatingAnimator != null) {
            floatingAnimator.enabled = state;
        }
    }

    public ICameraPointView GetCurrentViewState() {
        // A snapshot: the values are stored as constants, so later camera motion does not change
        // the returned view.
        var view = new CameraPointView.Anonymous();
        LiveValue.UseConstant(view.point, GetViewPoint());
        LiveValue.UseConstant(view.direction, GetDirection());
        LiveValue.UseConstant(view.distance, GetLookDistance());

        return view;
    }
    public void Reset() {
        // Clears the offset camera, following and pending movement. Running tweens are not
        // stopped.
        ClearOffsetCamera();
        Unfollow();
        rotationDelta = default(Vector3);
        movementDelta = default(Vector3);
        shiftDelta = 0;
    }
    #endregion

    [Serializable]
    public class DemoScenesConfig {
        public List<GameObject> cameras;
    }
}
