/*
 * Button that mirrors a debug-window cheat entry. OnRepaint copies the cheat's label into the Text
 * and, for toggle cheats, its active state into the Toggle. A click runs the cheat, syncs the
 * toggle and marks the element dirty so the next repaint refreshes the view.
 */
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CheatButton = Brineria.Game.UI.Windows.DebugWindow.Button;
using CheatToggle = Brineria.Game.UI.Windows.DebugWindow.Toggle;

namespace Brineria.Game.UI.uGUI.Elements
{
    /// <summary>
    /// UI кнопка с поддержкой чит кнопки и переключателя.
    /// </summary>
    public class uGUICheatButton : uGUIElement
    {
        #region Variables

        public Text text;
        public Toggle toggle;
        public CheatButton cheat;

        #endregion

        protected override void Awake()
        {
            base.Awake();
            Click += OnClick;
        }

        #region Event's Methods

        protected override void OnRepaint()
        {
            base.OnRepaint();

            if (cheat == null)
                return;

            cheat.Repaint();
            // An empty cheat Text falls back to the cheat's Name.
            text.text = string.IsNullOrEmpty(cheat.Text) ? cheat.Name : cheat.Text;

            var tCheat = cheat as CheatToggle;
            // The toggle graphic is shown only for toggle cheats.
            toggle.graphic.Activate(tCheat != null);
            if(tCheat != null) 
                toggle.isOn = tCheat.Active;
        }

        void OnClick(uGUIElement source)
        {
            if (cheat == null)
                return;

            cheat.Click();

            if(toggle && cheat is CheatToggle)
            {
                toggle.isOn = (cheat as CheatToggle).Active;
            }

            // Requests a repaint so label changes caused by Click appear.
            SetDirty();
        }

        #endregion
    }
}
