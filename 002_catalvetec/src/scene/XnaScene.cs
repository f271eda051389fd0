/*
 * Loads a scene in two stages and then marks it ready. Start builds the per-scene graphics,
 * storyboard, sprite and input objects and starts a resource worker; that worker's finish handler
 * starts the UI worker, and the UI worker's finish handler completes the load. A stage with no
 * path is skipped. Storyboards are registered as resource items arrive, and the loaded UI panel
 * receives touch and key input. End stops any running worker, detaches handlers and drops all
 * per-scene state, so the next Start loads again.
 */
using Microsoft.Xna.Framework.Graphics;
using ca.talvetec.animation;
using ca.talvetec.data;
using ca.talvetec.mvc.model;
using ca.talvetec.resource;
using ca.talvetec.ui;
using ca.talvetec.xml;
using ca.talvetec.xna;
using ca.talvetec.xna.io;
using ca.talvetec.xna.ui;
using ca.talvetec.xna.controls;
using ca.talvetec.xna.collision;

namespace ca.talvetec.scene
{
	public class XnaScene : NavigatableScene
	{
		/// <summary>
		/// A null path means the scene has nothing of that kind to load, and Start or LoadUI skips
		/// that stage.
		/// </summary>
		protected string mResourcePath;
		protected string mUIPath;
		
		public delegate void OnSceneItemLoadingDelegate(string name, int index, int count);
		public event OnSceneItemLoadingDelegate OnSceneItemLoading;
		
		public delegate void OnSceneItemLoadedDelegate(string name, object item, int index, int count);
		public event OnSceneItemLoadedDelegate OnSceneItemLoaded;
		
		public delegate void OnSceneLoadCompleteDelegate();
		public event OnSceneLoadCompleteDelegate OnSceneLoadComplete;
		
		private ResourceLoaderWorker mResourceLoaderWorker;
		/// <summary>
		/// Detaches from the finished worker and clears the field before the UI stage begins, so
		/// End no longer treats resource loading as running.
		/// </summary>
		private void OnResourceLoaderWorkerFinished(object sender)
		{
			mResourceLoaderWorker.OnFinished -= OnResourceLoaderWorkerFinished;
			mResourceLoaderWorker.OnItemLoading -= OnItemLoading;
			mResourceLoaderWorker.OnItemLoaded -= OnItemLoaded;
			mResourceLoaderWorker = null;
			
			LoadUI();
		}
		
		/// <summary>
		/// With a UI path, the worker gets a new SpriteBatch, the scene's and the app's resources
		/// and the storyboard manager; without one, loading completes at once.
		/// </summary>
		private void LoadUI()
		{
			if (mUIPath != null)
			{
				mUILoaderWorker = new UILoaderWorker(mUIPath, new SpriteBatch(AppModel.Instance.Interface.Graphics.GraphicsDevice), mResource, AppModel.Instance.Resource, mStoryboard);
				mUILoaderWorker.OnFinished += OnUILoaderWorkerFinished;
				mUILoaderWorker.OnLoaded += OnUILoaded;
				mUILoaderWorker.OnUnknown = OnUnknownUI;
				mUILoaderWorker.Start();
			}
			else
			{
				OnLoadComplete();
			}
		}
		
		private UILoaderWorker mUILoaderWorker;
		/// <summary>
		/// This is the last step of the chain when a UI is loaded; the worker is cleared before
		/// OnLoadComplete sets the loaded flag.
		/// </summary>
		private void OnUILoaderWorkerFinished(object sender)
		{
			mUILoaderWorker.OnFinished -= OnUILoaderWorkerFinished;
			mUILoaderWorker.OnLoaded -= OnUILoaded;
			mUILoaderWorker = null;
			
			OnLoadComplete();
		}
		
		private XnaTouch mTouch;
		private XnaKeyboard mKeyboard;
		
