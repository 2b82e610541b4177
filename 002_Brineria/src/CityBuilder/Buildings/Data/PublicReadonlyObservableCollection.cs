using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace CityBuilder.Buildings.Data
{
    /// <summary>
    /// A read-only view of an observable collection that lets anyone follow its changes.
    /// </summary>
    public class PublicReadonlyObservableCollection<T> : ReadOnlyObservableCollection<T>
    {
        public PublicReadonlyObservableCollection(ObservableCollection<T> list) : base(list)
        {
        }

        public event NotifyCollectionChangedEventHandler OnCollectionChanged
        {
            add { CollectionChanged += value; }
            remove { CollectionChanged -= value; }
        }
    }
}
