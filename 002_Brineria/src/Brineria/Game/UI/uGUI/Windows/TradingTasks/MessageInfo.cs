/*
 * Data for one trading task message: a hero icon asset, the text and a ProfId.
 */
using Brineria.ResourceSystem;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace Brineria.Game.UI.uGUI.Windows.TradingTasks
{
    public struct MessageInfo
    {
        public AssetUri heroIcon;
        public string message;
        public int profId;
    }
}
