/*
 * Keeps rewards, labels and an optional chest in fields; each setter marks the window dirty, and
 * OnRepaint later pushes that state into the linked title, subtitle, reward group and 3D chest
 * view. Setters return the window for chaining. The chest view is looked up without being
 * required, so a layout without one still works.
 */
using System.Collections.Generic;
using Brineria;
using Brineria.Game;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Collections;
using Project.Game.UI.uGUI.Controllers;
using UnityEngine.EventSystems;

namespace Project.Game.UI.uGUI.Windows.RewardSplash
{
	/// <summary>
	/// Shows the rewards just received, from a chest or as a plain list, under a title; a tap
	/// anywhere closes it. The rewards are copied, so callers may reuse their buffers at once.
	/// </summary>
	public class RewardsSplash : uGUIWindow
	{
		public class Links : UILinksStore
		{
			public IUIText Title { get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); } }
			public IUIText Subtitle { get { return RequireCacheByObject<IUIText>("subtitle-text", UIFactory.GetTextFunc); } }
			public GameEntityCountDataGroup Rewards { get { return RequireView<GameEntityCountDataGroup>("rewards"); } }
			public RectView3D Chest { get { return GetComponentByObject<RectView3D>("chest"); } }
		}

		public readonly Links @_ = new Links();

		protected readonly DynamicArray<GameEntityCount> rewards = new DynamicArray<GameEntityCount>();
		protected string title = string.Empty;
		protected string subtitle = string.Empty;
		protected PlayerChest chest;

		protected override void OnInitialize()
		{
			base.OnInitialize();

			UILinks.InitLinks(@_, gameObject);
			EventListener.AddEvent(EventTriggerType.PointerClick, x => this.Close(true));
		}

		public RewardsSplash SetRewardsState(IList<GameEntityCount> items)
		{
			chest = null;
			rewards.Clear();
			// Null items leave an empty reward list.
			for (int i = 0, count = items != null ? items.Count : 0; i < count; i++)
			{
				rewards.Add(items[i]);
			}

			SetDirty();
			return this;
		}

		public RewardsSplash SetRewardsState(IList<GameEntityTransfer> items)
		{
			chest = null;
			rewards.Clear();
			for (int i = 0, count = items != null ? items.Count : 0; i < count; i++)
			{
				rewards.Add(items[i].item);
			}

			SetDirty();
			return this;
		}

		/// <summary>
		/// The chest's own reward, titled with the chest's name.
		/// </summary>
		public RewardsSplash SetChestState(PlayerChest value)
		{
			// Runs first because SetRewardsState clears chest; setting chest before this call
			// would be undone.
			SetRewardsState(value.Reward);
			chest = value;

			var entity = value.ChestEntity;
			SetLabels(entity != null ? TextService.GetText(entity.Item.Name) : string.Empty, GameLang.OFFER_REWARDS_TAP_TO_CONTINUE);
			return this;
		}

		public RewardsSplash SetLabels(string titleText, string subtitleText)
		{
			// Null labels are stored as empty text.
			title = titleText ?? string.Empty;
			subtitle = subtitleText ?? string.Empty;
			SetDirty();
			return this;
		}

		protected override void OnRepaint()
		{
			base.OnRepaint();

			@_.Title.SetText(title);
			@_.Subtitle.SetText(subtitle);
			@_.Rewards.SetData(rewards);

			var view = @_.Chest;
			if (view != null)
			{
				view.SetVisible(chest != null);
				// The view is shown for any chest, but a new asset is requested only when the
				// chest has an entity.
				if (chest != null && chest.ChestEntity != null)
				{
					view.NextAsset(chest.ChestEntity.view3D);
				}
			}
		}
	}
}
