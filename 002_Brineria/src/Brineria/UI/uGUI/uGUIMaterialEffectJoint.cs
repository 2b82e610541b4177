/*
 * Collects the material effects and effect nodes of one UI hierarchy. Effects register through
 * CacheEffect, and nodes register through CacheNode, reached via the node's Joint setter. Each
 * node passes material requests to GetModifiedMaterial. That method hands them to the first
 * enabled effect in registration order, or returns the base material if there is none. SetDirty
 * defers work to LateUpdate, which calls SetMaterialDirty on the Graphic of each enabled node so
 * uGUI rebuilds it and asks for a material again.
 */
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.UI.uGUI
{
    /// <summary>
    /// A combiner for IMaterialEffect components.
    /// </summary>
    [DisallowMultipleComponent]
    public class uGUIMaterialEffectJoint : UIBehaviour, IComponent, IMaterialEffect, IMaterialEffectJoint
    {
        protected bool isDirty;
        /// <summary>
        /// A set, so a node registered twice is held once.
        /// </summary>
        protected HashSet<IMaterialEffectNode> effectNodes; //NodeRef
        /// <summary>
        /// Kept in registration order, and that order decides which effect GetActiveEffect picks.
        /// </summary>
        protected List<IMaterialEffect> effects;

        /// <summary>
        /// Walks the hierarchy from the joint's transform, level by level. Each visited transform
        /// that lacks a node gets a uGUIMaterialEffectNode bound to this joint, whether or not it
        /// holds a Graphic. A transform with a Mask gets no node itself.
        /// </summary>
        public static void CreateNodeForEachGraphic(uGUIMaterialEffectJoint effect)
        {
            using (var transformNode = new TransformLevelByLevel(effect.transform, TraverseDepth.Inclusive))
            {
                while (transformNode.MoveNext())
                {
                    var child = transformNode.Current;

                    //If has mask, stop traverse
                    var mask = child.GetComponentQuick(typeof(Mask)) != null;
                    if (mask)
                    {
                        transformNode.Leave();
                    }
                    //If doesn't has graphic node and isn't a mask
                    else if (child.GetComponentQuick(typeof(IMaterialEffectNode)) == null)
                    {
                        var graphicNodeRef = child.gameObject.AddComponent<uGUIMaterialEffectNode>();
                        // The Joint setter also registers the node in effectNodes.
                        graphicNodeRef.Joint = effect;
                    }
                }
            }
        }

        public static void ClearNodeForEachGraphic(uGUIMaterialEffectJoint effect)
        {
            using (var transformNode = new TransformLevelByLevel(effect.transform, TraverseDepth.Inclusive))
            {
                while (transformNode.MoveNext())
                {
                    var child = transformNode.Current;
                    // Unlike creation, this walk does not stop at masks. It calls Destroy on the
                    // node of every visited transform.
                    child.GetComponentQuick(typeof(IMaterialEffectNode)).Destroy();
                }
            }
        }

        public bool Enabled
        {
            get
            {
                return !this.IsDestroyed() && this.enabled;
            }
            set
            {
                if (!this.IsDestroyed())
                    this.enabled = value;
            }
        }

        public virtual Material GetModifiedMaterial(Material baseMaterial)
        {
            return GetModifiedMaterial(baseMaterial, null);
        }

        public Material GetModifiedMaterial(Material baseMaterial, Graphic source)
        {
            var effect = GetActiveEffect();
            // Only one effect applies per graphic. Example: with effects [A, B] where A is
            // disabled, B supplies the material. With both disabled, baseMaterial is returned
            // unchanged.
            return effect != null ? effect.GetModifiedMaterial(baseMaterial, source) : baseMaterial;
        }

        public virtual void SetDirty()
        {
            isDirty = true;
        }

        public IMaterialEffect GetActiveEffect()
        {
            if (effects == null)
                return null;

            for (int i = 0, n = effects.Count; i < n; i++)
            {
                var effect = effects[i];
                if (effect == null)
                    continue;

                if (!effect.Enabled)
                    continue;

                return effect;
            }
            return null;
        }

        public void CacheEffect(IMaterialEffect effect, bool save)
        {
            if (save)
            {
                // The list is created holding its first effect, and later duplicates are not
                // added.
                if (effects == null)
                    effects = new List<IMaterialEffect>(1) { effect };
                else if (!effects.Contains(effect))
                    effects.Add(effect);
            }
            else if (effects.HasElements())
            {
                effects.Remove(effect);
            }
        }

        public void CacheNode(IMaterialEffectNode node, bool save)
        {
            if (save)
            {
                if (effectNodes == null)
                    effectNodes = new HashSet<IMaterialEffectNode>();

                effectNodes.Add(node);
            }
            else if (effectNodes != null && effectNodes.Count > 0)
            {
                effectNodes.Remove(node);
            }
        }

        [ContextMenu("Set Material Dirty")]
        public void SetMaterialDirty()
        {
            if (effectNodes == null || effectNodes.Count < 1)
                return;

            using (var jointEnumerator = effectNodes.GetEnumerator())
            {
                while (jointEnumerator.MoveNext())
                {
                    var effectRef = jointEnumerator.Current;
                    // Only enabled nodes with a Graphic are rebuilt. Other nodes are rebuilt from
                    // their own OnEnable when they come back.
                    if (effectRef.Enabled && effectRef.Graphic)
                        effectRef.Graphic.SetMaterialDirty();
                }
            }
        }

        [ContextMenu("Create Nodes")]
        public void CreateNodeHierarchy()
        {
            CreateNodeForEachGraphic(this);
        }

        [ContextMenu("Clear Nodes")]
        public void ClearNodeHierarchy()
        {
            ClearNodeForEachGraphic(this);
        }

        protected virtual void OnRepaint()
        {
            SetMaterialDirty();
        }

        protected virtual void LateUpdate()
        {
            // The dirty flag merges all SetDirty calls of a frame into one pass over the nodes.
            if (!isDirty)
                return;

            OnRepaint();
            isDirty = false;
        }
    }
}
