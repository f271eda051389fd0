/*
 * Shows a loading screen while another scene loads. Once this scene's own content has loaded, it
 * finds the progress controls and takes the target scene from AppModel. It then subscribes to that
 * scene's load events and starts it. Each loaded item updates the bar and the label, and
 * completion dispatches navigation to the target. End detaches the handlers and drops the
 * references.
 */
using System;
using ca.talvetec.xna.view;
using ca.talvetec.xna.ui;
using ca.talvetec.data;
using ca.talvetec.scene;
using ca.talvetec.mvc.model;
using ca.talvetec.mvc.events.navigation;

namespace ca.talvetec.GoldenArrow.scene
{
    public class SceneLoading : XnaScene
    {
        private Progress mProgressBar;
        private Label mLblProgress;
        private XnaScene mLoadScene;

        protected void onSceneItemLoading( String name, int index, int count)
        {
            // do nothing
        }

        protected void onSceneItemLoaded( String name, Object item, int index, int count)
        {
            if( mProgressBar != null)
            {
                // A fraction of items loaded, e.g. index 3 of count 4 gives 0.75; the label shows
                // 75.00%.
                mProgressBar.SetValue( (double)(index)/count);
            }

            if( mLblProgress != null)
            {
                mLblProgress.Text = string.Format( "{0:0.00}%", (double)(index)/count*100);
            }
        }

        protected void onSceneLoadComplete()
        {
            // Navigation uses the target's SceneName, so the loaded scene instance must be
            // registered under that name.
            new NavigateToEvent( mLoadScene.SceneName).Dispatch();
        }

        protected override void OnLoadComplete()
        {
            // Without content, both controls stay null and the item handlers skip them.
            if( mContent != null)
            {
                mProgressBar = (Progress)mContent.FindChild("ProgressBar");
                mLblProgress = (Label)mContent.FindChild("LblProgress");
            }

            mLoadScene = AppModel.Instance.LoadScene;
            if( mLoadScene != null)
            {
                // Handlers are attached before Start so that events raised during loading are not
                // missed.
                mLoadScene.OnSceneItemLoading += new ca.talvetec.scene.XnaScene.OnSceneItemLoadingDelegate(this.onSceneItemLoading);
                mLoadScene.OnSceneItemLoaded += new ca.talvetec.scene.XnaScene.OnSceneItemLoadedDelegate(this.onSceneItemLoaded);
                mLoadScene.OnSceneLoadComplete += new ca.talvetec.scene.XnaScene.OnSceneLoadCompleteDelegate(this.onSceneLoadComplete);
                mLoadScene.Start();
            }
        }

        public SceneLoading():
            base( "loading", "ca/talvetec/GoldenArrow/resource/scene/loading_resources.xml", "ca/talvetec/GoldenArrow/resource/scene/loading.xml"){}


        public override void Start()
        {
            base.Start();
        }

        public override void End()
        {
            // Detaching stops the loaded scene from calling into this screen after it ends.
            if( mLoadScene != null)
            {
                mLoadScene.OnSceneItemLoading -= this.onSceneItemLoading;
                mLoadScene.OnSceneItemLoaded -= this.onSceneItemLoaded;
                mLoadScene.OnSceneLoadComplete -= this.onSceneLoadComplete;
                mLoadScene = null;
            }

            mProgressBar = null;
            mLblProgress = null;
            base.End();
        }

        public override void Update()
        {
            // Clears and redraws the whole screen each frame before the base update.
            mGraphicsDevice.Clear( Microsoft.Xna.Framework.Color.Black);

            if( mContent != null)
            {
                mContent.Draw();
            }

            base.Update();
        }

        public override Boolean CanNavigateBack()
        {
            return true;
        }
    }
}
