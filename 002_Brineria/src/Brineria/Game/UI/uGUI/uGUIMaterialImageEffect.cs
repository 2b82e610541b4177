/*
 * Replaces a Graphic's material with a private copy built on the UI/ImageEffect shader, and keeps
 * that copy's color and saturation in step with this component's fields. GetModifiedMaterial
 * creates the copy from the base material the first time it is needed. OnRepaint then writes color
 * and saturation into it, using a property ID resolved in Awake or whenever SaturationProperty
 * changes. The style interface switches the component on or off from the colour state it is given.
 */
using System;
using BRARIMEX.Reactive;
using BRARIMEX.Utility;
using Brineria.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Material Image Effect
/// </summary>

namespace Brineria.Game.UI.uGUI
{
    public class uGUIMaterialImageEffect : Brineria.UI.uGUI.uGUIMaterialEffect, IStyleComponent
    {
        /// <summary>
        /// Shared by all instances; Shader.Find runs again only while the cached value is null or a
        /// destroyed shader.
        /// </summary>
        private static Shader _imageEffectShader;

        public static Shader ImageEffectShader
        {
            get
            {
                if (_imageEffectShader)
                {
                    return _imageEffectShader;
                }

                _imageEffectShader = Shader.Find("UI/ImageEffect");
                return _imageEffectShader;
            }
        }

        #region Shader Properties

        /// <summary>
        /// Resolved from saturationProperty in Awake and again in the SaturationProperty setter.
        /// </summary>
        protected int saturationPropertyID = 0;

        [NonSerialized]
        protected Material modifyMaterial;

        [Range(0, 1)]
        [SerializeField]
        protected float saturation = 0;

        protected string saturationProperty = "_Saturation";

        [SerializeField]
        protected Color color = Color.white;

        #endregion

        #region Properties

        public float Saturation
        {
            get { return saturation; }
            set
            {
                // Input is clamped first, so 1.4 is stored as 1. If saturation is already 1, the
                // Approximately check returns without marking the component dirty.
                value = Mathf.Clamp01(value);
                if (Mathf.Approximately(saturation, value))
                {
                    return;
                }

                saturation = value;
                SetDirty();
            }
        }

        public Material ModifyMaterial
        {
            get
            {
                return modifyMaterial;
            }
            set
            {
                if (modifyMaterial == value)
                {
                    return;
                }

                modifyMaterial = value;
                SetDirty();
            }
        }

        public string SaturationProperty
        {
            get { return saturationProperty; }
            set
            {
                if(saturationProperty == value)
                {
                    return;
                }

                saturationProperty = value;
                // The ID is recomputed together with the name, so UpdateValues writes to the new
                // shader property from the next repaint.
                saturationPropertyID = Shader.PropertyToID(value);
                SetDirty();
            }
        }
        
        #endregion

        #region Methods

        public override Material GetModifiedMaterial(Material baseMaterial, Graphic source)
        {
            // A missing base material yields null. An inactive effect or a graphic that IsText
            // accepts gets the base material unchanged.
            if (!baseMaterial)
            {
                return null;
            }

            if(!IsActive())
            {
                return baseMaterial;
            }

            if(IsText(source))
            {
                return baseMaterial;
            }

            // The copy is built only once and then reused. Later calls with a different
            // baseMaterial return the cached copy without copying properties again.
            if(!modifyMaterial)
            {
                // DontSave keeps this runtime material out of saved scenes; OnDestroy releases it.
                modifyMaterial = new Material(ImageEffectShader) { hideFlags = HideFlags.DontSave };
                modifyMaterial.CopyPropertiesFromMaterial(baseMaterial);
                SetDirty();
            }

            return modifyMaterial;
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();
            // Runs after the base repaint step. UpdateValues does nothing until the copy exists.
            UpdateValues();
        }
        #endregion

        #region Monobehaviour

        protected override void Awake()
        {
            base.Awake();
            saturationPropertyID = Shader.PropertyToID(saturationProperty);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Destroys whatever material modifyMaterial holds, including one assigned through
            // ModifyMaterial.
            if (modifyMaterial)
            {
                modifyMaterial.Destroy(false);
                modifyMaterial = null;
            }
        }
        
        private void UpdateValues()
        {
            if (modifyMaterial == null)
            {
                return;
            }

            modifyMaterial.color = color;
            modifyMaterial.SetFloat(saturationPropertyID, saturation);
        }

        #endregion

        #region IStyleComponent

        protected IComplexColorStyle style;
        protected string activeStyleState;

        void IStyleComponent.SetEvent(string uiStyleEvent)
        {
            //NO OP
        }

        public IComplexColorStyle Style
        {
            set { style = value; }
            get { return style; }
        }

        public string ActiveState
        {
            get { return activeStyleState; }
        }
        
        public void SetState(string styleState)
        {
            activeStyleState = styleState;
            // The component is enabled only when the state equals ColorState.DISABLED, and
            // disabled for every other state.
            enabled = ColorState.AreEqual(ColorState.DISABLED, styleState);
        }
        
        #endregion
    }
}
