/*
 * Extension methods create a PropertyWatch for an INotifyPropertyChanged subject, either for one
 * named property or with a null name. PropertyChangedEventArgs<T> also carries the new value as
 * Now.
 */
using System.ComponentModel;

namespace BRARIMEX.Reactive
{

    public static class NotifyPropertyExtensions
    {
        public static PropertyWatch WatchAnyProperty(this INotifyPropertyChanged subject, PropertyChangedEventHandler action, bool autoRefresh = false)
        {
            // Passes null in place of the property name, with the subject, the autoRefresh flag
            // and the handler in the same order as WatchProperty.
            return new PropertyWatch(null, subject, autoRefresh, action);
        }

        public static PropertyWatch WatchProperty(this INotifyPropertyChanged subject, string propertyName, PropertyChangedEventHandler action, bool autoRefresh = false)
        {
            return new PropertyWatch(propertyName, subject, autoRefresh, action);
        }
    }

    public class PropertyChangedEventArgs<T> : PropertyChangedEventArgs
    {
        public PropertyChangedEventArgs(string propertyName, T now) : base(propertyName)
        {
            this.Now = now;
        }

        public T Now { get; private set; }
    }

}
