using System.ComponentModel;

using BRARIMEX.Reactive;

namespace Brineria.Game
{
    /// <summary>
    /// This class defines property-changed notification extensions to be used by
    /// PlayerX classes. These extensions return a watcher instance.
    /// </summary>
    public static class PlayerObjectExtensions
    {
        /// <summary>
        /// Enable notifications when the value of PlayerBuilding.Contract is changed.
        /// 
        /// <code>
        /// public void OnContractChanged(object sender, PropertyChangedEventArgs e)
        /// {
        /// }
        /// </code>
        /// </summary>
        [System.Obsolete("use PlayerContractQueue.ActiveContract")]
        public static PropertyWatch Contract(
            this PlayerBuilding o, PropertyChangedEventHandler callback, bool auto = false)
        {
            // Each watcher subscribes the callback to one named property of the target. The auto
            // flag is passed through to WatchProperty unchanged.
            return o.WatchProperty(PlayerBuilding.ContractProperty, callback, auto);
        }

        /// <summary>
        /// Enable notifications when the value of PlayerBuilding.IsOpen is changed.
        /// 
        /// <code>
        /// public void OnIsOpenChanged(object sender, PropertyChangedEventArgs e)
        /// {
        /// }
        /// </code>
        /// </summary>
        public static PropertyWatch IsOpen(
            this PlayerBuilding o, PropertyChangedEventHandler callback, bool auto = false)
        {
            return o.WatchProperty(PlayerBuilding.IsOpenProperty, callback, auto);
        }

        /// <summary>
        /// Enable notifications when the value of PlayerBuilding.HasBase is changed.
        /// 
        /// <code>
        /// public void OnHasBaseChanged(object sender, PropertyChangedEventArgs e)
        /// {
        /// }
        /// </code>
        /// </summary>
        public static PropertyWatch HasBase(
            this PlayerBuilding o, PropertyChangedEventHandler callback, bool auto = false)
        {
            return o.WatchProperty(PlayerBuilding.HasBaseProperty, callback, auto);
        }

        /// <summary>
        /// Enable notifications when the value of PlayerBuilding.Floors is changed.
        /// 
        /// <code>
        /// public void OnFloorsChanged(object sender, PropertyChangedEventArgs e)
        /// {
        /// }
        /// </code>
        /// </summary>
        public static PropertyWatch Floors(
            this PlayerBuilding o, PropertyChangedEventHandler callback, bool auto = false)
        {
            return o.WatchProperty(PlayerBuilding.FloorsProperty, callback, auto);
        }

        /// <summary>
        /// Enable notifications when the value of PlayerBuilding.ContractMaxLevel is changed.
        /// 
        /// <code>
        /// public void OnContractMaxLevelChanged(object sender, PropertyChangedEventArgs e)
        /// {
        /// }
        /// </code>
        /// </summary>
        public static PropertyWatch ContractMaxLevel(
            this PlayerBuilding o, PropertyChangedEventHandler callback, bool auto = false)
        {
            return o.WatchProperty(PlayerBuilding.ContractMaxLevelProperty, callback, auto);
        }

        /// <summary>
        /// Enable notifications when the value of PlayerBuilding.State is changed.
        /// 
        /// <code>
        /// public void OnStateChanged(object sender, PropertyChangedEventArgs e)
        /// {
        /// }
        /// </code>
        /// </summary>
        public static PropertyWatch State(
            this PlayerBuilding o, PropertyChangedEventHandler callback, bool auto = false)
        {
            return o.WatchProperty(PlayerBuilding.StateProperty, callback, auto);
        }

        /// <summary>
        /// Enable notifications when the value of PlayerContractQueue.PeekContact is changed.
        /// 
        /// <code>
        /// public void OnPeekContactChanged(object sender, PropertyChangedEventArgs e)
        /// {
        /// }
        /// </code>
        /// </summary>
        public static PropertyWatch PeekContact(
            this PlayerContractQueue o, PropertyChangedEventHandler callback, bool auto = false)
        {
            // The property key here is PEEK_CONTRACT, although the method is named PeekContact.
            return o.WatchProperty(PlayerContractQueue.PEEK_CONTRACT, callback, auto);
        }

        /// <summary>
        /// Enable notifications when the value of PlayerStorage.Items is changed.
        /// 
        /// <code>
        /// public void OnItemsChanged(object sender, PropertyChangedEventArgs e)
        /// {
        /// }
        /// </code>
        /// </summary>
        public static PropertyWatch Items(
            this PlayerStorage o, PropertyChangedEventHandler action, bool auto = false)
        {
            // Storage watchers pass the handler on as "action"; it behaves the same way as the
            // callback parameter above.
            return o.WatchProperty(PlayerStorage.ITEMS_PROPERTY, action, auto);
        }

        /// <summary>
        /// Enable notifications when the value of PlayerStorage.Level is changed.
        /// 
        /// <code>
        /// public void OnLevelChanged(object sender, PropertyChangedEventArgs e)
        /// {
        /// }
        /// </code>
        /// </summary>
        public static PropertyWatch Level(
            this PlayerStorage o, PropertyChangedEventHandler action, bool auto = false)
        {
            return o.WatchProperty(PlayerStorage.LEVEL_PROPERTY, action, auto);
        }
    }
}
