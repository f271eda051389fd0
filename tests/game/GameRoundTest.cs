namespace ca.talvetec.tests.game
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;
    using Xunit;

    /// <summary>
    /// Playing a level as a user does, with the mouse as the touch screen: the built game in a child
    /// process (see GameProcess). Slow: each test starts the game and shoots several arrows.
    /// </summary>
    public class GameRoundTest
    {
        private static int Saved(XDocument userData, string model, string key)
        {
            string[] values = GameProcess.Values(userData, model, key).Select(v => v.Value).Distinct().ToArray();
            Assert.Single(values);
            return int.Parse(values[0]);
        }

        private static int BestEasyScore(XDocument userData, int level)
        {
            XElement array = GameProcess.Values(userData, "Player", "LevelEasyScore").First();
            return int.Parse(array.Elements().ElementAt(level - 1).Value);
        }

        /// <summary>Waits through the loading screen and the intro camera until the level's note
        /// shows its OK button (the button sprite's blue, where the 3D view has none), presses it and
        /// waits for the note to go.</summary>
        private static void DismissNote(GameProcess game)
        {
            Func<bool> noteUp = () => Count(game.Screenshot(),
                (r, g, b) => Math.Abs(r - 52) < 12 && Math.Abs(g - 88) < 12 && Math.Abs(b - 140) < 12,
                350, 320, 450, 305) == 2;
            Assert.True(WaitFor(noteUp, 40000), "The level's note did not show.");
            game.Click("BtnNoteOk", "game");
            Assert.True(WaitFor(() => !noteUp(), 5000), "OK did not close the note.");
        }

        private static bool WaitFor(Func<bool> condition, int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Thread.Sleep(200);
            }
            return true;
        }

        /// <summary>How many of the pixels at (x, y) pairs have the colour; a few are asked, since a
        /// dust particle may cross one.</summary>
        private static int Count(StbImageSharp.ImageResult screen, Func<int, int, int, bool> colour, params int[] xy)
        {
            int count = 0;
            for (int i = 0; i < xy.Length; i += 2)
            {
                int at = (xy[i + 1] * screen.Width + xy[i]) * 3;
                if (colour(screen.Data[at], screen.Data[at + 1], screen.Data[at + 2])) count++;
            }
            return count;
        }

        /// <summary>A full draw, straight ahead, and the wait for the arrow to land.</summary>
        private static void Shoot(GameProcess game)
        {
            game.DrawBow(150);
            Thread.Sleep(2500);
        }

        /// <summary>Back, OK on the exit panel, then Back until the game ends: the loading screen keeps
        /// Back, the menu's main screen exits.</summary>
        private static void LeaveForMenuAndExit(GameProcess game)
        {
            game.Back();
            game.Click("BtnExitOk", "game");
            Assert.True(WaitFor(() => { game.Back(); return game.WaitForEnd(1000); }, 60000), "not back in the menu");
        }

        [Fact]
        public void ThreeShotsCountHitsAndMissesAndKeepTheirAverageAsTheLevelsBest()
        {
            using (GameProcess game = new GameProcess())
            {
                game.Start();
                game.Click("BtnPlay");
                game.Click("BtnPlayEasy");
                game.Click("BtnLevel1");
                DismissNote(game);

                // The camera is back at the shooting line, facing the target 40 ahead: its yellow
                // centre a little below the middle of the screen, clear of the bow, and sky above it.
                StbImageSharp.ImageResult screen = game.Screenshot();
                Assert.True(Count(screen, (r, g, b) => r > 200 && g > 170 && b < 100, 396, 252, 400, 254, 404, 256) >= 2);
                Assert.True(Count(screen, (r, g, b) => b > 200 && b > r + 60, 380, 150, 400, 150, 420, 150) >= 2);

                game.Click("BtnMenu", "game");          // its question keeps the bow as Back's does,
                game.DrawBow(150);                      // so this full draw does not shoot,
                game.Back();                            // and one Back hides it
                game.DrawBow(30);                       // a weak draw lets the arrow down: no shot
                Thread.Sleep(1000);
                Shoot(game);                            // straight at the target
                game.Click("BtnNextShot", "game");
                game.Drag(0, 100);                      // look 25 degrees down
                Shoot(game);                            // into the ground
                game.Click("BtnNextShot", "game");
                game.Drag(0, -100);
                Shoot(game);

                // Try again saves, so the round is on disk while the game runs.
                game.Click("BtnTryAgain", "game");
                XDocument userData = game.UserData();
                Assert.Equal(2, Saved(userData, "Player", "TotalHits"));
                Assert.Equal(1, Saved(userData, "Player", "TotalMisses"));
                int total = Saved(userData, "Player", "TotalScore");
                Assert.InRange(total, 2, 20);
                Assert.Equal(total / 3, BestEasyScore(userData, 1));
                Assert.Equal(2, Saved(userData, "ChallengeStats", "TotalHits"));
                Assert.Equal(1, Saved(userData, "ChallengeStats", "TotalMisses"));

                // The same on exit, through the exit panel and the menu.
                System.IO.File.Delete(game.UserDataPath);
                LeaveForMenuAndExit(game);
                userData = game.UserData();
                Assert.Equal(2, Saved(userData, "Player", "TotalHits"));
                Assert.Equal(1, Saved(userData, "Player", "TotalMisses"));
                Assert.Equal(total / 3, BestEasyScore(userData, 1));
            }
        }

        [Fact]
        public void NextLevelAfterAGoodRoundLoadsTheNextLevel()
        {
            using (GameProcess game = new GameProcess())
            {
                game.Start();
                game.Click("BtnPlay");
                game.Click("BtnPlayEasy");
                game.Click("BtnLevel1");
                DismissNote(game);

                Shoot(game);
                game.Click("BtnNextShot", "game");
                Shoot(game);
                game.Click("BtnNextShot", "game");
                Shoot(game);
                game.Click("BtnNextLevel", "game");

                // Level 2 (its arrows count only if its note was dismissed): the first straight shot
                // scores as the second (LblScore1 and LblScore2 show the same white pixels), and an
                // arrow over the range counts as a miss.
                DismissNote(game);
                Shoot(game);
                game.Click("BtnNextShot", "game");
                Shoot(game);
                StbImageSharp.ImageResult screen = game.Screenshot();
                Func<int, string> score = y => string.Concat(Enumerable.Range(0, 1000).Select(
                    i => screen.Data[((y + i / 50) * screen.Width + 720 + i % 50) * 3] > 200 ? '1' : '0'));
                Assert.Contains("1", score(160));
                Assert.Equal(score(160), score(190));
                game.Click("BtnNextShot", "game");
                game.Drag(0, -100);                     // look 25 degrees up
                Shoot(game);

                LeaveForMenuAndExit(game);
                XDocument userData = game.UserData();
                Assert.Equal(5, Saved(userData, "Player", "TotalHits"));
                Assert.Equal(1, Saved(userData, "Player", "TotalMisses"));
                Assert.Equal(1, Saved(userData, "ChallengeStats", "TotalMisses"));
                Assert.InRange(BestEasyScore(userData, 1), 5, 10);
            }
        }
    }
}
