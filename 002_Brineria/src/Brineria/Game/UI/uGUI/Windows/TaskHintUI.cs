/*
 * Hint window that shows one message in its title text. ShowMessage stores the text and marks the
 * window dirty, so OnRepaint writes it out. Disabling the window clears the stored message. On
 * initialization it listens for restriction updates from the quest hint command and closes itself
 * if hints are no longer allowed while it is visible. It reports automation as unavailable.
 */
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows
{
    using UnityEngine.UI;
    using Brineria.UI;
    using Brineria.MVCS;
    using Brineria.UI.uGUI;
    using Brineria.Game.Commands;
    using Brineria.Game.UI.uGUI.Windows.HUD;
    using Brineria.ResourceSystem;
    using Brineria.Game.Controllers;
    using Brineria.Game.UI.Symbols;

    public class TaskHintUI : uGUIWindow
    {
        public readonly Links _ = new Links();

        #region Links 

        public class Links : UILinksStore
        {
            public IUIText TitleText { get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); } }
        }

        #endregion Links

        protected string currentMessage;

        public override bool IsAutomationAvailable()
        {
            return false;
        }

        #region Event

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Brineria.UI.UILinks.InitLinks(_, gameObject);
#pragma warning disable 618
            Context.Game.Tie(ShowQuestHintCommand.UPDATE_HINT_RESTRICTIONS, UpdateRestrictionsHandler);
#pragma warning restore 618
        }

        void UpdateRestrictionsHandler()
        {
            if (!ShowQuestHintCommand.IsAllowedToVisible() && Visible)
            {
                Close();
            }
        }

        protected override void OnRepaint()
        {
            _.TitleText.SetText(currentMessage);
        }

        #endregion Event

        #region Update

        public void ShowMessage(string localizedMessage)
        {
            currentMessage = localizedMessage;
            SetDirty();
        }

        #endregion Update

        protected override void OnDisable()
        {
            base.OnDisable();
            // Clearing here means the next repaint shows no old message until ShowMessage is
            // called again.
            currentMessage = null;
        }
    }
}
