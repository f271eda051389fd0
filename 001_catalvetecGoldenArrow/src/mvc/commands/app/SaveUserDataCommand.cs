/*
 * Serializes AppModel's user data with the same known types App uses when reading it back, and
 * writes the bytes to UserData.xml. The int[] entry matches PlayerModel's per-level score arrays.
 * Nothing is written if serialization returns null or the created stream is null or not writable.
 */
using System.Collections.Generic;
using ca.talvetec.io;
using ca.talvetec.mvc.events.app;
using ca.talvetec.mvc.model;
using ca.talvetec.view.mvc;

namespace ca.talvetec.GoldenArrow.mvc.commands.app
{
    public class SaveUserDataCommand : ICommand
    {
        public void Execute(EventDispatcher e)
        {
            SaveUserDataEvent evt = (SaveUserDataEvent)e;

            List<System.Type> knownTypes = new List<System.Type>();
            knownTypes.Add(typeof(ca.talvetec.GoldenArrow.mvc.model.OptionsModel));
            knownTypes.Add(typeof(ca.talvetec.GoldenArrow.mvc.model.PlayerModel));
            knownTypes.Add(typeof(int[]));

            byte[] bytes = UserDataModel.Serialize(AppModel.Instance.UserData, knownTypes);

            if (bytes != null)
            {
                System.IO.Stream stream = StreamLoader.Create("UserData.xml", true);
                if (stream != null && stream.CanWrite)
                {
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Close();
                }
            }
        }
    }
}
