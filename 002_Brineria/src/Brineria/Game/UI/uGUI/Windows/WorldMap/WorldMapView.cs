/*
 * Holds the world map: the title, the close button, the map parts group and the island popup. It
 * turns part clicks and close clicks into the onPartSeleted and onClose actions that WorldMapUI
 * handles. UpdateMap hides the popup each time it loads the parts. ReleaseResources clears the
 * sprites held in the popup's unlocked state.
 */
namespace Brineria.Game.UI.uGUI.Windows.WorldMap
{
    using System;
    using System.Collections.Generic;
    using Brineria.Game.UI.Symbols;
    using Brineria.Game.UI.uGUI.Windows.WorldMap.Elements;
    using ResourceSystem;
    using UI;
    using Brineria.UI;
    using Brineria.ResourceSystem;

    public class WorldMapView : View<WorldMapView.Links>, IStaticRenderer
    {
        public Action onClose;
        public Action<MapPartData> onPartSeleted;

        public class Links: UILinksStore
        {
            public IUIText TitleText => RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc);

            public AnimatedButton CloseButton => RequireLinks<AnimatedButton>("close-button");

            public MapPartsView PartsGroup => RequireView<MapPartsView>("parts-group");

            public WorldMapPopupWidget Popup => RequireView<WorldMapPopupWidget>("world-map-popup");
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(@_ ,gameObject);

            // onClose runs before the popup hides. The mediator may keep the window open during
            // the tutorial, but the popup still closes.
            @_.CloseButton.SubscribeClick(() =>
            {
                onClose();
                @_.Popup.Hide();
            });

            // Each part view the group registers is connected to onPartSeleted, so parts added by
            // later SetData calls are connected too.
            @_.PartsGroup.RegisterItemViewHandler += item =>
            {
                item.onMapPartClicked += data =>
                {
                    onPartSeleted(data);
                };
            };
            // The popup starts hidden until a part is selected.
            @_.Popup.Hide();
        }

        public void RenderStatic()
        {
            @_.TitleText.SetText(TextService.WorldMap.Title);
        }

        public void UpdateMap(Dictionary<string, MapPartData> mapParts)
        {
            @_.PartsGroup.SetData(mapParts);
            @_.Popup.Hide();
        }

        public void ShowPopup(MapPartData mapData, WorldMapDialogType dialogType)
        {
            @_.Popup.SetData(mapData, dialogType);
            @_.Popup.Show();
        }

        public WorldMapPopupWidget Popup => @_.Popup;

        public override void ReleaseResources()
        {
            base.ReleaseResources();

            // Clears the trader icon that UnlockedState sets, then releases each resource item
            // view in the popup's list.
            Popup.@_.AvailableState.@_.CharSlot.Icon.NextOverrideSprite((IHaveIcon)null);
            
            foreach (var resourceView in Popup.@_.AvailableState.@_.ItemsDataGroup.itemViews)
            {
                resourceView.ReleaseResources();
            }
        }
    }
}
