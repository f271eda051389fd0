/*
 * List that raises CollectionChanged when items are added, removed or replaced.
 */
using System.Collections.ObjectModel;

namespace ca.talvetec.data {
	public class Collection<T> : ObservableCollection<T> {
	}
}
