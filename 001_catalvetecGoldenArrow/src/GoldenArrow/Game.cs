using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ca.talvetec.mvc.commands.device;
using ca.talvetec.mvc.events.app;
using ca.talvetec.mvc.events.navigation;
using ca.talvetec.mvc.model;
using ca.talvetec.GoldenArrow.scene;

namespace GoldenArrow
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Game : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager mGraphics;
        ca.talvetec.GoldenArrow.App mApp;
        bool mBackDown;

        static void Main() { new Game().Run(); }

        public Game()
        {
            mGraphics = new GraphicsDeviceManager(this);

            mGraphics.IsFullScreen = true;
            mGraphics.PreferredBackBufferFormat = SurfaceFormat.Color;
            TargetElapsedTime = System.TimeSpan.FromTicks(333333);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            AppModel.Instance.Interface.Graphics = mGraphics;
            ExitCommand.ExitDelegate = new ExitCommand.OnExitDelegate(this.Exit);

            mApp = new ca.talvetec.GoldenArrow.App();
            base.Initialize();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            bool back = GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape);
            if (back && !mBackDown)
            {
                System.ComponentModel.CancelEventArgs args = new System.ComponentModel.CancelEventArgs(false);
                new NavigateBackEvent(args).Dispatch();
                if (!args.Cancel)
                {
                    Exit();
                }
            }
            mBackDown = back;
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            mApp.Update();
            base.Draw(gameTime);
        }

        protected override void OnActivated(object sender, System.EventArgs args)
        {
            new AppActivatedEvent().Dispatch();
            base.OnActivated(sender, args);
        }

        protected override void OnDeactivated(object sender, System.EventArgs args)
        {
            new AppDeactivatedEvent().Dispatch();
            base.OnDeactivated(sender, args);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            new AppClosingEvent().Dispatch();
            base.OnExiting(sender, args);
        }
    }
}
