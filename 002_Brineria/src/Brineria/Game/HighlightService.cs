/*
 * Drives the selection visuals for buildings and other scene objects in one of two styles: an
 * outline drawn by a Highlighter component on the object itself, or a separate color box effect
 * placed around it. DefaultGlowType picks the style once, from whether the display is mobile, and
 * the highlight, blink and occluder calls branch on it. Static dictionaries and a set, keyed by
 * Unity instance IDs, remember which objects own an outline, a box or a beam. Later Highlight,
 * HighlightOff, Blink and release calls use them to find the same effect again. A steady highlight
 * and a blink share one box, and the box is released only when neither still needs it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;
using HighlightingSystem;
using Brineria.Game.UI;
using Brineria.LiveValues;
using Brineria.Motion;
using Promises;
using BRARIMEX;
using BRARIMEX.Anim;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using static BRARIMEX.UI.DeviceDisplay;
using BRARIMEX.Utility;
using UnityEngine;
#pragma warning disable 618

namespace Brineria.Game
{
    /// <summary>
    /// All members are static, so the traces and settings are shared by the whole game rather than
    /// held per instance.
    /// </summary>
    public class HighlightService
    {
        //-------------------------------------------------------------------------
        // tag keys
        //-------------------------------------------------------------------------
        public static readonly Tag     SELECTION_BOX     = "SELECTION_BOX";
        /// <summary>
        /// Used as the effect name when a color cylinder is created, as SELECTION_BOX is for color
        /// boxes.
        /// </summary>
        public static readonly Tag     SELECTION_BEAM    = "SELECTION_BEAM";
        /// <summary>
        /// RequireOccluder adds this tag so that TryOccluderOn can later switch the occluder on
        /// again for the same object.
        /// </summary>
        public static readonly Tag     HIGHLIGHT_OCCLUDER = "HIGHLIGHT_OCCLUDER";


        //-------------------------------------------------------------------------
        // glow
        //-------------------------------------------------------------------------
        public enum GlowType { Default, Outline, ColorBox }

        /// <summary>
        /// Master switch for Highlight and HighlightOff, which return false while it is off; Blink
        /// and the occluder calls do not read it.
        /// </summary>
        public static bool EnableHighlight = false;
        /// <summary>
        /// Default here means the style has not been resolved yet.
        /// </summary>
        protected static GlowType defaultGlowType = GlowType.Default;
        public static GlowType DefaultGlowType
        {
            // Resolution yields Outline or ColorBox, never Default, so the device check runs on
            // the first read and its result is cached. Assigning Default through the setter makes
            // the next read resolve again.
            get { return defaultGlowType == GlowType.Default ? (defaultGlowType = ResolveDefaultGlowType()) : defaultGlowType; }
            set { defaultGlowType = value; }
        }
        

        /// <summary>
        /// Color used by the Blink overloads that take no active color.
        /// </summary>
        public static Color activeColor = Color.cyan;


        //-------------------------------------------------------------------------
        // general
        //-------------------------------------------------------------------------
        public static EffectService EffectService { get { return Services.Get<EffectService>(); }}
        

        //-------------------------------------------------------------------------
        // normal highlighting tools
        //-------------------------------------------------------------------------
        public static void RefreshMaterials(IPlacingBuilding placingBuilding)
        {
            // Each RefreshMaterials overload narrows its argument toward the Highlighter and stops
            // quietly on null, ending in ReinitMaterials on that component.
            if (placingBuilding != null && placingBuilding.PlacingWrapper != null)
                RefreshMaterials(placingBuilding.PlacingWrapper.RootGameObject);
        }


        public static void RefreshMaterials(PlayerBuilding entity)
        {
            if (entity != null)
                RefreshMaterials(BuildService.FindGameObject(entity));
        }


        public static void RefreshMaterials(GameObject gameObject)
        {
            // Unity's bool conversion also treats a destroyed GameObject as absent.
            if (gameObject)
                RefreshMaterials(gameObject.GetComponentQuick<Highlighter>());
        }


        public static void RefreshMaterials(Highlighter highlight)
        {
            if (highlight)
                highlight.ReinitMaterials();
        }


        public static void OccluderOff(GameObject gameObject)
        {
            // ColorBox mode uses no Highlighter, so every occluder call returns at once in that
            // mode.
            if (DefaultGlowType == GlowType.ColorBox)
                return;

            OccluderOff(gameObject.TryGetComponent<Highlighter>());
        }


        public static void OccluderOff(Highlighter highlight)
        {
            if (DefaultGlowType == GlowType.ColorBox)
                return;

            if (!highlight)
                return;

            highlight.Off();
            highlight.Extinguish();
        }

        public static void RequireOccluder(GameObject gameObject)
        {
            if (DefaultGlowType == GlowType.ColorBox)
                return;

            // RequireComponent adds a Highlighter when none exists, unlike OccluderOn(GameObject),
            // which only uses an existing one.
            OccluderOn(gameObject.RequireComponent<Highlighter>());
            gameObject.RequireComponent<TagComponent>().Add(HIGHLIGHT_OCCLUDER);
        }
        

        public static void TryOccluderOn(GameObject gameObject)
        {
            if (DefaultGlowType == GlowType.ColorBox)
                return;

            // The list comes from a shared pool and goes back after the loop; every component
            // implementing IHaveTags is checked.
            var components = ListPool<Component>.Lazy.Get();
            gameObject.GetComponents(typeof(IHaveTags), components);

            var count = components.Count;
            for (var i = 0; i < count; i++)
            {
                if (!TagUtility.HasTag(components[i] as IHaveTags, HIGHLIGHT_OCCLUDER))
                    continue;
                
                // The break makes OccluderOn run once even if several components carry the tag.
                OccluderOn(gameObject);
                break;
            }

            ListPool<Component>.Lazy.Return(components);
        }


        public static void OccluderOn(GameObject gameObject)
        {
            if (DefaultGlowType == GlowType.ColorBox)
                return;

            OccluderOn(gameObject.TryGetComponent<Highlighter>());
        }


        public static void OccluderOn(Highlighter highlight)
        {
            if (DefaultGlowType == GlowType.ColorBox)
                return;

            if (!highlight)
                return;

            highlight.OccluderOn();
            highlight.ReinitMaterials();
        }


        //-------------------------------------------------------------------------
        // blink
        //-------------------------------------------------------------------------
        public static bool Blink(PlayerBuilding construction, float frequency = 1, int cycles = 1)
        {
            // A null building returns false without a scene lookup; otherwise the lookup result
            // goes to the full overload with Color.clear as the resting color.
            return construction != null && Blink(BuildService.FindGameObject(construction), activeColor, Color.clear, frequency, cycles);
        }


        public static bool Blink(PlayerBuilding construction, Color active, float frequency = 1, int cycles = 1)
        {
            return construction != null && Blink(BuildService.FindGameObject(construction), active, Color.clear, frequency, cycles);
        }
        
        
        public static bool Blink(GameObject gameObject, float frequency = 1, int cycles = 1)
        {
            return Blink(gameObject, activeColor, Color.clear, frequency, cycles);
        }


        public static bool Blink(GameObject gameObject, Color active, float frequency = 1, int cycles = 1)
        {
            return Blink(gameObject, active, Color.clear, frequency, cycles);
        }


        public static bool Blink(GameObject gameObject, Color active, Color normal, float frequency = 1, int cycles = 1)
        {
            bool result;
            switch (DefaultGlowType)
            {
                // outline
                case GlowType.Outline:
                    result = OutlineBlink(gameObject.RequireComponent<Highlighter>(), normal, active, frequency, cycles);
                    break;

                case GlowType.ColorBox:
                    var instance = SetupColorBox(gameObject);
                    if (instance == null) { result = false; break; }

                    // Box colors are drawn at one eighth of the given alpha, so an opaque cyan
                    // blinks at alpha 0.125.
                    active.a *= 0.125f;
                    normal.a *= 0.125f;

                    var timeline = instance.ColorAnimation;
                    var playback = timeline.Timeline;
                    // GetCycleDuration gives 1/frequency seconds, e.g. 0.5 s at frequency 2, and
                    // MaxCycles is set to twice the requested cycles for ping-pong play.
                    playback.Duration = GetCycleDuration(frequency);
                    playback.MaxCycles = cycles * 2;
                    playback.PlayStyle = PlayStyle.PingPong;
                    
                    instance.PlayColorAnimation(normal, active);
                    // The branch still returns false even though the animation has started. When
                    // the animation finishes, OnColorBoxBlinkComplete releases the box unless a
                    // steady highlight has set DefaultColor in the meantime.
                    instance.LazyAsyncAnimation.Tap(OnColorBoxBlinkComplete);
                    result = false;
                    break;

                default:
                    result = false;
                    break;
            }

            return result;
        }
        


        //-------------------------------------------------------------------------
        // highlight
        //-------------------------------------------------------------------------
        public static bool Highlight(PlayerBuilding entity, Color color, bool setActive)
        {
            // The lookup result, possibly null, is handled by the GameObject overload.
            return Highlight(BuildService.FindGameObject(entity), color, setActive);
        }


        public static bool Highlight(GameObject gameObject, Color color, bool setActive)
        {
            if (!EnableHighlight)
                return false;

            if (gameObject == null)
                return false;

            bool result;
            switch (DefaultGlowType)
            {
                // outline
                case GlowType.Outline:
                    var highlighter = gameObject.GetComponentQuick<Highlighter>();
                    // Switching off an object that never got a Highlighter needs no work and
                    // counts as success, so no component is added just to turn it off.
                    if (highlighter == null && !setActive)
                    {
                        result = true;
                        break;
                    }

                    // Otherwise a missing Highlighter is added before the outline is applied.
                    result = Outline(highlighter ?? gameObject.AddComponent<Highlighter>(), color, setActive);
                    break;


                case GlowType.ColorBox:
                    if (setActive)
                    {
                        var instance = SetupColorBox(gameObject);
                        if (instance == null) { result = false; break; }

                        // Same one-eighth alpha as blinking. A non-null DefaultColor marks the box
                        // as steadily highlighted, so a finishing blink does not release it.
                        color.a *= 0.125f;
                        instance.DefaultColor = color;
                        result = true;
                        break;
                    }

                    ColorBoxGfx colorBox;
                    var key = GetKey(gameObject);
                    if (!ColorBoxTrace.TryGetValue(key, out colorBox))
                    {
                        result = false;
                        break;
                    }

                    // DefaultColor is cleared first, so a blink still playing releases the box
                    // itself when it completes. That case returns false and leaves the box in
                    // place for now.
                    colorBox.DefaultColor = null;
                    if (colorBox.AsyncAnimation.IsWorking())
                    {
                        result = false;
                        break;
                    }

                    // ReleaseColorBox detaches the box's live values, releases it and drops its
                    // trace entry.
                    ReleaseColorBox(key, colorBox);
                    result = true;
                    break;

                default:
                    result = false;
                    break;
            }

            return result;
        }

        
        public static bool HighlightOff(PlayerBuilding construction)
        {
            return HighlightOff(BuildService.FindGameObject(construction));
        }
        

        public static bool HighlightOff(GameObject gameObject)
        {
            if (!EnableHighlight)
                return false;

            if (gameObject == null)
                return false;

            bool result;
            switch (DefaultGlowType)
            {
                case GlowType.Outline:
                    // Returns OutlineOff's result, which is false for a missing highlighter or an
                    // occluder.
                    result = OutlineOff(gameObject.GetComponentQuick<Highlighter>());
                    break;

                case GlowType.ColorBox:
                    // Reports success even when no box existed for the object.
                    ColorBoxOff(gameObject);
                    result = true;
                    break;

                default:
                    result = false;
                    break;
            }

            return result;
        }
        
        
        //-------------------------------------------------------------------------
        // outline
        //-------------------------------------------------------------------------
        protected static readonly HashSet<int> OutlineTrace = new HashSet<int>();


        /// <summary>
        /// OutlineTrace holds the instance IDs of highlighters with a steady outline. Switching off
        /// removes the ID at once but disables the component only four seconds later, and only if
        /// the ID was not added back meanwhile. For example, off at 0 s and on again at 2 s leaves
        /// the component enabled at 4 s.
        /// </summary>
        protected static bool Outline(Highlighter instance, Color color, bool setActive)
        {
            if (instance == null)
                return false;

            if (setActive)
            {
                // Materials are rebuilt and the component is enabled before ConstantOn, since an
                // earlier off may have disabled it.
                instance.ReinitMaterials();
                instance.enabled = true;
                instance.ConstantOn(color);
                OutlineTrace.Add(instance.GetInstanceID());
            }
            else
            {
                instance.ConstantOff();
                OutlineTrace.Remove(instance.GetInstanceID());
                instance.StartCoroutine(ExecuteLater(instance, 4, null, x =>
                {
                    if (OutlineTrace.Contains(instance.GetInstanceID()))
                        return;

                    x.enabled = false;
                }));
            }

            return true;
        }


        protected static bool OutlineBlink(Highlighter instance, Color normal, Color active, float frequency, int cycles)
        {
            if (instance == null)
                return false;

            instance.ReinitMaterials();
            instance.enabled = true;
            instance.FlashingOn(normal, active, frequency);
            // The highlighter is disabled after GetDuration seconds, a quarter period before the
            // last cycle ends; frequency 1 and one cycle give 0.75 s.
            instance.StartCoroutine(ExecuteLater(instance, GetDuration(frequency, cycles), null, x => { x.enabled = false; }));
            return true;
        }


        protected static bool OutlineOff(Highlighter instance)
        {
            if (instance == null)
                return false;

            instance.Off();

            // occluders are always enabled, not just on mouse over
            if (instance.IsOccluder())
                return false;

            // Only non-occluders reach this point: they are disabled and leave OutlineTrace, while
            // an occluder stays enabled and the call returns false.
            instance.Extinguish();
            instance.enabled = false;
            OutlineTrace.Remove(instance.GetInstanceID());
            return true;
        }

        
        //-------------------------------------------------------------------------
        // color cylinder
        //-------------------------------------------------------------------------
        protected static readonly Dictionary<int, ColorCylinderGfx> ColorCylinderTrace = new Dictionary<int, ColorCylinderGfx>();



        /// <summary>
        /// Returns the beam for the object, creating it from the SELECTION_BEAM effect and
        /// recording it under GetKey on first use. A cached beam is reactivated on each call. Null
        /// input or a failed creation returns null and records nothing.
        /// </summary>
        public static ColorCylinderGfx GetColorCylinder(object o)
        {
            if (o == null)
                return null;
            
            var key = GetKey(o);
            ColorCylinderGfx instance;
            if (!ColorCylinderTrace.TryGetValue(key, out instance))
            {
                instance = EffectService.CreateEffectByName(SELECTION_BEAM).RequireComponent<ColorCylinderGfx>();
                if (instance == null)
                    return null;
                
                ColorCylinderTrace[key] = instance;
            }
            
            instance.TrySetActive(true);
            return instance;
        }
        
        
        public static void ColorCylinderOff(object o)
        {
            if (o == null)
                return;
            
            var key = GetKey(o);
            var instance = ColorCylinderTrace.TryGet(key);
            if (instance == null)
                return;

            // Position and bounds are detached from their sources before release, and the entry is
            // then dropped so the next GetColorCylinder creates a new beam.
            instance.position.UseNone();
            instance.bounds.UseNone();
            instance.gameObject.TryRelease();
            ColorCylinderTrace.Remove(key);
        }
        
        
        public static void ColorCylinderOffAll()
        {
            // Null entries are skipped here but still removed by the Clear after the loop, which
            // runs only once enumeration is done because the dictionary cannot change while it is
            // being enumerated.
            foreach (var pair in ColorCylinderTrace)
            {
                var instance = pair.Value;
                if (instance == null)
                    continue;

                instance.position.UseNone();
                instance.gameObject.TryRelease();
            }
            
            ColorCylinderTrace.Clear();
        }
        
        
        //-------------------------------------------------------------------------
        // color box
        //-------------------------------------------------------------------------
        protected static readonly Dictionary<int, ColorBoxGfx> ColorBoxTrace = new Dictionary<int, ColorBoxGfx>();



        /// <summary>
        /// Lookup only; unlike RequireColorBox, this never creates a box.
        /// </summary>
        protected static ColorBoxGfx GetColorBox(object o)
        {
            if (o == null)
                return null;

            ColorBoxGfx instance;
            ColorBoxTrace.TryGetValue(GetKey(o), out instance);
            return instance;
        }
        
        
        /// <summary>
        /// Creates a SELECTION_BOX effect on first use of this key and otherwise reuses the
        /// recorded box; either way the box is activated.
        /// </summary>
        protected static ColorBoxGfx RequireColorBox(object o)
        {
            if (o == null)
                return null;

            var key = GetKey(o);
            ColorBoxGfx instance;
            if (!ColorBoxTrace.TryGetValue(key, out instance))
            {
                instance = EffectService.CreateEffectByName(SELECTION_BOX).RequireComponent<ColorBoxGfx>();
                if (instance == null)
                    return null;

                // A new box starts with no steady highlight. An existing box keeps its
                // DefaultColor, so a steady highlight set earlier survives a blink.
                instance.DefaultColor = null;
                ColorBoxTrace[key] = instance;
            }

            instance.TrySetActive(true);
            return instance;
        }
        
        
        protected static void ColorBoxOff(object o)
        {
            if (o == null)
                return;
            
            var key = GetKey(o);
            // A missing entry gives null, which ReleaseColorBox ignores.
            ReleaseColorBox(key, ColorBoxTrace.TryGet(key));
        }


        /// <summary>
        /// Removes only the given key, for callers that already know it.
        /// </summary>
        protected static void ReleaseColorBox(int key, ColorBoxGfx instance)
        {
            if (instance == null)
                return;

            instance.position.UseNone();
            instance.bounds.UseNone();
            instance.rotation.UseNone();
            instance.TryRelease();
            ColorBoxTrace.Remove(key);
        }


        /// <summary>
        /// Used when only the box is known, as in the blink callback. Every key mapped to this box
        /// is collected first and removed afterwards, because the dictionary cannot be changed
        /// during enumeration.
        /// </summary>
        protected static void ReleaseColorBox(ColorBoxGfx instance)
        {
            if (instance == null)
                return;

            instance.position.UseNone();
            instance.bounds.UseNone();
            instance.rotation.UseNone();
            instance.TryRelease();
            
            var purge = ListPool<int>.Lazy.Get();
            foreach (var pair in ColorBoxTrace)
                if (pair.Value == instance)
                    purge.Add(pair.Key);
            
            for(var i = purge.Count - 1; i >= 0; i--)
                ColorBoxTrace.Remove(purge[i]);

            ListPool<int>.Lazy.Return(purge);
        }


        /// <summary>
        /// Gets or creates the box for the object and binds its position, bounds and rotation. For
        /// a building with UI control data, all three follow the building each time they are read.
        /// For any other object, position follows the transform while bounds and rotation are fixed
        /// at setup time.
        /// </summary>
        protected static ColorBoxGfx SetupColorBox(GameObject gameObject)
        {
            var instance = RequireColorBox(gameObject);
            if (instance == null)
                return null;

            var uiControl = gameObject.GetComponentQuick<UIBuildingControl>();
            var placing = uiControl != null ? uiControl.BuildingObject : null;
            var wrapper = uiControl != null ? uiControl.BuildingWrapper : null;
            if (placing != null && wrapper != null)
            {
                var cellSize = GridManager.CellSize;
                var width = placing.SpaceX * 0.5f * cellSize;
                var length = placing.SpaceY * 0.5f * cellSize;
                // Center of the footprint relative to the root, 0.6 below it: SpaceX 4, SpaceY 2
                // and cell size 1 give (2, -0.6, 1).
                var centerOffset = new Vector3(width, -0.6f, length);
                var root = gameObject.transform;
                instance.position.UseFunction(delegate
                {
                    // root != null also catches a destroyed transform, which yields a zero vector.
                    return root != null ? root.TransformPoint(centerOffset) : default(Vector3);
                });

                // Render bounds are captured once here and reused on every bounds read.
                var renderBounds = placing.BuildingIconManager.GetBoundsForCamera();
                instance.bounds.UseFunction(delegate
                {
                    if (root == null)
                        return default(Bounds);

                    var result = placing.BuildingMovementResult;
                    var cells = result != null ? result.OccupiedCells : null;
                    if (cells == null)
                        return default(Bounds);
                    
                    Bounds cellBounds;
                    cells.GetBounds(out cellBounds);
                    // Extents grow by 0.1 percent, and for NorthEast and SouthWest rotations x and
                    // z are swapped, so extents of 3 by 1 become 1 by 3.
                    var cellExtents = cellBounds.extents * 1.001f;
                    switch (placing.PlacableRotation)
                    {
                        case PlacableRotation.NorthEast:
                        case PlacableRotation.SouthWest:
                            var swap = cellExtents.x;
                            cellExtents.x = cellExtents.z;
                            cellExtents.z = swap;
                            break;
                    }

                    cellBounds.extents = cellExtents;

                    var min = cellBounds.min;
                    var max = cellBounds.max;
                    // The bottom reaches at least one unit below the terrain height at the min
                    // corner. The top reaches at least the rendered model's top and at least two
                    // units above the bottom.
                    min.y = BRARIMEXMath.Min(min.y, TerrainManager.StaticHeight(min, true) - 1f);
                    max.y = BRARIMEXMath.Max(max.y, renderBounds.max.y, min.y + 2f);

                    var mainCamera = CameraControl.Mono != null ? CameraControl.Mono.camera : null;
                    if (mainCamera != null)
                    {
                        var mainPosition = mainCamera.transform.position;
                        var sqrMagnitude = Vector3.SqrMagnitude(mainPosition - cellBounds.ClosestPoint(mainPosition));
                        // Height scales with camera distance: squared distance over 40000, clamped
                        // to 0.5..1. At 200 units or more the full height is used, and within
                        // about 141 units only half; 150 units gives 22500/40000 = 0.5625.
                        var t = BRARIMEXMath.Clamp(sqrMagnitude / 40000f, 0.5f, 1f);
                        max.y = BRARIMEXMath.Lerp(min.y, max.y, t);
                    }

                    cellBounds.SetMinMax(min, max);
                    return cellBounds;
                });

                instance.rotation.UseFunction(delegate
                {
                    return root != null ? root.rotation : default(Quaternion);
                });
            }
            else
            {
                var rootTransform = gameObject.TryTransform();
                if (rootTransform != null)
                {
                    instance.position.UseLiveAs<TransformLiveValue>().UsePosition(rootTransform);
                    // Collider bounds are measured once, so this box does not follow later size
                    // changes.
                    instance.bounds.UseConstant(rootTransform.GetColliderBounds(false, true));
                    instance.rotation.UseConstant(rootTransform.rotation);
                }
            }

            return instance;
        }


        /// <summary>
        /// Blink completion callback: a box that has meanwhile received a steady DefaultColor
        /// stays, and any other box is released under every key that maps to it.
        /// </summary>
        private static void OnColorBoxBlinkComplete(ColorBoxGfx instance)
        {
            if (instance == null)
                return;

            if (instance.DefaultColor != null)
                return;

            ReleaseColorBox(instance);
        }


        /// <summary>
        /// Unity objects are keyed by instance ID. A destroyed Unity object tests false and, like
        /// any non-Unity object, falls back to GetHashCode.
        /// </summary>
        protected static int GetKey(object o)
        {
            var unityObject = o as UnityEngine.Object;
            return unityObject ? unityObject.GetInstanceID() : o.GetHashCode();
        }
        

        protected static GlowType ResolveDefaultGlowType()
        {
            // Mobile displays get ColorBox and all others get Outline.
            return BRARIMEX.UI.DeviceDisplay.Mono.Specification.IsMobile ? GlowType.ColorBox : GlowType.Outline;
        }


        protected static float GetCycleDuration(float frequency)
        {
            return 1 / frequency;
        }


        protected static float GetDuration(float frequency, int cycles)
        {
            // The period is 1/frequency, and the total is cycles periods minus a quarter period;
            // frequency 2 and 3 cycles give 1.5 - 0.125 = 1.375 s.
            var duration = 1 / frequency;
            return duration * cycles - (duration * .25f);
        }


        /// <summary>
        /// Coroutine run on a Highlighter: it calls beforeDelay when one is given, waits delay
        /// seconds, then calls afterDelay. Unity stops the coroutine if its host is destroyed or
        /// deactivated, and then afterDelay never runs.
        /// </summary>
        protected static IEnumerator ExecuteLater<T>(T obj, float delay, Action<T> beforeDelay, Action<T> afterDelay)
        {
            if (beforeDelay != null)
                beforeDelay(obj);

            yield return new WaitForSeconds(delay);
            afterDelay(obj);
        }
    }
}
