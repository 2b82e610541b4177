/*
 * Shows a HUD widget for a collection that is ready and sends a ShowCollectionEvent when it is
 * clicked. Show fills in the label and the award icon and slides the widget to x 0. Hide returns
 * it to its starting position and clears the icon.
 */
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI.uGUI;
using Brineria.UI;
using Brineria.Game.UI.Symbols;

namespace Brineria.Game.UI.uGUI.Windows.Collections
{
	using UnityEngine;
	using UnityEngine.EventSystems;

	public class HUDCollectionReadyWidget : View, IStaticRenderer
	{
		protected Vector2 hidePos;
		protected Vector2 showPos;

		protected ItemCollectionEntity collection;

		protected bool isActive;

		private readonly ColorBurnButton @_ = new ColorBurnButton();

		protected override void OnInitialize()
		{
			base.OnInitialize();
			UILinks.InitLinks(@_, gameObject);
			
			hidePos = RectTransform.anchoredPosition;
			// The shown position keeps the starting y and sets x to 0.
			showPos = new Vector2(0f, RectTransform.anchoredPosition.y);

			EventListener.AddEvent(EventTriggerType.PointerClick, OnWidgetClickHandler);
		}

		public void RenderStatic()
		{
			@_.Value.SetText(TextService.CollectionUIs.Collect);	
		}

		private void OnWidgetClickHandler(uGUIEventListener obj)
		{
			// Clicks while hidden are ignored, which also keeps the collection from being read
			// before the first Show.
			if (!isActive)
				return;

			Context.Game.Emit(new ShowCollectionEvent(collection.ID));
		}

		public void Show(ItemCollectionEntity collectionToShow)
		{
			isActive = true;
			collection = collectionToShow;
			@_.Label.SetText(collectionToShow.Localize());
			GameResources.NextOverrideSprite(@_.Icon, collectionToShow.Award.Item.AsObject() as IHaveIcon);
			RectTransform.anchoredPosition = showPos;
		}

		public void Hide()
		{
			isActive = false;
			RectTransform.anchoredPosition = hidePos;
			GameResources.NextOverrideSprite(@_.Icon, (IHaveIcon)null);
		}
	}
}
