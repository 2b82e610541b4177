/*
 * Bank tab identifiers are numbered by declaration order, so None is 2, not 0, and a
 * default-valued field means Coins.
 */
using BRARIMEX.Collections;
using UnityEngine;

using BRARIMEX;
using UnityEngine.Events;
using UnityEngine.UI;
using Brineria.UI;
using Brineria.UI.uGUI;
using TMPro;

using ParadoxNotion.Design;
using Brineria.Motion;
using Brineria.UI.Controls;
using ParadoxNotion;

namespace Brineria.Game.UI.uGUI.Windows.BankWindow {
    public enum BankTabId {
        Coins,
        Money,
        None,
        Offers,
    }
}
