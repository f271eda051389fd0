/*
 * Loads a plugin assembly asynchronously and creates objects from it by type name. Load clears any
 * earlier assembly, remembers the path and starts a StreamLoader; its completion handler either
 * passes the stream to LoadPlugin on the dispatcher thread or raises OnPluginLoadFailed.
 * LoadPlugin loads the assembly, closes the stream and raises OnPluginLoaded or
 * OnPluginLoadFailed. The CreateInstance overloads use the plugin's assembly once one is loaded
 * and fall back to Type.GetType otherwise, returning null instead of throwing when a type can't be
 * found or built.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;

using ca.talvetec.io;
using ca.talvetec.io.events;


namespace ca.talvetec.utility
{
    public class Plugin
    {
        public delegate void OnPluginLoadedDelegate(object sender);
        public event OnPluginLoadedDelegate OnPluginLoaded;

        public delegate void OnPluginLoadFailedDelegate(object sender, string path, Exception error);
        public event OnPluginLoadFailedDelegate OnPluginLoadFailed;

        private Assembly mAssembly;

        /// <summary>
        /// Detaches first, on every outcome, so the loader started by Load no longer refers back to
        /// this plugin.
        /// </summary>
        private void OnStreamCompleted(object sender, StreamCompleteEventArgs e)
        {
            ((StreamLoader)sender).OnComplete -= this.OnStreamCompleted;

            if (e.State == StreamCompleteState.Completed)
            {
                // LoadPlugin raises the plugin events, so it runs on the dispatcher thread:
                // directly when already there, otherwise queued through BeginInvoke.
                if (Deployment.Current.Dispatcher.CheckAccess())
                {
                    this.LoadPlugin(e.Stream);
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(
                        () =>
                        {
                            this.LoadPlugin(e.Stream);
                        }
                    );
                }
            }
            else
            {
                if (this.OnPluginLoadFailed != null)
                {
                    this.OnPluginLoadFailed(this, e.Path, e.Error);
                }
            }
        }

        private void LoadPlugin(Stream stream)
        {
            try
            {
                // A file on disk is loaded from its path, so the assemblies beside it resolve;
                // anything else (a download) is loaded from its bytes.
                FileStream file = stream as FileStream;
                if (file != null)
                {
                    this.mAssembly = Assembly.LoadFrom(file.Name);
                }
                else
                {
                    // The whole stream is copied into memory because Assembly.Load takes a byte
                    // array.
                    MemoryStream bytes = new MemoryStream();
                    stream.CopyTo(bytes);
                    this.mAssembly = Assembly.Load(bytes.ToArray());
                }
            }
            catch (Exception error)
            {
                if (this.OnPluginLoadFailed != null)
                {
                    // Reports mPath, the path given to the most recent Load call.
                    this.OnPluginLoadFailed(this, this.mPath, error);
                }
                // Returning skips OnPluginLoaded; the finally block still closes the stream.
                return;
            }
            finally
            {
                stream.Close();
            }

            if (this.OnPluginLoaded != null)
            {
                this.OnPluginLoaded(this);
            }
        }

        private string mPath;

        private string mName;
        public string Name
        {
            get { return this.mName; }
        }

        private string mInstanceName;
        public string InstanceName
        {
            get { return this.mInstanceName; }
        }

        public Plugin()
        {
        }

        public Plugin(string instanceName)
        {
            this.mInstanceName = instanceName;
        }

        public Plugin(string name, string instanceName)
        {
            this.mName = name;
            this.mInstanceName = instanceName;
        }

        public void Load(string path)
        {
            // Clearing the assembly makes IsLoaded false until this load succeeds; a failed load
            // leaves it false.
            this.mAssembly = null;
            this.mPath = path;

            StreamLoader loader = new StreamLoader();
            loader.OnComplete += this.OnStreamCompleted;
            loader.Load(path);
        }

        public bool IsLoaded()
        {
            return this.mAssembly != null;
        }

        public object CreateInstance()
        {
            return this.CreateInstance(this.mInstanceName);
        }

        public object CreateInstance(object[] args)
        {
            return this.CreateInstance(this.mInstanceName, args);
        }

        /// <summary>
        /// With an assembly loaded, a name it doesn't contain gives null; without one, Type.GetType
        /// resolves the name and any exception ends in null.
        /// </summary>
        public object CreateInstance(string instanceName)
        {
            if (this.mAssembly != null)
            {
                try
                {
                    return this.mAssembly.CreateInstance(instanceName);
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    return Activator.CreateInstance(Type.GetType(instanceName));
                }
                catch
                {
                }
            }

            return null;
        }

        public object CreateInstance(string instanceName, object[] args)
        {
            if (this.mAssembly != null)
            {
                try
                {
                    // An unknown name makes GetType return null, which Activator rejects; the
                    // catch turns that into a null result.
                    return Activator.CreateInstance(this.mAssembly.GetType(instanceName), args);
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    return Activator.CreateInstance(Type.GetType(instanceName), args);
                }
                catch
                {
                }
            }

            return null;
        }
    }
}
