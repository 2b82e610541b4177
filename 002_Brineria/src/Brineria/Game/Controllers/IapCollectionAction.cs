/*
 * Applies tag or id collection actions to the bank IAP entries, toggling
 * PaymentBountyEntity.enabled.
 */
using System.Collections;
using BRARIMEX.Collections;

namespace Brineria.Game.Controllers
{
    /// <summary>
    /// Represents a <see cref="CollectionActionBase"/> that applies to IAPs.
    /// </summary>
    public sealed class IapCollectionAction : CollectionActionBase
    {
        public IapCollectionAction()
        {
        }

        public override void Execute(GameService gameService)
        {
            base.Execute( gameService );
        }

        protected override void SetActive(object value, bool enabled)
        {
            // Entries that are not PaymentBountyEntity are ignored.
            var bounty = value as PaymentBountyEntity;
            if (bounty != null)
                bounty.enabled = enabled;
        }

        /// <summary>
        /// Borrows a pooled array and fills it from GameData.BankIAPs; the base Execute returns it
        /// through ReturnCollection after each value.
        /// </summary>
        protected override IEnumerable GetCollection()
        {
            var bounties = DynamicArray<object>.Lazy.Get();
            GameData.BankIAPs.CopyTo( bounties );
            return bounties;
        }

        protected override void ReturnCollection(IEnumerable repository)
        {
            var array = repository as DynamicArray<object>;
            if (array != null)
            {
                DynamicArray<object>.Lazy.Return( array );
            }
        }
    }
}
