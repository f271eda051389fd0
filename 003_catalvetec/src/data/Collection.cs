/*
 * List that raises CollectionChanged when items are added, removed or replaced.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ca.talvetec.data {
	public class Collection<T> : ObservableCollection<T> {
		/// <summary>
		/// Adds the items in order, one Add each, so every item raises its own Add notification.
		/// </summary>
		public void AddRange(IEnumerable<T> items) {
			foreach(T item in items)
				Add(item);
		}
	}
}
