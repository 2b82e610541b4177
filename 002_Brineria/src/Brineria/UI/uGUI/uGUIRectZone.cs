/*
 * Keeps a static registry of screen-space zones grouped by a case-insensitive ASCII zone ID, and
 * answers GetRect by folding every zone under that ID into one rectangle. Each component registers
 * itself once through Initialize, called from Start or from the first ForceActivation read, and
 * OnDestroy revokes it under its current ZoneID. Combine starts from the main camera's pixel rect,
 * narrows it by each active Intersect zone, then trims it by each active Exclude zone along the
 * chosen axes. A zone counts as active when a force-activation ticket is held, or when it and its
 * root canvas are active and enabled.
 */
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.UI.uGUI
{
    public class uGUIRectZone : MonoBehaviour, IRectZone
    {
        public enum CombineType : byte
        {
            None = 0,
            Intersect = 1 << 0,
            Exclude = 1 << 2,
        }

        protected static readonly TextKeyEqualityType EqualityType = TextKeyEqualityType.NonCaseSensitiveAscii;
        /// <summary>
        /// Shared by every instance; lists are never removed from it, so an ID whose zones were all
        /// revoked keeps an empty list.
        /// </summary>
        protected static readonly Dictionary<TextKey, List<uGUIRectZone>> ZoneDictionary = new Dictionary<TextKey, List<uGUIRectZone>>(TextKey.GetEquality(EqualityType));

        protected uGUIRectZone()
        {
        }

        /// <summary>
        /// An ID that was never submitted yields a zero rect, while an ID whose list is empty
        /// yields the full camera rect through Combine.
        /// </summary>
        public static Rect GetRect(string zoneID)
        {
            List<uGUIRectZone> zones;
            TextKey key = new TextKey(zoneID, EqualityType);
            if (ZoneDictionary.TryGetValue(key, out zones))
            {
                return Combine(zones);
            }

            return default(Rect);
        }

        protected static void SubmitZone(string zoneID, uGUIRectZone instance)
        {
            if (instance == null)
            {
                return;
            }

            List<uGUIRectZone> zones;
            TextKey key = new TextKey(zoneID, EqualityType);
            if (!ZoneDictionary.TryGetValue(key, out zones))
            {
                // Creates the list on first use of an ID; later submits append without looking for
                // the instance already in it, and Initialize's flag limits each zone to one submit
                // through that path.
                ZoneDictionary[key] = zones = new List<uGUIRectZone>();
            }

            zones.Add(instance);
        }

        protected static void RevokeZone(string zoneID, uGUIRectZone instance)
        {
            if (instance == null)
            {
                return;
            }

            List<uGUIRectZone> zones;
            TextKey key = new TextKey(zoneID, EqualityType);
            if (!ZoneDictionary.TryGetValue(key, out zones))
            {
                return;
            }

            zones.Remove(instance);
        }

        protected static Rect Combine(List<uGUIRectZone> zones)
        {
            // Without a main camera there is no base area, so the result is a zero rect even when
            // zones exist.
            Camera camera = Camera.main;
            if (camera == null)
            {
                return default(Rect);
            }

            Rect rect = camera.pixelRect;
            if (zones == null)
            {
                return rect;
            }

            int count = zones.Count;
            if (count < 1)
            {
                return rect;
            }

            // All Intersect zones are applied before any Exclude zone, so exclusions trim the
            // already narrowed area; zones with CombineType None take part in neither pass.
            for (int i = 0; i < count; i++)
            {
                uGUIRectZone zone = zones[i];
                if (zone.combineType != CombineType.Intersect)
                {
                    continue;
                }

                if (!zone.Active)
                {
                    continue;
                }

                rect = rect.Intersect(zone.ScreenRect);
            }

            // Exclusions run in list order and each works on the rect left by the previous one, so
            // the order in which zones were submitted can change the result.
            for (int i = 0; i < count; i++)
            {
                uGUIRectZone zone = zones[i];
                if (zone.combineType != CombineType.Exclude)
                {
                    continue;
                }

                if (!zone.Active)
                {
                    continue;
                }

                rect = Exclude(rect, zone.ScreenRect, zone.byAxisX, zone.byAxisY);
            }

            return rect;
        }

        protected static Rect Exclude(Rect rect, Rect other, bool byX, bool byY)
        {
            if (!(byX | byY))
            {
                return rect;
            }
            if (!rect.IntersectsWith(other))
            {
                return rect;
            }

            // Keeps the larger strip beside other: for rect y 0..100 and other y 60..80, a is 60
            // and b is 20, so yMax becomes 60; on a tie yMin moves to other.yMax.
            if (byY)
            {
                float a = other.yMin - rect.yMin;
                float b = rect.yMax - other.yMax;
                if (a > b)
                {
                    rect.yMax = other.yMin;
                }
                else
                {
                    rect.yMin = other.yMax;
                }
            }

            // X is cut after Y and measures against the rect already cut on Y; the single overlap
            // check above is not repeated.
            if (byX)
            {
                float a = other.xMin - rect.xMin;
                float b = rect.xMax - other.xMax;
                // On X the comparison is a > b, so the side kept is the larger gap, the same
                // as the Y rule above.
                if (a > b)
                {
                    rect.xMax = other.xMin;
                }
                else
                {
                    rect.xMin = other.xMax;
                }
            }

            // When other reaches past both edges the cut overshoots: rect y 0..100 and other y
            // -10..110 give a = b = -10, so yMin becomes 110 with height -10, clamped here to a
            // zero-height rect at y 110.
            if (rect.width < 0)
            {
                rect.width = 0;
            }
            if (rect.height < 0)
            {
                rect.height = 0;
            }

            return rect;
        }

        public RectTransform RectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>
        /// Tickets are checked first, so a held ticket keeps a hidden or disabled zone in Combine.
        /// </summary>
        public bool Active
        {
            get
            {
                if (forceActivation != null)
                {
                    if (forceActivation.HasActive())
                    {
                        return true;
                    }
                }

                if (Visible)
                {
                    return true;
                }

                return false;
            }
        }

        protected bool initialized = false;
        /// <summary>
        /// Reading this registers the zone even before Start has run, so a ticket taken early
        /// already counts in GetRect.
        /// </summary>
        public Tickets ForceActivation
        {
            get
            {
                if (!initialized)
                {
                    Initialize();
                }
                return forceActivation ?? (forceActivation = new Tickets());
            }
        }

        /// <summary>
        /// A zoneKey of 1 overrides zoneID with the camera zone; any write to ZoneID resets it to
        /// 0.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        protected int zoneKey = 0;
        [SerializeField]
        protected string zoneID = null;
        /// <summary>
        /// An unset or empty zoneID maps to the default zone. OnDestroy revokes under whatever this
        /// returns at that time, so the entry is only removed if the ID still matches the one used
        /// at registration.
        /// </summary>
        public string ZoneID
        {
            get
            {
                if (zoneKey == 1)
                {
                    return "camera";
                }
                if (string.IsNullOrEmpty(zoneID))
                {
                    return "default";
                }
                return zoneID;
            }
            set
            {
                zoneKey = 0;
                zoneID = value;
            }
        }
        public Rect Rect
        {
            get { return uGUITools.GetRect(transform as RectTransform); }
        }

        [SerializeField]
        protected CombineType combineType = CombineType.Intersect;

        /// <summary>
        /// Exclude zones cut along Y only by default; with both flags false, Exclude returns the
        /// rect unchanged.
        /// </summary>
        [SerializeField]
        protected bool byAxisX = false;
        [SerializeField]
        protected bool byAxisY = true;

        protected Canvas cacheCanvas;
        public Canvas Canvas
        {
            get
            {
                if (cacheCanvas == null)
                {
                    CacheCanvas();
                }

                return cacheCanvas;
            }
        }

        /// <summary>
        /// A zone with no root canvas counts as visible once its own component is active and
        /// enabled.
        /// </summary>
        public bool Visible
        {
            get
            {
                if (!isActiveAndEnabled)
                {
                    return false;
                }

                // canvas
                if (cacheCanvas == null)
                {
                    CacheCanvas();
                }
                if (cacheCanvas != null)
                {
                    if (!cacheCanvas.isActiveAndEnabled)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public Rect ScreenRect
        {
            get { return uGUITools.GetScreenRect(Canvas, RectTransform); }
        }

        /// <summary>
        /// Set here, so the ?? in ForceActivation only creates a Tickets if this field was later
        /// set to null.
        /// </summary>
        protected Tickets forceActivation = new Tickets();

        protected void Initialize()
        {
            if (initialized)
            {
                return;
            }

            SubmitZone(ZoneID, this);

            initialized = true;
        }

        protected void CacheCanvas()
        {
            cacheCanvas = uGUITools.GetRootCanvas(RectTransform);
        }

        protected void Start()
        {
            Initialize();
        }

        protected void OnDestroy()
        {
            RevokeZone(ZoneID, this);
        }

        /// <summary>
        /// Clearing the cache on canvas or parent changes makes the next Canvas or Visible read
        /// find the new root canvas.
        /// </summary>
        protected void OnCanvasHierarchyChanged()
        {
            cacheCanvas = null;
        }
        protected void OnTransformParentChanged()
        {
            cacheCanvas = null;
        }
    }

    /// <summary>
    /// Null-safe shortcuts: each returns null instead of dereferencing a null instance.
    /// </summary>
    public static class RectZoneExtensions
    {
        public static Tickets TryForceActivation(this IRectZone instance)
        {
            return instance != null ? instance.ForceActivation : null;
        }

        public static IRectZone TryZoneUI(this IHaveZoneUI instance)
        {
            return instance == null ? null : instance.ZoneUI;
        }
    }
}
