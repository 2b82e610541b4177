/*
 * Base for UI effects that swap the material of graphics. On first enable, it makes sure a
 * uGUIMaterialEffectJoint exists on the same GameObject, builds its node hierarchy and registers
 * itself there. The joint forwards material requests to the first enabled registered effect.
 * SetDirty leads to a single OnRepaint in the next LateUpdate. Enabling or disabling also dirties
 * the joint, so its graphics ask for materials again.
 */
using System;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Brineria.UI.uGUI
{
    /// <summary>
    /// A UI effect where the material can be modified based on the graphic being rendered.
    /// </summary>
    public abstract class uGUIMaterialEffect : UIBehaviour, IComponent, IMaterialEffect
    {
        protected bool isDirty;

        protected uGUIMaterialEffectJoint joint;

        public bool Enabled
        {
            get
            {
                // Unity's object truth test makes a destroyed component report false and ignore
                // writes.
                return this && enabled;
            }
            set
            {
                if (this)
                    enabled = value;
            }
        }

        public virtual Material GetModifiedMaterial(Material baseMaterial)
        {
            return GetModifiedMaterial(baseMaterial, null);
        }
        public abstract Material GetModifiedMaterial(Material baseMaterial, Graphic source);

        #region MonoBehaviour ( >= UnityEngine.UI.BaseMaterialEffect)

        public virtual void SetDirty()
        {
            isDirty = true;
        }

        protected virtual bool IsText(Graphic graphic)
        {
            return graphic is Text;
        }

        protected virtual void OnRepaint()
        {

        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Registration happens only while no joint is cached, and removal happens only in
            // OnDestroy. A disabled effect therefore stays registered and is skipped by the joint
            // through Enabled.
            if (joint == null)
            {
                //A little bit weird, but we need the joint ASAP
                //because of Image (BaseMeshEffect, BaseMaterialModifier) rebuild call before any script start.
                joint = UnityTools.RequireComponent<uGUIMaterialEffectJoint>(this, x => x.CreateNodeHierarchy());
                joint.CacheEffect(this, true);
            }

            SetDirty();
            joint.SetDirty();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            SetDirty();

            if (joint)
                joint.SetDirty();
        }

        protected virtual void LateUpdate()
        {
            if (!isDirty)
                return;

            OnRepaint();
            // The flag is cleared after OnRepaint, so several SetDirty calls in one frame lead to
            // a single repaint.
            isDirty = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (joint)
                joint.CacheEffect(this, false);
        }
#endregion
    }
}
