using Brineria.Game.UI.Symbols;
using Brineria.Motion;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Elements
{
    /// <summary>
    /// UI кнопка контекстного меню. Содержит 
    /// денежный знак, иконку предмета, прогрессион(для построек).
    /// </summary>
    public class uGUIContextButton : uGUIContextButtonBase
    {
        #region Variables

        public Text priceText;
        public Image icon;
        public Slider progress;
        public Text progressText;

        #endregion
    }
}
