/*
 * Shows one featured entry: an image loaded from the entry's URI, plus a title and a description
 * looked up through the text service by the entry's keys. Releasing the pointer anywhere on the
 * element dispatches itemClick with the entry, and NewsHubWindowView relays that signal from both
 * its featured and social-link groups.
 */
namespace Project.Game.UI.uGUI.Windows.News
{
	using Brineria;
	using Brineria.Editor.PrefabGenerator;
	using Brineria.Game.UI;
	using Brineria.Game.UI.Symbols;
	using Brineria.Game.UI.uGUI.UIComponents;
	using Brineria.MVCS;
	using Brineria.ResourceSystem;
	using Brineria.UI;
	using Brineria.UI.uGUI;
	using Brineria.UI.uGUI.Elements;
	using Project.Game.Services;
	using Project.Game.UI.uGUI.Elements;
	using UnityEngine.EventSystems;
	using Color = UnityEngine.Color;

	[ComponentPath("Prefabs/UI/HubNews/HubFeaturedElements")]
	public class FeaturedItemRenderer : ItemRenderer<FeaturedItemEntity>
	{
		public readonly Links @_ = new Links();
		protected ImageWithPreloader imageWith = new ImageWithPreloader();
		public readonly Signal<FeaturedItemEntity> itemClick = new Signal<FeaturedItemEntity>();

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// Both link stores bind to this renderer's GameObject here, before SetData reads
			// TitleText, DescriptionText or the image.
			@_.InitLinks(gameObject);
			imageWith.InitLinks(gameObject);
			UICreationTools.SetupButtonWithColorBurn(gameObject);
			// Data is read when the pointer is released, so the click carries the entry from the
			// latest SetData even after the renderer is reused.
			EventListener.AddEvent(EventTriggerType.PointerUp, e => itemClick.Dispatch(Data));
		}

		public override void SetData(FeaturedItemEntity data)
		{
			base.SetData(data);
			imageWith.NextAsset(data.imageUri);
			@_.TitleText.SetText(Brineria.Game.TextService.GetText(data.title));
			@_.DescriptionText.SetText(Brineria.Game.TextService.GetText(data.description));
		}

		public class Links : UILinksStore
		{
			public IUIText TitleText { get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); } }
			public IUIText DescriptionText { get { return RequireCacheByObject<IUIText>("description-text", UIFactory.GetTextFunc); } }
		}
	}
}
