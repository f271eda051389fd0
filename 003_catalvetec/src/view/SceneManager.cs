/*
 * A UserControl that holds a list of named scenes and shows one at a time as its Content. SetScene
 * ends the shown scene, finds the new one by name, starts it, restarts the frame timer and raises
 * OnSceneChange. On each rendered frame, Update stores the seconds since the last frame in
 * RenderDelay and then updates the shown scene. Stretch, SceneWidth and SceneHeight set a
 * ScaleTransform, which is recomputed on every host resize and whenever Stretch is set.
 */
using System.Collections.Generic;
using ca.talvetec.resource.files;
using System.Windows.Resources;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System;
using ca.talvetec.io.streams;
using ca.talvetec.data;
using System.IO.IsolatedStorage;

namespace ca.talvetec.view
{
    public class SceneManager : UserControl
    {
        /// <summary>
        /// Gets the name passed to SetScene, even when no scene has that name.
        /// </summary>
        public delegate void OnSceneChangeDelegate(object sender, string newScene);
        public event OnSceneChangeDelegate OnSceneChange;

        private Stretch mStretch;
        private double mRenderDelay;
        private List<Scene> mScene;
        private ScaleTransform mScale;
        private long mLastRenderTime;

        private void OnRender(object sender, EventArgs e)
        {
            Update();
        }

        private void OnApplicationSizeChanged(object sender, EventArgs e)
        {
            // Nothing changes until both scene sizes are positive, which also keeps the divisions
            // below away from zero; with Stretch.None the scale is left as it is.
            if (SceneWidth > 0 && SceneHeight > 0)
            {
                double appWidth = Application.Current.Host.Content.ActualWidth;
                double appHeight = Application.Current.Host.Content.ActualHeight;

                if (mStretch == Stretch.Fill)
                {
                    // Fill scales each axis on its own, so the aspect ratio may change.
                    mScale.ScaleX = appWidth / SceneWidth;
                    mScale.ScaleY = appHeight / SceneHeight;
                    return;
                }

                if (mStretch == Stretch.Uniform)
                {
                    double ratio = SceneWidth / SceneHeight;
                    // scaleH is the scene's height at full host width, and the height fits instead
                    // when that is too tall; a scene of 800×480 in a 1000×900 host gives scaleH =
                    // 600, so both scales are 1.25.
                    double scaleH = Application.Current.Host.Content.ActualWidth / ratio;

                    if (scaleH > Application.Current.Host.Content.ActualHeight)
                    {
                        mScale.ScaleX = (Application.Current.Host.Content.ActualHeight * ratio) / SceneWidth;
                        mScale.ScaleY = Application.Current.Host.Content.ActualHeight / SceneHeight;
                    }
                    else
                    {
                        mScale.ScaleX = Application.Current.Host.Content.ActualWidth / SceneWidth;
                        mScale.ScaleY = (Application.Current.Host.Content.ActualWidth / ratio) / SceneHeight;
                    }

                    return;
                }

                if (mStretch == Stretch.UniformToFill)
                {
                    double ratio = SceneWidth / SceneHeight;
                    // Starts from a full-width fit and switches to a full-height fit when the
                    // height isn't covered, so the scene covers the host and may overflow one
                    // side.
                    mScale.ScaleX = Application.Current.Host.Content.ActualWidth / SceneWidth;
                    mScale.ScaleY = (Application.Current.Host.Content.ActualWidth / ratio) / SceneHeight;

                    if ((SceneHeight * mScale.ScaleY) < Application.Current.Host.Content.ActualHeight)
                    {
                        mScale.ScaleX = (Application.Current.Host.Content.ActualHeight * ratio) / SceneWidth;
                        mScale.ScaleY = Application.Current.Host.Content.ActualHeight / SceneHeight;
                    }

                    return;
                }
            }
        }

        public Stretch Stretch
        {
            get
            {
                return mStretch;
            }
            set
            {
                mStretch = value;
                OnApplicationSizeChanged(this, null);
            }
        }

        public double SceneWidth { get; set; }
        public double SceneHeight { get; set; }

        public double RenderDelay
        {
            get
            {
                return mRenderDelay;
            }
        }

        public SceneManager()
            : base()
        {
            mScene = new List<Scene>();

            // Setting Stretch runs OnApplicationSizeChanged before mScale exists, which doesn't
            // touch mScale because SceneWidth and SceneHeight are still 0.
            Stretch = Stretch.None;
            mScale = new ScaleTransform();
            RenderTransform = mScale;

            CompositionTarget.Rendering += new EventHandler(OnRender);
            Application.Current.Host.Content.Resized += new EventHandler(OnApplicationSizeChanged);
        }

        public void Add(Scene scene)
        {
            // Names aren't checked for duplicates, and FindScene and Remove act on the first
            // match.
            scene.SceneManager = this;
            mScene.Add(scene);
        }

        public void Remove(string name)
        {
            for (int i = 0; i < mScene.Count; i++)
            {
                if (mScene[i].SceneName == name)
                {
                    // Content is left as it is, so a removed scene that is showing stays shown.
                    mScene.RemoveAt(i);
                    return;
                }
            }
        }

        public Scene CurrentScene
        {
            get
            {
                return Content as Scene;
            }
        }

        public Scene FindScene(string name)
        {
            for (int i = 0; i < mScene.Count; i++)
                if (mScene[i].SceneName == name)
                    return mScene[i];
            
            return null;
        }

        public void Clear()
        {
            if (Content!=null)
            {
                (Content as Scene).End();
            }
            Content = null;
            mScene.Clear();
        }

        public void SetScene(string name)
        {
            if (Content != null)
                (Content as Scene).End();

            // An unknown name leaves Content null, so no scene starts.
            Content = FindScene(name);

            if (Content != null)
                (Content as Scene).Start();

            // The first Update after a switch measures from the switch, and RenderDelay reads 0
            // until then.
            mLastRenderTime = DateTime.Now.Ticks;
            mRenderDelay = 0;

            if (OnSceneChange != null)
                OnSceneChange(this, name);
        }

        public virtual void Update()
        {
            // Ticks are 100 ns, so 166 667 ticks since the last frame give 0.0166667 s.
            mRenderDelay = TimeSpan.FromTicks(DateTime.Now.Ticks - mLastRenderTime).TotalSeconds;
            mLastRenderTime = DateTime.Now.Ticks;

            if (CurrentScene != null)
                CurrentScene.Update();
        }
    }
}
