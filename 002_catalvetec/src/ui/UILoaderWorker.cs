using System.IO;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.common;
using ca.talvetec.xml;
using ca.talvetec.io;
using ca.talvetec.data;
using ca.talvetec.xna.ui;
using ca.talvetec.xna.controls;
using ca.talvetec.animation;

namespace ca.talvetec.ui
{
    /// <summary>
    /// This class is a UI loader worker.  It runs on the game thread the same way ResourceLoader does, and also emits events
    /// when a new element is loaded, similar to ResourceLoader.
    /// </summary>
    public class UILoaderWorker : ThreadWorker
    {
        /// <summary>A delegate for any item loaded events.</summary>
        /// <param name="panel">User interface root panel.</param>
        public delegate void OnLoadedDelegate(XnaPanel panel);

        /// <summary>A delegate for any custom item loading.</summary>
        /// <param name="node">XML node of the new item to be loaded.</param>
        /// <returns>Custom UI Element.</returns>
        public delegate UIElement OnUnknownDelegate(XmlNode node);

        /// <summary>Item loaded event.</summary>
        public event OnLoadedDelegate OnLoaded;
        /// <summary>Custom/Unknown item loading event.</summary>
        public OnUnknownDelegate OnUnknown;

        string mUIPath;
        SpriteBatch mSpriteBatch;
        DataObject mResource;
		StoryboardManager mStoryboard;

        /// <summary>Worker thread running method.</summary>
        protected override void Run()
        {
            Stream stream = StreamLoader.Open(mUIPath);
            if (stream != null)
            {
                StreamReader reader = new StreamReader(stream);
                string data = reader.ReadToEnd();
                stream.Close();

                XmlNode root = Xml.Load(data);
                if (root != null)
                {
                    XnaPanel panel = new XnaPanel();
                    panel.Name = root.GetAttributeValue("name");
                    panel.Position.x = (float)root.GetAttributeValueDouble("x");
                    panel.Position.y = (float)root.GetAttributeValueDouble("y");
                    panel.Size.x = (float)root.GetAttributeValueDouble("w");
                    panel.Size.y = (float)root.GetAttributeValueDouble("h");
                    
                    XmlItem param = root.GetAttribute("enabled");
                    if (param != null) { panel.Enabled = param.ValueBool; }
                    param = root.GetAttribute("visible");
                    if (param != null) { panel.Visible = param.ValueBool; }
                    param = root.GetAttribute("a");
                    if (param != null) { panel.Opacity = param.ValueDouble; }

                    panel.SetRenderer(mSpriteBatch);
                    
                    new StoryboardManager();
                    
                    LoadXml(root, panel);
                    
                    if (OnLoaded != null && base.IsRunning)
                    {
                        OnLoaded(panel);
                    }
                }
            }

            base.Run();
        }

        /// <summary>Recursively load XML.</summary>
        /// <param name="node">The XML node.</param>
        /// <param name="parent">The parent XnaPanel to add to.</param>
        protected void LoadXml(XmlNode node, XnaPanel parent)
        {
            for (int i = 0; i < node.NumChildren && base.IsRunning; i++)
            {
                XmlNode child = node.GetChild(i);
                
                UIElement element = null;
                switch (child.Name)
                {
                    case "label":
                        element = LabelLoader.Load(child, mResource);
                        break;
                    case "button":
                        element = ButtonLoader.Load(child, mResource);
                        break;
                    case "image":
                        element = ImageLoader.Load(child, mResource);
                        break;
                    case "frame":
                        element = FrameLoader.Load(child, mResource);
                        break;
                    case "progress":
                        element = ProgressLoader.Load(child, mResource);
                        break;
                    case "panel":
                        element = PanelLoader.Load(child, mResource);
                        break;
                    case "storyboard":
                        Storyboard storyboard = StoryboardLoader.Load(child, parent);
                        if (mStoryboard != null && storyboard != null)
                        {
                            mStoryboard.AddStoryboard(storyboard);
                        }
                        break;
                    case "storyboardGroup":
						StoryboardGroup group = StoryboardGroupLoader.Load(child, parent);
                        if (mStoryboard != null && group != null)
                        {
                            mStoryboard.AddGroup(group);
                        }
                        break;
                    case "extension":
                        Stream stream = StreamLoader.Open(child.Value);
                        if (stream != null)
                        {
                            StreamReader reader = new StreamReader(stream);
                            string data = reader.ReadToEnd();
                            stream.Close();
                            
                            XmlNode extended = Xml.Load(data);
                            if (extended != null)
                            {
								node.InsertChild(i + 1, extended);
                            }
                        }
						break;
                    default:
                        if (OnUnknown != null)
                        {
                            element = OnUnknown.Invoke(child);
                        }
                        break;
                }

                if (element != null)
                {
                    if (element is IXnaControl) { ((IXnaControl)element).SetRenderer(mSpriteBatch); }
					element.Name = child.GetAttributeValue("name");
	                element.Position.x = child.GetAttributeValueDouble("x");
					element.Position.y = child.GetAttributeValueDouble("y");
					element.Size.x = child.GetAttributeValueDouble("w");
	                element.Size.y = child.GetAttributeValueDouble("h");

                    // Do a basic property loading at element level.
                    XmlItem param = child.GetAttribute("enabled");
                    if (param != null) { element.Enabled = param.ValueBool; }
                    param = child.GetAttribute("visible");
                    if (param != null) { element.Visible = param.ValueBool; }
                    param = child.GetAttribute("a");
                    if (param != null) { element.Opacity = param.ValueDouble; }
                    
                    parent.Children.Add(element);
                    if (element is XnaPanel) 
                    {
                        LoadXml(child, (XnaPanel)element);
                    }
                }
            }
        }
        
        /// <summary>Starts loading on the game thread, at the next frame: the elements are built, and
        /// the loaded and finished events raised, on the thread that draws.</summary>
        public override void Start()
        {
            StartOnTimer();
        }

        /// <summary>UILoaderWorker constructor.</summary>
        /// <param name="uiPath">The path to the XML file containing UI to be loaded.</param>
        /// <param name="spriteBatch">The sprite batch use for rendering and assigned to every UI element.</param>
        /// <param name="sceneResource">Scene level resource.</param>
        /// <param name="appResource">App level resource.</param>
        /// <param name="storyboard">The storyboard manager to drive storyboard at the end of loading since
		/// controls are registered when storyboard is played.</param>
        public UILoaderWorker(string uiPath, SpriteBatch spriteBatch, DataObject sceneResource, DataObject appResource, StoryboardManager storyboard)
        {
            mUIPath = uiPath;
            mSpriteBatch = spriteBatch;
            mResource = new DataObject();
            mResource.AppendDictionary(appResource.Dictionary);
			mResource.AppendDictionary(sceneResource.Dictionary);
			mStoryboard = storyboard;
        }
    }
}
