/*
 * Plain data for one info banner: an optional timer contract, the banner asset, texts and a click
 * callback, read by InfoBannerWindow while the banner is shown.
 */
using System;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.UI.uGUI;
using UnityEngine;
using Brineria.UI;
using Brineria.Game.Commands;

namespace Project.Game.UI.uGUI.Windows.InfoBanner {
    public class InfoBannerData {
        public Brineria.Game.PlayerGameContract timer;
        public Brineria.ResourceSystem.AssetUri banner;
        public string title;
        public string buttonLabel;
        public Action onButtonClick;
        public string promoLabel;
    }
}
