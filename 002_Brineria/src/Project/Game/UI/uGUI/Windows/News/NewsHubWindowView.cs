/*
 * View for the news hub window. It swaps between a loading spinner and the content, fills the
 * news, featured and social-link groups from NewsHubService, and sets its fixed titles. Clicks
 * inside each group's items are forwarded to view-level signals, so a listener subscribes once
 * instead of once per item. Link properties look up children of the prefab by name.
 */
namespace Project.Game.UI.uGUI.Windows.News
{
	using Brineria;
	using Brineria.Editor.PrefabGenerator;
	using Brineria.Game;
	using Brineria.Game.UI;
	using Brineria.Game.UI.Symbols;
	using Brineria.MVCS;
	using Brineria.UI;
	using Brineria.UI.uGUI;
	using Project.Game.Services;
	using UnityEngine;
	using UnityEngine.UI;

	[ComponentPath("Prefabs/UI/HubNews/HubNews")]
	public class NewsHubWindowView : View<NewsHubWindowView.Links>, IStaticRenderer
	{
		public readonly Signal<NewsItemEntity> ShareNewsItemClick = new Signal<NewsItemEntity>();
		public readonly Signal<NewsItemEntity> ButtonNewsItemClick = new Signal<NewsItemEntity>();
		public readonly Signal<FeaturedItemEntity> FeaturedItemClick = new Signal<FeaturedItemEntity>();
		public readonly Signal<FeaturedItemEntity> SnItemClick = new Signal<FeaturedItemEntity>();

		/// <summary>
		/// Maps each NewsHubStates value to the GameObject shown for it; SetState activates one
		/// entry through this collection.
		/// </summary>
		protected StateCollection<GameObject> states = new GOCollection();

		protected override void OnInitialize()
		{
			base.OnInitialize();
			states.SubmitViewState(NewsHubStates.Loading, @_.Spinner);
			states.SubmitViewState(NewsHubStates.Content, @_.Content);
			@_.CloseButton.SubscribeClick(NotifyClose);

			// The group calls these handlers with each item view it registers, so items created
			// later are wired too, and a view-level signal then fires with the item's entity.
			@_.NewsDataGroup.RegisterItemViewHandler += itemView => itemView.shareClick.Add(ShareNewsItemClick.Dispatch);
			@_.NewsDataGroup.RegisterItemViewHandler += itemView => itemView.buttonClick.Add(ButtonNewsItemClick.Dispatch);

			@_.FeaturedDataGroup.RegisterItemViewHandler += itemView => itemView.itemClick.Add(FeaturedItemClick.Dispatch);
			// Social-link buttons reuse FeaturedItemRenderer, and their clicks go to the same
			// FeaturedItemClick signal as featured items.
			@_.SnButtonDataGroup.RegisterItemViewHandler += itemView => itemView.itemClick.Add(FeaturedItemClick.Dispatch);
		}

		public void RenderStatic()
		{
			@_.TitleText.SetText(TextService.NewsHub.Title());
			@_.LatestNewsTitleText.SetText(TextService.NewsHub.LatestNewsTitle());
			@_.JoinUsTitleText.SetText(TextService.NewsHub.JoinUsTitle());
		}

		public void UpdateNews(NewsHubService newsHub)
		{
			@_.NewsDataGroup.SetData(newsHub.news);
			@_.FeaturedDataGroup.SetData(newsHub.featured);
			@_.SnButtonDataGroup.SetData(newsHub.snLinks);
			// In a ScrollRect a vertical normalized position of 1 is the top, so each refresh
			// starts the news list scrolled up.
			@_.NewsBlockScroll.verticalNormalizedPosition = 1.0f;
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();
			@_.NewsDataGroup.ReleaseResources();
			@_.FeaturedDataGroup.ReleaseResources();
			@_.SnButtonDataGroup.ReleaseResources();
		}

		public void SetState(NewsHubStates state)
		{
			// Which GameObjects get toggled comes from the pairs registered in OnInitialize.
			states.ActivateState(state);
		}

		public class Links : UILinksStore
		{
			public ScrollRect NewsBlockScroll { get { return RequireComponentByObject<ScrollRect>("news-block-slider"); } }
			public NewsDataGroup NewsDataGroup { get { return RequireView<NewsDataGroup>("news-data-group"); } }
			public FeaturedDataGroup FeaturedDataGroup { get { return RequireView<FeaturedDataGroup>("featured-data-group"); } }
			public SnButtonDataGroup SnButtonDataGroup { get { return RequireView<SnButtonDataGroup>("sn-button-data-group"); } }

			public GameObject Content { get { return this["content"]; } }
			public GameObject Spinner { get { return this["spinner"]; } }
			public AnimatedButton CloseButton { get { return RequireLinks<AnimatedButton>("close-button"); } }
			public IUIText TitleText { get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); } }
			public IUIText LatestNewsTitleText { get { return RequireCacheByObject<IUIText>("latest-news-title-text", UIFactory.GetTextFunc); } }
			public IUIText JoinUsTitleText { get { return RequireCacheByObject<IUIText>("join-us-title-text", UIFactory.GetTextFunc); } }
		}
	}
}
