/*
 * Shows the popup for the selected map part. It switches between the unlocked and locked state
 * views by the part's isAvailable flag. SetData stores the part and dialog type before choosing
 * the state, because the chosen state reads them back through its Data. The buy and visit clicks
 * are passed on as actions with the stored part. A click on the clickout area hides the popup.
 */
namespace Brineria.Game.UI.uGUI.Windows.WorldMap
{
    using System;
    using Brineria.Game.UI.Symbols;
    using Brineria.Game.UI.uGUI.Windows.WorldMap.Elements;
    using ResourceSystem;
    using BRARIMEX.Utility;
    using UI;
    using Brineria.UI;
    using UnityEngine;

    public class WorldMapPopupWidget : View<WorldMapPopupWidget.Links>
    {
        /// <summary>
        /// Invoked without a null check; WorldMapUI assigns both actions in its OnInitialize.
        /// </summary>
        public Action<MapPartData> onVisitClick;
        public Action<MapPartData> onBuyClick;

        public class Links: UILinksStore
        {
            public UnlockedState AvailableState => RequireView<UnlockedState>("available-state");

            public LockedState LockedState => RequireView<LockedState>("locked-state");

            public GameObject Clickout => this["clickout"];
        }

        public MapPartData   mapPartData ;
        public WorldMapDialogType dialogType; 
        protected DataViewCollection<WorldMapPopupWidget> states = new DataViewCollection<WorldMapPopupWidget>();

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(@_, gameObject);

            // The true key maps to the unlocked view and the false key to the locked view; SetData
            // picks the view by mapData.isAvailable.
            states.MapState(true, @_.AvailableState);
            states.MapState(false, @_.LockedState);

            @_.AvailableState.@_.BuyButton.SubscribeClick(() =>
            {
                // Passes the part stored at call time, which is the one from the latest SetData.
                onBuyClick(mapPartData);
            });

            @_.AvailableState.@_.VisitButton.SubscribeClick(() =>
            {
                onVisitClick(mapPartData);
            });

            // RequireComponent on the clickout object supplies the listener that a pointer click
            // uses to close the popup.
            var clickoutEventListener = @_.Clickout.RequireComponent<Brineria.UI.uGUI.uGUIEventListener>();
            clickoutEventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, (Brineria.UI.uGUI.uGUIEventListener evt) =>
            {
                Hide();
            });
        }

        public void SetData(MapPartData mapData, WorldMapDialogType dlgType)
        {
            mapPartData = mapData;
            dialogType = dlgType;
            // Runs after the fields are assigned, since UpdateState in either state reads
            // mapPartData from this widget.
            states.SetState(mapData.isAvailable, this);
        }

        public void Show()
        {
            SetVisible(true);
        }

        public void Hide()
        {
            SetVisible(false);
        }
    }
}
