/*
 * Watch helpers for PlacingWrapper. Each extension subscribes a PropertyChanged handler to one
 * property, RootGameObject or BuildingModelGameObject, by passing the matching property key and
 * the auto flag to WatchProperty, and it returns the resulting PropertyWatch.
 */
namespace CityBuilder.Buildings.Wrappers
{
    public static class PlacingWrapperWatch
    {
        public static BRARIMEX.Reactive.PropertyWatch RootGameObject(this global::CityBuilder.Buildings.Wrappers.PlacingWrapper o, System.ComponentModel.PropertyChangedEventHandler e, bool auto = false) => BRARIMEX.Reactive.NotifyPropertyExtensions.WatchProperty(o, global::CityBuilder.Buildings.Wrappers.PlacingWrapper.RootGameObjectProperty, e, auto);
        public static BRARIMEX.Reactive.PropertyWatch BuildingModelGameObject(this global::CityBuilder.Buildings.Wrappers.PlacingWrapper o, System.ComponentModel.PropertyChangedEventHandler e, bool auto = false) => BRARIMEX.Reactive.NotifyPropertyExtensions.WatchProperty(o, global::CityBuilder.Buildings.Wrappers.PlacingWrapper.BuildingModelGameObjectProperty, e, auto);
    }

}
