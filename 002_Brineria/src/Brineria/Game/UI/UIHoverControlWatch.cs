namespace Brineria.Game.UI
{
    /// <summary>
    /// Each method registers handler e for one UIHoverControl property through WatchProperty and
    /// returns the watch; auto is passed through unchanged.
    /// </summary>
    public static class UIHoverControlWatch
    {
        public static BRARIMEX.Reactive.PropertyWatch HoverType(this global::Brineria.Game.UI.UIHoverControl o, System.ComponentModel.PropertyChangedEventHandler e, bool auto = false) => BRARIMEX.Reactive.NotifyPropertyExtensions.WatchProperty(o, global::Brineria.Game.UI.UIHoverControl.HoverTypeProperty, e, auto);
        public static BRARIMEX.Reactive.PropertyWatch HoverObject(this global::Brineria.Game.UI.UIHoverControl o, System.ComponentModel.PropertyChangedEventHandler e, bool auto = false) => BRARIMEX.Reactive.NotifyPropertyExtensions.WatchProperty(o, global::Brineria.Game.UI.UIHoverControl.HoverObjectProperty, e, auto);
    }

}
