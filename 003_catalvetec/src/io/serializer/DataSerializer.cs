using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ca.talvetec.io.serializer
{
    /*
     * Data contract (XML) serialisation of a model to bytes and back, with the extra types its
     * members may hold.
     */
    public static class DataSerializer
    {
        public static byte[] Serialize(object obj, IEnumerable<Type> knownTypes)
        {
            DataContractSerializer serializer = new DataContractSerializer(obj.GetType(), knownTypes);
            MemoryStream stream = new MemoryStream();
            serializer.WriteObject(stream, obj);
            return stream.ToArray();
        }

        public static object Deserialize(Type type, Stream stream, IEnumerable<Type> knownTypes)
        {
            DataContractSerializer serializer = new DataContractSerializer(type, knownTypes);
            return serializer.ReadObject(stream);
        }
    }
}
