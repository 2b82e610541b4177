/*
 * Binds the achievements window's prefab by looking up the title, close button, item group and
 * scroll position by key. It forwards each item's claim click and the close click through its two
 * actions, and it can scroll to a chosen entry.
 */
using Brineria.MVCS;
using Brineria.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.Achievements.Elements;
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using Project.Game.UI.uGUI.Elements;

namespace Brineria.Game.UI.uGUI.Windows.Achievements
{
	public class AchievementsUIView : View, IStaticRenderer
	{
		public class Links : UILinksStore
		{
			public IUIText TitleTxt => RequireCacheByObject<IUIText>("title-txt", UIFactory.GetTextFunc);
			public AnimatedButton XBtn => RequireLinks<AnimatedButton>("x-btn");
			public TaskDataGroup TasksDataGroup => RequireView<TaskDataGroup>("tasks-data-group");
			public ScrollRectPos ScrollRectPos => GetComponentByObject<ScrollRectPos>("scroll-rect");
		}

		public readonly Links _ = new Links();

		public Action<AchievementsData> onClaimReard;
		public Action onClose;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			_.InitLinks(gameObject);

			// Each item view reads its Data at click time, so after the group is rebound a claim
			// carries the entry that item now shows.
			_.TasksDataGroup.RegisterItemViewHandler = (item) =>
			{
				item.onClaimRewardClick = () =>
				{
					onClaimReard.Invoke(item.Data);
				};
			};

			_.XBtn.SubscribeClick(() =>
			{
				onClose.Invoke();
			});
		}

		public void RenderStatic()
		{
			_.TitleTxt.SetText(TextService.AchievementsUI.Title);
		}

		public void SetAchievements(DynamicArray<AchievementsData> tasks)
		{
			_.TasksDataGroup.SetData(tasks);
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();

			foreach(var item in _.TasksDataGroup.itemViews)
			{
				item.ReleaseResources();
			}
		}

		public void SelectItem(AchievementsData data)
		{
			int dataIndex = _.TasksDataGroup.items.IndexOf(data);

			if(dataIndex == -1) return;

			// Worked example: with 9 entries, index 4 gives 3 and 1, so the scroll position
			// becomes 1 - 1/3, about 0.67; index 0 always lands at 1, the top.
			float itemsPerColumn = UnityEngine.Mathf.Floor(_.TasksDataGroup.items.Count / 3f);
			float selectedColumn = UnityEngine.Mathf.Floor(dataIndex / 3f);

			_.ScrollRectPos.VerticalNormalizedPosition = 1f - (selectedColumn / itemsPerColumn);
		}
	}
}
