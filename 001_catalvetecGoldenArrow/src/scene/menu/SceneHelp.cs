/*
 * Runs the help screen, whose storyboards switch between a three-page how-to-play panel and the
 * credits and support panels. OnLoadComplete hooks up six buttons and End unhooks them. The
 * previous and next buttons are kept in fields because SetPage toggles them. mShowScreen holds the
 * current how-to-play page, 0 to 2, and is reset to 0 on Start and whenever credits or support are
 * shown. Back steps to the previous page while the page is above 0, and otherwise returns to the
 * menu.
 */
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using ca.talvetec.mvc.events.navigation;
using ca.talvetec.mvc.model;
using ca.talvetec.scene;
using ca.talvetec.xna.ui;
using ca.talvetec.xna.view;

namespace ca.talvetec.GoldenArrow.scene.menu
{
    public class SceneHelp : XnaScene
    {
        /// <summary>
        /// Shared click sound from the global AppModel resources; it may be null, so every play is
        /// guarded.
        /// </summary>
        private SoundEffect mSndButton;
        private Button mBtnHowToPlayPrevious;
        private Button mBtnHowToPlayNext;
        /// <summary>
        /// Index of the how-to-play page in view; 0 also stands for the credits and support panels,
        /// so back from those goes straight to the menu.
        /// </summary>
        private int mShowScreen;

        public SceneHelp() : base("help", "ca/talvetec/GoldenArrow/resource/scene/help_resources.xml", "ca/talvetec/GoldenArrow/resource/scene/help.xml")
        {
        }

        public override void Start()
        {
            base.Start();

            // Reset before the load check, so it is 0 even when the method returns early.
            mShowScreen = 0;

            if (!mIsLoaded)
            {
                return;
            }

            // Fades in and opens the how-to-play panel at its first page, the same as pressing
            // BtnHowToPlay.
            PlayStoryboard("StoryFadeIn");
            PlayStoryboard("StoryShowPanelHowToPlay");
            SetPage(0);
        }

        public override void End()
        {
            if (mIsLoaded)
            {
                // Drops the sprites and the sound reference, then removes every handler
                // OnLoadComplete added, so reloading the scene does not attach duplicates.
                mSpriteManager.SpriteList.Clear();
                mSndButton = null;

                if (mContent != null)
                {
                    Button btn = (Button)mContent.FindChild("BtnHowToPlay");
                    if (btn != null)
                    {
                        btn.OnClick -= OnBtnHowToPlayClicked;
                    }
                    if (mBtnHowToPlayPrevious != null)
                    {
                        mBtnHowToPlayPrevious.OnClick -= OnBtnHowToPlayPreviousClicked;
                        mBtnHowToPlayPrevious = null;
                    }
                    if (mBtnHowToPlayNext != null)
                    {
                        mBtnHowToPlayNext.OnClick -= OnBtnHowToPlayNextClicked;
                        mBtnHowToPlayNext = null;
                    }

                    btn = (Button)mContent.FindChild("BtnCredits");
                    if (btn != null)
                    {
                        btn.OnClick -= OnBtnCreditsClicked;
                    }
                    btn = (Button)mContent.FindChild("BtnSupport");
                    if (btn != null)
                    {
                        btn.OnClick -= OnBtnSupportClicked;
                    }
                    btn = (Button)mContent.FindChild("BtnMenu");
                    if (btn != null)
                    {
                        btn.OnClick -= OnBtnMenuClicked;
                    }
                    btn = (Button)mContent.FindChild("BtnSupportEmail");
                    if (btn != null)
                    {
                        btn.OnClick -= OnBtnSupportEmailClicked;
                    }
                }
            }
            base.End();
        }

        public override void Update()
        {
            // Clears to black each frame before drawing the content over it.
            mGraphicsDevice.Clear(Color.Black);

            if (mContent != null)
            {
                mContent.Draw();
            }

            base.Update();
        }

        private void OnBtnHowToPlayClicked(object sender)
        {
            if (mSndButton != null)
            {
                mSndButton.Play();
            }
            PlayStoryboard("StoryShowPanelHowToPlay");
            SetPage(0);
        }

        private void OnBtnHowToPlayPreviousClicked(object sender)
        {
            if (mSndButton != null)
            {
                mSndButton.Play();
            }
            // Previous and next add or subtract one with no range check of their own; SetPage
            // hides previous on page 0 and next on page 2.
            SetPage(mShowScreen - 1);
        }

