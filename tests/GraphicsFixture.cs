namespace ca.talvetec.tests
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Xunit;

    /// <summary>
    /// The one MonoGame Game of the test process (MonoGame allows one per process). It runs on its
    /// own thread with an 800x480 back buffer; tests hand it work through Invoke, which runs on the
    /// game thread during the next Draw, so the GL context and SDL input are current there.
    /// Tests that use it join the "Graphics" collection, which never runs in parallel.
    /// </summary>
    public class GraphicsFixture : IDisposable
    {
        private class FixtureGame : Game
        {
            public readonly ConcurrentQueue<Action> Work = new ConcurrentQueue<Action>();
            public readonly ManualResetEventSlim Ready = new ManualResetEventSlim(false);
            public readonly GraphicsDeviceManager Graphics;

            public FixtureGame()
            {
                Graphics = new GraphicsDeviceManager(this);
                Graphics.PreferredBackBufferWidth = 800;
                Graphics.PreferredBackBufferHeight = 480;
                IsMouseVisible = true;
                InactiveSleepTime = TimeSpan.Zero;
            }

            protected override void Draw(GameTime gameTime)
            {
                Ready.Set();
                while (Work.TryDequeue(out Action action))
                {
                    action();
                }
                base.Draw(gameTime);
            }
        }

        private readonly FixtureGame mGame;
        private readonly Thread mThread;
        private Exception mStartError;

        public GraphicsFixture()
        {
            mGame = new FixtureGame();
            mThread = new Thread(() =>
            {
                try
                {
                    mGame.Run();
                }
                catch (Exception e)
                {
                    mStartError = e;
                    mGame.Ready.Set();
                }
            });
            mThread.IsBackground = true;
            mThread.Start();

            if (!mGame.Ready.Wait(TimeSpan.FromSeconds(60)) || mStartError != null)
            {
                throw new InvalidOperationException("The test Game did not start", mStartError);
            }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return mGame.GraphicsDevice; }
        }

        public GraphicsDeviceManager Graphics
        {
            get { return mGame.Graphics; }
        }

        public GameWindow Window
        {
            get { return mGame.Window; }
        }

        /// <summary>
        /// Runs action on the game thread in the next frame and waits for it.
        /// </summary>
        public void Invoke(Action action)
        {
            Invoke<object>(() => { action(); return null; });
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default(T);
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim(false))
            {
                mGame.Work.Enqueue(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                if (!done.Wait(TimeSpan.FromSeconds(30)))
                {
                    throw new TimeoutException("The test Game did not run the work");
                }
            }
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        /// <summary>
        /// Draws into an off-screen target of the given size (cleared to transparent black) and
        /// returns its pixels, row by row.
        /// </summary>
        public Color[] Render(int width, int height, Action<GraphicsDevice> draw)
        {
            return Invoke(() =>
            {
                GraphicsDevice device = mGame.GraphicsDevice;
                using (RenderTarget2D target = new RenderTarget2D(device, width, height, false, SurfaceFormat.Color, DepthFormat.Depth24))
                {
                    device.SetRenderTarget(target);
                    device.Clear(Color.Transparent);
                    draw(device);
                    device.SetRenderTarget(null);

                    Color[] pixels = new Color[width * height];
                    target.GetData(pixels);
                    return pixels;
                }
            });
        }

        /// <summary>
        /// Ends the game loop; the Game is not disposed, since MonoGame cannot make a second one.
        /// </summary>
        public void Dispose()
        {
            try
            {
                mGame.Work.Enqueue(() => mGame.Exit());
                mThread.Join(TimeSpan.FromSeconds(10));
            }
            catch
            {
            }
        }
    }

    [CollectionDefinition("Graphics", DisableParallelization = true)]
    public class GraphicsCollection : ICollectionFixture<GraphicsFixture>
    {
    }
}
