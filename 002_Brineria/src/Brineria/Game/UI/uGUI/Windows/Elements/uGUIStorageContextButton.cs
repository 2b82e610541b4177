/*
 * A context button for one player storage: it shows the storage's name and an icon, and a click
 * focuses the matching storage building. The storage is kept in view data, and setting it shows or
 * hides the button. OnRepaint picks a product or resource entity from the storage type to request
 * the icon. OnClick looks up the building through BuildingManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BRARIMEX.Utility;
using BRARIMEX;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.ResourceSystem;
using CityBuilder.Buildings.Data;
using Brineria.Game.UI.Symbols;

namespace Brineria.Game.UI.uGUI.Windows.Elements
{
    public class uGUIStorageContextButton : uGUIElement
    {
        public class Links : AnimatedButton
        {
            public override void Initialize()
            {
                base.Initialize();
                // Turns on color burn after the base links initialize.
                this.RequireColorBurn = true;
            }
        }

        public uGUIConstructionContextButtons window;
        public readonly Links 						_				= new Links();

        private Reference 							iconRef;


        public uGUIStorageContextButton()
        { }

        // Model
        public PlayerStorage Destination
        {
            get { return this.viewData.GetObject("Destination") as PlayerStorage; }
            set
            {
                this.ViewData["Destination"] = value;
                // Setting a null destination hides the whole button.
                this.gameObject.SetActive(value != null);
            }
        }
        protected override void OnInitialize()
        {
            iconRef = Reference.Create(x => uGUITools.SetOverrideSprite(_.Icon, x.AsSprite()));
            this._.InitLinks();
            base.OnInitialize();

            this.EventListener.TrySubscribe(EventTriggerType.PointerClick, this.OnClick);
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            var playerStorage = Destination;
            if(playerStorage == null) return;

            this._.Label.SetText(TextService.InventoryWindow.GetStorageName(playerStorage.type));
            GameEntity entity = GameEntity.Void;
            // Only the product and resources types map to an entity; any other type leaves
            // GameEntity.Void.
            switch(playerStorage.type)
            {
                case StorageType.product: entity = GameEntity.Product; break;
                case StorageType.resources: entity = GameEntity.Resource; break;
            }

            // The icon request is skipped when the entity's type is int.MinValue.
            if(entity.type != int.MinValue)
            {
                // sprite from storage
                GameResources.NextSprite(iconRef, (IHaveIcon)entity.As<GenericEntity>(-1));
            }
        }

        public void OnClick(uGUIEventListener source)
        {
            // Finds the building for the destination's storage type; if there is none, the click
            // does nothing.
            IPlacingBuilding storage = BuildingManager.GetStorage(Destination.type);
            if(storage == null)	return;
            storage.Focuser().Focus();
        }
    }
}
