/*
 * Supplies IHavePlayer with the result of GetPlayerOrMock on GameService.Active, read again on
 * every access.
 */
using UnityEngine;
using BRARIMEX;
using Brineria.Game.UI.Views;
using Brineria.Components;

namespace Brineria.Game.UI.Windows
{
    public class PlayerViewModel : IHavePlayer
    {
        public Player Player
        {
            get { return GameService.Active.GetPlayerOrMock(); }
        }
    }
}
