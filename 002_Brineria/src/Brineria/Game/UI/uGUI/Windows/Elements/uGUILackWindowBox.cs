/*
 * Draws one resource row of the lack window. It compares how much of one resource the player holds
 * with a required amount, then shows one of three looks: done, a shortfall with an add button, or
 * an empty placeholder. Its settings (resource type, owning window, required count, empty flag)
 * live in ViewData, so the owning window writes them and then marks the box dirty to trigger
 * OnRepaint. OnRepaint reads the player through Window.Data, so Window must be set before the
 * first repaint. IsDone changes only in OnRepaint and is read afterwards by the window's click and
 * automation handlers.
 */
using UnityEngine;
using Brineria.UI.uGUI;
using Brineria.UI;
using System;
using UnityEngine.UI;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using Brineria.Game.UI.Symbols;

namespace Brineria.Game.UI.uGUI.Windows.Elements
{
    public class uGUILackWindowBox: uGUIElement
    {
        /// <summary>
        /// Keys under which the box's settings are kept in ViewData; the getters below return fixed
        /// defaults (None, 0, false) for unset keys, and Window reads as null when its entry is
        /// missing or is not a uGUILackWindow.
        /// </summary>
        public static readonly string TypeProperty = "Type";
        public static readonly string WindowProperty = "Window";
        public static readonly string RequireCountProperty = "RequireCount";
        public static readonly string DisplayAsEmptyProperty = "DisplayAsEmpty";

        public readonly Linker _ = new Linker();

        /// <summary>
        /// Uses the owning window's tools when a window is set and returns non-null tools,
        /// otherwise the shared LackWindowTools.Mono instance.
        /// </summary>
        public LackWindowTools Tools
        {
            get
            {
                return (Window != null ? Window.Tools : null) ?? LackWindowTools.Mono;
            }
        }

        public uGUILackWindow Window
        {
            get
            {
                return ViewData[WindowProperty] as uGUILackWindow;
            }
            set
            {
                ViewData[WindowProperty] = value;
            }
        }

        public LackWindowTools.ResourceType Type
        {
            get
            {
                return ViewData.GetValue(TypeProperty, LackWindowTools.ResourceType.None);
            }
            set
            {
                ViewData[TypeProperty] = value;
            }
        }

        public int RequireCount
        {
            get
            {
                return ViewData.GetValue(RequireCountProperty, 0);
            }
            set
            {
                ViewData[RequireCountProperty] = value;
            }
        }

        public bool DisplayAsEmpty
        {
            get
            {
                return ViewData.GetValue(DisplayAsEmptyProperty, false);
            }
            set
            {
                ViewData[DisplayAsEmptyProperty] = value;
            }
        }

        /// <summary>
        /// Written by OnRepaint from the latest counts; it stays false until the first repaint.
        /// </summary>
        protected bool isDone;

        public bool IsDone
        {
            get
            {
                return isDone;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            UILinks.InitLinks(_, gameObject);

            UICreationTools.SetupButtonWithColorBurn(gameObject, true);
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            var require = RequireCount;
            var resource = Type;

            var player = Window.Data.GetPlayer();
            var unitCount = Tools.GetResourceValue(player, resource);

            var displayAsEmpty = DisplayAsEmpty;

            // For example, holding 40 against a requirement of 100 gives not done and the text "40
            // / 100"; holding 150 gives done and just "100".
            isDone = unitCount >= require;

            var text = isDone ? Tools.PretifyValue(require) : $"{Tools.PretifyValue(unitCount)} / {Tools.PretifyValue(require)}";

            // Having enough of the resource is still refused when the amount does not fit the
            // player's era. The box then shows an era label, counts as not done so clicks reach
            // the window, and is forced out of the empty look.
            if (isDone && !Tools.FitInEra(player, resource, require))
            {
                text = $"Era: {Tools.GetResoureName(resource)}";
                isDone = false;
                displayAsEmpty = false;
            }

            // Exactly one background shows: the empty one when displayAsEmpty is set, else the
            // normal one when done, else the require one. The done icon, add button and two count
            // labels follow the same split.
            _.BackEmpty.TrySetActive(displayAsEmpty);
            _.BackNormal.TrySetActive(isDone && !displayAsEmpty);
            _.BackRequire.TrySetActive(!isDone && !displayAsEmpty);
            _.DoneIcon.TrySetActive(isDone && !displayAsEmpty);
            _.AddButton.GameObject.TrySetActive(!isDone && !displayAsEmpty);
            _.CountRequireText.TrySetActive(!isDone && !displayAsEmpty);
            _.CountNormalText.TrySetActive(isDone && !displayAsEmpty);

            uGUITools.SetText(_.NameText, Tools.GetResoureName(resource));
            UIExtensions.SetText(_.AddButton.Label, TextService.LackWindow.Add);
            // Both count labels get the same text, so only their visibility decides which one the
            // player sees.
            uGUITools.SetText(_.CountNormalText, text);
            uGUITools.SetText(_.CountRequireText, text);
        }

        /// <summary>
        /// Child objects are found by these names inside the box's own hierarchy once InitLinks has
        /// run in OnInitialize.
        /// </summary>
        public class Linker: UILinksStore
        {
            public Text NameText => GetComponentByObject<Text>("NAME_TEXT");

            public Text CountRequireText => GetComponentByObject<Text>("COUNT_NORMAL_TEXT");
            public Text CountNormalText => GetComponentByObject<Text>("COUNT_REQUIRE_TEXT");

            public Image DoneIcon => GetComponentByObject<Image>("DONE_ICON");

            public Image BackEmpty => GetComponentByObject<Image>("BACK_EMPTY");
            public Image BackNormal => GetComponentByObject<Image>("BACK_NORMAL");
            public Image BackRequire => GetComponentByObject<Image>("BACK_REQUIRE");
            public Image ResourceIcon => GetComponentByObject<Image>("RESOURCE_ICON");

            public ButtonLinks AddButton => RequireLinks<ButtonLinks>("ADD_BUTTON");
        }
    }
}