        private void OnBtnHowToPlayNextClicked(object sender)
        {
            if (mSndButton != null)
            {
                mSndButton.Play();
            }
            SetPage(mShowScreen + 1);
        }

        private void OnBtnCreditsClicked(object sender)
        {
            if (mSndButton != null)
            {
                mSndButton.Play();
            }
            PlayStoryboard("StoryShowPanelCredits");
            // Zeroing the page makes back from the credits panel go to the menu rather than to a
            // help page.
            mShowScreen = 0;
        }

        private void OnBtnSupportClicked(object sender)
        {
            if (mSndButton != null)
            {
                mSndButton.Play();
            }
            PlayStoryboard("StoryShowPanelSupport");
            mShowScreen = 0;
        }

        private void OnBtnMenuClicked(object sender)
        {
            if (mSndButton != null)
            {
                mSndButton.Play();
            }
            new LoadSceneEvent("menu").Dispatch();
        }

        private void OnBtnSupportEmailClicked(object sender)
        {
            // Opens the phone's email composer with the subject and recipient filled in; the user
            // still decides whether to send.
            EmailComposeTask email = new EmailComposeTask();
            email.Subject = "Golden Arrow Support";
            email.To = "support@arrowgame.example";
            email.Show();
        }

        protected override void OnLoadComplete()
        {
            // Filled by App's global resource load, not by this scene's own resource file.
            mSndButton = (SoundEffect)AppModel.Instance.Resource.GetValue("SndButtonClick");

            if (mContent != null)
            {
                Button btn = (Button)mContent.FindChild("BtnHowToPlay");
                if (btn != null)
                {
                    btn.OnClick += OnBtnHowToPlayClicked;
                }
                // Kept in fields because SetPage changes their visibility and state after loading.
                mBtnHowToPlayPrevious = (Button)mContent.FindChild("BtnHowToPlayPrevious");
                if (mBtnHowToPlayPrevious != null)
                {
                    mBtnHowToPlayPrevious.OnClick += OnBtnHowToPlayPreviousClicked;
                }
                mBtnHowToPlayNext = (Button)mContent.FindChild("BtnHowToPlayNext");
                if (mBtnHowToPlayNext != null)
                {
                    mBtnHowToPlayNext.OnClick += OnBtnHowToPlayNextClicked;
                }

                btn = (Button)mContent.FindChild("BtnCredits");
                if (btn != null)
                {
                    btn.OnClick += OnBtnCreditsClicked;
                }
                btn = (Button)mContent.FindChild("BtnSupport");
                if (btn != null)
                {
                    btn.OnClick += OnBtnSupportClicked;
                }
                btn = (Button)mContent.FindChild("BtnMenu");
                if (btn != null)
                {
                    btn.OnClick += OnBtnMenuClicked;
                }
                btn = (Button)mContent.FindChild("BtnSupportEmail");
                if (btn != null)
                {
                    btn.OnClick += OnBtnSupportEmailClicked;
                }
            }
            base.OnLoadComplete();
        }

        private void SetPage(int page)
        {
            mShowScreen = page;
            // Storyboards are numbered from 1: page 0 plays StoryShowHelpPage1, and page 2 plays
            // StoryShowHelpPage3.
            PlayStoryboard("StoryShowHelpPage" + (page + 1).ToString());

            if (mBtnHowToPlayPrevious != null)
            {
                // Previous is hidden on the first page; when shown again, its state is reset to
                // Normal first.
                if (page == 0)
                {
                    mBtnHowToPlayPrevious.Visible = false;
                }
                else
                {
                    mBtnHowToPlayPrevious.CurrentState = Button.State.Normal;
                    mBtnHowToPlayPrevious.Visible = true;
                }
            }
            if (mBtnHowToPlayNext != null)
            {
                // Page 2 is the last page, so next is hidden there.
                if (page == 2)
                {
                    mBtnHowToPlayNext.Visible = false;
                }
                else
                {
                    mBtnHowToPlayNext.CurrentState = Button.State.Normal;
                    mBtnHowToPlayNext.Visible = true;
                }
            }
        }

        public override bool CanNavigateBack()
        {
            // On pages 1 and 2, back acts like the previous button, sound included. From page 0,
            // or from the credits and support panels, it opens the menu. It returns true either
            // way.
            if (mShowScreen > 0)
            {
                OnBtnHowToPlayPreviousClicked(null);
                return true;
            }
            else
            {
                new LoadSceneEvent("menu").Dispatch();
                return true;
            }
        }
    }
}
