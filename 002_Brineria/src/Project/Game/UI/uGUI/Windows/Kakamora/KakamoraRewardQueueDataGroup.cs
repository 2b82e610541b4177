/*
 * Data group that renders the reward collection's ItemCount entries with
 * KakamoraRewardQueueItemView; it adds nothing to ConstDataGroup.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.WorldMap;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.Game.UI.uGUI.Windows.Kakamora
{
	public class KakamoraRewardQueueDataGroup : ConstDataGroup<KakamoraRewardQueueItemView, Brineria.Game.ItemCount>
	{
	}
}
