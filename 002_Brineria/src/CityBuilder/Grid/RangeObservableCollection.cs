/*
 * Adds a batch of items to an observable collection and raises one Add notice for all of them,
 * instead of one notice per item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace CityBuilder.Grid
{
	/// <summary>
	/// An observable collection that adds many items with one change notice.
	/// </summary>
	public class RangeObservableCollection<T> : ObservableCollection<T>
	{
		public void AddRange(IEnumerable<T> items)
		{
			if (items == null) return;
			CheckReentrancy();
			int start = Count;
			var added = new List<T>(items);
			// Copying the items first lets an empty sequence return without raising any notice.
			if (added.Count == 0) return;
			foreach (var item in added)
				Items.Add(item);
			OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
			OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
			// The notice's start index is the old Count: adding 3 items to 5 reports index 5.
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)added, start));
		}
	}
}
