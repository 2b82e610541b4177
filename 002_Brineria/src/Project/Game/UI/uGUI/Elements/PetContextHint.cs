/*
 * Fills a hint for a job entity wrapped in a live value. The entity of the first price entry
 * supplies the hint data, and the job's player level condition decides whether the description or
 * a lock message is shown. Missing data, a null job or an empty price list leave the hint
 * unchanged.
 */
using Brineria;
using Brineria.Game;
using Brineria.Game.Jobs;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.UI;
using BRARIMEX;
using BRARIMEX.UI;
using UnityEngine;

namespace Project.Game.UI.uGUI.Elements
{
    public class PetContextHint : GameEntityHint
    {
        public override void UpdateHint(object data)
        {
            var liveValueEntity =  data as ILiveValue<JobEntity>;
            if (liveValueEntity == null)
                return;

            var entity = liveValueEntity.Value;
            if (entity == null)
                return;

            if (entity.price.Count == 0)
                return;

            var priceEntity = entity.price[0].entity;
            SetHintData(priceEntity);

            var lockedLevel = entity.conditionEntities.PlayerLevelCondition();
            var player = GameService.ActivePlayer;
            // Example: a condition level of 10 locks the hint for a player at level 7, but not for
            // a player at level 10.
            var isLocked = lockedLevel > player.Level;
            if (isLocked)
            {
                view._.LockText.SetText(TextService.CraftContext.LockedByLevel(lockedLevel));
            }

            view._.DescriptionText.Activate(!isLocked);
            view._.LockText.Activate(isLocked);
        }
    }
}
