/*
 * Loads an assembly through Plugin and then builds objects from it by type name. The outcome of a
 * load arrives through the OnPluginLoaded or OnPluginLoadFailed event rather than as a return
 * value. A file that is not an assembly is reported with BadImageFormatException and leaves the
 * plugin unloaded.
 */
namespace ca.talvetec.tests.io
{
    using System;
    using System.IO;
    using System.Threading;
    using ca.talvetec.utility;
    using Xunit;

    public class PluginTest
    {
        /// <summary>
        /// Both handlers are attached before Load is called, so an outcome raised during the call
        /// is not missed. The helper waits up to 10 s for either event, returns true only if the
        /// success event fired, and passes the failure's exception out through error.
        /// </summary>
        private static bool Load(Plugin plugin, string path, out Exception error)
        {
            bool loaded = false;
            Exception failure = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            plugin.OnPluginLoaded += sender => { loaded = true; done.Set(); };
            plugin.OnPluginLoadFailed += (sender, p, e) => { failure = e; done.Set(); };
            plugin.Load(path);
            Assert.True(done.Wait(10000));
            error = failure;
            return loaded;
        }

        [Fact]
        public void LoadsAnAssemblyAndCreatesOneOfItsClasses()
        {
            // The stand-in assembly is loaded as a plug-in; none of its types is named in this test.
            string path = Path.Combine(AppContext.BaseDirectory, "stubs.dll");
            // The type name given here is what the argument-only CreateInstance builds later.
            Plugin plugin = new Plugin("System.Windows.Resources.StreamResourceInfo");
            Assert.False(plugin.IsLoaded());

            Exception error;
            Assert.True(Load(plugin, path, out error));
            Assert.True(plugin.IsLoaded());

            // The arguments, a stream and a string, go to that type's constructor. The
            // assembly-name check shows the object came from stubs.dll and not from another loaded
            // assembly with a type of the same name.
            object info = plugin.CreateInstance(new object[] { Stream.Null, "text/plain" });
            Assert.Equal("System.Windows.Resources.StreamResourceInfo", info.GetType().FullName);
            Assert.Equal("stubs", info.GetType().Assembly.GetName().Name);
            // Passing a type name builds that type instead of the one named at construction.
            Assert.NotNull(plugin.CreateInstance("System.Windows.Threading.DispatcherTimer"));
        }

        [Fact]
        public void ReportsAFileThatIsNoAssembly()
        {
            string path = Path.Combine(Path.GetTempPath(), "iotest-" + Guid.NewGuid().ToString("N") + ".dll");
            File.WriteAllText(path, "not an assembly");
            try
            {
                Plugin plugin = new Plugin();
                Exception error;
                Assert.False(Load(plugin, path, out error));
                // The failure event carries the load exception itself.
                Assert.IsType<BadImageFormatException>(error);
                Assert.False(plugin.IsLoaded());
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
