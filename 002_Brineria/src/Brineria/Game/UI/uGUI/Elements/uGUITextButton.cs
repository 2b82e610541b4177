/*
 * A button marked obsolete that only adds a serialized Text label, readable and writable through a
 * virtual Label property.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Brineria.Collections;
using BRARIMEX;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Elements
{
    [Obsolete()]
    public class uGUITextButton : uGUIButton
    {
        [SerializeField]
        protected Text 		label;

        public uGUITextButton()
        { }

        public virtual Text Label
        {
            get { return label; }
            set { label = value; }
        }
    }
}
