/*
 * Asks whether to upgrade a building, painting the names of the current and next construction from
 * NextTierWindowData on each repaint. Confirm passes the window itself to the NextTierWindow
 * tools; cancel closes it with Close(true), like the other windows' dismiss buttons.
 */
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
    /// <summary>
    /// A building at its top floor and the tier it would become. Confirm builds the next tier in
    /// its place (the tools close the window when it is built); cancel closes the window.
    /// </summary>
    public class uGUINextTierWindow : uGUIWindow, INextTierWindow
    {
        public readonly Linker _ = new Linker();

        public NextTierWindowData Data
        {
            get { return GetLazyViewDataAs<NextTierWindowData>(); }
        }

        public NextTierWindow Tools
        {
            get { return NextTierWindow.Mono; }
        }

        protected override void OnInitialize()
        {
            UILinks.InitLinks(_, gameObject);

            base.OnInitialize();

            // These subscriptions reach the buttons through _, so they run only after InitLinks
            // has bound it to this game object.
            _.Confirm.SubscribeClick(() => Tools.Confirm(this));
            _.Cancel.SubscribeClick(() => this.Close(true));
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            uGUITools.SetText(_.TitleText, TextService.NextTierWindow.BuildingUpgrade);
            // Both names come through the same display-name helper, so the current and next tiers
            // are worded alike.
            uGUITools.SetText(_.NowText, ViewTools.construction.GetDisplayName(Data.NowConstruction));
            uGUITools.SetText(_.NextText, ViewTools.construction.GetDisplayName(Data.NextConstruction));
            _.Confirm.Label.SetText(TextService.NextTierWindow.Confirm);
            _.Cancel.Label.SetText(TextService.NextTierWindow.Cancel);
        }

        public class Linker : UILinksStore
        {
            public Text TitleText => GetComponentByObject<Text>("title-text");
            public Text NowText => GetComponentByObject<Text>("now-text");
            public Text NextText => GetComponentByObject<Text>("next-text");
            public ButtonLinks Confirm => RequireLinks<ButtonLinks>("confirm-button");
            public ButtonLinks Cancel => RequireLinks<ButtonLinks>("cancel-button");
        }
    }
}
