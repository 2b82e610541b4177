/*
 * Fills the world-map popup state shown for an island that is not available. The static pass sets
 * the title and OK label. The state update picks the lock message by comparing the island's
 * lockLevel with the configured locks.levelCup. The OK button hides the owning popup.
 */
namespace Brineria.Game.UI.uGUI.Windows.WorldMap.Elements
{
    using Brineria.Game.UI.Symbols;
    using ResourceSystem;
    using BRARIMEX.Utility;
    using UI;
    using Brineria.UI;
    using UnityEngine.UI;

    public class LockedState : State<WorldMapPopupWidget>, IStaticRenderer
    {
        public readonly Links @_ = new Links();

        public class Links : UILinksStore
        {
            public IUIText TitleText => RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc);

            public IUIText LockText => RequireCacheByObject<IUIText>("lock-text", UIFactory.GetTextFunc);

            public AnimatedButton OkButton => RequireLinks<AnimatedButton>("ok-button");
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(@_, gameObject);
            // Data is the owning WorldMapPopupWidget, so OK closes the whole popup.
            @_.OkButton.SubscribeClick(() =>
            {
                Data.Hide();
            });
        }

        public void RenderStatic()
        {
            @_.TitleText.SetText(TextService.WorldMapPopup.LockedTitle);
            @_.OkButton.Label.SetText(TextService.DialogWindow.OK);
        }

        public override void UpdateState()
        {
            int playerLevel = GameData.DynamicConfig.locks.levelCup;
            // For example, with levelCup 20, lockLevel 25 shows ComingSoon and lockLevel 12 shows
            // LockLevelDescription(12).
            bool isWaitingLevel = Data.mapPartData.lockLevel > playerLevel;
            string lockText = isWaitingLevel ? TextService.WorldMapPopup.ComingSoon : TextService.WorldMapPopup.LockLevelDescription(Data.mapPartData.lockLevel);
            @_.LockText.SetText(lockText);
        }
    }
}
