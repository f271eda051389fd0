namespace ca.talvetec.tests.game
{
    using System;
    using System.ComponentModel;
    using ca.talvetec.GoldenArrow.events.navigation;
    using ca.talvetec.GoldenArrow.mvc.commands.app;
    using ca.talvetec.GoldenArrow.mvc.model;
    using ca.talvetec.GoldenArrow.scene;
    using ca.talvetec.GoldenArrow.scene.menu;
    using ca.talvetec.math;
    using ca.talvetec.mvc;
    using ca.talvetec.mvc.events.navigation;
    using ca.talvetec.mvc.model;
    using ca.talvetec.resource;
    using ca.talvetec.scene;
    using ca.talvetec.view.mvc;
    using ca.talvetec.xna.controls;
    using ca.talvetec.xna.ui;
    using Microsoft.Xna.Framework.Media;
    using Xunit;

    /// <summary>
    /// The end-of-round screen, driven in this process: in the game only a good round of five levels
    /// with random wind leads there, which a child process cannot play reliably. The game's scenes
    /// and its LoadLevelEvent command are joined as App.cs joins them, without App itself, which
    /// would read the user's saved data; its content files are in this output folder (tests.csproj).
    /// </summary>
    [Collection("Graphics")]
    public class EndRoundTest
    {
        private class EndRound : SceneEndRound
        {
            public bool IsLoaded { get { return mIsLoaded; } }
            public XnaPanel Content { get { return mContent; } }
        }

        private readonly GraphicsFixture mFixture;

        public EndRoundTest(GraphicsFixture fixture)
        {
            mFixture = fixture;
        }

        /// <summary>Level 5's Next level, then frames until the screen is up and IntroAnim has
        /// brought its panel in; returns the panel.</summary>
        private UIElement AfterLevel5(App app, EndRound endRound)
        {
            mFixture.Invoke(() => new LoadLevelEvent("easy", 6).Dispatch());
            Assert.Same(endRound, AppModel.Instance.LoadScene);
            UIElement stats = null;
            DateTime end = DateTime.Now.AddSeconds(20);
            while (DateTime.Now < end && (stats == null || stats.Opacity < 1))
            {
                mFixture.Invoke(() => app.Update());
                stats = app.CurrentScene == endRound && endRound.IsLoaded ? endRound.Content.FindChild("PanelEndRoundStats") : null;
            }
            Assert.True(stats != null && stats.Opacity == 1, "The end-of-round screen did not come up and play IntroAnim.");
            return stats;
        }

        private static string Text(EndRound endRound, string label)
        {
            return ((Label)endRound.Content.FindChild(label)).Text;
        }

        [Fact]
        public void AfterLevel5ShowsTheRoundsStatsWithMusicAndMenuAndBackReturnToTheMenu()
        {
            EndRound endRound = new EndRound();
            XnaScene menu = new XnaScene("menu", null, null);
            App app = null;
            mFixture.Invoke(() =>
            {
                AppModel.Instance.Interface.Graphics = mFixture.Graphics;
                app = new App();
                Controller<string>.Set("LoadLevelEvent", typeof(LoadLevelCommand));
                new ResourceLoaderWorker("ca/talvetec/GoldenArrow/resource/scene/global_resources.xml", null, AppModel.Instance.Resource).LoadSynchronous();
                app.Add(new SceneLoading());
                app.Add(menu);
                app.Add(endRound);
                GoldenArrowModel.Instance.Options = new OptionsModel();
                GoldenArrowModel.Instance.ChallengeStats = new PlayerModel { TotalHits = 11, TotalMisses = 4, TotalScore = 97 };
            });

            UIElement stats = AfterLevel5(app, endRound);
            Assert.Equal(0, stats.Position.y);
            Assert.Equal("15", Text(endRound, "LblStatsArrowsShot"));
            Assert.Equal("11", Text(endRound, "LblStatsArrowsHit"));
            Assert.Equal("4", Text(endRound, "LblStatsArrowsMissed"));
            Assert.Equal(73.3.ToString("0.0") + "%", Text(endRound, "LblStatsAccuracy"));     // in the user's culture
            Assert.Equal(6.47.ToString("0.00"), Text(endRound, "LblStatsAvgScore"));
            Assert.Equal(MediaState.Playing, mFixture.Invoke(() => MediaPlayer.State));
            Assert.Equal("ca/talvetec/GoldenArrow/resource/music/endround.ogg", mFixture.Invoke(() => MediaPlayer.Queue.ActiveSong.Name));

            // Back (as Game.Update sends it) is taken by the screen, which loads the menu and stops its music.
            CancelEventArgs back = new CancelEventArgs();
            mFixture.Invoke(() => new NavigateBackEvent(back).Dispatch());
            Assert.True(back.Cancel);
            Assert.Same(menu, AppModel.Instance.LoadScene);
            Assert.Equal("loading", app.CurrentScene.SceneName);
            Assert.NotEqual(MediaState.Playing, mFixture.Invoke(() => MediaPlayer.State));

            // Menu, pressed at its place on the screen.
            AfterLevel5(app, endRound);
            Point centre = new Point(400, 424);
            mFixture.Invoke(() =>
            {
                endRound.Content.MouseLeftButtonDown(centre);
                endRound.Content.MouseLeftButtonUp(centre);
            });
            Assert.Same(menu, AppModel.Instance.LoadScene);
            Assert.Equal("loading", app.CurrentScene.SceneName);
        }
    }
}
