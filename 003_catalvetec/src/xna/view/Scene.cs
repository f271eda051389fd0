/*
 * Base scene with a name fixed at construction and empty Start, Update and End hooks for
 * subclasses; SetScene passes a switch request to the attached SceneManager and does nothing while
 * none is attached.
 */
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Reflection.Emit;
namespace ca.talvetec.xna.view
{
    public class Scene
    {
        protected string mSceneName;

        public string SceneName
        {
            get
            {
                return mSceneName;
            }
        }

        public SceneManager SceneManager { get; set; }

        public Scene(string name)
        {
            mSceneName = name;
        }

        public virtual void Start()
        {

        }

        public virtual void Update()
        {

        }

        public virtual void End()
        {

        }

        public void SetScene(string name)
        {
            if (SceneManager != null)
            {
                SceneManager.SetScene(name);
            }
        }
    }
}
