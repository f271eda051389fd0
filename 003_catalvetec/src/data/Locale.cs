/*
 * Loads translated strings from a file of key=value lines into the inherited dictionary and fills
 * numbered placeholders on lookup. Import clears the old entries and sets LocaleCode at once.
 * Values are stored only when the loader's OnComplete handler runs, which may be after Import
 * returns.
 */
using System;
using System.IO;
using System.Collections.Generic;

using ca.talvetec.io;
using ca.talvetec.types;
using ca.talvetec.io.events;

namespace ca.talvetec.data {
	public class Locale : DataObject {
		public const string PropertyLocaleCode = "LocaleCode";
		private string mLocaleCode = null;

		private void OnStreamCompleted(object sender, StreamCompleteEventArgs e) {
			((StreamLoader)sender).OnComplete -= OnStreamCompleted;
			if(e.State == StreamCompleteState.Completed) {
				StreamReader stream = new StreamReader(e.Stream);
				while(!stream.EndOfStream) {
					string line = stream.ReadLine();
					// Lines starting with # are skipped and lines without '=' are ignored; the
					// split is at the first '=', so values may themselves contain '='.
					if(!line.StartsWith("#")) {
						int pos = line.IndexOf('=');
						if(pos != -1) {
							string key = line.Substring(0, pos);
							string value = line.Substring(pos + 1);
							SetValue(key, value);
						}
					}
				}
				e.Stream.Close();
			}
		}

		public string LocaleCode {
			get {
				return mLocaleCode;
			}

			set {
				mLocaleCode = value;
				NotifyPropertyChanged(PropertyLocaleCode);
			}
		}

		public void Import(string path, string localeCode) {
			Dictionary.Clear();

			StreamLoader loader = new StreamLoader();
			loader.OnComplete += OnStreamCompleted;
			loader.Load(path);

			LocaleCode = localeCode;
		}

		public string GetValue(string name, string[] param) {
			string value = (string)GetValue(name);
			if(value != null && param != null)
				for(int i = 0; i < param.Length; i++)
					value = value.Replace("{"+i+"}", param[i]);
			return value;
		}
	}
}
