/*
 * Runs the collections window: the view, a collection view model and the window's open and close
 * lifecycle. A collection type must be set before opening, because opening loads only collections
 * of that type. An exchange click goes from the view to the model. The model's exchange event then
 * plays the animation and either refreshes the list or, during the primary tutorial, closes the
 * window. Closing resets the assist collection, the selected id and the collection type, and gives
 * the HUD back all its elements. Automation clicks through the first unlocked, ready collection,
 * or the close button if none is shown.
 */
using Brineria.Automation;
using Brineria.Game.Automation;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows.Collections.Elements;
using Brineria.UI;
using Brineria.UI.uGUI;
using System.Linq;
using Brineria.Game.Controllers;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Collections
{
    public class CollectionsUI : UIMediator<CollectionUIView>, IBackTouchReceiver
    {
        /// <summary>
        /// Entity of the collection the window is pointed at. It is cleared once that exact
        /// collection instance has been exchanged, and again on close.
        /// </summary>
        public GameEntity assistCollection;

        /// <summary>
        /// Must be set to something other than None before the window opens. Otherwise UpdateData
        /// logs an error and closes the window.
        /// </summary>
        public CollectionType collectionType = CollectionType.None;

        protected CollectionViewModel model = new CollectionViewModel();
        /// <summary>
        /// -1 means nothing is selected. SelectCollection sets it and OnClosed resets it.
        /// </summary>
        protected int selectedCollectionId = -1;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            view.onCollectionExchangeClick += CollectionExchangeClickHandler;
            view.onClose += CloseHandler;

            // The model is initialised before its exchange event is subscribed, and both happen
            // once, at window setup.
            model.Initialize();
            model.onCollectionExchanged += CollectionExchangedHandler;
        }
        protected override void OnClosed()
        {
            base.OnClosed();
            assistCollection = GameEntity.Void;
            selectedCollectionId = -1;
            // Gives back the HUD elements that OnOpened limited to player values.
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);
            collectionType = CollectionType.None;
        }
        protected override void OnOpened()
        {
            base.OnOpened();
            UpdateData();
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.PlayerValues);
        }
        public void CloseHandler()
        {
            // The player cannot close the window during the primary tutorial. In that case it
            // closes only after an exchange.
            if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial()) return;
            this.Close(true);
            FocusService.Mono.UI.Blur(null);
        }
        public void SelectCollection(int collectionId)
        {
            selectedCollectionId = collectionId;
        }
        private void CollectionExchangeClickHandler(CollectionItemData collectionData)
        {
            model.ExchangeCollection(collectionData.collection);
        }

        protected override void OnClickOut(uGUIEventListener source)
        {
            if (!GameService.ActivePlayer.Tutorial.IsPrimaryTutorial()) CloseHandler();
        }
        private void CollectionExchangedHandler(ItemCollectionEntity collection)
        {
            // Compares by reference, so the assist collection is cleared only when the exchanged
            // instance is the same object the assist entity resolves to.
            if (!assistCollection.IsEmpty && ReferenceEquals(collection, assistCollection.AsCollection()))
            {
                assistCollection = GameEntity.Void;
            }
            view.ShowExchangeAnimation(collection);
            // In the primary tutorial the window closes right after the exchange instead of
            // showing the refreshed list.
            if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial()) UIExtensions.Close(this);
            else UpdateData();
        }
        protected void UpdateData()
        {
            if (collectionType == CollectionType.None)
            {
                Debug.LogError("Collections window not initialized by collection type");
                CloseHandler();
                return;
            }
            // Reloads the model for the current type and rebuilds the list, so exchanged or newly
            // ready collections show up.
            model.UpdateData(collectionType);
            view.SetupCollections(model.collections);
        }
        public override bool IsAutomationAvailable()
        {
            return this.Visible;
        }

        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
        {
            // Picks the first collection that is both unlocked and ready. For example, with three
            // collections where only the third is both, the third one is chosen.
            var readyCollection = model.collections.FirstOrDefault(x => x.isUnlocked && x.isReady);

            var target = view._.ItemsDataGroup.GetViewBy(readyCollection);
            // When no view matches the chosen collection, automation closes the window instead of
            // exchanging.
            if (target == null)
            {
                GameObject closeObject = view._.CloseButton.GameObject;

                ConcreteButtonClick closeButton = windowUnit.concreteButtonClick.UseButton(closeObject);
                // The click runs at once, and the same action object is returned so the caller can
                // follow it.
                closeButton.Execute(actor);

                return closeButton;
            }
            else
            {
                var changeButtonObject = target._.ChangeEnabledButton.GameObject;

                ConcreteButtonClick changeItem = windowUnit.concreteButtonClick.UseButton(changeButtonObject);
                changeItem.Execute(actor);

                return changeItem;
            }
        }

        public void OnBackTouched()
        {
            CloseHandler();
        }
    }
}
