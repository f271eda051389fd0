/*
 * Checks where StreamLoader finds a file and what it does when there is none. Open prefers a file
 * in the app's base directory over one in isolated storage, and it opens a full path as a plain
 * file. Create writes to storage, either replacing or appending. Load reports through OnComplete,
 * fetches full URLs over HTTP, and gives Failed when nothing answers. An environment variable
 * holding a host address makes it fetch a relative path beside that address.
 */
namespace ca.talvetec.tests.io
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Threading;
    using ca.talvetec.io;
    using ca.talvetec.io.events;
    using ca.talvetec.io.storage;
    using ca.talvetec.mvc.model;
    using Xunit;

    public class StreamLoaderTest
    {
        /// <summary>
        /// Disposing the reader also closes the stream passed in.
        /// </summary>
        private static string Read(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void OpensContentFileBeforeStoredFileAndPlainFileByPath()
        {
            // One unique name is used for the content file, the temp file and the storage entry,
            // so the three sources compete for the same name.
            string name = "iotest-" + Guid.NewGuid().ToString("N") + ".txt";
            string content = Path.Combine(AppContext.BaseDirectory, name);
            string plain = Path.Combine(Path.GetTempPath(), name);
            IsolatedStorage storage = new IsolatedStorage();
            try
            {
                // Passing true creates or replaces the stored file and passing false appends to
                // it, so the two writes give "stored+".
                using (Stream stored = StreamLoader.Create(name, true))
                    stored.Write(Encoding.ASCII.GetBytes("stored"), 0, 6);
                using (Stream appended = StreamLoader.Create(name, false))
                    appended.Write(Encoding.ASCII.GetBytes("+"), 0, 1);
                Assert.Equal("stored+", Read(StreamLoader.Open(name)));

                // Once a file of that name sits in the base directory, Open returns it instead of
                // the stored one, and ResourceLoader reads the same file as bytes.
                File.WriteAllText(content, "content");
                Stream stream = StreamLoader.Open(name);
                Assert.True(stream.CanSeek);
                Assert.Equal("content", Read(stream));
                Assert.Equal("content", Encoding.ASCII.GetString(ResourceLoader.Open(name)));

                File.WriteAllText(plain, "plain");
                // A full path opens that file directly.
                Assert.Equal("plain", Read(StreamLoader.Open(plain)));
            }
            finally
            {
                // All three copies are removed even when an assert fails, so later runs start
                // clean.
                File.Delete(content);
                File.Delete(plain);
                storage.RemoveFile(name);
            }
        }

        [Fact]
        public void SavesUserDataToStorageAndReadsItBack()
        {
            // The game's save (SaveUserDataCommand) and its first read at start-up (App).
            string name = "iotest-" + Guid.NewGuid().ToString("N") + ".xml";
            // The known-types list lets the serializer handle the int[] kept under Scores, and the
            // same list has to be given to Deserialize.
            List<Type> knownTypes = new List<Type> { typeof(int[]) };
            UserDataModel model = new UserDataModel();
            model.Locale = "fr";
            model.SetValue("Scores", new int[] { 5, 9 });
            try
            {
                // For a name found nowhere, Open returns null rather than throwing.
                Assert.Null(StreamLoader.Open(name));

                byte[] bytes = UserDataModel.Serialize(model, knownTypes);
                using (Stream stream = StreamLoader.Create(name, true))
                    stream.Write(bytes, 0, bytes.Length);

                UserDataModel read;
                using (Stream stream = StreamLoader.Open(name))
                    read = UserDataModel.Deserialize(stream, knownTypes);
                Assert.Equal("fr", read.Locale);
                Assert.Equal(new int[] { 5, 9 }, (int[])read.GetValue("Scores"));
            }
            finally
            {
                new IsolatedStorage().RemoveFile(name);
            }
        }

        [Fact]
        public void LoadFallsBackToHttpAndFailsWhenNothingAnswers()
        {
            using (TestHttpServer server = new TestHttpServer())
            {
                StreamCompleteEventArgs result = null;
                ManualResetEventSlim done = new ManualResetEventSlim();
                StreamLoader loader = new StreamLoader();
                loader.OnComplete += (sender, e) => { result = e; done.Set(); };

                // A full URL is fetched over HTTP, and the stream holds the server's echo of the
                // path.
                loader.Load(server.Url + "remote.txt");
                Assert.True(done.Wait(10000));
                Assert.Equal(StreamCompleteState.Completed, result.State);
                Assert.Equal("get:/remote.txt", Read(result.Stream));

                string missing = "iotest-missing-" + Guid.NewGuid().ToString("N") + ".txt";
                // This confirms the name is absent locally before Load tries it.
                Assert.Null(StreamLoader.Open(missing));
                done.Reset();
                loader.Load(missing);
                Assert.True(done.Wait(10000));
                Assert.Equal(StreamCompleteState.Failed, result.State);
                // A failed result still carries the path that was asked for.
                Assert.Equal(missing, result.Path);

                // With the host address set, a relative path is fetched beside it.
                Environment.SetEnvironmentVariable("CATALVETEC_HOST_SOURCE", server.Url + "ClientBin/app.xap");
                // The variable points at ClientBin/app.xap, so the same missing name is now
                // requested as /ClientBin/ followed by the name.
                try
                {
                    done.Reset();
                    loader.Load(missing);
                    Assert.True(done.Wait(10000));
                    Assert.Equal("get:/ClientBin/" + missing, Read(result.Stream));
                }
                finally
                {
                    // Clearing the variable in finally keeps the host address from leaking into
                    // later tests.
                    Environment.SetEnvironmentVariable("CATALVETEC_HOST_SOURCE", null);
                }
            }
        }
    }
}
