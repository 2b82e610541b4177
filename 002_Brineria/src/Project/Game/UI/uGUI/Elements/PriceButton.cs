/*
 * A button that exposes its load and default child objects and a price group looked up by name.
 * Initialize registers a handler so that each item view the price group registers shows its value
 * as a raw number.
 */
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.UI;
using BRARIMEX.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Project.Game.UI.uGUI.Elements
{
    public class PriceButton : AnimatedButton
    {
        public GameObject LoadButton
        {
            get { return this["load-button"]; }
        }

        public GameObject DefaultButton
        {
            get { return this["default-button"]; }
        }

        public GameEntityCountDataGroup Price
        {
            get { return this.RequireView<GameEntityCountDataGroup>("price-group"); }
        }

        public override void Initialize()
        {
            base.Initialize();

            Price.RegisterItemViewHandler += item =>
            {
                item.valueFormat = ValueFormat.RawNumber;
            };
        }
    }
}
