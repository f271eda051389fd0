/*
 * Exercises App's scene flow with real scenes and events. A loading scene, once its own resources
 * are in, starts AppModel.LoadScene and navigates to it when that load completes; navigating away
 * unloads the scene left; back navigation reports what the current scene's CanNavigateBack
 * returns; exit goes through ExitCommand.ExitDelegate. Scenes are advanced by calling app.Update
 * through the fixture. The second test also sends mouse and key input to the fixture window with
 * xdotool to show that a scene with only a UI file receives typed text.
 */
namespace ca.talvetec.tests.framework
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using ca.talvetec.mvc;
    using ca.talvetec.mvc.commands.device;
    using ca.talvetec.mvc.events.navigation;
    using ca.talvetec.mvc.model;
    using ca.talvetec.scene;
    using ca.talvetec.xna.controls;
    using ca.talvetec.xna.ui;
    using Xunit;

    [Collection("Graphics")]
    public class SceneNavigationTest
    {
        /// <summary>A scene that reports its load and answers CanNavigateBack with CanGoBack.</summary>
        private class TestScene : XnaScene
        {
            /// <summary>
            /// The value CanNavigateBack returns, set by the test before each back event.
            /// </summary>
            public bool CanGoBack;
            /// <summary>
            /// Counts OnSceneItemLoaded callbacks, so 0 shows that no resource of this scene was
            /// loaded.
            /// </summary>
            public int LoadedItems;

            public TestScene(string name, string resourcePath, string uiPath) : base(name, resourcePath, uiPath)
            {
                OnSceneItemLoaded += (itemName, item, index, count) => LoadedItems++;
            }

            /// <summary>
            /// These three members expose protected scene state for the assertions.
            /// </summary>
            public bool IsLoaded { get { return mIsLoaded; } }
            public XnaPanel Content { get { return mContent; } }
            public object Resource(string name) { return mResource.GetValue(name); }

            public override bool CanNavigateBack()
            {
                return CanGoBack;
            }

            /// <summary>
            /// Any UI element the loader has no kind for becomes a plain Label, which is how the
            /// "field" element in the second test is built.
            /// </summary>
            protected override UIElement OnUnknownUI(ca.talvetec.xml.XmlNode node)
            {
                return new Label();
            }
        }

        /// <summary>The "loading" scene as the game writes it: once its own files are in, it starts
        /// AppModel.LoadScene and navigates there when that scene has loaded.</summary>
        private class LoadingScene : XnaScene
        {
            private XnaScene mTarget;
            public int TargetItems;

            public LoadingScene(string resourcePath) : base("loading", resourcePath, null)
            {
            }

            protected override void OnLoadComplete()
            {
                // LoadSceneEvent sets LoadScene before this scene is shown, so the target is known
                // by the time its own load completes.
                mTarget = AppModel.Instance.LoadScene;
                mTarget.OnSceneItemLoaded += OnTargetItemLoaded;
                mTarget.OnSceneLoadComplete += OnTargetLoadComplete;
                // Started only after both handlers are attached so no item callback is missed.
                mTarget.Start();
            }

            private void OnTargetItemLoaded(string name, object item, int index, int count)
            {
                TargetItems++;
            }

            private void OnTargetLoadComplete()
            {
                // Detached before navigating so the handlers do not run again if the target loads
                // later.
                mTarget.OnSceneItemLoaded -= OnTargetItemLoaded;
                mTarget.OnSceneLoadComplete -= OnTargetLoadComplete;
                new NavigateToEvent(mTarget.SceneName).Dispatch();
            }
        }

        private readonly GraphicsFixture mFixture;

        public SceneNavigationTest(GraphicsFixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void LoadsThroughTheLoadingSceneNavigatesBackAndExits()
        {
            using (FrameworkData data = new FrameworkData(mFixture))
            {
                string white = data.Png("white.png", 2, 2, Microsoft.Xna.Framework.Color.White);
                string loadingResources = data.Text("loading_resources.xml", "<resources><texture name=\"TexLoading\" file=\"" + white + "\"/></resources>");
                string menuResources = data.Text("menu_resources.xml",
                    "<resources><texture name=\"TexMenu\" file=\"" + white + "\"/><sprite name=\"SpriteMenu\" texture=\"TexMenu\"/></resources>");
                string menuUI = data.Text("menu.xml", "<ui name=\"Menu\"><image name=\"ImgMenu\" sprite=\"SpriteMenu\" w=\"2\" h=\"2\"/></ui>");

                // help has no resource or UI file, so it has nothing to load.
                LoadingScene loading = new LoadingScene(loadingResources);
                TestScene menu = new TestScene("menu", menuResources, menuUI);
                TestScene help = new TestScene("help", null, null);
                List<string> changes = new List<string>();
                HashSet<int> threads = new HashSet<int>();
                App app = null;

                // Setup and the first event run on the fixture thread; the returned id is compared
                // with the thread OnSceneChange runs on.
                int gameThread = mFixture.Invoke(() =>
                {
                    app = new App();
                    app.Add(loading);
                    app.Add(menu);
                    app.Add(help);
                    app.OnSceneChange += (sender, name) =>
                    {
                        changes.Add(name);
                        threads.Add(Environment.CurrentManagedThreadId);
                    };
                    new LoadSceneEvent("menu").Dispatch();
                    return Environment.CurrentManagedThreadId;
                });

                // The loading scene is up at once; neither scene has loaded anything yet.
                Assert.Same(loading, app.CurrentScene);
                // LoadSceneEvent records the requested scene as AppModel's LoadScene.
                Assert.Same(menu, AppModel.Instance.LoadScene);
                Assert.Equal(0, menu.LoadedItems);

                // Up to 20 updates give the two loads time to finish without hanging the test.
                for (int frame = 0; frame < 20 && app.CurrentScene != menu; frame++)
                {
                    mFixture.Invoke(() => app.Update());
                }

                Assert.Same(menu, app.CurrentScene);
                // OnSceneChange fired once for the loading scene and once for the target.
                Assert.Equal(new[] { "loading", "menu" }, changes);
                Assert.Equal(new[] { gameThread }, threads);
                Assert.True(menu.IsLoaded);
                // menu_resources.xml has two elements, TexMenu and SpriteMenu, so the loading
                // scene saw two item callbacks.
                Assert.Equal(2, loading.TargetItems);
                Assert.NotNull(menu.Resource("SpriteMenu"));
                // The UI from menu.xml was built into the scene's content panel.
                Assert.NotNull(menu.Content.FindChild("ImgMenu"));

                mFixture.Invoke(() => new NavigateToEvent("help").Dispatch());
                // help has nothing to load, so it is loaded right after the dispatch, and the menu
                // it replaced is unloaded.
                Assert.Same(help, app.CurrentScene);
                Assert.True(help.IsLoaded);
                Assert.False(menu.IsLoaded);

                CancelEventArgs back = new CancelEventArgs();
                help.CanGoBack = true;
                new NavigateBackEvent(back).Dispatch();
                // Cancel mirrors what the current scene's CanNavigateBack returns: true here,
                // false after the next dispatch.
                Assert.True(back.Cancel);
                back = new CancelEventArgs();
                help.CanGoBack = false;
                new NavigateBackEvent(back).Dispatch();
                Assert.False(back.Cancel);

                int exits = 0;
                // The delegate counts the call instead of exiting and is reset to null right
                // after.
                ExitCommand.ExitDelegate = () => exits++;
                new ExitEvent().Dispatch();
                ExitCommand.ExitDelegate = null;
                Assert.Equal(1, exits);
            }
        }

        [Fact]
        public void AUIOnlySceneLoadsAndTakesKeysWhileALeftSceneStopsLoading()
        {
            using (FrameworkData data = new FrameworkData(mFixture))
            {
                string white = data.Png("white.png", 2, 2, Microsoft.Xna.Framework.Color.White);
                string resources = data.Text("resources.xml", "<resources><texture name=\"TexMenu\" file=\"" + white + "\"/></resources>");
                LoadingScene loading = new LoadingScene(resources);
                // menu reuses the loading scene's resource file; the count below shows it is never
                // loaded.
                TestScene menu = new TestScene("menu", resources, null);
                // "field" is not a known UI element, so TestScene's OnUnknownUI turns it into a
                // Label.
                TestScene name = new TestScene("name", null, data.Text("name.xml", "<ui><field name=\"LblName\" w=\"100\" h=\"20\"/></ui>"));
                App app = null;

                // The loading scene is left at once, before it has loaded.
                mFixture.Invoke(() =>
                {
                    app = new App();
                    app.Add(loading);
                    app.Add(menu);
                    app.Add(name);
                    new LoadSceneEvent("menu").Dispatch();
                    // Navigating away in the same call as LoadSceneEvent means the loading scene
                    // is left before it loads, so it never starts menu.
                    new NavigateToEvent("name").Dispatch();
                });
                for (int frame = 0; frame < 6; frame++)
                {
                    mFixture.Invoke(() => app.Update());
                }
                Assert.Same(name, app.CurrentScene);
                // No menu item was loaded even after six updates.
                Assert.Equal(0, menu.LoadedItems);

                Label label = Assert.IsType<Label>(name.Content.FindChild("LblName"));
                // ClientBounds gives the window's screen position, which xdotool needs to place
                // the pointer over point (5,5) of the content.
                Microsoft.Xna.Framework.Rectangle bounds = mFixture.Invoke(() => mFixture.Window.ClientBounds);
                // The click at (5,5) lands inside the 100 by 20 label, and xdotool then presses
                // "a" at the same spot.
                mFixture.Invoke(() => name.Content.MouseLeftButtonDown(new ca.talvetec.math.Point(5, 5)));
                System.Diagnostics.Process.Start("xdotool", $"mousemove {bounds.X + 5} {bounds.Y + 5} keydown a").WaitForExit();
                // Up to 50 updates let the key press arrive before the text is checked.
                for (int frame = 0; frame < 50 && label.Text == null; frame++)
                {
                    mFixture.Invoke(() => app.Update());
                }
                // Releases the key so it is not left held down on the display.
                System.Diagnostics.Process.Start("xdotool", "keyup a").WaitForExit();
                Assert.Equal("A", label.Text);
            }
        }
    }
}
