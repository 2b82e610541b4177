/*
 * Toggles payment bounty entities from the bank and other payment lists on or off through the
 * shared collection action logic, then emits IapActionExecuted on the game context.
 */
using System;
using System.Collections;
using BRARIMEX.Collections;

namespace Brineria.Game.Controllers
{
    public sealed class IapAction : CollectionABTestActionBase
    {
        public static readonly Brineria.MVCS.EventID IapActionExecuted = "IapActionExecuted";

        public IapAction()
        {
        }

        public override void Execute(GameService gameService)
        {
            base.Execute(gameService);

            // Emitted after all toggling, so listeners see the final enabled states.
            Brineria.MVCS.EventDispatcherExtensions.EmitID(MVCS.Context.Game, IapActionExecuted);
        }
        protected override void SetActive(object value, bool enabled)
        {
            // Items that are not PaymentBountyEntity are ignored.
            PaymentBountyEntity obj = value as PaymentBountyEntity;
            if (obj != null)
            {
                obj.enabled = enabled;
            }
        }
        protected override IEnumerable GetCollection()
        {
            // Rents a pooled array and fills it from both payment lists; ReturnCollection gives it
            // back.
            DynamicArray<object> result = DynamicArray<object>.Lazy.Get();
            GameData.BankIAPs.CopyTo(result);
            GameData.OtherPayments.CopyTo(result);

            return result;
        }
        protected override void ReturnCollection(IEnumerable repository)
        {
            DynamicArray<object> array = repository as DynamicArray<object>;
            if (array != null)
            {
                DynamicArray<object>.Lazy.Return(array);
            }
        }
    }
}
