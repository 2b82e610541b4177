/*
 * Renders one news entry: title, image, message text, an action button labelled from the entry,
 * and a short elapsed-time label derived from the entry's start date. Releasing the pointer on the
 * action button dispatches buttonClick with the entry.
 */
namespace Project.Game.UI.uGUI.Windows.News
{
	using System;
	using Brineria;
	using Brineria.Game;
	using Brineria.Editor.PrefabGenerator;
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

	[ComponentPath("Prefabs/UI/HubNews/HubNewsBlock")]
	public class NewsItemRenderer : ItemRenderer<NewsItemEntity>
	{
		public readonly Links @_ = new Links();
		public readonly Signal<NewsItemEntity> shareClick = new Signal<NewsItemEntity>();
		public readonly Signal<NewsItemEntity> buttonClick = new Signal<NewsItemEntity>();

		protected override void OnInitialize()
		{
			base.OnInitialize();
			@_.InitLinks(gameObject);
			// Data is read at release time, so the signal carries the entry from the latest
			// SetData call.
			@_.CommentButton.Events.AddEvent(EventTriggerType.PointerUp, e => buttonClick.Dispatch(Data));
		}

		public override void SetData(NewsItemEntity data)
		{
			base.SetData(data);
			@_.TitleText.SetText(data.title);
			@_.NewsImageWith.NextAsset(data.imageUri);
			@_.MessageText.SetText(data.description);
			@_.CommentButton.Label.SetText(data.button);

			// DateTime.MaxValue marks an entry with no start date; the label is then hidden and
			// its text left unchanged.
			bool isDateAvailable = data.startDate != DateTime.MaxValue;
			@_.DateLabel.Activate(isDateAvailable);

			if(isDateAvailable)
			{
				UpdateDateLabel(data.startDate);
			}
		}

		private void UpdateDateLabel(DateTime date)
		{
			// UtcNow is used, so startDate is treated as UTC. A start 90 minutes ago gives 5400
			// seconds, passed to GetShortTime as an int. This runs once per SetData, so the label
			// does not advance while shown.
			TimeSpan elapsed = DateTime.UtcNow - date;
			string shortTime = TextService.Formatters.GetShortTime((int)elapsed.TotalSeconds);
			@_.DateLabel.SetText(shortTime);
		}

		public class Links : UILinksStore
		{
			public IUIText TitleText { get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); } }
			public IUIText DateLabel { get { return RequireCacheByObject<IUIText>("date-label", UIFactory.GetTextFunc); } }
			public ImageWithPreloader NewsImageWith { get { return RequireLinks<ImageWithPreloader>("news-image"); } }
			public AnimatedButton ShareButton { get { return RequireLinks<AnimatedButton>("share-button"); } }

			public IUIText MessageText { get { return RequireCacheByObject<IUIText>("message-text", UIFactory.GetTextFunc); } }
			public AnimatedButton CommentButton { get { return RequireLinks<AnimatedButton>("comment-button"); } }
		}
	}
}
