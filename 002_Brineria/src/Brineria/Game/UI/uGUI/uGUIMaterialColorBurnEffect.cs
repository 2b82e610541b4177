/*
 * Replaces the material of non-text graphics with a copy that uses the UI/ColorBurn shader, then
 * writes a burn color into that copy. GetModifiedMaterial is reached through the joint and node
 * components set up by the base class. It creates the copy once and marks the effect dirty. The
 * next base LateUpdate calls OnRepaint, which pushes burnColor into the shader property with its
 * alpha set to burn times sensitivity. Burn can change through the Burn setter or through the
 * serialized field, which Update polls every frame; both paths end in SetDirty. SetState switches
 * the whole effect off for the disabled style state.
 */
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI
{
    public class uGUIMaterialColorBurnEffect : uGUIMaterialEffect, IStyleComponent
    {
        void IStyleComponent.SetEvent(string uiStyleEvent)
        {
        }

        /// <summary>
        /// Cached in a static field. The getter calls Shader.Find again only while the cached
        /// reference is null or destroyed, so a shader that is not found is looked up again on
        /// every access.
        /// </summary>
        private static Shader _colorBurnShader;
        public static Shader ColorBurnShader
        {
            get
            {
                if (_colorBurnShader)
                    return _colorBurnShader;

                _colorBurnShader = Shader.Find("UI/ColorBurn");

                return _colorBurnShader;
            }
        }

        private static Shader _colorBurnFontShader;
        public static Shader ColorBurnFontShader
        {
            get
            {
                if (_colorBurnFontShader)
                    return _colorBurnFontShader;

                _colorBurnFontShader = Shader.Find("UI/ColorBurnFont");

                return _colorBurnFontShader;
            }
        }

        /// <summary>
        /// Runtime copy of the burn value. Update compares it with the serialized burn field to
        /// detect edits made in the Inspector.
        /// </summary>
        private float _burn;
        /// <summary>
        /// Shader property id for burnProperty, set in Awake and in the BurnProperty setter.
        /// UpdateMaterials writes only to this id.
        /// </summary>
        protected int burnPropertyID;

        protected Material textureMaterial;
        protected Material fontMaterial;

        [Range(-1, 1)]
        [SerializeField]
        protected float burn;

        //Color
        protected bool useBurnColor = true;
        [SerializeField]
        protected Color burnColor = Color.white;

        [SerializeField]
        protected float sensetivity = 1;

        [SerializeField]
        protected string burnProperty = "_Burn";

        public Color BurnColor
        {
            get
            {
                return burnColor;
            }
            set
            {
                if (burnColor == value)
                    return;
                burnColor = value;
                SetDirty();
            }
        }

        public float Burn
        {
            get
            {
                return _burn;
            }
            set
            {
                if (!BRARIMEXMath.Clamp(ref value, -1, 1) && Mathf.Approximately(_burn, value))
                    return;

                if (value.Equals(_burn))
                    return;

                // Both fields get the value so that the next Update sees them equal and does not
                // mark the effect dirty a second time.
                this.burn = _burn = value;
                SetDirty();
            }
        }

        public float Sensetivity
        {
            get
            {
                return this.sensetivity;
            }
            set
            {
                this.sensetivity = value;
            }
        }

        public string BurnProperty
        {
            get
            {
                return this.burnProperty;
            }
            set
            {
                if (burnProperty == value)
                    return;

                this.burnProperty = value;
                // The id has to be recomputed here because UpdateMaterials uses burnPropertyID and
                // never reads the string.
                burnPropertyID = Shader.PropertyToID(value);

                SetDirty();
            }
        }

        #region uGUIMaterialEffect
        /// <summary>
        /// Example: burn 0.5 with sensitivity 2 gives 1.0, and burn -0.5 with sensitivity 1 gives
        /// -0.5. The result becomes the alpha of the color sent to the shader.
        /// </summary>
        public float GetBurnFactor()
        {
            return _burn * sensetivity;
        }

        public override Material GetModifiedMaterial(Material baseMaterial, Graphic source)
        {
            // Each of these guards returns the base material unchanged: a null source (as passed
            // by the one-argument overload in the base class), an inactive effect, or a Text
            // graphic.
            if (baseMaterial == null)
                return null;

            if (source == null)
                return baseMaterial;

            if (!IsActive())
                return baseMaterial;

            if (IsText(source))
                return baseMaterial;

            // The copy is made from the first base material seen and is then returned for every
            // later call, whatever baseMaterial is passed. DontSave keeps it out of saved scenes.
            // SetDirty makes the next LateUpdate write the burn color into it.
            if (textureMaterial == null)
            {
                textureMaterial = new Material(baseMaterial);
                textureMaterial.shader = ColorBurnShader;
                textureMaterial.hideFlags = HideFlags.DontSave;
                SetDirty();
            }
            return textureMaterial;
        }

        protected void UpdateMaterials()
        {
            if (textureMaterial)
            {
                var burnColorLocal = burnColor;
                // The alpha channel carries the burn factor in place of burnColor's own alpha, so
                // the shader receives color and strength in one property.
                burnColorLocal.a = GetBurnFactor();
                textureMaterial.SetColor(burnPropertyID, burnColorLocal);
            }
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();
            UpdateMaterials();
        }
        #endregion

        #region MonoBehaviours

        protected override void Awake()
        {
            base.Awake();

            // Seeds the runtime value from the serialized one so that the first Update does not
            // see a change.
            _burn = burn;

            burnPropertyID = Shader.PropertyToID(burnProperty);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // textureMaterial was created with new Material in GetModifiedMaterial, so this
            // component owns it and disposes of it along with itself.
            if (textureMaterial != null)
            {
                textureMaterial.Destroy();
                textureMaterial = null;
            }

            if (fontMaterial != null)
            {
                fontMaterial.Destroy();
                fontMaterial = null;
            }
        }

        protected void Update()
        {
            // Picks up changes to the serialized burn field, such as Inspector edits, and marks
            // the effect dirty once per change.
            if (_burn.Equals(burn))
                return;

            _burn = burn;
            SetDirty();
        }
        #endregion
        #region IStyleComponent

        public IComplexColorStyle Style { get; set; }

        public string ActiveState { get; private set; }

        public void SetState(string styleState)
        {
            this.ActiveState = styleState;
            // Disabling runs the base OnDisable, which dirties the joint. Its graphics then ask
            // for materials again and get the base material or another enabled effect's material.
            this.enabled = !ColorState.AreEqual(ColorState.DISABLED, styleState);
        }

        #endregion
    }
}
