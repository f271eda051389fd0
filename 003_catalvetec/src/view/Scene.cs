/*
 * A Silverlight scene: the UserControl that view/SceneManager shows as its Content. It mirrors
 * xna/view/Scene. SceneManager.Add sets SceneManager, SetScene calls End on the scene it leaves
 * and Start on the one it shows, and every rendered frame calls Update on the current scene.
 */
using System.Windows.Controls;

namespace ca.talvetec.view
{
    public class Scene : UserControl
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
