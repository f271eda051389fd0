namespace ca.talvetec.tests.game
{
    using System;
    using System.Linq;
    using System.Threading;
    using Xunit;

    /// <summary>
    /// The help screens as a user meets them, in the built game (see GameProcess). Slow: the game is
    /// started twice.
    /// </summary>
    public class HelpTest
    {
        private const string Email = "EmailComposeTask: to support@arrowgame.example, subject Golden Arrow Support";

        private static int Emails(GameProcess game)
        {
            return game.Output().Count(l => l.StartsWith("EmailComposeTask"));
        }

        /// <summary>Opens help from the menu and waits for it: Support and E-mail us are pressed until the
        /// e-mail stand-in writes its line.</summary>
        private static void OpenHelp(GameProcess game)
        {
            int emails = Emails(game);
            game.Click("BtnHelp");
            DateTime end = DateTime.Now.AddSeconds(60);
            while (Emails(game) == emails && DateTime.Now < end)
            {
                game.Click("BtnSupport", "help");
                game.Click("BtnSupportEmail", "help");
            }
            Assert.Equal(Email, game.Output().Last(l => l.StartsWith("EmailComposeTask")));
        }

        /// <summary>Presses the menu's Exit until the game ends. Where the menu has Exit, the help screen
        /// has an empty part of its panel, so this ends the game only from the menu.</summary>
        private static void ExitFromMenu(GameProcess game)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!game.HasEnded && DateTime.Now < end)
            {
                game.Click("BtnExit");
                game.WaitForEnd(1000);
            }
            Assert.True(game.HasEnded, "not back in the menu:\n" + string.Join("\n", game.Output()));
            Assert.Equal(0, game.ExitCode);
        }

        [Fact]
        public void PagesStepAndHideAtTheEndsSupportMailsAndBackAndMenuReturn()
        {
            using (GameProcess game = new GameProcess())
            {
                game.Start();
                OpenHelp(game);

                // Credits replaces the support panel, so its e-mail button is gone.
                game.Click("BtnCredits", "help");
                game.Click("BtnSupportEmail", "help");
                Assert.Equal(1, Emails(game));

                // Page 1 hides Previous, so pressing there stays on page 1; Next, then Back, come back to
                // it, still in help, where the support e-mail is sent again.
                game.Click("BtnHowToPlay", "help");
                game.Click("BtnHowToPlayPrevious", "help");
                game.Click("BtnHowToPlayNext", "help");
                game.Back();
                game.Click("BtnSupport", "help");
                game.Click("BtnSupportEmail", "help");
                DateTime end = DateTime.Now.AddSeconds(3);
                while (Emails(game) < 2 && DateTime.Now < end)
                {
                    Thread.Sleep(100);
                }
                Assert.Equal(2, Emails(game));

                // Three pages: Next stops on the last, where it is hidden; Back steps back a page at a
                // time, and on page 1 goes to the menu.
                game.Click("BtnHowToPlay", "help");
                game.Click("BtnHowToPlayNext", "help");
                game.Click("BtnHowToPlayNext", "help");
                game.Click("BtnHowToPlayNext", "help");
                game.Back();
                game.Back();
                Assert.False(game.HasEnded);
                game.Back();
                ExitFromMenu(game);

                game.Start();
                OpenHelp(game);
                game.Click("BtnMenu", "help");
                ExitFromMenu(game);
            }
        }
    }
}
