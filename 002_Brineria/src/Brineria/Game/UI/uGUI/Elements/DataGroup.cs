/*
 * Gives each item view and its data type concrete Const and regular data group classes, and adds a
 * helper that flies every shown resource count to the HUD. The extension methods walk itemViews
 * and call FlyToHUD on each, passing the optional receiver on. Views with a Void item, or views
 * that are inactive, add nothing to the animation.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.Jobs;
using Brineria.Game.UI.uGUI.Windows;
using UnityEngine;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.UI;
using BRARIMEX.Utility;
using UnityEngine.UI;
using Assets.Project.Game.UI.uGUI.Elements;

namespace Brineria.Game.UI.uGUI.Elements
{
    /// <summary>
    /// The empty subclasses give each generic pairing a concrete type of its own.
    /// </summary>
    public class ProbableRewardItemConstDataGroup : ConstDataGroup<ProbableRewardItemItemView, ProbableRewardItem>
    {

    }

    public class ProbableRewardItemDataGroup : DataGroup<ProbableRewardItemItemView, ProbableRewardItem>
    {
    }

    public class GameEntityCountConstDataGroup : ConstDataGroup<GameEntityCountItemView, GameEntityCount>
    {
    }

    public class GameEntityCountDataGroup : DataGroup<GameEntityCountItemView, GameEntityCount>
    {
    }

    public class GameEntityTransferConstDataGroup : ConstDataGroup<GameEntityTransferItemView, GameEntityTransfer>
    {
    }

    public class GameEntityTransferDataGroup : DataGroup<GameEntityTransferItemView, GameEntityTransfer>
    {

    }

    public class GameEntityConstDataGroup : ConstDataGroup<GameEntityItemView, GameEntity>
    {
    }
    
    public class GameEntityDataGroup : DataGroup<GameEntityItemView, GameEntity>
    {

    }

    
    public static class DataGroupExtensions
    {
        /// <summary>
        /// Same as the transfer overload below; an empty group plays no animation at all.
        /// </summary>
        public static void ShowCollectResourceAnimation(this GenericDataGroup<GameEntityCountItemView, GameEntityCount> dataGroup, IFlyResourcesReceiver receiver = null)
        {
            foreach (var itemView in dataGroup.itemViews)
            {
                itemView.FlyToHUD(receiver);
            }
        }

        public static void ShowCollectResourceAnimation(this GenericDataGroup<GameEntityTransferItemView, GameEntityTransfer> dataGroup, IFlyResourcesReceiver receiver = null)
        {
            foreach (var itemView in dataGroup.itemViews)
            {
                itemView.FlyToHUD(receiver);
            }
        }
    }
}
