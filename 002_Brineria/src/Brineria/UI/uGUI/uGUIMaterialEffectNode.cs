/*
 * Sits on a graphic's GameObject as the material modifier that uGUI calls while rebuilding. It
 * forwards each request, together with its own Graphic, to the joint it is bound to; without a
 * joint, it returns the base material. The joint is the nearest enabled one found by walking up
 * from this transform. It is looked up again after a parent change, and the node unregisters from
 * it on destroy.
 */
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.UI.uGUI
{
    public class uGUIMaterialEffectNode : UIBehaviour, IMaterialModifier, IComponent, IMaterialEffectNode
    {
        protected Graphic graphic;
        protected IMaterialEffectJoint joint;

        public bool Enabled
        {
            get
            {
                return IsActive();
            }
            set
            {
                enabled = value;
            }
        }

        public Graphic Graphic
        {
            get
            {
                // Looked up once, then cached.
                return graphic ?? (graphic = UnityTools.GetComponentQuick(this, typeof(Graphic)) as Graphic);
            }
        }

        public IMaterialEffectJoint Joint
        {
            get
            {
                return joint;
            }
            set
            {
                // Assigning registers this node with the new joint. Removal from the previous
                // joint is done by OnTransformParentChanged and OnDestroy before the field is
                // cleared.
                if (joint == value)
                    return;

                joint = value;

                if (value != null)
                    value.CacheNode(this, true);
            }
        }

        public Material GetModifiedMaterial(Material baseMaterial)
        {
            return joint != null ? joint.GetModifiedMaterial(baseMaterial, this.Graphic) : baseMaterial;
        }

        #region MonoBehavior

        public void UpdateJoint()
        {
            // The search starts at this transform and stops as soon as a joint is set, so the
            // nearest enabled joint wins. It does nothing when a joint is already assigned.
            for (var tz = transform; tz != null && joint == null; tz = tz.parent)
            {
                var jointTry = UnityTools.GetComponentQuick(tz, typeof(IMaterialEffectJoint)) as IMaterialEffectJoint; ;
                if (jointTry == null)
                    continue;

                if (!jointTry.Enabled)
                    continue;

                Joint = jointTry;
            }

            // Reads the cached field, so a Graphic that was never read through the property is not
            // dirtied here.
            if (graphic)
                graphic.SetMaterialDirty();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (joint == null || !joint.Enabled)
                UpdateJoint();

            if (joint != null && graphic)
                graphic.SetMaterialDirty();
        }

        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();

            // Unregistering before the field is cleared stops the old joint from repainting a node
            // that has left its hierarchy.
            if (joint != null)
                joint.CacheNode(this, false);

            joint = null;
            UpdateJoint();
        }

        protected override void OnDestroy()
        {
            if (joint != null)
                joint.CacheNode(this, false);

            joint = null;
            graphic = null;
        }
        #endregion
    }
}
