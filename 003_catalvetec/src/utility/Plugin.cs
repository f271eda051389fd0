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

        private void OnStreamCompleted(object sender, StreamCompleteEventArgs e)
        {
            ((StreamLoader)sender).OnComplete -= this.OnStreamCompleted;

            if (e.State == LoadState.Completed)
            {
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
        }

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
            this.mAssembly = null;
			if (this.OnPluginLoaded != null)
			{
				this.OnPluginLoaded(this);
			}
        }

        public bool IsLoaded()
        {
            return true;
        }

        public object CreateInstance()
        {
            return this.CreateInstance(this.mInstanceName);
        }

        public object CreateInstance(object[] args)
        {
            return this.CreateInstance(this.mInstanceName, args);
        }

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
