/*
 * Renders one reward queue entry: the icon, plus a check mark, a line and full opacity once the
 * player owns enough of the item, otherwise dimmed to 0.25 alpha. ShowOpenAnimation forces the
 * owned state when collection progress changes.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;
using UnityEngine.UI;
using UnityEngine;

namespace Project.Game.UI.uGUI.Windows.Kakamora
{
	public class KakamoraRewardQueueItemView : ItemRenderer<Brineria.Game.ItemCount, KakamoraRewardQueueItemView.Links>
	{
		public override void SetData(Brineria.Game.ItemCount data)
		{
			base.SetData(data);

			var item = (Brineria.Game.GameEntity)data;
			Brineria.ResourceSystem.GameResources.NextOverrideSprite(@_.Icon, data.Item);
			// isLocked is true when the owned count reaches the required count; with 3 required,
			// owning 3 shows the entry opened and owning 2 dims it.
			var isLocked = item.HaveCount() >= (long)(data.Count);
			SwitchState(isLocked);
		}

		private void SwitchState(bool isOpened)
		{
			UnityTools.Activate(@_.Check, isOpened);
			UnityTools.Activate(@_.Line, isOpened);
			@_.DefaultCanvasGroup.alpha = isOpened ? 1f : .25f;
		}

		public void ShowOpenAnimation()
		{
			SwitchState(true);
		}

		public class Links : UILinksStore
		{
			public ImageQuick Icon { get { return GetComponentByObject<ImageQuick>("icon"); } }
			public GameObject Check { get { return this["check"]; } }
			public GameObject Line { get { return this["line"]; } }
			public CanvasGroup DefaultCanvasGroup { get { return GetComponentByObject<CanvasGroup>("default"); } }
		}
	}
}
