/*
 * Defines a data-contract model whose single Locale property is stored in the DataObject under the
 * key "Locale", plus static helpers that serialize it to bytes and back through DataSerializer.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Collections.Generic;

using ca.talvetec.data;
using ca.talvetec.io.serializer;

namespace ca.talvetec.mvc.model
{
    [DataContract]
    public class UserDataModel : DataObject
    {
        #region Public Properties

        [DataMember]
        public string Locale
        {
            get { return (string)GetValue("Locale"); }
            set { SetValue("Locale", value); }
        }

        #endregion

        #region Public static methods

        public static byte[] Serialize(UserDataModel model, IEnumerable<Type> knownTypes)
        {
            try
            {
                return DataSerializer.Serialize(model, knownTypes);
            }
            catch { }
            // Any exception from the serializer is swallowed here, so callers must treat null as
            // failure.
            return null;
        }

        public static UserDataModel Deserialize(Byte[] serializedObject)
        {
            // Passes no known types; a null array makes the MemoryStream constructor throw here,
            // outside the try below.
            return Deserialize(new MemoryStream(serializedObject), null);
        }

        public static UserDataModel Deserialize(Stream stream, IEnumerable<Type> knownTypes)
        {
            try
            {
                return (UserDataModel)DataSerializer.Deserialize(typeof(UserDataModel), stream, knownTypes);
            }
            catch { }
            // A failed read or a stream holding another type gives null rather than an exception.
            return null;
        }

        #endregion
    }
}
