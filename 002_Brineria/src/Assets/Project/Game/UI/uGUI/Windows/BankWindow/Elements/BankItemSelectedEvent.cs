/*
 * Event payload carrying the bank bounty entity the player selected.
 */
namespace Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements
{
    using Brineria.Game;
    using UnityEngine;
    using UnityEngine.UI;

    public struct BankItemSelectedEvent
    {
        public PaymentBountyEntity item;
    }
}
