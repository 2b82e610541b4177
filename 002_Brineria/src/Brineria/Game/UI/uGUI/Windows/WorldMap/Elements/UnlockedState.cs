/*
 * Fills the popup state for an available island. It shows the city title, the trader slot, and
 * either a buy/unlock offer with its price or visit content. There are three kinds of visit
 * content: an own-island description, the trader's resource list, or a special banner for
 * collections or chests cities. UpdateState reads the owning widget's mapPartData, which
 * WorldMapPopupWidget.SetData assigns before the state is refreshed. The buy and visit buttons are
 * only toggled here; the widget wires their clicks.
 */
namespace Brineria.Game.UI.uGUI.Windows.WorldMap.Elements
{
    using Brineria.Game.UI.Symbols;
    using ResourceSystem;
    using BRARIMEX.Utility;
    using UI;
    using Brineria.UI;
    using UnityEngine.UI;
    using Brineria.Game.UI.uGUI.Elements;
    using Brineria.ResourceSystem;

    public class UnlockedState : State<WorldMapPopupWidget>, IStaticRenderer
    {
        public class WorldMapItemsDataGroup : GameEntityCountConstDataGroup
        {
            /// <summary>
            /// Shows or hides the count text of each created item view. Empty slots are skipped.
            /// </summary>
            public void UpdateCountVisibility(bool isVisible)
            {
                foreach (var item in itemViews)
                {
                    if (item != null)
                    {
                        (item.@_.Value as UnityEngine.Component).TrySetActive(isVisible);
                    }
                }
            }
        }

        public class SpecialVisitState : View<SpecialVisitState.VisitLinks>
        {
            public class VisitLinks : UILinksStore
            {
                public View CollectionsBanner => RequireView<View>("collections-banner");
                public View ChestsBanner => RequireView<View>("chests-banner");
                public IUIText SpecialDescriptionText => RequireCacheByObject<IUIText>("scecial-description-text", UIFactory.GetTextFunc);
            }

            protected override void OnInitialize()
            {
                base.OnInitialize();
                UILinks.InitLinks(@_, gameObject);
            }

            /// <summary>
            /// Does nothing when the flag is false, so the caller can call both setters in turn
            /// with their own flags.
            /// </summary>
            public void SetCollectionsState(bool useThisState)
            {
                if (!useThisState)
                {
                    return;
                }
                @_.CollectionsBanner.SetVisible(true);
                @_.ChestsBanner.SetVisible(false);
                @_.SpecialDescriptionText.SetText(TextService.WorldMapPopup.CollectionsDescription);
            }

            /// <summary>
            /// Called after SetCollectionsState. For a city tagged both ways, the chests banner and
            /// text win.
            /// </summary>
            public void SetChestsState(bool useThisState)
            {
                if (!useThisState)
                {
                    return;
                }
                @_.CollectionsBanner.SetVisible(false);
                @_.ChestsBanner.SetVisible(true);
                @_.SpecialDescriptionText.SetText(TextService.WorldMapPopup.ChestsDescription);
            }
        }

        public readonly Links @_ = new Links();

        public class Links : UILinksStore
        {
            public IUIText TitleText => RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc);


            public ButtonLinks CharSlot => RequireLinks<ButtonLinks>("char-slot");

            public IUIText DescriptionText => RequireCacheByObject<IUIText>("description-text", UIFactory.GetTextFunc);

            public WorldMapItemsDataGroup ItemsDataGroup => RequireView<WorldMapItemsDataGroup>("items-data-group");
            
            public SpecialVisitState SpecialVisitState => RequireView<SpecialVisitState>("special-visit-state");

            public AnimatedButton VisitButton => RequireLinks<AnimatedButton>("visit-button");

            public AnimatedButton BuyButton => RequireLinks<AnimatedButton>("buy-button");
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(@_, gameObject);
        }

        public void RenderStatic()
        {
            @_.VisitButton.Label.SetText(TextService.WorldMapPopup.VisitButton);
            @_.BuyButton.Label.SetText(TextService.WorldMapPopup.BuyButton);
        }

        public override void UpdateState()
        {
            MapPartData partData = Data.mapPartData;
            CityMapEntity cityMapEntity = Data.mapPartData.city;
            bool isPartBought = Data.mapPartData.IsBought;

            @_.TitleText.SetText(cityMapEntity.Localize());
            // The trader slot is hidden for the player's own island.
            @_.CharSlot.GameObject.TrySetActive(!partData.isOwnIsland);
            // Clears the override first and then sets the trader icon; the same call order appears
            // when the icon is cleared on release.
            @_.CharSlot.Icon.NextOverrideSprite((IHaveIcon)null);
            @_.CharSlot.Icon.NextOverrideSprite(partData.traderIcon);
            @_.CharSlot.Value.SetText(partData.traderFriendshipLevel.ToString());

            // Exactly one of Buy and Visit is shown, chosen by whether the part is bought.
            @_.BuyButton.GameObject.SetActive(!isPartBought);
            @_.VisitButton.GameObject.SetActive(isPartBought);

            if (!isPartBought)
            {
                // The label reads Unlock when CanWithdraw on the price returns zero or more, and
                // Buy otherwise; both labels sit on the same button.
                bool canUnlock = GameService.ActivePlayer.CanWithdraw(partData.city.price) >= 0;
                @_.BuyButton.Label.SetText(canUnlock ? TextService.WorldMapPopup.UnlockButton : TextService.WorldMapPopup.BuyButton);
            }

            bool isCollectionsVisit = cityMapEntity.HasTag(GameTags.COLLECTIONS_EXCHANGE_CITY);
            bool isChestsVisit = cityMapEntity.HasTag(GameTags.CHESTS_SPAWN_CITY);
            bool useSpecialVisitState = isCollectionsVisit || isChestsVisit;

            // Visibility is set first for the bought case and then overridden below for parts that
            // are not bought.
            @_.SpecialVisitState.SetVisible(useSpecialVisitState);
            @_.SpecialVisitState.SetCollectionsState(isCollectionsVisit);
            @_.SpecialVisitState.SetChestsState(isChestsVisit);
            @_.ItemsDataGroup.SetVisible(!useSpecialVisitState);

            (@_.DescriptionText as UnityEngine.Component).TrySetActive(!useSpecialVisitState);

            // An unbought part always shows the price list with counts and the UnlockFor text,
            // even on a special city.
            if (!isPartBought)
            {
                (@_.DescriptionText as UnityEngine.Component).TrySetActive(true);
                @_.ItemsDataGroup.SetVisible(true);
                @_.DescriptionText.SetText(TextService.WorldMapPopup.UnlockFor);
                @_.ItemsDataGroup.SetData(partData.city.price);
                @_.ItemsDataGroup.UpdateCountVisibility(true);
            }
            else if(!useSpecialVisitState)
            {
                // On an own island the resource list is hidden and only the description shows;
                // other islands list the resources that can be traded, without counts.
                @_.ItemsDataGroup.SetVisible(!partData.isOwnIsland);
                if (partData.isOwnIsland)
                {
                    @_.DescriptionText.SetText(TextService.WorldMapPopup.OunIslandDescription);
                }
                else
                {
                    @_.DescriptionText.SetText(TextService.WorldMapPopup.TradersDescription);
                    @_.ItemsDataGroup.SetData(partData.availableResourcesToTrade);
                    @_.ItemsDataGroup.UpdateCountVisibility(false);
                }
            }
        }
    }
}
