/*
 * Shows the end-of-round screen. When its resources finish loading, it takes the music track,
 * wires the menu button and fills statistic labels from GoldenArrowModel's ChallengeStats. Start
 * plays the music, if enabled, and the intro animation. End stops the music and unhooks the
 * button. Both the button and back navigation return to the menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ca.talvetec.GoldenArrow.mvc.model;
using ca.talvetec.mvc.events.navigation;
using ca.talvetec.mvc.model;
using ca.talvetec.scene;
using ca.talvetec.xna;
using ca.talvetec.xna.ui;
using ca.talvetec.xna.view;

namespace ca.talvetec.GoldenArrow.scene.menu
{
    public class SceneEndRound : XnaScene
    {
        /// <summary>
        /// Set in OnLoadComplete from this scene's own resources and cleared in End, so each load
        /// fetches it anew.
        /// </summary>
        private XnaMedia mMusic;

        public SceneEndRound(): base("endRound", "ca/talvetec/GoldenArrow/resource/scene/endRound_resources.xml", "ca/talvetec/GoldenArrow/resource/scene/endRound.xml")
        {
        }

        public override void Start()
        {
            base.Start();

            // base.Start has already run; if the content did not load, neither the music nor the
            // animation starts.
            if (!mIsLoaded)
            {
                return;
            }

            if (GoldenArrowModel.Instance.Options.MusicEnabled)
            {
                if (mMusic != null)
                {
                    mMusic.Play();
                }
            }

            PlayStoryboard("IntroAnim");
        }

        public override void End()
        {
            // Cleanup runs only for a loaded scene; removing the click handler stops the next
            // OnLoadComplete from attaching a second copy.
            if (mIsLoaded)
            {
                if (mMusic != null)
                {
                    mMusic.Stop();
                    mMusic = null;
                }

                if (mContent != null)
                {
                    Button btn = (Button)mContent.FindChild("BtnMenu");
                    if (btn != null)
                    {
                        btn.OnClick -= OnBtnMenuClicked;
                    }
                }
            }
            base.End();
        }

        public override void Update()
        {
            if (mContent != null)
            {
                // Content is drawn every frame before the base update runs.
                mContent.Draw();
            }

            base.Update();
        }

        private void OnBtnMenuClicked(object sender)
        {
            new LoadSceneEvent("menu").Dispatch();
        }

        protected override void OnLoadComplete()
        {
            // Read from this scene's mResource, unlike SceneHelp, which takes its click sound from
            // the global AppModel resources.
            mMusic = (XnaMedia)mResource.GetValue("Music");

            if (mContent != null)
            {
                Button btn = (Button)mContent.FindChild("BtnMenu");
                if (btn != null)
                {
                    btn.OnClick += OnBtnMenuClicked;
                }

                // Each label is optional; a name missing from the layout just leaves that
                // statistic unshown.
                Label lblStatsArrowsShot = (Label)mContent.FindChild("LblStatsArrowsShot");
                if (lblStatsArrowsShot != null)
                {
                    lblStatsArrowsShot.Text = GoldenArrowModel.Instance.ChallengeStats.TotalShots.ToString();
                }
                Label lblStatsArrowsHit = (Label)mContent.FindChild("LblStatsArrowsHit");
                if (lblStatsArrowsHit != null)
                {
                    lblStatsArrowsHit.Text = GoldenArrowModel.Instance.ChallengeStats.TotalHits.ToString();
                }
                Label lblStatsArrowsMissed = (Label)mContent.FindChild("LblStatsArrowsMissed");
                if (lblStatsArrowsMissed != null)
                {
                    lblStatsArrowsMissed.Text = GoldenArrowModel.Instance.ChallengeStats.TotalMisses.ToString();
                }
                Label lblStatsAccuracy = (Label)mContent.FindChild("LblStatsAccuracy");
                if (lblStatsAccuracy != null)
                {
                    lblStatsAccuracy.Text = GoldenArrowModel.Instance.ChallengeStats.Accuracy.ToString();
                }
                Label lblStatsAccuracyPercentage = (Label)mContent.FindChild("LblStatsAccuracy");
                if (lblStatsAccuracyPercentage != null)
                {
                    // Accuracy is a 0 to 1 ratio scaled to a percentage with one decimal, so 0.75
                    // becomes "75.0%".
                    lblStatsAccuracyPercentage.Text = string.Format("{0:0.0}%", GoldenArrowModel.Instance.ChallengeStats.Accuracy * 100);
                }
                Label lblStatsAvgScore = (Label)mContent.FindChild("LblStatsAvgScore");
                if (lblStatsAvgScore != null)
                {
                    // Two decimals, so an average of 7.5 shows as "7.50".
                    lblStatsAvgScore.Text = string.Format("{0:0.00}", GoldenArrowModel.Instance.ChallengeStats.AverageScore);
                }
            }
            base.OnLoadComplete();
        }

        public override bool CanNavigateBack()
        {
            // Back always leads to the menu scene and reports true.
            OnBtnMenuClicked(this);
            return true;
        }
    }
}
