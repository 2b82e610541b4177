/*
 * Decides each frame how transparent an object should be while the camera is inside it or looking
 * through it, and drives the AlphaComponent on the same object toward that value with 0.2 s fades.
 * External code sets CameraIn, LookingThrough and Focused, and each change reruns CheckEnabled.
 * The component stays enabled only when the object is not focused and the camera is in or looking
 * through it, either directly or via any AlphaObject ancestor. While enabled, OnLateUpdate derives
 * a value from look-through targets, camera pitch and distance, caps it by the parent's alpha, and
 * passes it on. lookingThrough is cleared after every late update, so it must be set again each
 * frame.
 */
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using Brineria;
using Brineria.Game;
using Brineria.Game.Components;

public class AlphaObject : RemoteComponent
{

    /// <summary>
    /// While active, computed values never exceed 0.4, except in the cases that return 1; FullAlpha
    /// 0 means fully transparent.
    /// </summary>
    public const float PartialAlpha = 0.4f;

    public const float FullAlpha = 0;

    private bool focused;

    [ViewField]
    private bool cameraIn;

    [ViewField]
    private bool lookingThrough;

    private Transform cachedTransform;

    protected IAlphaContainer alphaContainer;

    protected CameraAlphaBehaviour alphaBehaviour;

    protected AlphaObject parent;

    /// <summary>
    /// Scales the pitch-based rate; zero or negative values leave the rate unscaled.
    /// </summary>
    public float alphaRatio = 1;

    /// <summary>
    /// Compared with the squared thresholds from OnInitialize, so it is expected to hold a squared
    /// distance.
    /// </summary>
    public float cameraDistance = float.MaxValue;

    public float alpha = 1;

    protected AlphaComponent alphaComponent;

    protected float partialAlphaDistance;

    protected float fullAlphaDistance;

    static AlphaObject()
    {
        Factory.Initialize(() => new AlphaObject());
    }

    public static AlphaObject Get(GameObject gameObject)
    {
        return RemoteComponents.GetRemoteComponent<AlphaObject>(gameObject);
    }

    public static AlphaObject Require(GameObject gameObject)
    {
        return RemoteComponents.RequireRemoteComponent<AlphaObject>(gameObject);
    }

    public bool CameraIn
    {
        get
        {
            if (parent != null && parent.CameraIn)
            {
                return true;
            }
            return this.cameraIn;
        }
        set
        {
            if (cameraIn == value)
            {
                return;
            }
            cameraIn = value;
            CheckEnabled();
        }
    }

    public bool LookingThrough
    {
        get
        {
            if (parent != null && parent.LookingThrough)
            {
                return true;
            }
            return this.lookingThrough;
        }
        // There is no equality check, so every assignment reruns CheckEnabled.
        set
        {
            lookingThrough = value;
            CheckEnabled();
        }
    }

    public bool Focused
    {
        get
        {
            return focused;
        }
        set
        {
            if (focused == value)
            {
                return;
            }
            focused = value;
            CheckEnabled();
        }
    }

    protected AlphaComponent AlphaComponent
    {
        get
        {
            return alphaComponent ?? (alphaComponent = AlphaComponent.Require(gameObject));
        }
    }

