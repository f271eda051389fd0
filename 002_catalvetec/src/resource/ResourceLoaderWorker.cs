using System;
using System.IO;

using ca.talvetec.common;
using ca.talvetec.xml;
using ca.talvetec.io;
using ca.talvetec.data;

using Microsoft.Xna.Framework.Graphics;

namespace ca.talvetec.resource
{	
	/// <summary>
	/// This class is a resource loader worker.  For every resource that's been loaded, it fires an event.
	/// Also provides a LoadSynchronous() method to load resource in the same thread, emitting resource loaded event.
	/// </summary>
	public class ResourceLoaderWorker : ThreadWorker
	{	
		/// <summary>A delegate for any items loading events.</summary>
		/// <param name="name">Resource name.</param>
		/// <param name="index">Resource index.</param>
		/// <param name="count">Total number of items being loaded.</param>
		public delegate void OnItemLoadingDelegate(string name, int index, int count);
		
		/// <summary>A delegate for any items loaded events.</summary>
		/// <param name="name">Resource name.</param>
		/// <param name="item">Resource item that's just loaded.</param>
		/// <param name="index">Resource index.</param>
		/// <param name="count">Total number of items being loaded.</param>
		public delegate void OnItemLoadedDelegate(string name, object item, int index, int count);
		
		/// <summary>A delegate to load custom resource node.</summary>
		/// <param name="node">The node being loaded.</param>
		/// <param name="state">Application specific data, defaulted to null.</param>
		/// <returns>Custom resource object.</returns>
		public delegate object OnUnknownDelegate(XmlNode node, object state);
		
		/// <summary>A resource loading event.</summary>
		public event OnItemLoadingDelegate OnItemLoading;
		/// <summary>A resource loaded event.</summary>
		public event OnItemLoadedDelegate OnItemLoaded;
		/// <summary>Unknown resource object loading event.</summary>
		public OnUnknownDelegate OnUnknown;
		
		String mResourcePath;
		DataObject mSceneResource;
		DataObject mAppResource;
		DataObject mResource;
		// The following is only for loading synchronously in the same thread rather than another
		// thread.  This is a way to emulate load from the same thread as the game thread for
		// debugging the data being loaded.
		bool mLoadSynchronous = false;
		
		/// <summary>Running the worker thread.</summary>
		protected override void Run()
		{
			Stream stream = StreamLoader.Open(mResourcePath);
			if (stream != null)
			{
				StreamReader reader = new StreamReader(stream);
                string data = reader.ReadToEnd();
                stream.Close();

                XmlNode root = Xml.Load(data);
                if (root != null)
				{
					// Load the resources in order specified in the XML because some resources are
					// dependent on other resources.  For example, a model's material may be referencing
					// a texture defined in the mResource file, thus loading textures first is crucial.
					for (int i = 0; i < root.NumChildren && (base.IsRunning || mLoadSynchronous); i++)
					{
                        XmlNode child = root.GetChild(i);
						string name = child.GetAttributeValue("name");
						
						if (OnItemLoading != null)
						{
							OnItemLoading(name, i, root.NumChildren);
						}
						
						object resource = (name != null && name.Length > 0 ? mResource.GetValue(name) : null);
						if (resource == null)
						{
							switch (child.Name)
							{
							case "texture":
								resource = TextureLoader.Load(child, mResource);
								break;
							case "sound":
								resource = SoundLoader.Load(child, mResource);
								break;
							case "music":
								resource = MusicLoader.Load(child, mResource);
								break;
							case "effect":
								resource = EffectLoader.Load(child, mResource);
								break;
							case "sprite":
								resource = SpriteLoader.Load(child, mResource);
								break;
							case "font":
								resource = BitmapFontLoader.Load(child, mResource);
								break;
							case "shape":
								resource = ShapeLoader.Load(child, mResource, OnUnknown);
								break;
							case "particle":
								resource = ParticleLoader.Load(child, mResource, OnUnknown);
								break;
							case "storyboard":
								resource = StoryboardLoader.Load(child, mResource, OnUnknown);
								break;
							case "storyboardGroup":
								resource = StoryboardGroupLoader.Load(child, mResource, OnUnknown);
								break;
							case "collision":
								resource = CollisionLoader.Load(child, mResource, OnUnknown);
								break;
							case "extension":
								stream = StreamLoader.Open(child.Value);
								if (stream != null)
				                {
				                    reader = new StreamReader(stream);
				                    data = reader.ReadToEnd();
				                    stream.Close();

                                    XmlNode ext = Xml.Load(data);
                                    if (ext != null)
				                    {
										root.InsertChildren(ext, i + 1);
                                    }
                                }
								break;
							default:
								// Let unknown function take care of this.
								if (OnUnknown != null)
								{
									resource = OnUnknown(child, null);
								}
								break;
							}
							
							if (resource != null && name != null && name.Length > 0)
							{	// There's no point in saving it unless there's a name.
								
								// Store the loaded resource into the scene or app based on which
								// dictionary this was attached to in the first place.  The reason
								// for doing this is to optimize and avoid resource fragmentation.
								// all app resources should stay in memory at all times, as scene
								// changes shouldn't dynamically remove and reload all the assets
								// every time scene is changed.
                                if (mSceneResource != null)
								{	// Scene specific resources. 
									mSceneResource.SetValue(name, resource);
								}
								else if (mAppResource != null)
								{	// App specific resources.  Load once.
									mAppResource.SetValue(name, resource);
								}

								mResource.SetValue(name, resource);
                            }
						}

						if (OnItemLoaded != null)
						{
							OnItemLoaded(name, resource, i, root.NumChildren);
						}
					}
				}
			}
			
			base.Run();
		}
		
		/// <summary>ResourceLoaderWorker constructor.</summary>
		/// <param name="resourcePath">The XML listing resources to specifically.</param>
		/// <param name="sceneResource">An empty DataObject to store scene resource.</param>
		/// <param name="appResource">An empty DataObject to store app resource.</param>
		public ResourceLoaderWorker(String resourcePath, DataObject sceneResource, DataObject appResource)
		{
			mResourcePath = resourcePath;
			mSceneResource = sceneResource;
			mAppResource = appResource;
			mResource = new DataObject();
			// Loads up resources that hasn't been loaded yet, such as a new scene's resource and the
			// app's global resource that is always kept in memory.
			// mSceneResource is expected to be new so can't overwrite any resource that's already loaded.
            if (mSceneResource != null) 
            {
                mResource.AppendDictionary(mSceneResource.Dictionary);
            }
			// mAppResource must be loaded after the scene resource so it will overwrite anything that's
			// already loaded in the scene resource with the app resource.
            if (mAppResource != null) 
            {
                mResource.AppendDictionary(mAppResource.Dictionary);
            }
		}
		
		/// <summary>Starts loading on the game thread, at the next frame: the textures, sounds and
		/// effects are created, and the item and finished events raised, on the thread that draws.</summary>
		public override void Start()
		{
			StartOnTimer();
		}
		
		/// <summary>Load asset synchronously using the calling thread.</summary>
		public void LoadSynchronous()
		{
			mLoadSynchronous = true;
			Run();
			mLoadSynchronous = false;
		}
	}
}
