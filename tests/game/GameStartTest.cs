/*
 * Each test drives the built game through GameProcess, ends it and then reads UserData.xml to
 * check what the exit saved. The options test toggles sound and music off and checks that they are
 * saved both on a BtnExit exit and on a Back exit in a second run. The stats test edits the saved
 * player data between runs, then checks that cancelling a clear, or pressing Back on its question,
 * keeps the totals, while OK zeroes them and leaves the level best score.
 */
namespace ca.talvetec.tests.game
{
    using System.Linq;
    using System.Xml.Linq;
    using Xunit;

    /// <summary>
    /// The game as a user meets it: the built game in a child process on an Xvfb of its own,
    /// driven by xdotool (see GameProcess). Slow: each run starts the game.
    /// </summary>
    public class GameStartTest
    {
        /// <summary>
        /// Values yields both the dictionary entry and the data member of the same name, so
        /// Distinct plus Assert.Single requires every saved copy to agree: entry "6" and member "6"
        /// give "6", while "6" and "0" fail.
        /// </summary>
        private static string Saved(XDocument userData, string model, string key)
        {
            string[] values = GameProcess.Values(userData, model, key).Select(v => v.Value).Distinct().ToArray();
            Assert.Single(values);
            return values[0];
        }

        /// <summary>
        /// Only the first value found is used; its items are joined with commas, e.g. five easy
        /// levels give "9,0,0,0,0".
        /// </summary>
        private static string SavedArray(XDocument userData, string key)
        {
            XElement array = GameProcess.Values(userData, "Player", key).First();
            return string.Join(",", array.Elements().Select(e => e.Value));
        }

        [Fact]
        public void MenuGoesThroughTheStandInsAndSavesTheOptionsOnExit()
        {
            using (GameProcess game = new GameProcess())
            {
                // Start returns the first output line that contains WebBrowserTask, which the game
                // writes when BtnMoreApps is clicked.
                Assert.Equal("WebBrowserTask: http://www.gamestudio.example/mobile/", game.Start());

                // Trial: Buy now shows and opens the store page.
                game.Click("BtnBuyNow");
                Assert.NotNull(game.WaitForOutput("MarketplaceDetailTask: store page of GoldenArrow", 3000));

                game.Click("BtnOptions");
                game.Click("BtnOptionsSound");
                game.Click("BtnOptionsMusic");
                game.Click("BtnOptionsBack");
                game.Click("BtnExit");
                Assert.True(game.WaitForEnd(15000));
                Assert.Equal(0, game.ExitCode);
                Assert.Equal("false", Saved(game.UserData(), "Options", "SoundEnabled"));
                Assert.Equal("false", Saved(game.UserData(), "Options", "MusicEnabled"));

                // The next start reads the options back, and Back on the main screen exits, saving them again.
                game.Start();
                // Deleting the file written by the first exit makes the asserts below read only
                // what the Back exit saves.
                System.IO.File.Delete(game.UserDataPath);
                game.Back();
                Assert.True(game.WaitForEnd(15000));
                Assert.Equal("false", Saved(game.UserData(), "Options", "SoundEnabled"));
                Assert.Equal("false", Saved(game.UserData(), "Options", "MusicEnabled"));
            }
        }

        [Fact]
        public void StatsClearAsksAndBackStepsOneScreenPerPress()
        {
            using (GameProcess game = new GameProcess())
            {
                game.Start();
                // This first run only creates UserData.xml, so that the test can edit it before
                // the next start.
                game.Back();
                Assert.True(game.WaitForEnd(15000));

                // A player with shots and best scores, as a later run of the game would have saved.
                XDocument userData = game.UserData();
                foreach (XElement v in GameProcess.Values(userData, "Player", "TotalHits")) v.Value = "6";
                foreach (XElement v in GameProcess.Values(userData, "Player", "TotalMisses")) v.Value = "3";
                foreach (XElement v in GameProcess.Values(userData, "Player", "TotalScore")) v.Value = "45";
                // Sets the first element of LevelEasyScore, the best score of easy level 1, to 9.
                GameProcess.Values(userData, "Player", "LevelEasyScore").First().Elements().First().Value = "9";
                // The next Start uses the same XDG_DATA_HOME folder, so the game reads these
                // edited values.
                userData.Save(game.UserDataPath);

                game.Start();
                game.Click("BtnPlay");
                game.Click("BtnPlayEasy");
                game.Back();                        // level list -> difficulty
                // A game that is still running shows that this Back stepped back one screen rather
                // than exiting.
                Assert.False(game.HasEnded);
                game.Back();                        // difficulty -> main
                Assert.False(game.HasEnded);
                game.Click("BtnStats");
                game.Click("BtnStatsClear");
                game.Click("BtnStatsClearCancel");
                game.Back();                        // stats -> main
                game.Back();                        // main -> exit
                Assert.True(game.WaitForEnd(15000));
                userData = game.UserData();
                // These values are checked after the clear was cancelled, so they must still be
                // the seeded 6, 3 and 45.
                Assert.Equal("6", Saved(userData, "Player", "TotalHits"));
                Assert.Equal("3", Saved(userData, "Player", "TotalMisses"));
                Assert.Equal("45", Saved(userData, "Player", "TotalScore"));

                game.Start();
                game.Click("BtnStats");
                game.Click("BtnStatsClear");
                game.Back();                        // the question -> stats, cleared nothing
                game.Click("BtnStatsClear");
                game.Click("BtnStatsClearOk");
                game.Click("BtnStatsBack");
                game.Click("BtnExit");
                Assert.True(game.WaitForEnd(15000));
                userData = game.UserData();
                Assert.Equal("0", Saved(userData, "Player", "TotalHits"));
                Assert.Equal("0", Saved(userData, "Player", "TotalMisses"));
                Assert.Equal("0", Saved(userData, "Player", "TotalScore"));
                // After OK, the totals are 0 but level 1 keeps its best score of 9.
                Assert.Equal("9,0,0,0,0", SavedArray(userData, "LevelEasyScore"));
            }
        }
    }
}
