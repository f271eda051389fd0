/*
 * Base of the bindable data objects: a data contract that raises PropertyChanged, where a null name
 * means that every property changed.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ca.talvetec.types {
	[DataContract]
	public class BaseDataObject : INotifyPropertyChanged {
		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged(string name) {
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}
}