    /// <summary>
    /// When no AlphaObject is found through the transform parent, one is required on the root
    /// object.
    /// </summary>
    private void ParentChanged(GameObject source)
    {
        var p = Transform.parent;
        if (p != null)
        {
			parent = RemoteComponents.GetRemoteComponentInParent<AlphaObject>(p.gameObject);
			if(parent == null)
			{
				parent = Require(p.root.gameObject);
			}
        }
        else
        {
            parent = null;
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        cachedTransform = this.Transform;
        // The container comes from a remote component when present, otherwise from a regular
        // component on the object.
        alphaContainer = RemoteComponents.GetRemoteComponent<IAlphaContainer>(gameObject);
        if (alphaContainer == null)
        {
            alphaContainer = UnityTools.TryComponent<IAlphaContainer>(this.gameObject);
        }
        ParentChanged(gameObject);
        Enabled = false;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        RemoteEvents.ParentChanged += ParentChanged;
        alphaBehaviour = GameData.CameraSettings.alphaBehaviour;
        // Squared so distances can be compared without square roots.
        partialAlphaDistance = alphaBehaviour.partialAlphaDistance * alphaBehaviour.partialAlphaDistance;
        fullAlphaDistance = alphaBehaviour.fullAlphaDistance * alphaBehaviour.fullAlphaDistance;
    }

    public void Reset()
    {
        Enabled = false;
        // The flags are cleared directly, without CheckEnabled, and the AlphaComponent jumps to
        // opaque with a zero-time fade.
        cameraIn = false;
        lookingThrough = false;
        focused = false;
        AlphaComponent.Begin(gameObject, 1, 0);
    }

    public void OnLateUpdate()
    {
        CheckEnabled();
        if (Enabled)
        {
            CalculateCurrentAlpha();
        }
        lookingThrough = false;
    }

    private void CheckEnabled()
    {
        if (!IsAlive)
        {
            return;
        }
        // A disabled object is faded back to fully opaque.
        Enabled = !Focused && (CameraIn || LookingThrough);
        if (!Enabled)
        {
            ApplyAlpha(1);
        }
    }

    private void CalculateCurrentAlpha()
    {
		var clt = CameraLookThrough.Mono;
        var list = clt.targets;
        bool targetsExists = list != null && list.Count > 0;
        // Objects the camera is looking through at stay opaque; with no targets, only CameraIn
        // makes the object transparent.
        if (targetsExists && clt.ContainsInTargets(cachedTransform))
        {
            ApplyAlpha(1);
            return;
        }
        if (!targetsExists)
        {
            ApplyAlpha(CameraIn ? FullAlpha : 1);
            return;
        }
        if (CameraIn)
        {
            ApplyAlpha(FullAlpha);
            return;
        }
        if (alphaBehaviour.active)
        {
            var check_distance = true;
            float value;
            var activeAlphaTickets = alphaBehaviour.activeAlphaTickets && GameTickets.HasActiveFlow.HasActive();
            var cameraXRotation = clt.CameraXRotation;
            var top = alphaBehaviour.topThreshold;
            var bottom = alphaBehaviour.bottomThreshold;
            // Active tickets or a pitch below bottomThreshold give the most transparent band.
            // Example: alphaRatio 0.3 doubled to 0.6 gives Lerp(0.2, 0, 0.6) = 0.08.
            if (activeAlphaTickets || cameraXRotation < bottom)
            {
                float rate = alphaRatio <= 0 ? 1 : alphaRatio;
                if (activeAlphaTickets)
                {
                    rate = BRARIMEXMath.Clamp01(rate * 2);
                }
                value = BRARIMEXMath.Lerp(0.2f, FullAlpha, rate);
            }
            else if (cameraXRotation < top)
            {
                // Example: top 60, bottom 30, pitch 45 gives rate 0.5 and Lerp(0.4, 0, 0.5) = 0.2;
                // with alphaRatio 0.5 the rate is 0.25 and the value 0.3.
                float rate = (float)(top - cameraXRotation) / (float)(top - bottom);
                rate = alphaRatio <= 0 ? rate : alphaRatio * rate;
                value = BRARIMEXMath.Lerp(PartialAlpha, FullAlpha, rate);
            }
            else
            {
                value = PartialAlpha;
                check_distance = false;
            }
            if (check_distance && alphaBehaviour.activeDistanceCheck)
            {
                float distanceAnimation = 0;
                if (cameraDistance > partialAlphaDistance)
                {
                    distanceAnimation = 1;
                }
                else if (cameraDistance > fullAlphaDistance)
                {
                    // Example: squared thresholds 100 and 25 with a distance of 62.5 give 0.5,
                    // which adds 0.2 to the value.
                    distanceAnimation = (cameraDistance - fullAlphaDistance) / (partialAlphaDistance - fullAlphaDistance);
                }
                value += distanceAnimation * PartialAlpha;
            }
            // The result is capped at 0.4, and anything below fullAlphaThreshold snaps to fully
            // transparent.
            if (value > PartialAlpha)
            {
                value = PartialAlpha;
            }
            else if (value < alphaBehaviour.fullAlphaThreshold)
            {
                value = FullAlpha;
            }
            ApplyAlpha(value);
        }
        else
        {
            ApplyAlpha(PartialAlpha);
        }
    }

    private void ApplyAlpha(float value)
    {
        alpha = value;
        // The requested value is stored first, then capped by the parent's value, so a child is
        // never more opaque than its parent.
        if (parent != null && parent.alpha < value)
        {
            value = parent.alpha;
        }
        if (value < 1)
        {
            Enabled = true;
        }
        var c = AlphaComponent;
        if (c == null)
        {
            return;
        }
        // Called every frame while active, so each call restarts a short fade from the current
        // alpha toward the new target.
        c.FadeTo(value, 0.2f);
        if (alphaContainer != null)
        {
            alphaContainer.Alpha = value;
        }
    }
}
