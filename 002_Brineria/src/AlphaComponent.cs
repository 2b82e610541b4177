/*
 * Fades a GameObject hierarchy by multiplying its own alpha with the alpha passed down from
 * ancestor components, then pushes the result into materials, shadow casting and collider layers.
 * ParentChanged links each component to the one on its direct transform parent. AnalizeChildren
 * walks the transform subtree and collects renderers, particle-system renderers and colliders,
 * stopping at any descendant that has its own component; that descendant becomes a child. Changing
 * Alpha or ParentAlpha recomputes the product and cascades it to the children. ApplyTotalAlpha
 * then swaps in transparent shaders and moves colliders off raycast layers below 1, and puts both
 * back at 1. FadeTo stores a tween that OnLateUpdate advances each frame while the component is
 * enabled.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.Rendering;
using Brineria;
using Brineria.Game;
using Brineria.Game.Components;
using Brineria.IO;

public class AlphaComponent : RemoteComponent
{

    /// <summary>
    /// Inherits makes On follow the parent's On whenever a parent exists; Override always uses this
    /// component's own on flag.
    /// </summary>
    public enum EnablingPolicy
    {
        Inherits,
        Override
    }

    /// <summary>
    /// Always casts shadows at any applied value, AtOne only at an applied value of 1 or more,
    /// MoreZero at any applied value above 0.
    /// </summary>
    public enum ShadowPolicy
    {
        Always,
        AtOne,
        MoreZero
    }

    /// <summary>
    /// Multiply applies the ancestor product times the own alpha; Override applies only the own
    /// alpha, although children still receive the product.
    /// </summary>
    public enum ValuePolicy
    {
        Multiply,
        Override
    }

    public EnablingPolicy enablingPolicy;

    public ShadowPolicy shadowPolicy;

    public ValuePolicy valuePolicy;

    /// <summary>
    /// Read through On; when On is false the applied value is forced to 1, so the object renders
    /// fully opaque.
    /// </summary>
    public bool on = true;

    /// <summary>
    /// Set by ParentChanged or by an ancestor's AnalizeChildren when it finds this component in its
    /// subtree.
    /// </summary>
    private AlphaComponent parent;

    /// <summary>
    /// Product of all ancestor alphas, pushed in by the parent's CalculateTotalAlpha.
    /// </summary>
    private float parentAlpha = 1;

    private float alpha = 1;

    /// <summary>
    /// Last value handed to ApplyTotalAlpha; lets an unchanged value skip all renderer and collider
    /// work.
    /// </summary>
    private float totalAlpha = 1;

    private bool selfDestroy;

    /// <summary>
    /// Tween state for OnLateUpdate: now is elapsed seconds, and a duration of 0 or less means no
    /// fade is running.
    /// </summary>
    private float now;

    private float duration;

    private float start;

    private float end;

    /// <summary>
    /// Last shadow state written to the renderers, so ApplyShadowPolicy only touches them when it
    /// flips; it starts true, so the first call that allows shadows writes nothing.
    /// </summary>
    private bool shadowsEnabled = true;

    private Action onComplete;

    /// <summary>
    /// Nearest descendant components, each owning its own subtree of renderers and colliders.
    /// </summary>
    private List<AlphaComponent> children = new List<AlphaComponent>();

    private List<Renderer> renderers = new List<Renderer>();

    /// <summary>
    /// ParticleRenderer instances, which are switched off while shaders are replaced instead of
    /// being faded.
    /// </summary>
    private List<Renderer> particles = new List<Renderer>();

    /// <summary>
    /// Renderers belonging to ParticleSystem components; they are faded only through their saved
    /// material color.
    /// </summary>
    private List<Renderer> particleSystems = new List<Renderer>();

    private List<Collider> colliders = new List<Collider>();

    /// <summary>
    /// The three lists below record colliders whose layer was changed, so RestoreColliders can put
    /// each one back on its original layer.
    /// </summary>
    private List<Collider> viewBlockers = new List<Collider>();

    private List<Collider> clickers = new List<Collider>();

    private List<Collider> uiColliders = new List<Collider>();

    /// <summary>
    /// Material arrays captured once per tree build; the same arrays have their shaders swapped and
    /// are written back to their renderer.
    /// </summary>
    private readonly Dictionary<Renderer, Material[]> defaultMaterials = new Dictionary<Renderer, Material[]>();

    /// <summary>
    /// Original shader, color and color property for each material that lacks the Alpha property,
    /// keyed by material instance.
    /// </summary>
    private readonly Dictionary<Material, ColorSave> colorSaves = new Dictionary<Material, ColorSave>();

    [SerializeField]
    private bool childrenChanged = true;

    [SerializeField]
    private bool shadersInitialized;

    [SerializeField]
    private bool shadersReplaced;

    [SerializeField]
    private bool collidersDisabled;

    private struct ColorSave
    {
        public Shader shader;

        public Color color;

        public int colorProperty;
    }

    private static readonly AlphaComponent fake;

    static AlphaComponent()
    {
        fake = new AlphaComponent();
        Factory.Initialize(() => new AlphaComponent());
    }

    public static bool ConstructionAlpha
    {
        get
        {
            return false;
        }
    }

    public static AlphaComponent Get(GameObject instance)
    {
        return RemoteComponents.GetRemoteComponent<AlphaComponent>(instance);
    }

    public static AlphaComponent Require(GameObject instance)
    {
        return RemoteComponents.RequireRemoteComponent<AlphaComponent>(instance);
    }

    private static AlphaShaderReplacements replacementConfig
    {
        get
        {
            return Brineria.Game.ConfigService.AlphaShaderReplacements;
        }
    }

    /// <summary>
    /// With Inherits, the lookup climbs the parent chain recursively until it reaches an Override
    /// component or a component without a parent.
    /// </summary>
    public bool On
    {
        get
        {
            if (enablingPolicy == EnablingPolicy.Inherits && parent != null)
            {
                return this.parent.On;
            }
            return on;
        }
    }

    public float ParentAlpha
    {
        get
        {
            return this.parentAlpha;
        }
        // The equality check stops cascades through children when nothing changed; any real change
        // recalculates and pushes the new product downward.
        set
        {
            if (parentAlpha == value)
            {
                return;
            }
            parentAlpha = value;
            CalculateTotalAlpha(false);
        }
    }

    public float Alpha
    {
        get
        {
            return alpha;
        }
        set
        {
            if (alpha == value)
            {
                return;
            }
            alpha = value;
            CalculateTotalAlpha(false);
        }
    }

    /// <summary>
    /// Example: parentAlpha 0.5 and alpha 0.6 give allAlpha 0.3, and every child receives 0.3.
    /// Multiply applies 0.3, Override applies 0.6, and an Off component applies 1.
    /// </summary>
    private void CalculateTotalAlpha(bool forceApply = false)
    {
        var allAlpha = this.ParentAlpha * this.Alpha;
        // Rebuilding first ensures the value is pushed into the current children list and not a
        // stale one.
        if (childrenChanged)
        {
            CreateChildrenTree();
        }
        for (int i = 0, cnt = this.children.Count; i < cnt; i++)
        {
            var child = this.children[i];
            child.ParentAlpha = allAlpha;
        }
        float value;
        if (!On)
        {
            value = 1;
        }
        else if (valuePolicy == ValuePolicy.Override)
        {
            value = this.Alpha;
        }
        else
        {
            value = allAlpha;
        }
        // Near-invisible values snap to fully transparent, e.g. 0.02 becomes 0, which also turns
        // shadows off under MoreZero.
        if (value < 0.025f)
        {
            value = 0;
        }
        ApplyTotalAlpha(value, forceApply);
    }

    /// <summary>
    /// forceApply is passed after a tree rebuild, because totalAlpha can already equal the value
    /// while the renderer and collider lists are new.
    /// </summary>
    private void ApplyTotalAlpha(float value, bool forceApply = false)
    {
        if (!forceApply && totalAlpha == value)
        {
            return;
        }
        totalAlpha = value;
        // The shader state is switched before any alpha is written; at 1 the originals are
        // restored and the per-material writes below are skipped.
        if (value >= 1 && shadersReplaced)
        {
            RestoreShaders();
        }
        else if (value < 1 && !shadersReplaced)
        {
            ReplaceShaders();
        }
        if (value >= 1 && collidersDisabled)
        {
            RestoreColliders();
        }
        else if (value < 1 && !collidersDisabled)
        {
            DisableColliders();
        }
        // Runs before the early return so that shadows are re-evaluated at full opacity as well.
        ApplyShadowPolicy(value);
        if (value >= 1)
        {
            return;
        }
        for (int i = 0, cnt = renderers.Count; i < cnt; i++)
        {
            var r = renderers[i];
            // Destroyed renderers are removed in place; i and cnt are decreased so the element
            // shifted into slot i is not skipped.
            if (!r)
            {
                renderers.RemoveAt(i);
                i -= 1;
                cnt -= 1;
                continue;
            }
            var materials = r.materials;
            for (int j = 0, m_cnt = materials.Length; j < m_cnt; j++)
            {
                var m = materials[j];
                // Materials with their own Alpha property take the value directly; the others go
                // through the saved color below.
                if (m.HasProperty(Shaders.Property.Alpha))
                {
                    m.SetFloat(Shaders.Property.Alpha, value);
                    continue;
                }
                ColorSave colorSave;
                if (!colorSaves.TryGetValue(m, out colorSave))
                {
                    continue;
                }
                var color_prperty = colorSave.colorProperty;
                if (!m.HasProperty(color_prperty))
                {
                    continue;
                }
                // Scaling the saved color instead of the current one keeps repeated fades from
                // compounding, e.g. saved alpha 0.8 at value 0.5 gives 0.4 every time.
                var color = colorSave.color;
                color.a *= value;
                m.SetColor(color_prperty, color);
            }
        }
        // Particle-system materials only use the saved-color path, and destroyed entries are
        // skipped rather than removed.
        for (int i = 0, cnt = particleSystems.Count; i < cnt; i++)
        {
            var r = particleSystems[i];
            if (!r)
            {
                continue;
            }
            var m = r.material;
            ColorSave colorSave;
            if (!colorSaves.TryGetValue(m, out colorSave))
            {
                continue;
            }
            var color_prperty = colorSave.colorProperty;
            if (!m.HasProperty(color_prperty))
            {
                continue;
            }
            var color = colorSave.color;
            color.a *= value;
            m.SetColor(color_prperty, color);
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        // Links to the parent component as soon as the object wakes.
        ParentChanged(gameObject);
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        // The handler ignores its source argument and re-reads this component's own transform
        // parent, so it relinks whenever any parent change is raised.
        RemoteEvents.ParentChanged += ParentChanged;
    }

    /// <summary>
    /// Enabling the component lets OnLateUpdate perform the rebuild on the next frame.
    /// </summary>
    public void SetChidrenChanged()
    {
        childrenChanged = true;
        Enabled = true;
    }

    private void CreateChildrenTree()
    {
        // Shaders and collider layers are restored before the lists are cleared; otherwise the
        // swapped shaders and moved layers would lose their only record.
        RestoreAll();
        childrenChanged = false;
        shadersInitialized = false;
        colliders.Clear();
        particles.Clear();
        particleSystems.Clear();
        viewBlockers.Clear();
        clickers.Clear();
        renderers.Clear();
        children.Clear();
        // A component that is no longer alive keeps empty lists and applies nothing.
        if (!IsAlive)
        {
            return;
        }
        AnalizeChildren(Transform);
        // Each child rebuilds its own subtree, and its own forced recalculation runs at the end of
        // that rebuild.
        for (int i = 0, cnt = children.Count; i < cnt; i++)
        {
            children[i].CreateChildrenTree();
        }
        // Forced so the fresh lists receive the current value even when totalAlpha did not change.
        CalculateTotalAlpha(true);
    }

    public void ParentChanged(GameObject source)
    {
        // Reset drops all collected state, restores shaders and layers, and detaches from the old
        // parent before relinking.
        Reset();
        if (parent != null)
        {
            parent.RemoveChild(this);
        }
        // Only the direct transform parent is checked; deeper ancestors link this component
        // through their own AnalizeChildren.
        parent = this.Transform.parent ? Get(this.Transform.parent.gameObject) : null;
        if (parent != null)
        {
            parent.AddChild(this);
            // Example: a parent with parentAlpha 0.5 and alpha 0.5 gives this component a
            // ParentAlpha of 0.25.
            ParentAlpha = parent.ParentAlpha * parent.Alpha;
        }
        else
        {
            ParentAlpha = 1;
        }
    }

    private void AddChild(AlphaComponent child)
    {
        // Duplicate registrations are ignored, so relinking does not add the same child twice.
        if (children.Contains(child))
        {
            return;
        }
        this.children.Add(child);
        childrenChanged = true;
    }

    private void RemoveChild(AlphaComponent child)
    {
        if (!children.Contains(child))
        {
            return;
        }
        children.Remove(child);
        childrenChanged = true;
    }

    /// <summary>
    /// Depth-first walk that uses one pooled list for all three GetComponents calls and clears it
    /// between them. The occluder is switched off on every visited object, and TryOccluderOn is
    /// called on this component's object after each level.
    /// </summary>
    private void AnalizeChildren(Transform transform)
    {
        var tmpList = ListPool<Component>.Lazy.Get();
        HighlightService.OccluderOff(transform.gameObject);
        transform.GetComponents(typeof(Collider), tmpList);
        if (tmpList.Count > 0)
        {
            colliders.EnsureCapacity(colliders.Count + tmpList.Count);
            for (int i = 0, cnt = tmpList.Count; i < cnt; i++)
            {
                colliders.Add(tmpList[i] as Collider);
            }
            tmpList.Clear();
        }
        transform.GetComponents(typeof(Renderer), tmpList);
        if (tmpList.Count > 0)
        {
            renderers.EnsureCapacity(renderers.Count + tmpList.Count);
            for (int i = 0, cnt = tmpList.Count; i < cnt; i++)
            {
                var r = tmpList[i] as Renderer;
                // Particle-system renderers are skipped here because the ParticleSystem pass below
                // collects them through their system.
                if (r is ParticleSystemRenderer)
                {
                    continue;
                }
                if (r is ParticleRenderer)
                {
                    particles.Add(r);
                }
                else
                {
                    renderers.Add(r);
                }
            }
            tmpList.Clear();
        }
        // particle systems
        transform.GetComponents(typeof(ParticleSystem), tmpList);
        if (tmpList.Count > 0)
        {
            particleSystems.EnsureCapacity(particleSystems.Count + tmpList.Count);
            for (int i = 0, cnt = tmpList.Count; i < cnt; i++)
            {
                var ps = tmpList[i] as ParticleSystem;
                if (!ps)
                {
                    continue;
                }
                var r = ps.GetComponent<Renderer>();
                if (r)
                {
                    particleSystems.Add(r);
                }
            }
            tmpList.Clear();
        }
        ListPool<Component>.Lazy.Return(tmpList);
        // childrens
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            var c = Get(child.gameObject);
            if (c != null)
            {
                children.Add(c);
                // Sets the child's parent directly, including for descendants deeper than the
                // direct transform child.
                c.parent = this;
            }
            else
            {
                AnalizeChildren(child);
            }
        }
        HighlightService.TryOccluderOn(this.gameObject);
    }

    public void Reset()
    {
        // A zero duration stops any running fade; alpha is reset to 1 without recalculating, and
        // the next calculation rebuilds the tree.
        duration = 0;
        RestoreAll();
        colliders.Clear();
        this.clickers.Clear();
        this.viewBlockers.Clear();
        renderers.Clear();
        children.Clear();
        childrenChanged = true;
        if (parent != null)
        {
            parent.RemoveChild(this);
        }
        parent = null;
        alpha = 1;
    }

    public void RestoreAll()
    {
        RestoreShaders();
        RestoreColliders();
    }

    /// <summary>
    /// Captures each renderer's material array once per tree build. For materials without an Alpha
    /// property it saves the shader and the color from Color, else from TintColor, else white under
    /// the Color property.
    /// </summary>
    private void CreateDefaultShaders()
    {
        HighlightService.OccluderOff(gameObject);
        if (childrenChanged)
        {
            CreateChildrenTree();
        }
        if (shadersInitialized)
        {
            return;
        }
        this.shadersInitialized = true;
        for (int i = 0, cnt = renderers.Count; i < cnt; i++)
        {
            var r = renderers[i];
            if (r == null)
            {
                continue;
            }
            var materials = r.materials;
            this.defaultMaterials[r] = materials;
            for (int j = 0, m_cnt = materials.Length; j < m_cnt; j++)
            {
                var m = materials[j];
                if (m.HasProperty(Shaders.Property.Alpha))
                {
                    continue;
                }
                ColorSave colorSave = new ColorSave
                {
                    shader = m.shader
                };
                if (m.HasProperty(Shaders.Property.Color))
                {
                    colorSave.color = m.color;
                    colorSave.colorProperty = Shaders.Property.Color;
                }
                else if (m.HasProperty(Shaders.Property.TintColor))
                {
                    colorSave.color = m.GetColor(Shaders.Property.TintColor);
                    colorSave.colorProperty = Shaders.Property.TintColor;
                }
                else
                {
                    colorSave.color = Color.white;
                    colorSave.colorProperty = Shaders.Property.Color;
                }
                this.colorSaves[m] = colorSave;
            }
        }
        // Particle-system materials are saved whether or not they have an Alpha property, since
        // they are only faded through color.
        for (int i = 0; i < particleSystems.Count; i++)
        {
            var r = particleSystems[i];
            if (!r)
            {
                continue;
            }
            var m = r.material;
            ColorSave colorSave = new ColorSave
            {
                shader = m.shader
            };
            if (m.HasProperty(Shaders.Property.Color))
            {
                colorSave.color = m.color;
                colorSave.colorProperty = Shaders.Property.Color;
            }
            else if (m.HasProperty(Shaders.Property.TintColor))
            {
                colorSave.color = m.GetColor(Shaders.Property.TintColor);
                colorSave.colorProperty = Shaders.Property.TintColor;
            }
            else
            {
                colorSave.color = Color.white;
                colorSave.colorProperty = Shaders.Property.Color;
            }
            this.colorSaves[m] = colorSave;
        }
        HighlightService.TryOccluderOn(gameObject);
    }

    /// <summary>
    /// Materials with an Alpha property keep their shader. Shaders on the ignore list are also
    /// kept. All others get the configured replacement, or the transparent diffuse shader when no
    /// replacement exists.
    /// </summary>
    private void ReplaceShaders()
    {
        if (!shadersInitialized)
        {
            CreateDefaultShaders();
        }
        // When On is false the flag stays unset, so a later call can still perform the
        // replacement.
        if (shadersReplaced || !On)
        {
            return;
        }
        this.shadersReplaced = true;
        HighlightService.HighlightOff(gameObject);
        for (int i = 0, cnt = particles.Count; i < cnt; i++)
        {
            var r = particles[i];
            if (!r)
            {
                continue;
            }
            r.enabled = false;
        }
        for (int i = 0, cnt = renderers.Count; i < cnt; i++)
        {
            var r = renderers[i];
            Material[] materials;
            if (!defaultMaterials.TryGetValue(r, out materials))
            {
                continue;
            }
            for (int j = 0, m_cnt = materials.Length; j < m_cnt; j++)
            {
                var m = materials[j];
                if (m.HasProperty(Shaders.Property.Alpha))
                {
                    continue;
                }
                var shader = m.shader;
                if (replacementConfig.IsIgnored(shader))
                {
                    continue;
                }
                var replacement = replacementConfig.GetReplacement(m.shader);
                if (replacement)
                {
                    m.shader = replacement;
                }
                else
                {
                    m.shader = Shaders.TransparentDiffuse;
                }
            }
            // Writing the array back applies the swapped shaders to the renderer.
            if (r != null)
            {
                r.materials = materials;
            }

        }
    }

    /// <summary>
    /// Puts back each saved shader and color, resets any Alpha property to 1, re-enables
    /// ParticleRenderers and reapplies the active highlight color.
    /// </summary>
    private void RestoreShaders()
    {
        if (!shadersReplaced)
        {
            return;
        }
        this.shadersReplaced = false;
        HighlightService.Highlight(gameObject, HighlightService.activeColor, false);
        for (int i = 0, cnt = particles.Count; i < cnt; i++)
        {
            var r = particles[i];
            if (!r)
            {
                continue;
            }
            r.enabled = true;
        }
        for (int i = 0, cnt = renderers.Count; i < cnt; i++)
        {
            var r = renderers[i];
            Material[] materials;
            if (!defaultMaterials.TryGetValue(r, out materials))
            {
                continue;
            }
            for (int j = 0, m_cnt = materials.Length; j < m_cnt; j++)
            {
                var m = materials[j];
                ColorSave colorSave;
                if (colorSaves.TryGetValue(m, out colorSave))
                {
                    m.shader = colorSave.shader;
                    m.SetColor(colorSave.colorProperty, colorSave.color);
                }
                if (m.HasProperty(Shaders.Property.Alpha))
                {
                    m.SetFloat(Shaders.Property.Alpha, 1);
                }
            }
            if (r != null)
            {
                r.materials = materials;
            }

        }
        for (int i = 0, cnt = particleSystems.Count; i < cnt; i++)
        {
            var r = particleSystems[i];
            if (!r)
            {
                continue;
            }
            var m = r.material;
            ColorSave colorSave;
            if (!colorSaves.TryGetValue(m, out colorSave))
            {
                continue;
            }
            var property = colorSave.colorProperty;
            if (!m.HasProperty(property))
            {
                continue;
            }
            var color = colorSave.color;
            m.SetColor(property, color);
        }
    }

    /// <summary>
    /// ViewBlocker colliders move to Transparent, and UI_3D and UI colliders move to IgnoreRaycast;
    /// colliders on any other layer are left as they are. The lists are appended to here and
    /// cleared only by RestoreColliders.
    /// </summary>
    private void DisableColliders()
    {
        collidersDisabled = true;
        for (int i = 0, cnt = colliders.Count; i < cnt; i++)
        {
            var c = colliders[i];
            if (!c)
            {
                continue;
            }
            var go = c.gameObject;
            if (go.layer == (int)GameLayers.ViewBlocker)
            {
                go.layer = (int)GameLayers.Transparent;
                viewBlockers.Add(c);
            }
            else if (go.layer == (int)GameLayers.UI_3D)
            {
                go.layer = (int)Layers.IgnoreRaycast;
                clickers.Add(c);
            }
            else if (go.layer == (int)Layers.UI)
            {
                go.layer = (int)Layers.IgnoreRaycast;
                uiColliders.Add(c);
            }
        }
    }

    /// <summary>
    /// Each recorded collider returns to the layer it was moved from, and the records are then
    /// dropped.
    /// </summary>
    private void RestoreColliders()
    {
        if (!collidersDisabled)
        {
            return;
        }
        collidersDisabled = false;
        for (int i = 0, cnt = clickers.Count; i < cnt; i++)
        {
            var c = clickers[i];
            if (!c)
            {
                continue;
            }
            c.gameObject.layer = (int)GameLayers.UI_3D;
        }
        for (int i = 0, cnt = viewBlockers.Count; i < cnt; i++)
        {
            var c = viewBlockers[i];
            if (!c)
            {
                continue;
            }
            c.gameObject.layer = (int)GameLayers.ViewBlocker;
        }
        for (int i = 0, cnt = uiColliders.Count; i < cnt; i++)
        {
            var c = uiColliders[i];
            if (!c)
            {
                continue;
            }
            c.gameObject.layer = (int)Layers.UI;
        }
        clickers.Clear();
        viewBlockers.Clear();
        uiColliders.Clear();
    }

    /// <summary>
    /// Example: AtOne at 0.5 turns shadows off, and MoreZero at 0, including values snapped from
    /// below 0.025, also turns them off.
    /// </summary>
    private void ApplyShadowPolicy(float alphaValue)
    {
        // && binds tighter than ||, so each policy is tested with its own alpha condition.
        bool shadowsEnabled = shadowPolicy == ShadowPolicy.Always || shadowPolicy == ShadowPolicy.AtOne && alphaValue >= 1
            || shadowPolicy == ShadowPolicy.MoreZero && alphaValue > 0;
        if (this.shadowsEnabled == shadowsEnabled)
        {
            return;
        }
        this.shadowsEnabled = shadowsEnabled;
        for (int i = 0, cnt = renderers.Count; i < cnt; i++)
        {
            var r = renderers[i];
            if (!r)
            {
                continue;
            }
            r.shadowCastingMode = shadowsEnabled ? ShadowCastingMode.On : ShadowCastingMode.Off;
        }
    }

    /// <summary>
    /// Fades from the current own alpha. A positive time starts a tween for OnLateUpdate and stores
    /// the callback. Otherwise the value is applied at once and the callback runs synchronously;
    /// selfDestroy is stored, but only OnLateUpdate acts on it.
    /// </summary>
    public void FadeTo(float value, float time = 1, Action onComplete = null, bool selfDestroy = false)
    {
        now = 0;
        duration = time;
        start = alpha;
        end = value;
        this.selfDestroy = selfDestroy;
        // Clearing the callback first means an interrupted fade never calls its own callback.
        this.onComplete = null;
        if (time > 0)
        {
            Enabled = true;
            this.onComplete = onComplete;
            HighlightService.HighlightOff(gameObject);
            HighlightService.OccluderOff(gameObject);
        }
        else
        {
            Enabled = false;
            Alpha = value;
            if (onComplete != null)
            {
                onComplete();
            }
            HighlightService.TryOccluderOn(gameObject);
        }
    }

    /// <summary>
    /// Example: start 1, end 0, duration 0.2; after 0.1 s the rate is 0.5 and Alpha is 0.5. Clamp01
    /// makes a frame that overshoots land exactly on end.
    /// </summary>
    public void OnLateUpdate()
    {
        if (childrenChanged)
        {
            CreateChildrenTree();
        }
        if (duration <= 0)
        {
            Enabled = false;
            return;
        }
        now += Time.deltaTime;
        var rate = Mathf.Clamp01(now / duration);
        Alpha = Mathf.Lerp(start, end, rate);
        if (rate >= 1)
        {
            Enabled = false;
            FinishOnComplete();
            if (selfDestroy)
            {
                Reset();
                Dispose();
            }
        }
    }

    /// <summary>
    /// The field is cleared before the call, so a callback that starts a new FadeTo keeps the
    /// callback it passes.
    /// </summary>
    private void FinishOnComplete()
    {
        var oc = onComplete;
        onComplete = null;
        if (oc != null)
        {
            oc();
        }
    }

    public static void Begin(GameObject instnace, float value, float time = 1, Action onComplete = null, bool selfDestroy = false)
    {
        var comp = Require(instnace);
        if (comp == null)
        {
            return;
        }
        comp.FadeTo(value, time, onComplete, selfDestroy);
    }

    public static void TryFade(GameObject instance, float from, float to, float time = 1, Action onComplete = null, bool selfDestroy = false)
    {
        // Unity's overloaded == also treats destroyed GameObjects as null here.
        if (instance == null)
        {
            return;
        }
        Fade(instance, from, to, time, onComplete, selfDestroy);
    }

    public static void Fade(GameObject instance, float from, float to, float time = 1, Action onComplete = null, bool selfDestroy = false)
    {
        var comp = Require(instance);
        if (comp == null)
        {
            return;
        }
        // The start value is applied immediately, and the tween then runs from it to the target.
        comp.Alpha = from;
        comp.FadeTo(to, time, onComplete, selfDestroy);
    }
}
