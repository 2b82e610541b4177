using Brineria.Game.Trades;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game.Controllers
{
    /// <summary>
    /// Represents a command that calls into the engine to perform a specific task.
    /// </summary>
    public sealed class OfferAction : ABTestAction
    {
        public CollectionActionType actionType;
        public DynamicArray<string> values;

        /// <summary>
        /// Executes this action
        /// </summary>
        /// <param name="gameService"></param>
        public override void Execute(GameService gameService)
        {
            var collectionAction = new OfferCollectionAction( this );
            collectionAction.Execute( gameService );
            // Offers are invalidated after every execute, even if no offer matched a value.
            OffersManager.Mono.Invalidate();
        }

        public override bool Union(ABTestAction action)
        {
            var oa = action as OfferAction;
            // Only actions of the same type merge; their value sets are joined without duplicates.
            if (oa == null || oa.actionType != actionType)
                return false;

            for( int i = 0; i < oa.values.size; i++)
            {
                values.AddUniqueObject( oa.values.array[i] );
            }

            return true;
        }
    }
}
