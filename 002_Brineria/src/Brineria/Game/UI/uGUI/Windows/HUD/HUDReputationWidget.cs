/*
 * Runs a HUD widget that shows one professional whose proficiency can level up: an icon, the
 * level, an XP fill bar and an optional level-up label. At setup, and whenever a professional
 * gains experience or levels up, it scans all professionals and shows the first one found. If none
 * is found it slides back to its starting x position. When the shown professional is not yet at
 * full XP, a 2-second delay hides it again and rescans. A click emits a level-up attempt for that
 * professional, unless the primary tutorial is running.
 */
using Brineria.Game.Commands;
using Brineria.Game.UI.uGUI.Windows.WorldMap;
using Brineria.Motion;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.HUD
{
    public class HUDReputationWidget : View<HUDReputationWidget.Links>
    {
        /// <summary>
        /// True when the normalised XP offset has reached 1. While it is true, Show does not start
        /// the auto-hide timer.
        /// </summary>
        protected bool isLevelup;
        protected PlayerProf currentProf;
        /// <summary>
        /// Starting x of the widget, read once at setup. It is the hidden position, and Show moves
        /// the widget to x = 0.
        /// </summary>
        protected float defaultXPos;
        /// <summary>
        /// Pending auto-hide delay. Show clears it before starting a new one, so repeated calls do
        /// not stack hide callbacks.
        /// </summary>
        protected IPromise current;
        protected bool isActive;
        protected override void OnInitialize()
        {
            base.OnInitialize();
            EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, WidgetClickedHandler);
            defaultXPos = gameObject.TryRectTransform().anchoredPosition.x;
            // Both events rerun the full scan instead of using the given professional, so the
            // widget always shows the first levelable one.
            Context.Game.Tie(PlayerProf.LEVEL_UP, (PlayerProf prof) => TryPromptCharLevelup());
            Context.Game.Tie(PlayerProf.GAIN_EXP, (PlayerProf prof) => TryPromptCharLevelup());

            TryPromptCharLevelup();

            UICreationTools.SetupButtonWithColorBurn(GameObject);
            UICreationTools.SetupColorBurnBlink(_.ColorMotion, false);
            _.ColorMotion.Continue();
        }

        private void WidgetClickedHandler(uGUIEventListener obj)
        {
            if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial()) return;
            if (!isActive) return;

            LevelupProf();
        }
        private void LevelupProf()
        {
            // The trade tasks window is closed before the level-up attempt is emitted.
            WindowService.TradeTasksUI.CloseHandler();
            ProfEvent.TRY_LEVEL_UP.Emit(currentProf);
        }
        public void Show()
        {
            isActive = true;

            RectTransform currentRect = gameObject.TryRectTransform();
            currentRect.anchoredPosition = new Vector2(0, currentRect.anchoredPosition.y);

            if (!isLevelup)
            {
                // The previous delay is cleared only when it is a Deferred; other promise kinds
                // are simply replaced.
                var promise = current as Deferred;
                if (promise != null)
                    promise.Clear();

                current = PromiseHelpers.Delay(2f);
                current.Done(OnHidePromice);
            }
        }
        private void OnHidePromice()
        {
            // Clears the reference before sliding out and rescanning, so a Show during the rescan
            // finds no old delay to clear.
            current = null;
            AnimateClose();
            TryPromptCharLevelup();
        }
        public void SetupTarget(PlayerProf prof)
        {
            var speciesIcon = prof.Entity.GetProfCircleIcon();
            currentProf = prof;
            var normaixeedXp = prof.Proficiency.NormalizeOffsetXP();
            // For example, a normalised XP of 0.4 gives isLevelup false: the label is hidden, the
            // bar fills to 40% and Show starts the 2-second hide. A value of 1.0 shows the label
            // and keeps the widget visible.
            isLevelup = normaixeedXp >= 1f;

            var levelValue = prof.Proficiency.Level;

            _.LevelupText.gameObject.SetActive(isLevelup);

            if (isLevelup)
            {
                // At max level the label shows the max-level text instead of the level-up prompt.
                bool isMaxLevel = levelValue >= prof.Proficiency.MaxLevel;

                string levelupText = isMaxLevel
                    ? TextService.Common.MaxLevel
                    : TextService.Common.RespectLevelup;

                _.LevelupText.SetText(levelupText);
            }

            _.LevelValue.SetText(levelValue.ToString());
            _.Slider.fillAmount = normaixeedXp;

            _.Icon.NextOverrideSprite(speciesIcon);
        }
        public void SetupTarget(int playerProfId)
        {
            Player player = GameService.ActivePlayer;
            var profPlayer = player.Staff.GetProf(playerProfId);

            SetupTarget(profPlayer);
        }
        public void TryPromptCharLevelup()
        {
            // Pooled array. It is returned on both the early-return path and the fall-through
            // path.
            var profs = DynamicArray<ItemEntity>.Lazy.Get();
            GameData.GetAllProfessionals(profs);

            for (int i = 0; i < profs.size; i++)
            {
                var prof = profs.array[i];
                // Skips empty slots and professionals the active player has no staff entry for.
                if (prof == null) continue;
                var profEnt = GameService.ActivePlayer.Staff.GetProf(prof.ID);
                if (profEnt == null) continue;

                if (!profEnt.Proficiency.CanLevelup()) continue;

                SetupTarget(profEnt);
                Show();

                // Stops at the first professional that can level up, so only one is ever shown.
                DynamicArray<ItemEntity>.Lazy.Return(ref profs);
                return;
            }

            DynamicArray<ItemEntity>.Lazy.Return(ref profs);

            // Slides the widget out when no professional can level up.
            AnimateClose();
        }
        private void AnimateClose()
        {
            isActive = true;

            RectTransform currentRect = gameObject.TryRectTransform();
            currentRect.anchoredPosition = new Vector2(defaultXPos, currentRect.anchoredPosition.y);

            // Clears the icon so no stale portrait stays on the hidden widget.
            _.Icon.NextOverrideSprite((IHaveIcon)null);
        }

        public class Links : UILinksStore
        {
            public ImageQuick Slider
            {
                get { return GetComponentByObject<UnityEngine.UI.ImageQuick>("SLIDER"); }
            }
            public ImageQuick Icon
            {
                get { return GetComponentByObject<UnityEngine.UI.ImageQuick>("VALUE-ICON"); }
            }
            public IUIText LevelupText
            {
                get { return RequireCacheByObject<IUIText>("levelup-text", UIFactory.GetTextFunc); }
            }
            public IUIText LevelValue
            {
                get { return RequireCacheByObject<IUIText>("level-value", UIFactory.GetTextFunc); }
            }
            public uGUIColorBurnMotion ColorMotion
            {
                get { return RequireComponent<uGUIColorBurnMotion>(); }
            }
        }
    }
}
