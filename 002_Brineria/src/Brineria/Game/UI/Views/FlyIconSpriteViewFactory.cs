/*
 * A view factory specialized for FlyIconSpriteView, adding no members.
 */
using UnityEngine;
using UnityEngine.UI;
using BRARIMEX;
using Brineria.Game.UI.Views;

namespace Brineria.Game.UI.Views
{
    public class FlyIconSpriteViewFactory : UViewFactory<FlyIconSpriteView>
    {
    }
}
