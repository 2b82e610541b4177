/*
 * A HUD element showing the player's level and XP progress; it is also the landing point for
 * resources that fly to the HUD. The XP, level and next-level setters go through
 * reactive.SetProperty, and OnRepaint writes the label, level text and slider fill from them.
 * OnInitialize makes a click on the level label's parent open DebugWindow. It also sets the fly
 * destination to the icon's centre, and sets a finish callback that plays the receive animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Project.Game.UI.uGUI.Windows.HUD;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.Windows;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;
using BRARIMEX;

namespace Brineria.Game.UI.uGUI.Elements
{
    public class uGUIPlayerXP : uGUIElement, Windows.IFlyResourceDestenation
    {
        public class Links : ButtonLinks
        {
            public ImageQuick			    Slider		    { get { return GetComponentByObject<ImageQuick>("slider"); } }
            public ReceiveItemHudAnimation  Anination		{ get { return RequireComponent<ReceiveItemHudAnimation>(); } }
        }

        public readonly Links _ = new Links();
        protected int xp;
        protected int level;
        protected int nextLevelXP;

        public int XP
        {
            get { return this.xp; }
            set { this.reactive.SetProperty(ref xp, value); }
        }

        public int Level
        {
            get { return this.level; }
            set { this.reactive.SetProperty(ref level, value); }
        }

        public int NextLevelXP
        {
            get { return this.nextLevelXP; }
            set { this.reactive.SetProperty(ref nextLevelXP, value); }
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();
            // A negative nextLevelXP marks max level: the label shows "Max level" and the fill is
            // full. Otherwise the label is xp over next, and the fill is their ratio: 150 of 600
            // gives 0.25.
            _.Label.SetText(nextLevelXP < 0 ? TextService.GetText("MAX_LEVEL", "Max level") : TextService.Formatters.NPerM(xp, nextLevelXP));
            _.Value.SetText(level.ToString("D"));
            _.Slider.fillAmount = nextLevelXP < 0 ? 1.0f : ((float)xp) / nextLevelXP;
        }

        protected override void OnInitialize()
        {
            this._.InitLinks();
            base.OnInitialize();
            var label = _.Value.GameObject().transform;
            if (label != null)
            {
                var evl = uGUIEventListener.Get(label.parent);
                evl.TrySubscribe(EventTriggerType.PointerClick, x =>
                {
                    // Consumes the current IMGUI event, if there is one, before the debug window
                    // opens.
                    if (Event.current != null)
                        Event.current.Use();
                    DebugWindow.Open();
                });
            }

            // The destination is taken once, at initialization, from the icon's centre point.
            DestenationPoint = LiveValue.Create(_.Icon.rectTransform.CenterPoint());
            // The count passed in is ignored; each finished flight plays the receive animation.
            FinishCallback = (count) =>
            {
                _.Anination.Play();
            };
        }
        public System.Action<int> FinishCallback { get; private set; }
        public ILiveValue<Vector3> DestenationPoint { get; private set; }
        public RectTransform DestenationTransform { get { return this._.Icon.rectTransform; } }
    }
}
