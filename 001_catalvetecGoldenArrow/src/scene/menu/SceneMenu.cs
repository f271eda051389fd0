/*
 * Runs the front-end menu scene. Its layout and resources come from two XML paths, and it finds
 * named controls in mContent and attaches handlers to them. Each handler plays a click sound, runs
 * storyboards to swap panels and updates the shared model singletons. mShowScreen records which
 * panel is up: 0 is the main menu, 1 the play, options or stats panel, 2 the level list and 3 the
 * clear-stats confirmation. CanNavigateBack reads it to turn a back request into the matching back
 * handler. SetDifficulty fills the level list from per-difficulty score arrays, choosing medals
 * and locks, and a level tap then dispatches a LoadLevelEvent.
 */
namespace ca.talvetec.GoldenArrow.scene.menu
{
	using System;
	using System.Collections.Generic;
	using ca.talvetec.math;
	using ca.talvetec.mvc.events.navigation;
	using ca.talvetec.mvc.model;
	using ca.talvetec.scene;
	using ca.talvetec.view.mvc;
	using ca.talvetec.xna;
	using ca.talvetec.xna.controls;
	using ca.talvetec.xna.ui;
	using ca.talvetec.GoldenArrow.events.navigation;
	using ca.talvetec.GoldenArrow.mvc.model;
	using Microsoft.Phone.Tasks;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.Graphics;

	/// <summary>
	/// The base scene supplies mContent, mResource, mGraphicsDevice, mSpriteManager and mIsLoaded,
	/// which this class reads but never assigns.
	/// </summary>
	public class SceneMenu : XnaScene
	{
		/// <summary>
		/// Perspective projection, built in Start only on the first, not-yet-loaded start and kept
		/// across later starts.
		/// </summary>
		private XnaMatrix mProjectionMatrix;
		/// <summary>
		/// View matrix created with Invert set in Start on the first start; nothing else here
		/// changes it.
		/// </summary>
		private XnaMatrix mViewMatrix;
		/// <summary>
		/// Created in the constructor and only cleared in End; nothing in this class adds to it.
		/// </summary>
		private List<XnaModel> mModel;
		/// <summary>
		/// Click sound from the app-wide resource table, not the scene's; every handler null-checks
		/// it, so a missing resource just gives silent clicks.
		/// </summary>
		private SoundEffect mSndButton;
		/// <summary>
		/// Which panel is showing (0 main menu, 1 play/options/stats panel, 2 level list, 3
		/// clear-stats confirmation); drives CanNavigateBack and whether End stops the music.
		/// </summary>
		private int mShowScreen;
		/// <summary>
		/// Scene music from the scene's own resource table; set to null in End.
		/// </summary>
		private XnaMedia mMusic;
		/// <summary>
		/// Lower-cased difficulty set by SetDifficulty, e.g. "RobinHood" becomes "robinhood";
		/// passed as is to LoadLevelEvent.
		/// </summary>
		private string mSelectedDifficulty;
		/// <summary>
		/// Difficulty caption on the level list, cached in OnLoadComplete so SetDifficulty need not
		/// search for it each time.
		/// </summary>
		private Label mLblLevelListDifficulty;
		
		/// <summary>
		/// Called when the Play button is clicked on the main screen
		/// </summary>
		private void OnBtnPlayClicked(object sender)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
			
			// The storyboard swaps panels; screen 1 makes a later back request return to the main
			// menu.
			PlayStoryboard("StoryShowLevelPanel");
			
			mShowScreen = 1;
		}
		
		/// <summary>
		/// Called when the Options button is clicked on the main screen
		/// </summary>
		private void OnBtnOptionsClicked(object sender)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
			
			PlayStoryboard("StoryShowOptionsPanel");
			
