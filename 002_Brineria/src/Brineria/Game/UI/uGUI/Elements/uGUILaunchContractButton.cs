/*
 * Runs a context button that shows a "launch contract" prompt, or a working state once a contract
 * is bound. OnRepaint picks the layer from whether the Contract view data is set, requests the
 * icon of the contract's outcome, and calls UpdateLayer with animation on. UpdateLayer switches
 * the info and working roots and the TIME slider, and starts or stops the icon timeline.
 * LateUpdate then moves the icon along an eased ping-pong path between its layout spot and a
 * raised point. OnInitialize captures that layout spot after the links are initialized, because
 * LateUpdate needs it.
 */
using UnityEngine;
using UnityEngine.UI;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.ResourceSystem;
using Brineria.Motion;
using Brineria.Game.UI.Symbols;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Elements
{
    public class uGUILaunchContractButton : uGUIContextButtonBase
    {
        /// <summary>
        /// Adds the TIME slider link, looked up by name, which UpdateLayer shows only in the
        /// Working layer.
        /// </summary>
        public class Linker : AnimatedButton
        {
            public SliderLinks Time { get { return RequireLinks<SliderLinks>("TIME"); } }
        }

        public enum Layer
        {
            Info,
            [System.Obsolete("Contract progress displayed in other window!")]
            Working
        }

        public readonly Linker _ = new Linker();

        public RectTransform info;
        public RectTransform working;

        protected Layer					activeLayer;
        protected Layer					prevLayer;

        protected Reference				iconRef;
        protected SineEase				sineEase	= new SineEase() { EaseMode = EasingMode.EaseInOut };
        /// <summary>
        /// A one-second ping-pong timeline, so its normalized value runs up to 1 and back down;
        /// that moves the icon up and back down again. UpdateLayer decides whether it plays.
        /// </summary>
        protected Timeline				iconTime	= new Timeline() { Duration = 1, PlayStyle = PlayStyle.PingPong, PlayForward = true, IsForward = false };
        protected Vector3				iconPosition;
        protected Vector3				iconTopPosition;

        public uGUILaunchContractButton()
        { }

        public PlayerContract Contract
        {
            // Reads the contract from view data under the key "Contract". The `as` cast gives null
            // when nothing is stored or the object is not a PlayerContract.
            get { return this.viewData.GetObject("Contract") as PlayerContract; }
            set { this.ViewData["Contract"] = value; }
        }

        public Layer ActiveLayer
        {
            get { return activeLayer; }
            set
            {
                // Marks the element dirty only when Property.Set reports a change. OnRepaint
                // recomputes activeLayer from Contract, so a value set here lasts only until the
                // next repaint.
                if(Property.Set(ref activeLayer, value))
                    this.SetDirty();
            }
        }

        protected override void OnInitialize()
        {
            // The callback puts whatever sprite the reference receives into the icon as its
            // override sprite. The reference is fed by GameResources.NextSprite in OnRepaint.
            iconRef = Reference.Create(x => uGUITools.SetOverrideSprite(_.Icon, x.AsSprite()));
            this._.InitLinks();
            base.OnInitialize();

            // iconPosition is taken from the icon's layout spot, and the raised position is taken
            // from it, 30 units higher on y.
            iconPosition = _.Icon.rectTransform.localPosition;
            iconTopPosition = iconPosition;
            iconTopPosition.y += 30.0f;

            // Called without animation, so the icon timeline is not playing after initialization.
            UpdateLayer();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLayer();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Stops the bobbing while disabled. OnEnable's UpdateLayer call passes no animation
            // flag, so the icon stays still until the next repaint.
            iconTime.Stop();
        }

        protected override void LateUpdate()
        {
            // Update time
            base.LateUpdate();
            if (!Frozen)
                UpdateDynamics();

            // Advance returns whether the timeline moved. The icon's y is eased between rest and
            // +30: a normalized value of 0.5 gives an eased value of about 0.5, which is about 15
            // units up.
            if(iconTime.Advance(Time.deltaTime))
                _.Icon.rectTransform.localPosition = Motion.Tween.Lerp(iconPosition, iconTopPosition, sineEase.Ease(iconTime.Normalized));
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            var contract = this.Contract;
            // With no contract the icon is requested for GameEntity.Void's object.
            GameEntity content = contract != null ? contract.GetOutcomeView() : GameEntity.Void;
            // Any non-null contract selects Working; Info appears only when no contract is bound.
            // The label is shown only in Info.
            this.activeLayer = contract != null ? Layer.Working : Layer.Info;
            _.Label.Activate(activeLayer == Layer.Info);

            GameResources.NextSprite(iconRef, content.AsObject() as IHaveIcon);

            // Only Info has a branch here. In Working, the value, label text and color motion keep
            // whatever state they already had.
            switch(activeLayer)
            {
                case Layer.Info:
                {
                    _.Value.Activate(false);
                    _.Label.SetText(TextService.ContextWindow.LaunchContract);
                    _.ColorMotion.Stop();
                    // Resets the color motion to its start after stopping it.
                    _.ColorMotion.AdvanceTo(0.0f);
                    break;
                }
            }
            // The animate flag is true, but the icon plays only when the layer is Working.
            UpdateLayer(true);
        }

        protected void UpdateDynamics()
        {
        }

        protected override void OnVisibleChanged()
        {
            base.OnVisibleChanged();
            if(Visible)
                UpdateLayer();
        }

        // Hacky layer utilities
        public void UpdateLayer(bool animate = false)
        {
            _.Time.GameObject.TrySetActive(activeLayer == Layer.Working);
            iconTime.IsPlaying = animate && activeLayer == Layer.Working;

            info.TryGameObject().TrySetActive(activeLayer == Layer.Info);
            working.TryGameObject().TrySetActive(activeLayer == Layer.Working);

            prevLayer = activeLayer;
        }

        protected override void OnLayoutSwitchComplete()
        {
            base.OnLayoutSwitchComplete();
            UpdateLayer();
        }

        /// <summary>
        /// Maps a layer to its root RectTransform; any other value gives null.
        /// </summary>
        protected RectTransform GetLayoutRect(Layer layer)
        {
            switch(layer)
            {
                case Layer.Info:		return this.info;
                case Layer.Working:		return this.working;
                default:				return null;
            }
        }
    }
}
