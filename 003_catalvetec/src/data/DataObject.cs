/*
 * Key–value store for data binding: values live in one dictionary, and SetValue, AppendDictionary
 * and the Dictionary setter raise change notifications, passing null for whole-dictionary changes.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

using ca.talvetec.types;

namespace ca.talvetec.data {
	[DataContract]
	public class DataObject : BaseDataObject {
		private Dictionary<string,object> mDictionary = null;

		[DataMember]
		public Dictionary<string,object> Dictionary {
			get {
				return mDictionary;
			}

			set {
				mDictionary = value;
				NotifyPropertyChanged(null);
			}
		}

		public DataObject() {
			mDictionary = new Dictionary<string, object>();
		}

		public object GetValue(string name) {
			try {
				// A missing key lands in the catch and gives null.
				return mDictionary[name];
			} catch {}
			return null;
		}

		public void SetValue(string name, object value) {
			if(mDictionary == null)
				mDictionary = new Dictionary<string, object>();

			// Setting null removes the key, so SetValue never stores null.
			if(value == null)
				mDictionary.Remove(name);
			else
				mDictionary[name] = value;
			NotifyPropertyChanged(name);
		}

		public void AppendDictionary(IDictionary<string, object> dictionary) {
			if(dictionary != null && dictionary.Count > 0) {
				foreach(KeyValuePair<string, object> item in dictionary) {
					// Existing keys are overwritten and new ones are added, with one notification
					// for the whole batch.
					if(mDictionary.ContainsKey(item.Key))
						mDictionary[item.Key] = item.Value;
					else
						mDictionary.Add(item.Key, item.Value);
				}
				NotifyPropertyChanged(null);
			}
		}

		/// <summary>
		/// Raises no change notification.
		/// </summary>
		public void Clear() {
			mDictionary.Clear();
		}
	}
}