		protected GraphicsDevice mGraphicsDevice;
		protected XnaRenderState mRenderState;
		protected DataObject mResource;
		protected XnaSpriteManager mSpriteManager;
		protected XnaPanel mContent;
		protected StoryboardManager mStoryboard;
		protected CollisionManager mCollisionManager;
		
		/// <summary>
		/// Only OnLoadComplete sets this; Start rebuilds scene state only while it is false, and
		/// End resets it.
		/// </summary>
		protected bool mIsLoaded;
		
		public string ResourcePath { get { return mResourcePath; } }
		public string UIPath { get { return mUIPath; } }
		
		public XnaScene(string name, string resourcePath, string uiPath) : base(name)
		{
			mResourcePath = resourcePath;
			mUIPath = uiPath;
			mIsLoaded = false;
		}
		
		public override void Start()
		{
			// Per-scene state is rebuilt here after each End, because End sets all of it to null.
			if (!mIsLoaded)
			{
				mGraphicsDevice = AppModel.Instance.Interface.Graphics.GraphicsDevice;
				
				mRenderState = new XnaRenderState();
				
				mResource = new DataObject();
				mStoryboard = new StoryboardManager();
				mSpriteManager = new XnaSpriteManager(mGraphicsDevice);
				
				mIsLoaded = false;
				
				mTouch = new XnaTouch();
				mTouch.OnTouch += OnTouch;
				mTouch.OnTouchEnd += OnTouchEnd;
				
				mKeyboard = new XnaKeyboard();
				mKeyboard.OnKeyboardInput += OnKeyboardInput;
				mKeyboard.OnKeyDown += OnKeyDown;
				mKeyboard.OnKeyUp += OnKeyUp;
				
				// This is the first load stage; with no resource path it is skipped and UI loading
				// starts directly.
				if (mResourcePath != null)
				{
					mResourceLoaderWorker = new ResourceLoaderWorker(mResourcePath, mResource, AppModel.Instance.Resource);
					mResourceLoaderWorker.OnFinished += OnResourceLoaderWorkerFinished;
					mResourceLoaderWorker.OnItemLoading += OnItemLoading;
					mResourceLoaderWorker.OnItemLoaded += OnItemLoaded;
					mResourceLoaderWorker.OnUnknown = OnUnknownResource;
					mResourceLoaderWorker.Start();
				}
				else
				{
					LoadUI();
				}
			}
			base.Start();
		}
		
		public override void End()
		{
			// Cleanup also runs when the scene ends mid-load, while a worker is still set, so that
			// worker is stopped.
			if (mIsLoaded || mResourceLoaderWorker != null || mUILoaderWorker != null)
			{
				if (mResourceLoaderWorker != null)
				{
					mResourceLoaderWorker.Stop(true);
					
					// Unsubscribing keeps a later finish event from chaining into LoadUI or
					// OnLoadComplete on an ended scene.
					mResourceLoaderWorker.OnFinished -= OnResourceLoaderWorkerFinished;
					mResourceLoaderWorker.OnItemLoading -= OnItemLoading;
					mResourceLoaderWorker.OnItemLoaded -= OnItemLoaded;
					mResourceLoaderWorker = null;
				}
				if (mUILoaderWorker != null)
				{
					mUILoaderWorker.Stop(true);
					
					mUILoaderWorker.OnFinished -= OnUILoaderWorkerFinished;
					mUILoaderWorker.OnLoaded -= OnUILoaded;
					mUILoaderWorker = null;
				}
				
				mTouch.OnTouch -= OnTouch;
				mTouch.OnTouchEnd -= OnTouchEnd;
				mTouch = null;
				
				mKeyboard.OnKeyboardInput -= OnKeyboardInput;
				mKeyboard.OnKeyDown -= OnKeyDown;
				mKeyboard.OnKeyUp -= OnKeyUp;
				mKeyboard = null;
				
				mRenderState = null;
				
				mResource = null;
				if (mStoryboard != null)
				{
					mStoryboard.Clear();
					mStoryboard = null;
				}
				mSpriteManager = null;
				mContent = null;
				mCollisionManager = null;
				mGraphicsDevice = null;
				mIsLoaded = false;
			}
			base.End();
		}
		
