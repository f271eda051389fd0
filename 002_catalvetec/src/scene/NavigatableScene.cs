/*
 * A Scene base that lets subclasses report whether they can handle a back navigation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using ca.talvetec.animation;
using ca.talvetec.animation.easing;
using ca.talvetec.resource;
using ca.talvetec.xna;
using ca.talvetec.xna.view;
using ca.talvetec.renderer.shape;
using ca.talvetec.xna.controls;
using ca.talvetec.ui;
using ca.talvetec.xna.ui;

namespace ca.talvetec.scene
{
    public class NavigatableScene : Scene
    {
        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool CanNavigateBack()
        {
            return false;
        }

        public NavigatableScene(string name)
            : base(name)
        {
        }
    }
}
