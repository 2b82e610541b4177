/*
 * Runs the window that tells the player which resources a construction still lacks. It binds five
 * uGUILackWindowBox rows in a fixed order (money, coins, ecology, electricity, people), points
 * each one back at this window and listens to their clicks. On each repaint it works out the
 * building's price in its currency and the city's base effect, writes the required counts into the
 * boxes, and marks the boxes dirty so they redraw. Clicking an unfinished box, or having the
 * automation pick one, passes that box's type and required count to LackWindowTools.Lack and
 * closes the window.
 */
using Brineria.Automation;
using Brineria.Game.Automation;
using Brineria.Game.UI.uGUI.Windows.Elements;
using System.Collections.Generic;
using Brineria.UI;
using Brineria.Game.UI.Data;
using Brineria.UI.uGUI;
using UnityEngine;
using UnityEngine.UI;
using Brineria.Game.UI.Symbols;
using BRARIMEX.Utility;
using System;
using BRARIMEX.Extensions;
using UnityEngine.EventSystems;
using Brineria.Motion;
using BRARIMEX;

namespace Brineria.Game.UI.uGUI.Windows
{
    public class uGUILackWindow: uGUIWindow, ILackWindow
    {
        // Contents
        protected List<uGUILackWindowBox> boxes;

        /// <summary>
        /// Switched on while the window is visible and off when it hides; see OnVisibleChanged.
        /// </summary>
        protected Tickets.Ticket.Lazy halfVisibleHUD = GameTickets.HalfVisibleHUD.GetLazy();

        public readonly Linker _ = new Linker();

        public Data.LackWindowData Data
        {
            get
            {
                return GetLazyViewDataAs<LackWindowData>();
            }
        }

        public LackWindowTools Tools
        {
            get
            {
                return LackWindowTools.Mono;
            }
        }

        protected override MotionComponent CreateDefaultVisibilityMotion()
        {
            var motion = base.CreateDefaultVisibilityMotion();

            motion.Playback.Options.Duration(0.5f);

            return motion;
        }

        protected override void InitializeVisibilityMotion()
        {
            base.InitializeVisibilityMotion();

            // Adds a slide-in that runs over 0.5 seconds with a back ease and ends at the resting
            // position. It starts 20 units below the window's own height, so a 300-high window
            // starts at y = -320. The start is a function, so the current height is read each time
            // the motion runs.
            var motion = UnityTools.RequireComponent<TransformMoveMotion>(gameObject, x=>
            {
                x.Playback.Options.Duration(0.5f);

                x.Playback.Ease.UseBackEase(0.3f);

                x.from.UseFunction(() => new UnityEngine.Vector3(0, -20 - uGUITools.GetLocalSize(RectTransform).y, 0));
                x.to.UseConstant(UnityEngine.Vector3.zero);
            });

            visibilityMotions.Add(motion);
        }

        protected override void OnInitialize()
        {
            // Links are bound before base initialization and before InitializeBoxes, which reads
            // the box objects through them.
            UILinks.InitLinks(_, gameObject);

            base.OnInitialize();

            InitializeBoxes();

            _.X.Events.TrySubscribe(EventTriggerType.PointerClick, x =>
            {
                this.Close();
            });
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            var player = Data.GetPlayer();
            var city = player?.City;
            var construction = Data.BaseConstruction;
            var require = Data.Currency;

            // With no player or city, the effect falls back to its default value.
            var cityEffect = city?.CalculateBaseEffect(construction) ?? default;
            var currencyRequire = BuildingCalc.GetPrice(construction, player, require);

            // Only the box for the building's currency is shown; for any other currency both boxes
            // stay hidden. A hidden box keeps whatever RequireCount it had before.
            boxes[0].TrySetActive(require == CurrencyType.Money);
            boxes[1].TrySetActive(require == CurrencyType.Coins);

            uGUITools.SetText(_.TitleText, TextService.LackWindow.NotReady);

            switch (require)
            {
                case CurrencyType.Money:
                    boxes[0].RequireCount = currencyRequire;
                    break;
                case CurrencyType.Coins:
                    boxes[1].RequireCount = currencyRequire;
                    break;
            }

            // Boxes 2 to 4 use the fixed order set in InitializeBoxes; negative city effects
            // become requirements in SetBoxRequireCount.
            SetBoxRequireCount(boxes[2], cityEffect.ecology);
            SetBoxRequireCount(boxes[3], cityEffect.electricity);
            SetBoxRequireCount(boxes[4], cityEffect.people);

            // Boxes draw themselves from these values, so they are marked dirty only after every
            // count has been written.
            boxes.ForEach(x => x.SetDirty());
        }

