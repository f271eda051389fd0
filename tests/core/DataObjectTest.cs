/*
 * Checks DataObject's change notifications: a single key notifies with its own name, and
 * whole-dictionary changes notify with a null name, which INotifyPropertyChanged reads as every
 * property having changed.
 */
namespace ca.talvetec.tests.core
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using ca.talvetec.data;
    using Xunit;

    public class DataObjectTest
    {
        /// <summary>
        /// Subscribe before the calls under test; the returned list fills as events arrive, in the
        /// order they are raised.
        /// </summary>
        private static List<string> Watch(DataObject data)
        {
            List<string> changed = new List<string>();
            ((INotifyPropertyChanged)data).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            return changed;
        }

        [Fact]
        public void SetValueStoresAndNotifiesByName()
        {
            DataObject data = new DataObject();
            List<string> changed = Watch(data);

            data.SetValue("Score", 12);
            // Setting null removes the key instead of storing null, as the ContainsKey assertion
            // shows, yet it still notifies by name.
            data.SetValue("Score", null);

            Assert.Equal(new[] { "Score", "Score" }, changed);
            Assert.Null(data.GetValue("Score"));
            Assert.False(data.Dictionary.ContainsKey("Score"));
        }

        [Fact]
        public void WholeDictionaryChangesNotifyWithNull()
        {
            DataObject data = new DataObject();
            data.SetValue("a", 1);
            List<string> changed = Watch(data);

            data.AppendDictionary(new Dictionary<string, object> { { "a", 2 }, { "b", 3 } });
            data.AppendDictionary(new Dictionary<string, object>());
            Assert.Equal(2, data.GetValue("a"));
            Assert.Equal(3, data.GetValue("b"));

            data.Dictionary = new Dictionary<string, object> { { "c", 4 } };

            // There are three whole-dictionary calls but only two nulls, so the empty append is
            // expected to raise nothing.
            Assert.Equal(new string[] { null, null }, changed);
            Assert.Equal(4, data.GetValue("c"));
            Assert.Null(data.GetValue("a"));
        }
    }
}
