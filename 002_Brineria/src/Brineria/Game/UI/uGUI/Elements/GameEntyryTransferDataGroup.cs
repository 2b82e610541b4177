/*
 * Pairs the entity transfer item view with GameEntityTransfer data through the generic DataGroup
 * base.
 */
using Brineria.Game;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI.uGUI;
using Brineria.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.UIComponents;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Elements
{
	public class GameEntyryTransferDataGroup : DataGroup<GameEntityTransferItemView, GameEntityTransfer>
	{
	}
}
