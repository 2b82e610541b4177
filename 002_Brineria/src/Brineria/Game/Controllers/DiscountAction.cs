/*
 * Defines an A/B test action that forces discounts by integer id and merges with other discount
 * actions. Execute passes the whole action to DiscountsManager.Mono.ForceDiscount.
 */
using Brineria.Game.Trades;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game.Controllers
{
    /// <summary>
    /// Represents a command that calls into the engine to perform a specific task.
    /// </summary>
    public sealed class DiscountAction : ABTestAction
    {
        public enum DiscountActionType
        {
            None,
            Apply,
            Unapply
        }

        public DynamicArray<int> values;

        public DiscountActionType actionType;

        /// <summary>
        /// Executes this action
        /// </summary>
        /// <param name="gameService"></param>
        public override void Execute(GameService gameService)
        {
            DiscountsManager.Mono.ForceDiscount( this );
        }

        public override bool Union(ABTestAction action)
        {
            var da = action as DiscountAction;
            if (da == null)
                return false;

            // Apply and Unapply cancel out: the incoming ids are removed from this action's list
            // and the incoming action counts as absorbed. Example: Apply [1, 2, 3] united with
            // Unapply [2] leaves Apply [1, 3]. Any other mismatch, such as None with Apply, is
            // refused.
            if ( da.actionType != this.actionType )
            {
                bool union = this.actionType == DiscountActionType.Apply && da.actionType == DiscountActionType.Unapply;
                union |= this.actionType == DiscountActionType.Unapply && da.actionType == DiscountActionType.Apply;
                if ( union )
                {
                    for (int i = 0; i < da.values.size; i++)
                    {
                        values.RemoveObject( da.values.array[i]);
                    }
                    return true;
                }
                return false;
            }

            // With the same type, the incoming ids are added without duplicates.
            for (int i = 0; i < da.values.size; i++)
            {
                values.AddUniqueObject( da.values.array[i] );
            }

            return true;
        }
    }
}
