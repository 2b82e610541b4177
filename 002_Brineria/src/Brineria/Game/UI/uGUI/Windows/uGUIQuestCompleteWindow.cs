/*
 * Paints the completed quest's name and reward list from QuestCompleteWindowData, and skips the
 * paint when no quest is set. The OK and X handlers read the data's callbacks at click time, so
 * callbacks can be set after the window is initialized. Each button passes the window to its
 * callback before closing it.
 */
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
    /// <summary>
    /// The completed quest and its reward. OK hands the window to the data's OK action, or else
    /// assists the next quest; X hands it to the X action. Either closes the window, which lets the
    /// quest queue go on.
    /// </summary>
    public class uGUIQuestCompleteWindow : uGUIWindow, IQuestCompleteWindow
    {
        public readonly Linker _ = new Linker();

        public QuestCompleteWindowData Data
        {
            get { return GetLazyViewDataAs<QuestCompleteWindowData>(); }
        }

        public QuestCompleteWindow Tools
        {
            get { return QuestCompleteWindow.Mono; }
        }

        protected override void OnInitialize()
        {
            UILinks.InitLinks(_, gameObject);

            base.OnInitialize();

            _.OK.SubscribeClick(() =>
            {
                // Without a ClickOK callback the tools' ConfirmClick runs instead; X has no such
                // fallback and, without ClickX, only closes.
                if (Data.ClickOK != null)
                    Data.ClickOK(this);
                else
                    Tools.ConfirmClick();
                // The close comes after the callback, so the callback still sees the window open
                // with its data.
                this.Close(true);
            });
            _.X.SubscribeClick(() =>
            {
                if (Data.ClickX != null)
                    Data.ClickX(this);
                this.Close(true);
            });
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            var quest = Data.Quest;
            if (quest == null)
                return;

            uGUITools.SetText(_.TitleText, TextService.QuestCompleteWindow.QuestComplete);
            // The localized quest name fills the placeholder in the congratulations format text.
            uGUITools.SetText(_.DescriptionText, string.Format(TextService.QuestCompleteWindow.TaskCompleteCongrats, TextService.GetText(quest.Name)));
            uGUITools.SetText(_.GainText, TextService.QuestCompleteWindow.YouGain);
            _.Rewards.SetData(quest.Reward);
            _.OK.Label.SetText(TextService.QuestCompleteWindow.OK);
        }

        public class Linker : UILinksStore
        {
            public Text TitleText => GetComponentByObject<Text>("title-text");
            public Text DescriptionText => GetComponentByObject<Text>("description-text");
            public Text GainText => GetComponentByObject<Text>("gain-text");
            public ProbableRewardItemDataGroup Rewards => RequireView<ProbableRewardItemDataGroup>("rewards");
            public ButtonLinks OK => RequireLinks<ButtonLinks>("ok-button");
            public ButtonLinks X => RequireLinks<ButtonLinks>("x-button");
        }
    }
}
