/*
 * Shows how much of one required carving the player holds, as a bar capped at the required count.
 * It also stores whether the collection has all carvings, and PetCardItemView reads that flag to
 * choose its button.
 */
using System;
using Brineria.Game;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Project.Game.UI.uGUI.Elements;

namespace Project.Game.UI.uGUI.Windows.PetJournal
{
    public class CarvingsProgressBar : FilledProgressBar
    {
        public bool enoughCarvings;

        public GameEntityItemView Item
        {
            get { return RequireView<GameEntityItemView>("icon"); }
        }

        public void UpateData(ItemCollectionEntity collection)
        {
            enoughCarvings = collection.HasAllCarvings();
            UpateData(collection.RequiredCarving());
        }

        public void UpateData(GameEntityCount requiredCarving)
        {
            var entity = requiredCarving.entity;
            var haveResource = ResourceDataExt.HaveCount(entity);
            // Clamping keeps the bar from overfilling: holding 7 of a required 5 shows 5 of 5.
            var progressValue = Math.Min(haveResource, requiredCarving.count);

            Item.SetData(entity);
            SetProgress(progressValue, requiredCarving.count);
        }
    }
}
