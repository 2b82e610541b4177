using Brineria.Game.UI.Flyers;
using Brineria.ResourceSystem;
using Brineria.UI.uGUI.Flyers;
using UnityEngine;

namespace Project.Game.Commands
{
    public struct PaymentErrorEvent
    {
        public Brineria.Game.PaymentErorr error;
    }

}