			mShowScreen = 1;
		}
		
		/// <summary>
		/// Called when the Stats button is clicked on the main screen
		/// </summary>
		private void OnBtnStatsClicked(object sender)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
			
			PlayStoryboard("StoryShowStatsPanel");

			mShowScreen = 1;
		}
		
		/// <summary>
		/// Called when the Exit button is clicked on the main screen
		/// </summary>
		private void OnBtnExitClicked(object sender)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
			
			// mShowScreen is left unchanged here.
			new ExitEvent().Dispatch();
		}
		
		private void OnBtnHelpClicked(object sender)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
			
			// Leaving for help from the main menu keeps mShowScreen at 0, so End will not stop the
			// music.
			new LoadSceneEvent("help").Dispatch();
		}

		private void OnBtnMoreAppsClicked(object sender)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}

			// Opens the platform web browser at a fixed address; the menu state is left as it is.
			WebBrowserTask task = new WebBrowserTask();
			task.URL = "http://www.gamestudio.example/mobile/";
			task.Show();
		}
		
		private void OnBtnBuyNowClicked(object sender)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
			
			// No content identifier is set before Show, so the task opens the detail page of the
			// running app.
			MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
			marketplaceDetailTask.Show();
		}
		
		private void OnBtnBackClicked(object sender)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
			
			// Shared by the back buttons of the play, options and stats panels, and called by
			// CanNavigateBack for screen 1.
			PlayStoryboard("StoryShowMainMenuPanel");

			mShowScreen = 0;
		}

		private void OnBtnStatsClearClicked(object sender)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
			
			// Opens the confirmation over the stats panel; screen 3 makes a back request cancel
			// it.
			PlayStoryboard("ShowStatsClearPanel");
			
			mShowScreen = 3;
		}

		private void OnBtnStatsClearOkClicked(object sender)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
			
			// Zeroes hits, misses and total score in the shared player model; the labels are then
			// refreshed from the model, so they show whatever Accuracy and AverageScore now
			// compute.
			GoldenArrowModel.Instance.Player.TotalHits = 0;
			GoldenArrowModel.Instance.Player.TotalMisses = 0;
			GoldenArrowModel.Instance.Player.TotalScore = 0;

			// Each label is optional; a missing one, or a control of another type, is skipped.
			Label label = ((mContent.FindChild("LblStatsArrowsShot")) as Label);
			if(label != null)
			{
				label.Text = GoldenArrowModel.Instance.Player.TotalShots.ToString();
			}
			label = ((mContent.FindChild("LblStatsArrowsHit")) as Label);
			if(label != null)
			{
				label.Text = GoldenArrowModel.Instance.Player.TotalHits.ToString();
			}
			label = ((mContent.FindChild("LblStatsArrowsMissed")) as Label);
			if(label != null)
			{
				label.Text = GoldenArrowModel.Instance.Player.TotalMisses.ToString();
			}
			label = ((mContent.FindChild("LblStatsAccuracy")) as Label);
			if(label != null)
			{
				label.Text = GoldenArrowModel.Instance.Player.Accuracy.ToString();
			}
			label = ((mContent.FindChild("LblStatsAccuracy")) as Label);
			if(label != null)
			{
				// This formatted text replaces the one set just above: an Accuracy of 0.756 shows
				// as "75.6%".
				label.Text = string.Format("{0:0.0}%", GoldenArrowModel.Instance.Player.Accuracy * 100.0);
			}
			label = ((mContent.FindChild("LblStatsAvgScore")) as Label);
			if(label != null)
			{
				// Two decimals, e.g. an average of 4.5 shows as "4.50".
				label.Text = string.Format("{0:0.00}", GoldenArrowModel.Instance.Player.AverageScore);
			}

			// Hides only the confirmation; the stats panel stays up, hence screen 1.
			PlayStoryboard("HideStatsClearPanel");

			mShowScreen = 1;
		}

		private void OnBtnStatsClearCancelClicked(object sender)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}

			// Cancel changes no data and returns to the stats panel.
			PlayStoryboard("HideStatsClearPanel");

			mShowScreen = 1;
		}

		/// <summary>
		/// Difficulty tiles use the mouse-up delegate, hence the unused Point parameter.
		/// SetDifficulty fills the level list before the storyboard reveals it.
		/// </summary>
		private void OnBtnPlayEasyClicked(object sender, ca.talvetec.math.Point point)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}

			SetDifficulty("Easy");
			
			PlayStoryboard("StoryShowLevelListPanel");
			
			mShowScreen = 2;
		}
		
		private void OnBtnPlayMediumClicked(object sender, ca.talvetec.math.Point point)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}

			SetDifficulty("Medium");
			
			PlayStoryboard("StoryShowLevelListPanel");
			
			mShowScreen =  2;
		}
		
		
		private void OnBtnPlayHardClicked(object sender, ca.talvetec.math.Point point)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
			
			SetDifficulty("Hard");
			
			PlayStoryboard("StoryShowLevelListPanel");

			mShowScreen = 2;
		}

		private void OnBtnPlayRobinHoodClicked(object sender, ca.talvetec.math.Point point)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
			
			// This string must match SetDifficulty's case-sensitive comparisons and the spelling
			// of the sprite resource keys.
			SetDifficulty("RobinHood");
			
			PlayStoryboard("StoryShowLevelListPanel");

			mShowScreen = 2;
		}

		/// <summary>
		/// Returns from the level list to the difficulty panel (screen 1), so a second back goes to
		/// the main menu.
		/// </summary>
		private void OnBtnLevelListBackClicked(object sender)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
			
			PlayStoryboard("StoryShowLevelPanel");
			
			mShowScreen = 1;
		}

		private void OnBtnLevelClicked(object sender, ca.talvetec.math.Point point)
		{
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
			
			UIElement element = (UIElement)sender;
			// The level number is the last character of the frame name: "BtnLevel3" gives 3. Only
			// one character is read, so frame names must end in a single digit.
			int levelSelected = Convert.ToInt32(element.Name.Substring(element.Name.Length-1, 1));
			// Replaces ChallengeStats with a fresh PlayerModel before the level loads.
			GoldenArrowModel.Instance.ChallengeStats = new PlayerModel();
			// mShowScreen stays 2, so End stops the music when the scene is left for the level.
			new LoadLevelEvent(mSelectedDifficulty, levelSelected).Dispatch();
		}

		private void OnBtnOptionsSoundClicked(object sender)
		{
			// Toggles the stored option, then mirrors it in the global sound-effect volume and the
			// button text.
			GoldenArrowModel.Instance.Options.SoundEnabled = !GoldenArrowModel.Instance.Options.SoundEnabled;
			if(GoldenArrowModel.Instance.Options.SoundEnabled)
			{
				SoundEffect.MasterVolume = 1.0f;
				((XnaButton)sender).Text = "On";
			}
			else
			{
				SoundEffect.MasterVolume = 0.0f;
				((XnaButton)sender).Text = "Off";
			}
			// The click plays after the volume change, so turning sound off is silent and turning
			// it on is heard.
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
		}

		private void OnBtnOptionsMusicClicked(object sender)
		{
			// Only the stored flag and this scene's track change; sound-effect volume is not
			// touched.
			GoldenArrowModel.Instance.Options.MusicEnabled = !GoldenArrowModel.Instance.Options.MusicEnabled;
			if(GoldenArrowModel.Instance.Options.MusicEnabled)
			{
				((XnaButton)sender).Text = "On";
				if(mMusic != null)
				{
					mMusic.Play();
				}
			}
			else
			{
				((XnaButton)sender).Text = "Off";
				if(mMusic != null)
				{
					mMusic.Stop();
				}
			}
			if(mSndButton != null)
			{
				mSndButton.Play();
			}
		}

		protected override void OnLoadComplete()
		{
			// The click sound comes from the app-wide resources, the music from this scene's own
			// resources.
			mSndButton = AppModel.Instance.Resource.GetValue("SndButtonClick") as SoundEffect;
			mMusic = mResource.GetValue("Music") as XnaMedia;

			// Every control is optional: a name that is missing, or that finds a control of
			// another type, is skipped, so the layout XML decides which features appear.
			if(mContent != null)
			{
				Button button = (mContent.FindChild("BtnPlay") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnPlayClicked);
				}

				button = (mContent.FindChild("BtnOptions") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnOptionsClicked);
				}
				
				button = (mContent.FindChild("BtnStats") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnStatsClicked);
				}
				
				button = (mContent.FindChild("BtnExit") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnExitClicked);
				}
				
				button = (mContent.FindChild("BtnHelp") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnHelpClicked);
				}

				button = (mContent.FindChild("BtnMoreApps") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnMoreAppsClicked);
				}

				button = (mContent.FindChild("BtnBuyNow") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnBuyNowClicked);
					// Buy Now is visible only in trial mode.
					button.Visible = AppModel.Instance.IsTrial;
				}
				
				button = (mContent.FindChild("BtnBack") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnBackClicked);
				}
				
				// The options and stats back buttons share OnBtnBackClicked with BtnBack.
				button = (mContent.FindChild("BtnOptionsBack") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnBackClicked);
				}
				
				button = (mContent.FindChild("BtnOptionsSound") as Button);
				if(button != null)
				{
					// The button text starts from the saved option, so it matches the stored state
					// before any toggle.
					button.OnClick += new Button.OnClickDelegate(OnBtnOptionsSoundClicked);
					((XnaButton)button).Text = GoldenArrowModel.Instance.Options.SoundEnabled ? "On" : "Off";
				}
				
				button = (mContent.FindChild("BtnOptionsMusic") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnOptionsMusicClicked);
					((XnaButton)button).Text = GoldenArrowModel.Instance.Options.MusicEnabled ? "On" : "Off";
				}
				
				button = (mContent.FindChild("BtnStatsBack") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnBackClicked);
				}
				
				button = (mContent.FindChild("BtnStatsClear") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnStatsClearClicked);
				}
				
				button = (mContent.FindChild("BtnStatsClearOk") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnStatsClearOkClicked);
				}
				
				button = (mContent.FindChild("BtnStatsClearCancel") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnStatsClearCancelClicked);
				}

				// Difficulty and level tiles are Frames, so they respond to mouse-left-button-up
				// rather than OnClick.
				Frame frame = (mContent.FindChild("BtnPlayEasy") as Frame);
				if(frame != null)
				{
					frame.OnMouseLeftButtonUp += new UIElement.OnMouseLeftButtonUpDelegate(OnBtnPlayEasyClicked);
				}

				frame = (mContent.FindChild("BtnPlayMedium") as Frame);
				if(frame != null)
				{
					frame.OnMouseLeftButtonUp += new UIElement.OnMouseLeftButtonUpDelegate(OnBtnPlayMediumClicked);
				}
				
				frame = (mContent.FindChild("BtnPlayHard") as Frame);
				if(frame != null)
				{
					frame.OnMouseLeftButtonUp += new UIElement.OnMouseLeftButtonUpDelegate(OnBtnPlayHardClicked);
				}
				
				frame = (mContent.FindChild("BtnPlayRobinHood") as Frame);
				if(frame != null)
				{
					frame.OnMouseLeftButtonUp += new UIElement.OnMouseLeftButtonUpDelegate(OnBtnPlayRobinHoodClicked);
				}
				
				// All five level frames share one handler, which takes the level number from the
				// frame name.
				frame = (mContent.FindChild("BtnLevel1") as Frame);
				if(frame != null)
				{
					frame.OnMouseLeftButtonUp += new UIElement.OnMouseLeftButtonUpDelegate(OnBtnLevelClicked);
				}
				
				frame = (mContent.FindChild("BtnLevel2") as Frame);
				if(frame != null)
				{
					frame.OnMouseLeftButtonUp += new UIElement.OnMouseLeftButtonUpDelegate(OnBtnLevelClicked);
				}
				
				frame = (mContent.FindChild("BtnLevel3") as Frame);
				if(frame != null)
				{
					frame.OnMouseLeftButtonUp += new UIElement.OnMouseLeftButtonUpDelegate(OnBtnLevelClicked);
				}
				
				frame = (mContent.FindChild("BtnLevel4") as Frame);
				if(frame != null)
				{
					frame.OnMouseLeftButtonUp += new UIElement.OnMouseLeftButtonUpDelegate(OnBtnLevelClicked);
				}
				
				frame = (mContent.FindChild("BtnLevel5") as Frame);
				if(frame != null)
				{
					frame.OnMouseLeftButtonUp += new UIElement.OnMouseLeftButtonUpDelegate(OnBtnLevelClicked);
				}
				
				button = (mContent.FindChild("BtnLevelListBack") as Button);
				if(button != null)
				{
					button.OnClick += new Button.OnClickDelegate(OnBtnLevelListBackClicked);
				}

				// Stats labels are filled once at load; after that only the clear confirmation
				// refreshes them.
				Label label = (mContent.FindChild("LblStatsArrowsShot") as Label);
				if(label != null)
				{
					label.Text = GoldenArrowModel.Instance.Player.TotalShots.ToString();
				}
				label = (mContent.FindChild("LblStatsArrowsHit") as Label);
				if(label != null)
				{
					label.Text = GoldenArrowModel.Instance.Player.TotalHits.ToString();
				}
				label = (mContent.FindChild("LblStatsArrowsMissed") as Label);
				if(label != null)
				{
					label.Text = GoldenArrowModel.Instance.Player.TotalMisses.ToString();
				}
				label = (mContent.FindChild("LblStatsAccuracy") as Label);
				if(label != null)
				{
					label.Text = GoldenArrowModel.Instance.Player.Accuracy.ToString();
				}
				label = (mContent.FindChild("LblStatsAccuracy") as Label);
				if(label != null)
				{
					label.Text = string.Format("{0:0.0}%", GoldenArrowModel.Instance.Player.Accuracy * 100.0);
				}
				label = (mContent.FindChild("LblStatsAvgScore") as Label);
				if(label != null)
				{
					label.Text = string.Format("{0:0.00}", GoldenArrowModel.Instance.Player.AverageScore);
				}
				
				// Cached for SetDifficulty; stays null if the layout has no such label.
				mLblLevelListDifficulty = (mContent.FindChild("LblLevelListDifficulty") as Label);
			}

			// Base completion runs last, after the handlers and labels are in place.
			base.OnLoadComplete();
		}

		/// <summary>
		/// Adds nothing to the base handling.
		/// </summary>
		protected override void OnKeyboardInput(object sender, string input, object state)
		{
			base.OnKeyboardInput(sender, input, state);
		}

		private void SetDifficulty(string mode)
		{
			// The lower-cased copy goes to LoadLevelEvent, while the caption shows the mode as
			// given.
			mSelectedDifficulty = mode.ToLower();
			
			if(mLblLevelListDifficulty != null)
			{
				mLblLevelListDifficulty.Text = mode;
			}
			
			// Chooses the player's per-level score array by a case-sensitive match on mode; its
			// length sets how many level slots are filled.
			int[] scores = null;
			if(mode == "Easy")
			{
				scores = GoldenArrowModel.Instance.Player.LevelEasyScore;
			}
			else if(mode == "Medium")
			{
				scores = GoldenArrowModel.Instance.Player.LevelMediumScore;
			}
			else if(mode == "Hard")
			{
				scores = GoldenArrowModel.Instance.Player.LevelHardScore;
			}
			else if(mode == "RobinHood")
			{
				scores = GoldenArrowModel.Instance.Player.LevelRobinHoodScore;
			}
			
			Label lblLvlPurchase = (mContent.FindChild("LblLvlPurchase") as Label);
			// The purchase notice shows only in trial mode, for any difficulty other than Easy.
			if(lblLvlPurchase != null
			   && AppModel.Instance.IsTrial && (mode != "Easy"))
			{
				lblLvlPurchase.Visible = true;
			}
			else
			{
				lblLvlPurchase.Visible = false;
			}
			// Slots are numbered from 1 in control and resource names, so index i maps to
			// ImgLvl{i+1}, Lvl{i+1}LockedPanel, BtnLevel{i+1} and ImgLvlMedal{i+1}.
			for(int i = 0; i < scores.Length; ++i)
			{
				XnaImage levelImage = (mContent.FindChild(string.Format("ImgLvl{0}", i + 1)) as XnaImage);
				Panel areaLockedPanel = (mContent.FindChild(string.Format("Lvl{0}LockedPanel", i + 1)) as Panel);
				Frame levelFrame = (mContent.FindChild(string.Format("BtnLevel{0}", i + 1)) as Frame);
				XnaImage medalImage = (mContent.FindChild(string.Format("ImgLvlMedal{0}", i + 1)) as XnaImage);
				if(levelImage != null)
				{
					// The key joins mode and slot, e.g. "SpriteLvlHard3" for i = 2 on Hard.
					XnaSprite sprite = (mResource.GetValue(string.Format("SpriteLvl{0}{1}", mode, i + 1)) as XnaSprite);
					if(sprite != null)
					{
						levelImage.Sprite = new XnaSprite(sprite);
						levelImage.Sprite.ShowFullFrame();
					}
				}
				if(medalImage != null)
				{
					// Medal tier comes from the level's score: 5–6 is Bronze, 7–8 Silver and 9 or
					// more Gold, e.g. a score of 8 looks up "SpriteMedalSilver". Below 5, no tier
					// name is appended.
					XnaSprite sprite = (mResource.GetValue(string.Format("SpriteMedal{0}"
					                                                     , scores[i] >= 5 && scores[i] <= 6 ? "Bronze"
					                                                     	: scores[i] >= 7 && scores[i] <= 8 ? "Silver"
					                                                     	: scores[i] >= 9 ? "Gold" : "")) as XnaSprite);
					// The medal image is hidden when the key finds no XnaSprite.
					if(sprite != null)
					{
						medalImage.Visible = true;
						medalImage.Sprite = new XnaSprite(sprite);
						medalImage.Sprite.ShowFullFrame();
					}
					else
					{
						medalImage.Visible = false;
					}
				}
				
				// Lock rules, tried in order: trial mode locks every level outside Easy; otherwise
				// the first level is always open; otherwise a level opens once the previous one
				// scored 5 or more. Example: scores {6, 3, 0, 0, 0} open levels 1 and 2 and lock
				// levels 3 to 5.
				if(AppModel.Instance.IsTrial && (mode != "Easy"))
				{
					if(areaLockedPanel != null)
					{
						// A locked slot shows its overlay at full opacity and disables the level
						// frame; unlocked slots set opacity 0 and enable it.
						areaLockedPanel.Opacity = 1.0;
					}
					if(levelFrame != null)
					{
						levelFrame.Enabled = false;
					}
				}
				else if(i == 0)
				{
					if(areaLockedPanel != null)
					{
						areaLockedPanel.Opacity = 0.0;
					}
					if(levelFrame != null)
					{
						levelFrame.Enabled = true;
					}
				}
				else if(scores[i-1] >= 5)
				{
					if(areaLockedPanel != null)
					{
						areaLockedPanel.Opacity = 0.0;
					}
					if(levelFrame != null)
					{
						levelFrame.Enabled = true;
					}
				}
				else
				{
					if(areaLockedPanel != null)
					{
						areaLockedPanel.Opacity = 1.0;
					}
					if(levelFrame != null)
					{
						levelFrame.Enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Registers the scene as "menu" with its resource list and layout XML paths.
		/// </summary>
		public SceneMenu() : base("menu", "ca/talvetec/GoldenArrow/resource/scene/menu_resources.xml", "ca/talvetec/GoldenArrow/resource/scene/menu.xml") 
		{
			mModel = new List<XnaModel>();
		}
		
		public override void Start ()
		{
			base.Start();
			
			// Every start returns to the main-menu screen state.
			mShowScreen = 0;
			// The first start, before content is loaded, only builds the matrices: a 45 field of
			// view, the viewport aspect ratio, a near plane of 0.01 and a far plane of 128. Later
			// starts replay the fade-in and main-menu storyboards instead.
			if(!mIsLoaded)
			{
				mProjectionMatrix = new XnaMatrix();
				mProjectionMatrix.SetMatrix(ViewMatrix.Perspective(45.0, mGraphicsDevice.Viewport.AspectRatio, 0.01, 128.0));
				
				mViewMatrix = new XnaMatrix();
				mViewMatrix.Invert = true;
			}
			else
			{
				PlayStoryboard("StoryFadeIn");
				PlayStoryboard("StoryShowMainMenuPanel");
				
				// Music restarts only if the app may control media, the option is on, the track
				// was loaded and it isn't already playing.
				if(AppModel.Instance.CanControlMedia && GoldenArrowModel.Instance.Options.MusicEnabled
				   && mMusic != null && !mMusic.IsPlaying())
				{
					mMusic.Play();
				}
			}
		}
		
		public override void End ()
		{	
			// Cleanup runs only if the scene was loaded.
			if(mIsLoaded)
			{
				mModel.Clear();
				mSpriteManager.SpriteList.Clear();
				mSndButton = null;
				if(mMusic != null)
				{
					// Music stops only when leaving from a panel other than the main menu, e.g.
					// after picking a level; leaving from the main menu, as for help, lets it keep
					// playing.
					if(mShowScreen != 0)
					{
						mMusic.Stop();
					}
					mMusic = null;
				}
				
				// Each handler is detached with a newly built delegate; C# delegate removal
				// matches on target and method, so this removes a handler added in OnLoadComplete.
				if(mContent != null)
				{
					Button button = (mContent.FindChild("BtnPlay") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnPlayClicked);
					}

					button = (mContent.FindChild("BtnOptions") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnOptionsClicked);
					}
					
					button = (mContent.FindChild("BtnStats") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnStatsClicked);
					}
					
					button = (mContent.FindChild("BtnExit") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnExitClicked);
					}
					
					button = (mContent.FindChild("BtnHelp") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnHelpClicked);
					}

					button = (mContent.FindChild("BtnMoreApps") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnMoreAppsClicked);
					}

					button = (mContent.FindChild("BtnBuyNow") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnBuyNowClicked);
					}

					button = (mContent.FindChild("BtnBack") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnBackClicked);
					}
					
					button = (mContent.FindChild("BtnOptionsBack") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnBackClicked);
					}
					
					button = (mContent.FindChild("BtnOptionsSound") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnOptionsSoundClicked);
					}
					
					button = (mContent.FindChild("BtnOptionsMusic") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnOptionsMusicClicked);
					}
					
					button = (mContent.FindChild("BtnStatsBack") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnBackClicked);
					}
					
					button = (mContent.FindChild("BtnStatsClear") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnStatsClearClicked);
					}
					
					button = (mContent.FindChild("BtnStatsClearOk") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnStatsClearOkClicked);
					}

					button = (mContent.FindChild("BtnStatsClearCancel") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnStatsClearCancelClicked);
					}

					Frame frame = (mContent.FindChild("BtnPlayEasy") as Frame);
					if(frame != null)
					{
						frame.OnMouseLeftButtonUp -= new UIElement.OnMouseLeftButtonUpDelegate(OnBtnPlayEasyClicked);
					}

					frame = (mContent.FindChild("BtnEasy1") as Frame);
					if(frame != null)
					{
						frame.OnMouseLeftButtonUp -= new UIElement.OnMouseLeftButtonUpDelegate(OnBtnLevelClicked);
					}

					frame = (mContent.FindChild("BtnEasy2") as Frame);
					if(frame != null)
					{
						frame.OnMouseLeftButtonUp -= new UIElement.OnMouseLeftButtonUpDelegate(OnBtnLevelClicked);
					}
					
					frame = (mContent.FindChild("BtnEasy3") as Frame);
					if(frame != null)
					{
						frame.OnMouseLeftButtonUp -= new UIElement.OnMouseLeftButtonUpDelegate(OnBtnLevelClicked);
					}
					
					frame = (mContent.FindChild("BtnEasy4") as Frame);
					if(frame != null)
					{
						frame.OnMouseLeftButtonUp -= new UIElement.OnMouseLeftButtonUpDelegate(OnBtnLevelClicked);
					}
					
					frame = (mContent.FindChild("BtnEasy5") as Frame);
					if(frame != null)
					{
						frame.OnMouseLeftButtonUp -= new UIElement.OnMouseLeftButtonUpDelegate(OnBtnLevelClicked);
					}

					button = (mContent.FindChild("BtnEasyBack") as Button);
					if(button != null)
					{
						button.OnClick -= new Button.OnClickDelegate(OnBtnLevelListBackClicked);
					}

					frame = (mContent.FindChild("BtnPlayMedium") as Frame);
					if(frame != null)
					{
						frame.OnMouseLeftButtonUp -= new UIElement.OnMouseLeftButtonUpDelegate(OnBtnPlayMediumClicked);
					}

					frame = (mContent.FindChild("BtnPlayHard") as Frame);
					if(frame != null)
					{
						frame.OnMouseLeftButtonUp -= new UIElement.OnMouseLeftButtonUpDelegate(OnBtnPlayHardClicked);
					}

					frame = (mContent.FindChild("BtnPlayRobinHood") as Frame);
					if(frame != null)
					{
						frame.OnMouseLeftButtonUp -= new UIElement.OnMouseLeftButtonUpDelegate(OnBtnPlayRobinHoodClicked);
					}

					// Drops the cached caption along with the content handlers.
					mLblLevelListDifficulty = null;
				}
			}
			
			// Base cleanup runs after this scene's resources and handlers are released.
			base.End();
		}
		
		public override void Update ()
		{
			// Clears to black every frame before drawing the content tree.
			mGraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);
			if(mContent != null)
			{
				mContent.Draw();
			}
			base.Update();
		}
		
		public override bool CanNavigateBack()
		{
			// Back from a first-level panel returns to the main menu; returning true marks the
			// request as handled here.
			if(mShowScreen == 1)
			{
				OnBtnBackClicked(null);
				return true;
			}
			else if(mShowScreen == 2)
			{
				// Back from the level list returns to the difficulty panel.
				OnBtnLevelListBackClicked(null);
				return true;
			}
			else if(mShowScreen == 3)
			{
				// Back from the confirmation acts as Cancel and keeps the stats unchanged.
				OnBtnStatsClearCancelClicked(null);
				return true;
			}
			// On the main menu (screen 0), the base class decides.
			return base.CanNavigateBack();
		}
	}
}
