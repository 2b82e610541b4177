/*
 * Wraps a uGUI element around an optional Button, Toggle and Animator, each looked up in the
 * children at initialization when not assigned. The toggle state drives a boolean animator
 * parameter. Start subscribes to toggle changes and copies the current value, the IsActiveAnimator
 * setter pushes changes, and OnRepaint re-applies the value in play mode. With autoFixToggle set,
 * the toggle is switched off on each enable and joined to a ToggleGroup on the parent.
 */
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Elements
{
    /// <summary>
    /// Оболочка над uGUIElement с поддержкой аниматора кнопки.
    /// </summary>
    public class uGUIButton : uGUIElement
    {
        #region Variables

        public Button button;
        public Toggle toggle;
        public Animator animator;

        [SerializeField]
        protected bool isActiveAnimator;
        [SerializeField]
        protected string activeValueName = "Active";
        /// <summary>
        /// Not serialized, so only code such as a subclass can turn off the enable reset and the
        /// group lookup.
        /// </summary>
        protected bool autoFixToggle = true;

        #endregion

        #region Methods

        public bool IsOn 
        { 
            // With no toggle, IsOn reads false and writes are ignored.
            get { return toggle ? toggle.isOn : false; }
            set { if(toggle) toggle.isOn = value; }
        }

        public bool IsActiveAnimator
        {
            get { return isActiveAnimator; }
            set
            {
                // The animator is touched only when Property.Set reports a change.
                if (!Property.Set(ref isActiveAnimator, value)) 
                    return;

                if (animator)
                    animator.SetBool(activeValueName, value);
            }
        }

        public string ActiveValueName
        {
            get { return activeValueName; }
            set
            {
                if (!Property.Set(ref activeValueName, value))
                    return;

                // The current state is written under the new parameter name; the old parameter
                // keeps its last value.
                if (animator)
                    animator.SetBool(value, isActiveAnimator);
            }
        }

        #endregion

        #region Event's Methods

        protected override void Start()
        {
            base.Start();

            if(toggle)
            {
                toggle.onValueChanged.AddListener(OnToggleValueChanged);
                IsActiveAnimator = toggle.isOn;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if(autoFixToggle)
            {
                // Each enable turns the toggle off, and once Start has subscribed,
                // OnToggleValueChanged also clears the animator flag.
                IsOn = false;
            }
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            if(autoFixToggle && toggle && !toggle.group)
            {
                // Requires a parent transform; a toggle with no group picks up the parent's
                // ToggleGroup, if there is one.
                toggle.group = transform.parent.GetComponent<ToggleGroup>();
            }

            // Skipped in edit mode, so repaints there do not drive the animator.
            if(Application.isPlaying && animator)
            {
                animator.SetBool(activeValueName, isActiveAnimator);
            }
        }

        protected virtual void OnToggleValueChanged(bool isOn)
        {
            IsActiveAnimator = isOn;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            if (!button)
                button = GetComponentInChildren<Button>();

            if (!toggle)
                toggle = GetComponentInChildren<Toggle>();

            if (!animator)
                animator = GetComponentInChildren<Animator>();
        }

        #endregion
    }
}