        protected override void OnVisibleChanged()
        {
            base.OnVisibleChanged();

            halfVisibleHUD.IsActive = Visible;
        }

        protected void SetBoxRequireCount
            (
                uGUILackWindowBox box,
                int cityEffect
            )
        {
            if (box == null)
            {
                return;
            }

            // A zero or positive effect means nothing is lacking, so the box is shown empty with a
            // requirement of 0. A negative effect becomes a positive requirement, so an
            // electricity effect of -30 gives RequireCount 30.
            var displayAsEmpty = cityEffect >= 0;

            box.RequireCount = displayAsEmpty ? 0 : -cityEffect;
            box.DisplayAsEmpty = displayAsEmpty;
        }
        
        #region Contents
        /// <summary>
        /// Initializes the boxes.
        /// </summary>
        protected void InitializeBoxes()
        {
            // The list is created with capacity 5, and Expand fills it up to that capacity so the
            // indexed assignments below are in range.
            if (boxes == null)
            {
                boxes = new List<uGUILackWindowBox>(5);
            }

            boxes.Expand(boxes.Capacity);

            // Index order matters here, because OnRepaint and the automation address the boxes by
            // these positions. Each lambda sets the box's resource type.
            boxes[0] = _.MoneyBox.RequireComponent<uGUILackWindowBox>(x => x.Type = LackWindowTools.ResourceType.Money);
            boxes[1] = _.CoinsBox.RequireComponent<uGUILackWindowBox>(x => x.Type = LackWindowTools.ResourceType.Coins);
            boxes[2] = _.EcologyBox.RequireComponent<uGUILackWindowBox>(x => x.Type = LackWindowTools.ResourceType.Ecology);
            boxes[3] = _.ElectricityBox.RequireComponent<uGUILackWindowBox>(x => x.Type = LackWindowTools.ResourceType.Electricity);
            boxes[4] = _.PeopleBox.RequireComponent<uGUILackWindowBox>(x => x.Type = LackWindowTools.ResourceType.People);

            boxes.TryForEach(InitializeBox);
        }

        /// <summary>
        /// Initializes the box.
        /// </summary>
        /// <param name="box">Box.</param>
        protected void InitializeBox(uGUILackWindowBox box)
        {
            if (box == null)
            {
                return;
            }

            // Setting Window lets the box reach this window's Data and player during its own
            // repaint.
            box.Window = this;

            box.Click += OnBoxClick;
        }

        /// <summary>
        /// Handles the box click event.
        /// </summary>
        /// <param name="source">Source.</param>
        protected void OnBoxClick(uGUIElement source)
        {
            var box = source as uGUILackWindowBox;

            // Done boxes ignore clicks, so only a shortfall or an era-blocked row leads to Lack.
            if (box == null || box.IsDone)
            {
                return;
            }

            // Passes the full required amount, not the difference between what the player holds
            // and what is needed.
            Tools.Lack(box.Type, box.RequireCount);

            this.Close();
        }
        #endregion Contents

        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
        {
            // Under the Accurate policy, the automation clicks the first box in list order that is
            // active and not done. If no box qualifies, or under any other policy, the base
            // behaviour decides.
            var policy = actor.GetKnownPolicy();

            switch (policy.type)
            {
                case KnownPolicy.Type.Accurate:
                    foreach (var box in boxes)
                    {
                        if (box.IsDone)
                        {
                            continue;
                        }

                        if (!box.IsActive)
                        {
                            continue;
                        }

                        return windowUnit.concreteButtonClick.UseButton(box.gameObject);
                    }

                    break;
            }

            return base.ResolveAutomationBody(actor);
        }

        public class Linker : UILinksStore
        {
            public Text TitleText => GetComponentByObject<Text>("TITLE_TEXt");
            public AnimatedButton X => RequireLinks<AnimatedButton>("X_BUTTON");
            public GameObject MoneyBox => this["MONEY_BOX"];
            public GameObject CoinsBox => this["COINS_BOX"];
            public GameObject EcologyBox => this["ECOLOGY_BOX"];
            public GameObject ElectricityBox => this["ELECTRICITY_BOX"];
            public GameObject PeopleBox => this["POPULATION_BOX"];
        }
    }
}
