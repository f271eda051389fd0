/*
 * Keeps a list of named scenes and one current scene. SetScene ends the old scene, starts the one
 * found by name and raises OnSceneChange. Each Update signals Timer, measures the seconds since
 * the previous Update and then updates the current scene.
 */
using System;
using System.Collections.Generic;
using ca.talvetec.common;

namespace ca.talvetec.xna.view
{
    public class SceneManager
    {
        public delegate void OnSceneChangeDelegate(object sender, String newScene);
        public event OnSceneChangeDelegate OnSceneChange;

        double mRenderDelay;
        List<Scene> mScene;
        Scene mCurrentScene;

        long mLastRenderTime;

        void OnRender(object sender, EventArgs e)
        {
            this.Update();
        }

        public double RenderDelay
        {
            get { return this.mRenderDelay; }
        }

        public SceneManager()
        {
            this.mScene = new List<Scene>();
        }

        /// <summary>
        /// Names are not checked for duplicates, so FindScene and Remove act on the first scene
        /// with a matching name.
        /// </summary>
        public void Add(Scene scene)
        {
            scene.SceneManager = this;
            this.mScene.Add(scene);
        }

        public void Remove(String name)
        {
            for (int i = 0; i < this.mScene.Count; i++)
            {
                if (this.mScene[i].SceneName == name)
                {
                    // Removing the current scene neither ends it nor clears mCurrentScene, so it
                    // stays current until SetScene or Clear.
                    this.mScene.RemoveAt(i);
                    return;
                }
            }
        }

        public Scene CurrentScene
        {
            get { return this.mCurrentScene; }
        }

        public Scene FindScene(String name)
        {
            for (int i = 0; i < this.mScene.Count; i++)
            {
                if (this.mScene[i].SceneName == name)
                {
                    return this.mScene[i];
                }
            }

            return null;
        }

        public void Clear()
        {
            if (this.mCurrentScene != null)
            {
                this.mCurrentScene.End();
            }

            this.mCurrentScene = null;
            this.mScene.Clear();
        }

        public void SetScene(String name)
        {
            if (this.mCurrentScene != null)
            {
                this.mCurrentScene.End();
            }

            // An unknown name leaves no current scene, yet OnSceneChange below still fires with
            // that name.
            this.mCurrentScene = this.FindScene(name);
            
            if (this.mCurrentScene != null)
            {
                this.mCurrentScene.Start();
            }

            // Restarts the delay clock, so the next Update measures from the switch.
            this.mLastRenderTime = DateTime.Now.Ticks;
            this.mRenderDelay = 0;

            if (this.OnSceneChange != null)
            {
                this.OnSceneChange(this, name);
            }
        }

        public virtual void Update()
        {
            Timer.SigTimer();

            // Ticks are 100 ns, so a gap of 166,667 ticks gives a RenderDelay of about 0.0167 s.
            // Before any SetScene the last time is 0, so the first delay spans the whole tick
            // count of DateTime.Now.
            this.mRenderDelay = TimeSpan.FromTicks(DateTime.Now.Ticks - this.mLastRenderTime).TotalSeconds;

            this.mLastRenderTime = DateTime.Now.Ticks;
            
            if (this.mCurrentScene != null)
            {
                this.mCurrentScene.Update();
            }
        }
    }
}