		/// <summary>
		/// Depends on Start having created the keyboard and touch objects, which End sets to null.
		/// </summary>
		public override void Update()
		{
			base.Update();
			mKeyboard.Update();
			mTouch.Update();
		}
		
		protected virtual void OnItemLoading(string name, int index, int count)
		{
			if (OnSceneItemLoading != null)
			{
				OnSceneItemLoading(name, index, count);
			}
		}
		
		/// <summary>
		/// Storyboards and groups are added to the scene's manager as they arrive, so
		/// PlayStoryboard can find them by name; every item is then passed on to listeners.
		/// </summary>
		protected virtual void OnItemLoaded(string name, object item, int index, int count)
		{
			if (item is Storyboard)
			{
				mStoryboard.AddStoryboard((Storyboard)item);
			}
			else if (item is StoryboardGroup)
			{
				mStoryboard.AddGroup((StoryboardGroup)item);
			}
			
			if (OnSceneItemLoaded != null)
			{
				OnSceneItemLoaded(name, item, index, count);
			}
		}
		
		/// <summary>
		/// Returns null here; subclasses can override this to return an object for nodes the
		/// resource worker passes in.
		/// </summary>
		protected virtual object OnUnknownResource(XmlNode node, object state)
		{
			return null;
		}
		
		/// <summary>
		/// The loaded panel becomes the target of the touch and key forwarding below.
		/// </summary>
		protected virtual void OnUILoaded(XnaPanel panel)
		{
			mContent = panel;
		}
		
		protected virtual UIElement OnUnknownUI(XmlNode node)
		{
			return null;
		}		
		
		protected virtual void OnLoadComplete()
		{
			mIsLoaded = true;
			if (OnSceneLoadComplete != null)
			{
				OnSceneLoadComplete();
			}
		}
		
		/// <summary>
		/// Only the first touch point is used, and it is mapped to a mouse move or a left-button
		/// down or up on the panel; input is ignored until a panel is loaded.
		/// </summary>
		protected virtual void OnTouch(object sender, System.Collections.Generic.List<XnaTouchPoint> list)
		{
			if (mContent != null)
			{
				if ( list[0].State == XnaTouchPoint.StateType.Moved)
				{
					mContent.MouseMove(list[0].CurrentPoint);
				}
				else if ( list[0].State == XnaTouchPoint.StateType.Pressed)
				{
					mContent.MouseLeftButtonDown(list[0].CurrentPoint);
				}
				else if ( list[0].State == XnaTouchPoint.StateType.Released)
				{
					mContent.MouseLeftButtonUp(list[0].CurrentPoint);
				}
			}
		}
		
		protected virtual void OnTouchEnd(object sender)
		{
		}
		
		protected virtual void OnKeyDown(object sender, int key)
		{
			if (mContent != null)
			{
				mContent.KeyDown(key);
			}
		}
		
		protected virtual void OnKeyUp(object sender, int key)
		{
			if (mContent != null)
			{
				mContent.KeyUp(key);
			}
		}
		
		protected virtual void OnKeyboardInput(object sender, string input, object state)
		{
		}
		
		protected void ShowKeyboard(string title, string description, string defaultText, object state)
		{
			mKeyboard.ShowKeyboard(title, description, defaultText, state);
		}
		
		/// <summary>
		/// Plays from time zero and returns the manager's Play result for that name.
		/// </summary>
		protected bool PlayStoryboard(string name)
		{
			return PlayStoryboard(name, 0);
		}
		
		protected bool PlayStoryboard(string name, double time)
		{
			if (mStoryboard.Play(name, time))
			{
				return true;
			}
			return false;
		}
	}
}
