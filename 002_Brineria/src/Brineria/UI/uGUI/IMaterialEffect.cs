/*
 * Material effects return a modified material for a graphic; a joint is an effect that caches
 * nodes, and a node links its graphic to a joint and can update that joint.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using TMPro;

namespace Brineria.UI.uGUI
{
    public interface IMaterialEffect : IComponent
    {
        Material GetModifiedMaterial(Material baseMaterial, UnityEngine.UI.Graphic source);
    }

    public interface IMaterialEffectJoint : IComponent, IMaterialEffect
    {
        void CacheNode(IMaterialEffectNode node, bool save);
    }

    public interface IMaterialEffectNode : IComponent
    {
        IMaterialEffectJoint Joint{ get; set; }
        Graphic Graphic { get; }

        void UpdateJoint();
    }
}
