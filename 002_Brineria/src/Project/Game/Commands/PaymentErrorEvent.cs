/*
 * Event payload carrying a payment error value.
 */
using Brineria.ResourceSystem;
using UnityEngine;

namespace Project.Game.Commands
{
    public struct PaymentErrorEvent
    {
        public Brineria.Game.PaymentErorr error;
    }

}
