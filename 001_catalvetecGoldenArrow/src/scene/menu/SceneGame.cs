/*
 * Runs one archery level: it loads a level's models, sounds, particles and custom XML settings,
 * then each frame flies the arrow, scores hits and draws the scene and its UI. OnItemLoaded and
 * OnUnknownResource fill the fields during loading, OnLoadComplete wires buttons and storyboards
 * to the handlers, and Start plays the intro once loading is done. Touch input assigns a look
 * finger and a bow finger; releasing the bow finger calls FireArrow, which sets mArrowFlight, and
 * Update then advances the arrow until it overshoots or collides. Scores go into
 * GoldenArrowModel.Instance.Level.Score, and UpdateUI turns the third score into a level total, a
 * saved best score and a medal. End undoes the wiring so the scene can be started again.
 */
using System;

using System.Collections.Generic;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.xna;
using ca.talvetec.xna.animation;
using ca.talvetec.xna.collision;
using ca.talvetec.xna.ui;
using Image = ca.talvetec.xna.ui.Image;
using ca.talvetec.xna.particle;
using ca.talvetec.xna.controls;
using ca.talvetec.xna.io;

using ca.talvetec.math;
using ca.talvetec.math.random;

using ca.talvetec.common;
using ca.talvetec.xml;
using ca.talvetec.resource;
using ca.talvetec.animation;
using ca.talvetec.scene;

using ca.talvetec.renderer.particle;

using ca.talvetec.mvc;
using ca.talvetec.mvc.model;
using ca.talvetec.mvc.events.app;
using ca.talvetec.mvc.events.navigation;

using ca.talvetec.GoldenArrow.events.navigation;
using ca.talvetec.GoldenArrow.mvc.model;
using ca.talvetec.GoldenArrow.particle.generator;
using ca.talvetec.GoldenArrow.animation;

namespace ca.talvetec.GoldenArrow.scene.menu
{
    public class SceneGame : XnaScene
    {
        /// <summary>
        /// Projection built from mFOV and mProjectionFar; it is rebuilt whenever a draw storyboard
        /// changes the field of view.
        /// </summary>
        private XnaMatrix mProjectionMatrix;
        /// <summary>
        /// Camera matrix; its translation, rotation and direction are read back for aiming, bow
        /// placement and the wind indicator, and PointAt overwrites it while the arrow flies or
        /// after a hit.
        /// </summary>
        private XnaMatrix mViewMatrix;

        /// <summary>
        /// Separate render state for particle emitters: additive blending with depth testing off,
        /// created in Start.
        /// </summary>
        protected XnaRenderState mParticleRenderState;        
        
        /// <summary>
        /// Everything Update draws, in list order, including land, skydome, bow, arrow and the
        /// sorted trees appended by the trees node.
        /// </summary>
        private List<XnaModel> mModel;
        private List<XnaParticleEmitter> mParticleEmitter;
        private XnaHeightmap mLand;
        
        private SoundEffect mSndButton;
        private SoundEffect mSndBowRelease;
        private SoundEffect mSndArrowDraw;

        /// <summary>
        /// Hit sounds, one entry per loaded item whose name starts with SndArrowHit; one of them is
        /// picked at random on each collision.
        /// </summary>
        private List<SoundEffect> mSndArrowHit;

        private SoundEffect mSndLost;
        private SoundEffect mSndTadaBronze;
        private SoundEffect mSndTadaSilver;
        private SoundEffect mSndTadaGold;

        private XnaMedia mAmbience;

        /// <summary>
        /// Fires once, an interval of 1.0 after a level total is shown, to play the medal or loss
        /// sound chosen by mMedalWon.
        /// </summary>
        private Timer mTmrTadaPlayback;

        /// <summary>
        /// Touch ids of the finger that turns the camera and the finger that draws the bow; -1
        /// means no finger is assigned to that role.
        /// </summary>
        private int mLookID;
        private int mBowID;

        private double mFOV;
        private double mProjectionFar;

        private Label mLblNumShotsRemaining;
        private Label mLblScore1;
        private Label mLblScore2;
        private Label mLblScore3;
        private Label mLblTotalScore;
        private Label mLblNote;
        
        private XnaModel mBow;
        private XnaModel mArrow;
        private XnaModel mArrowShaft;

        /// <summary>
        /// Local offsets of the bow and arrow relative to their camera-facing pose; draw
        /// storyboards animate them and MoveBowAndArrowToCamera multiplies them in.
        /// </summary>
        private Matrix mBowOffsetMatrix;
        private Matrix mArrowOffsetMatrix;

        /// <summary>
        /// Stays false until the player dismisses the intro note; OnTouch ignores all input while
        /// it is false.
        /// </summary>
        private bool mHasBowControl;

        /// <summary>
        /// mShowExit is set while the exit or menu panel is up. The flight states are mArrowFlight
        /// while the arrow moves, mArrowHit after a collision and mOvershoot after it leaves
        /// mOvershootRegion. OnTouch ignores input while any of these is set.
        /// </summary>
        private bool mShowExit;
        private bool mArrowFlight;
        private bool mArrowHit;
        private bool mOvershoot;

        /// <summary>
        /// Camera start point from the camera XML node; the intro fly-in ends here and the next
        /// shot moves the view back to it.
        /// </summary>
        private Point mCameraPos;
        /// <summary>
        /// Per-axis magnitude ranges for the wind; UpdateWind draws each component inside its range
        /// and may flip its sign.
        /// </summary>
        private Point mWindMin;
        private Point mWindMax;
        private Point mWindDirection;
        
        private Label mLblWindSpeed;
        private Image mImgWindArrow;

        /// <summary>
        /// 0 means no medal, 1 bronze, 2 silver and 3 gold; UpdateUI sets it and OnTmrTadaPlayback
        /// reads it.
        /// </summary>
        private int mMedalWon;
        /// <summary>
        /// Per-frame arrow displacement; FireArrow sets it from the aim and power, and Update adds
        /// wind and gravity to it each frame.
        /// </summary>
        private Point mFlightDirection;        

        /// <summary>
        /// Collision data kept after a hit so the stuck arrow can follow a moving model:
        /// mCollisionPosition is where the arrow was placed and mCollidedModelPosition is the
        /// model's translation at that moment.
        /// </summary>
        private CollisionOutput mCollisionOutput;
        private Point mCollisionPosition;
        private Point mCollidedModelPosition;

        /// <summary>
        /// Only y is used, as the orbit angle in degrees of the camera around a stuck arrow.
        /// </summary>
        private Point mCameraRotate;
        /// <summary>
        /// Blend factor from the current camera position toward the follow position; 0 keeps the
        /// camera still, it grows by 0.03 per frame and the blend stops once it reaches 1.0.
        /// </summary>
        private double mCameraFollowScale;

        private Point mTargetPosition;

        private Button mBtnNextLevel;
 
        private Progress mProgressPower;

        /// <summary>
        /// Half-size per axis of the playable box around the origin; an arrow whose position
        /// exceeds it on any axis counts as a miss.
        /// </summary>
        private Point mOvershootRegion;
        private Timer mTmrOvershoot;

        /// <summary>
        /// Intro note text, shown in LblNote when the intro camera storyboard ends.
        /// </summary>
        private string mNote;
        #region events
        /// <summary>
        /// Opens the in-game menu panel and sets mShowExit, which blocks touch aiming and makes the
        /// next back navigation hide the panel.
        /// </summary>
        private void OnBtnMenuClicked(object sender)
        {
            PlayStoryboard("StoryShowMenuPanel");
            mShowExit = true;
            if (GoldenArrowModel.Instance.Options.SoundEnabled && mSndButton != null) mSndButton.Play();
        }
        
        /// <summary>
        /// Readies the next shot: clears every flight state so Update stops moving the arrow and
        /// OnTouch accepts input again, zeroes the follow blend and moves the camera back to its
        /// start point.
        /// </summary>
        private void OnBtnNextShotClicked(object sender)
        {
            mArrowFlight = false;
            mArrowHit = false;
            mOvershoot = false;
            mCameraFollowScale = 0;

            mViewMatrix.Translate(mCameraPos);

            // ArrowRelease goes through OnStoryDrawStart and OnStoryDrawUpdate, which rebuild the
            // bow and arrow pose in front of the restored camera.
            PlayStoryboard("ArrowRelease");
            PlayStoryboard("HideScoreboard");
            PlayStoryboard("HideOvershoot");

            // Each shot gets fresh random wind within the level's ranges.
            UpdateWind();
            
            if(GoldenArrowModel.Instance.Options.SoundEnabled && mSndButton != null) mSndButton.Play();
        }
        
        /// <summary>
        /// Saves progress, then empties the level's score list before resetting the shot, so
        /// UpdateUI clears all score labels and the total and shows the full shot count again.
        /// </summary>
        private void OnBtnTryAgainClicked(object sender)
        {
            new SaveUserDataEvent().Dispatch();
            GoldenArrowModel.Instance.Level.Score.Clear();
            OnBtnNextShotClicked(this);
            UpdateUI();

            PlayStoryboard("HideMedals");

            if (GoldenArrowModel.Instance.Options.SoundEnabled && mSndButton != null) mSndButton.Play();
        }
        
        /// <summary>
        /// Saves progress and requests the level with the next id at the same difficulty; UpdateUI
        /// disables this button when the level total is under 5.
        /// </summary>
        private void OnBtnNextLevelClicked(object sender)
        {
            new SaveUserDataEvent().Dispatch();

            if (GoldenArrowModel.Instance.Options.SoundEnabled && mSndButton != null) mSndButton.Play();
            new LoadLevelEvent(GoldenArrowModel.Instance.Level.Difficulty, GoldenArrowModel.Instance.Level.Id + 1).Dispatch();
        }

        /// <summary>
        /// Hands control to the player; aiming and drawing stay blocked until this note is
        /// dismissed.
        /// </summary>
        private void OnBtnNoteOk(object sender)
        {
            PlayStoryboard("HideNote");
            mHasBowControl = true;
            
            if(GoldenArrowModel.Instance.Options.SoundEnabled && mSndButton != null) mSndButton.Play();
        }

        /// <summary>
        /// Leaves for the scene named menu through a navigation event.
        /// </summary>
        private void OnBtnExitOk(object sender)
        {
            if (GoldenArrowModel.Instance.Options.SoundEnabled && mSndButton != null) mSndButton.Play();

            new LoadSceneEvent("menu").Dispatch();
        }

        private void OnBtnExitCancel(object sender)
        {
            if (GoldenArrowModel.Instance.Options.SoundEnabled && mSndButton != null) mSndButton.Play();

            PlayStoryboard("HidePanelExit");
            mShowExit = false;
        }
        
        /// <summary>
        /// Rewrites the first three keyframes of the first intro animation so the fly-in fits any
        /// level layout: frames 0 and 1 sit 10 units in front of the target on the line toward the
        /// camera, and frame 2 is the camera start. Example: target (0,0,100) and camera (0,0,0)
        /// give direction (0,0,1) and a start point of (0,0,90). Frames 0 to 2 must exist in that
        /// animation.
        /// </summary>
        private void OnStoryIntroCameraStart(object sender)
        {
            Storyboard storyboard = (Storyboard)sender;

            if(storyboard.Animation.Count > 0)
            {
                Point offsetDirection = (mTargetPosition - mCameraPos).Normalize();

                Point cameraOffset = mTargetPosition - offsetDirection * 10.0;


                KeyframePoint keyframe1 = (KeyframePoint)storyboard.Animation[0].Frame(0);
                KeyframePoint keyframe2 = (KeyframePoint)storyboard.Animation[0].Frame(1);
                KeyframePoint keyframe3 = (KeyframePoint)storyboard.Animation[0].Frame(2);

                keyframe1.Point.x = cameraOffset.x;
                keyframe1.Point.y = cameraOffset.y;
                keyframe1.Point.z = cameraOffset.z;

                keyframe2.Point.x = keyframe1.Point.x;
                keyframe2.Point.y = keyframe1.Point.y;
                keyframe2.Point.z = keyframe1.Point.z;

                keyframe3.Point.x = mCameraPos.x;
                keyframe3.Point.y = mCameraPos.y;
                keyframe3.Point.z = mCameraPos.z;
            }
        }

        /// <summary>
        /// Keeps the intro camera at least 9 units above the terrain, then aims it at the target.
        /// </summary>
        private void OnStoryIntroCameraUpdate(object sender, List<Keyframe> keyframe)
        {
            if (keyframe.Count > 0)
            {
                KeyframePoint keyframe1 = (KeyframePoint)keyframe[0];

                if (mLand != null)
                {
                    double collisionHeight = 9.0;

                    Point input = new Point(keyframe1.Point);
                    Point translation = mLand.ModelMatrix.GetTranslation();
                    Point scale = mLand.ModelMatrix.GetScale();

                    // World x and z are mapped into the heightmap's own space by undoing its
                    // translation and scale, and GetFloor's height is scaled back. Example: a land
                    // translated by (-500,0,-500) with scale (10,2,10) maps world x 0 to 50, and a
                    // floor of 3 becomes world height 6, so the camera y is raised to at least 15.
                    input.x = (input.x - translation.x) / scale.x;
                    input.z = (input.z - translation.z) / scale.z;

                    double floor = mLand.GetFloor(input.x, input.z) * scale.y + translation.y;

                    // Only y changes, and it is written into the keyframe's own point, so the
                    // clamped height is what PointAt uses.
                    if (input.y < floor + collisionHeight) keyframe1.Point.y = floor + collisionHeight;
                }

                mViewMatrix.PointAt(keyframe1.Point, mTargetPosition);
            }
        }

        /// <summary>
        /// The note text is applied only now so that the intro plays first; OnBtnNoteOk then gives
        /// bow control.
        /// </summary>
        private void OnStoryIntroCameraEnd(object sender)
        {
            mLblNote.Text = mNote;
            PlayStoryboard("ShowNote");
        }
       
        /// <summary>
        /// Shared start handler for ArrowDraw, ArrowRelease and ArrowFire. It writes the current
        /// offsets and FOV into the first keyframes so each animation starts from where the bow,
        /// arrow and zoom are now instead of jumping.
        /// </summary>
        private void OnStoryDrawStart(object sender)
        {
            Storyboard storyboard = (Storyboard)sender;

            // With several animations, indices 0 to 3 are read as bow roll, bow position, arrow
            // position and FOV; a storyboard with a single animation is treated as FOV only.
            if (storyboard.Animation.Count > 1)
            {
                KeyframePoint keyframePoint1;
                KeyframePoint keyframePoint2;
                KeyframeDouble keyframeDouble;

                keyframePoint1 = (KeyframePoint)storyboard.Animation[0].Frame(0);
                keyframePoint2 = (KeyframePoint)storyboard.Animation[1].Frame(0);
                keyframePoint1.Point.z = mBowOffsetMatrix.Rotation.z;
                keyframePoint2.Point.x = mBowOffsetMatrix.Translation.x;
                keyframePoint2.Point.y = mBowOffsetMatrix.Translation.y;
                keyframePoint2.Point.z = mBowOffsetMatrix.Translation.z;
                // Frame 1 of the bow translation keeps its own x and y but takes the current z;
                // frame 1 of the arrow translation below keeps its own z.
                keyframePoint2 = (KeyframePoint)storyboard.Animation[1].Frame(1);
                keyframePoint2.Point.z = mBowOffsetMatrix.Translation.z;

                keyframePoint2 = (KeyframePoint)storyboard.Animation[2].Frame(0);
                keyframePoint2.Point.x = mArrowOffsetMatrix.Translation.x;
                keyframePoint2.Point.y = mArrowOffsetMatrix.Translation.y;
                keyframePoint2.Point.z = mArrowOffsetMatrix.Translation.z;
                keyframePoint2 = (KeyframePoint)storyboard.Animation[2].Frame(1);
                keyframePoint2.Point.x = mArrowOffsetMatrix.Translation.x;
                keyframePoint2.Point.y = mArrowOffsetMatrix.Translation.y;

                keyframeDouble = (KeyframeDouble)storyboard.Animation[3].Frame(0);
                keyframeDouble.Value = mFOV;
            }
            else
            {
                KeyframeDouble keyframeDouble;

                keyframeDouble = (KeyframeDouble)storyboard.Animation[0].Frame(0);
                keyframeDouble.Value = mFOV;
            }
        }

        /// <summary>
        /// Applies the animated values each tick: bow roll and position, arrow position and FOV.
        /// The bow and arrow are then posed the same way as in MoveBowAndArrowToCamera, with the
        /// arrow built on the bow's matrix so it moves with the bow.
        /// </summary>
        private void OnStoryDrawUpdate(object sender, List<Keyframe> keyframe)
        {
            if (keyframe.Count > 1)
            {
                KeyframePoint keyframePoint1 = (KeyframePoint)keyframe[0];
                KeyframePoint keyframePoint2 = (KeyframePoint)keyframe[1];
                KeyframePoint keyframePoint3 = (KeyframePoint)keyframe[2];

                mBowOffsetMatrix.Rotate(0, 0, keyframePoint1.Point.z);
                mBowOffsetMatrix.Translate(keyframePoint2.Point);
                mArrowOffsetMatrix.Translate(keyframePoint3.Point);

                Point look = mViewMatrix.GetDirection();
                Point target = mViewMatrix.GetTranslation() + look * -3.0;

                mBow.ModelMatrix.PointAt(target, target + look * 1.0);
                mBow.ModelMatrix.SetMatrix(mBowOffsetMatrix * mBow.ModelMatrix.GetMatrix());
                mArrow.ModelMatrix.PointAt(target, target + look * 1.0);
                mArrow.ModelMatrix.SetMatrix(mArrowOffsetMatrix * mBow.ModelMatrix.GetMatrix());

                KeyframeDouble keyframeDouble = (KeyframeDouble)keyframe[3];

                mFOV = keyframeDouble.Value;
            }
            else
            {
                KeyframeDouble keyframeDouble = (KeyframeDouble)keyframe[0];

                mFOV = keyframeDouble.Value;
            }

            // The projection is rebuilt every tick so an animated FOV zooms the view; the near
            // plane stays at 1.0.
            mProjectionMatrix.SetMatrix(ViewMatrix.Perspective(mFOV, mGraphicsDevice.Viewport.AspectRatio, 1.0, mProjectionFar));
        }

        /// <summary>
        /// The fourth HideAim animation starts from the current power value, so the bar animates
        /// from where the player released it.
        /// </summary>
        private void OnStoryAimStart(object sender)
        {
            Storyboard storyboard = (Storyboard)sender;

            if (storyboard.Animation.Count >= 4 && mProgressPower != null)
            {
                KeyframeDouble keyframeDouble = (KeyframeDouble)storyboard.Animation[3].Frame(0);

                keyframeDouble.Value = mProgressPower.Value;
            }
        }

        /// <summary>
        /// Pushes the animated value into the power bar; FireArrow reads the bar before starting
        /// HideAim, so the shot's power is not affected.
        /// </summary>
        private void OnStoryAimUpdate(object sender, List<Keyframe> keyframe)
        {
            if (mProgressPower != null && keyframe.Count >= 4)
            {
                KeyframeDouble keyframeDouble = (KeyframeDouble)keyframe[3];

                mProgressPower.Value = keyframeDouble.Value;
            }
        }
        /// <summary>
        /// Stopped first so it fires only once per level end. mMedalWon 0 plays the loss sound, and
        /// 1 to 3 play the bronze, silver or gold sound, each only when sound is enabled and the
        /// sound loaded.
        /// </summary>
        private void OnTmrTadaPlayback()
        {
            mTmrTadaPlayback.Stop();

            if (mMedalWon == 0 && GoldenArrowModel.Instance.Options.SoundEnabled && mSndLost != null) mSndLost.Play();
            if (mMedalWon == 1 && GoldenArrowModel.Instance.Options.SoundEnabled && mSndTadaBronze != null) mSndTadaBronze.Play();
            else if (mMedalWon == 2 && GoldenArrowModel.Instance.Options.SoundEnabled && mSndTadaSilver != null) mSndTadaSilver.Play();
            else if (mMedalWon == 3 && GoldenArrowModel.Instance.Options.SoundEnabled && mSndTadaGold != null) mSndTadaGold.Play();
        }

        /// <summary>
        /// An interval of 0.7 after an overshoot, the message is swapped for the scoreboard and
        /// mArrowFlight is cleared so Update stops moving the arrow.
        /// </summary>
        private void OnTmrOvershoot()
        {
            mTmrOvershoot.Stop();

            PlayStoryboard("HideOvershoot");
            PlayStoryboard("ShowScoreboard");
            mArrowFlight = false;
        }        
        #endregion

        /// <summary>
        /// The scene id and two resource XML paths go to the base class; the level file path is set
        /// later in Start.
        /// </summary>
        public SceneGame() : base("game", "ca/talvetec/GoldenArrow/resource/scene/game_resources.xml", "ca/talvetec/GoldenArrow/resource/scene/game.xml")
        {
            mModel = new List<XnaModel>();
            mParticleEmitter = new List<XnaParticleEmitter>();
            mSndArrowHit = new List<SoundEffect>();

            // The 4x4 offset matrices are created here; Start applies the rest pose to them.
            mBowOffsetMatrix = new Matrix(4, 4);
            mArrowOffsetMatrix = new Matrix(4, 4);

            // Far clip plane used by every perspective rebuild.
            mProjectionFar = 16384.0;

            mOvershootRegion = new Point();
            mWindMin = new Point();
            mWindMax = new Point();
            mWindDirection = new Point();
            mCameraPos = new Point();

            // Both timers are subscribed only here; they are stopped in their own handlers and in
            // End.
            mTmrTadaPlayback = new Timer();
            mTmrTadaPlayback.SetInterval(1.0);
            mTmrTadaPlayback.OnTimer += OnTmrTadaPlayback;

            mTmrOvershoot = new Timer();
            mTmrOvershoot.SetInterval(0.7);
            mTmrOvershoot.OnTimer += OnTmrOvershoot;
        }

        /// <summary>
        /// Routes each loaded item by type and name into fields. Every model also goes into mModel
        /// for drawing, and every emitter into mParticleEmitter.
        /// </summary>
        protected override void OnItemLoaded(string name, Object item, int index, int count)
        {
            if (item is XnaModel)
            {
                mModel.Add((XnaModel)item);

                if (name == "Land")
                {
                    mLand = (XnaHeightmap)item;
                }
                else if (name == "skydome")
                {
                    XnaModel model = (XnaModel)item;

                    // Swaps the first and third index of each triangle, which reverses its
                    // winding, then re-uploads the index buffer. Example: triangle 0,1,2 becomes
                    // 2,1,0.
                    for (int i = 0; i < model.Index.Length; i += 3)
                    {
                        short s = model.Index[i + 2];
                        model.Index[i + 2] = model.Index[i];
                        model.Index[i] = s;
                    }

                    model.UpdateIndexBuffer();
                }
                else if (name == "bow")
                {
                    mBow = (XnaModel)item;
                }
                else if (name == "arrow")
                {
                    mArrow = (XnaModel)item;

                    // Rest pose for the arrow model before it is placed in front of the camera.
                    mArrow.ModelMatrix.Translate(0.0, 0.1, 0.0);
                    mArrow.ModelMatrix.Rotate(0.0, 90.0, 0.0);

                    // Shaft sub-object whose bounding box is used for collision and for the tip
                    // distance in Update.
                    mArrowShaft = mArrow.GetGroupObject("ArrowShaft");
                    mArrow.GetGroupObject("Fletching1");
                }
                else if (name == "Target")
                {
                    // Position of the target model; a targetPosition XML node also sets this
                    // field, and whichever is processed later wins.
                    mTargetPosition = ((XnaModel)item).ModelMatrix.GetTranslation();
                }
            }
            else if (item is XnaParticleEmitter)
            {
                mParticleEmitter.Add((XnaParticleEmitter)item);
            }
            else if (item is CollisionManager)
            {
                mCollisionManager = (CollisionManager)item;
            }
            else if (item is SoundEffect)
            {
                if (name.StartsWith("SndArrowHit"))
                {
                    mSndArrowHit.Add((SoundEffect)item);
                }
                else if (name == "SndArrowDraw")
                {
                    mSndArrowDraw = (SoundEffect)item;
                }
                else if (name == "SndBowRelease")
                {
                    mSndBowRelease = (SoundEffect)item;
                }
                else if (name == "SndLost")
                {
                    mSndLost = (SoundEffect)item;
                }
                else if (name == "SndTadaBronze")
                {
                    mSndTadaBronze = (SoundEffect)item;
                }
                else if (name == "SndTadaSilver")
                {
                    mSndTadaSilver = (SoundEffect)item;
                }
                else if (name == "SndTadaGold")
                {
                    mSndTadaGold = (SoundEffect)item;
                }
            }

            // Passed on so the base class does its own handling for every item.
            base.OnItemLoaded(name, item, index, count);
        }

        /// <summary>
        /// Handles XML nodes the base loader does not know. Most of them write scene fields and
        /// return the base result; a ring generator node and a keyframeCircle node return a new
        /// object instead.
        /// </summary>
        protected override Object OnUnknownResource(XmlNode node, Object state)
        {
            if (node.Name == "camera")
            {
                // Camera start position and orientation; rx, ry and rz go to Rotate, the same call
                // OnTouch uses for looking around.
                mCameraPos.SetPoint(node.GetAttributeValueDouble("x"), node.GetAttributeValueDouble("y"), node.GetAttributeValueDouble("z"));
                mViewMatrix.Translate(mCameraPos);
                mViewMatrix.Rotate(node.GetAttributeValueDouble("rx"), node.GetAttributeValueDouble("ry"), node.GetAttributeValueDouble("rz"));
            }
            else if (node.Name == "wind")
            {
                Rand rand = new Rand();
                rand.Seed((uint)DateTime.Now.Ticks);

                // Ranges are read before UpdateWind runs; mLblWindSpeed is null at this point, so
                // OnLoadComplete writes the wind label.
                mWindMin.SetPoint(node.GetAttributeValueDouble("minX"), node.GetAttributeValueDouble("minY"), node.GetAttributeValueDouble("minZ"));
                mWindMax.SetPoint(node.GetAttributeValueDouble("maxX"), node.GetAttributeValueDouble("maxY"), node.GetAttributeValueDouble("maxZ"));
                UpdateWind();
            }
            else if (node.Name == "overshoot")
            {
                mOvershootRegion.x = node.GetAttributeValueDouble("x");
                mOvershootRegion.y = node.GetAttributeValueDouble("y");
                mOvershootRegion.z = node.GetAttributeValueDouble("z");
            }
            else if (node.Name == "targetPosition")
            {
                mTargetPosition = new Point(node.GetAttributeValueDouble("x"), node.GetAttributeValueDouble("y"), node.GetAttributeValueDouble("z"));
            }
            else if (node.Name == "note")
            {
                // Turns the two-character sequence backslash n from the XML text into real line
                // breaks.
                mNote = node.Value.Replace("\\n", "\n");
            }
            else if (node.Name == "generator")
            {
                string className = node.GetAttributeValue("class");
                
                // Only the ring class is built here; any other class falls through to the base
                // handler.
                switch(className)
                {
                    case "ring":
                        ParticleRingCreationGenerator generator = new ParticleRingCreationGenerator();
                        XmlItem xmlItem;
                        
                        // Each optional attribute overrides the generator's default only when
                        // present, while the inner and outer extents below are always read.
                        xmlItem = node.GetAttribute("minMass");
                        if (xmlItem != null)generator.MinMass = xmlItem.ValueDouble;
                        xmlItem = node.GetAttribute("maxMass");
                        if (xmlItem != null) generator.MaxMass = xmlItem.ValueDouble;
                        xmlItem = node.GetAttribute("minLife");
                        if (xmlItem != null) generator.MinLife = xmlItem.ValueDouble;
                        xmlItem = node.GetAttribute("maxLife");
                        if (xmlItem != null) generator.MaxLife = xmlItem.ValueDouble;

                        xmlItem = node.GetAttribute("minSx");
                        if (xmlItem != null) generator.MinScale.x = xmlItem.ValueDouble;
                        xmlItem = node.GetAttribute("minSy");
                        if (xmlItem != null) generator.MinScale.y = xmlItem.ValueDouble;
                        xmlItem = node.GetAttribute("minSz");
                        if (xmlItem != null) generator.MinScale.z = xmlItem.ValueDouble;

                        xmlItem = node.GetAttribute("maxSx");
                        if (xmlItem != null) generator.MaxScale.x = xmlItem.ValueDouble;
                        xmlItem = node.GetAttribute("maxSy");
                        if (xmlItem != null) generator.MaxScale.y = xmlItem.ValueDouble;
                        xmlItem = node.GetAttribute("maxSz");
                        if (xmlItem != null) generator.MaxScale.z = xmlItem.ValueDouble;

                        xmlItem = node.GetAttribute("lockScale");
                        if (xmlItem != null) generator.LockScale = xmlItem.ValueBool;

                        generator.InnerExtents.SetPoint(node.GetAttributeValueDouble("irX"), node.GetAttributeValueDouble("irY"), node.GetAttributeValueDouble("irZ"));
                        generator.OuterExtents.SetPoint(node.GetAttributeValueDouble("orX"), node.GetAttributeValueDouble("orY"), node.GetAttributeValueDouble("orZ"));

                        return generator;
                }
            }
            else if (node.Name == "keyframeCircle")
            {
                // Keyframe on a circle, bound to the keyframe passed in as state; its point
                // coordinates start as NaN.
                XnaKeyframeCircle circle = new XnaKeyframeCircle();
                circle.XnaKeyframe = (XnaKeyframe)state;
                circle.Time = node.GetAttributeValueDouble("time");
                circle.Angle = node.GetAttributeValueDouble("angle");
                circle.Radius = node.GetAttributeValueDouble("radius");

                circle.Point.x = double.NaN;
                circle.Point.y = double.NaN;
                circle.Point.z = double.NaN;
                
                return circle;
            }
            else if (node.Name == "trees" && mLand != null)
            {
                // Seeded from the XML, so the same seed places the same trees on every load.
                Rand rand = new Rand();
                rand.Seed((uint)node.GetAttributeValueInt("seed"));
                
                int count = node.GetAttributeValueInt("count");
                // Inner and outer extents on x and z describe a rectangular ring around the
                // origin; y is taken from the terrain later.
                Point iExtents = new Point(node.GetAttributeValueDouble("iExtentsX"), 0, node.GetAttributeValueDouble("iExtentsZ"));
                Point oExtents = new Point(node.GetAttributeValueDouble("oExtentsX"), 0, node.GetAttributeValueDouble("oExtentsZ"));
                XmlNode shape = new XmlNode();
                shape.Name = "shape";
                shape.SetAttributeValue("type", "rectangle");
                
                bool absolute = node.GetAttributeValueBool("absolute");

                // The child nodes are the effects to choose from; numEffects is the upper bound
                // passed to rand.Random.
                int numEffects = node.NumChildren - 1;

                Point position = new Point();
                List<XnaModel> treeList = new List<XnaModel>();

                for (int i = 0; i < count; i++)
                {
                    // Absolute mode samples x and z directly between the inner and outer values,
                    // so the trees stay on one side of the origin.
                    if (absolute)
                    {
                        position.SetPoint(rand.Probability(iExtents.x, oExtents.x), 0, rand.Probability(iExtents.z, oExtents.z));
                    }
                    else
                    {
                        // Otherwise one of four bands is picked: index 0 the positive z band
                        // across the full width, 1 the negative x band, 2 the positive x band and
                        // 3 the negative z band. Example with inner (100,100) and outer (300,300):
                        // index 1 gives x in -300..-100 and z in -300..300, outside the inner
                        // rectangle.
                        int index = rand.Random(0, 3);

                        if (index == 0)
                        {
                            position.SetPoint(rand.Probability(-oExtents.x, oExtents.x), 0, rand.Probability(iExtents.z, oExtents.z));
                        }
                        else if (index == 1)
                        {
                            position.SetPoint(rand.Probability(-oExtents.x, -iExtents.x), 0, rand.Probability(-oExtents.z, oExtents.z));
                        }
                        else if (index == 2)
                        {
                            position.SetPoint(rand.Probability(iExtents.x, oExtents.x), 0, rand.Probability(-oExtents.z, oExtents.z));
                        }
                        else if (index == 3)
                        {
                            position.SetPoint(rand.Probability(-oExtents.x, oExtents.x), 0, rand.Probability(-oExtents.z, -iExtents.z));
                        }
                    }

                    // Same world-to-heightmap mapping as in OnStoryIntroCameraUpdate, giving the
                    // ground height under the tree.
                    Point transPos = new Point(position);
                    Point translation = mLand.ModelMatrix.GetTranslation();
                    Point scale = mLand.ModelMatrix.GetScale();

                    transPos.x = (transPos.x - translation.x) / scale.x;
                    transPos.z = (transPos.z - translation.z) / scale.z;

                    position.y = mLand.GetFloor(transPos.x, transPos.z) * scale.y + translation.y;

                    // Tree size on both axes; the shape centre is raised by the extent minus 1
                    // above the ground.
                    int extent = rand.Random(15, 25);
                    shape.SetAttributeValue("extentX", extent.ToString());
                    shape.SetAttributeValue("extentY", extent.ToString());

                    string animationName = node.GetChild(rand.Random(0, numEffects)).GetAttributeValue("name");
                    shape.SetAttributeValue("effect", animationName);

                    shape.SetAttributeValue("x", position.x.ToString());
                    shape.SetAttributeValue("y", (position.y + extent - 1.0).ToString());
                    shape.SetAttributeValue("z", position.z.ToString());
                    shape.SetAttributeValue("usy", "-1");

                    // ShapeLoader builds each tree from the same reused shape node with its
                    // attributes rewritten, and PointAt turns the tree toward the origin.
                    XnaModel tree = ShapeLoader.Load(shape, mResource);
                    tree.ModelMatrix.PointAt(tree.ModelMatrix.GetTranslation(), new Point());
                    treeList.Add(tree);
                }

                // Trees are sorted farthest from the origin first before being appended, so
                // farther ones draw earlier in Update.
                treeList.Sort(TreeSort);
                mModel.AddRange(treeList);
            }

            // The base handler receives null rather than the incoming state.
            return base.OnUnknownResource(node, null);
        }

        /// <summary>
        /// Orders models by descending distance of their translation from the origin: when the
        /// first is nearer it returns 1 so it sorts later, and equal distances compare as 0.
        /// </summary>
        private int TreeSort(XnaModel tree1, XnaModel tree2)
        {
            double m1 = tree1.ModelMatrix.GetTranslation().Magnitude();
            double m2 = tree2.ModelMatrix.GetTranslation().Magnitude();

            if (m1 != m2)
            {
                if (m1 < m2) return 1;
                return -1;
            }
            else return 0;
        }

        /// <summary>
        /// Runs after loading: looks up shared sounds, wires UI buttons and storyboard handlers,
        /// and places the bow in front of the loaded camera. End removes the same handlers.
        /// </summary>
        protected override void OnLoadComplete()
        {
            // The button click sound comes from app-wide resources, and the ambience from this
            // scene's own resources.
            mSndButton = (SoundEffect)AppModel.Instance.Resource.GetValue("SndButtonClick");
            mAmbience = (XnaMedia)mResource.GetValue("Ambience");

            if(mContent != null)
            {
                Button btn;

                btn = (Button)mContent.FindChild("BtnMenu");
                if (btn != null) btn.OnClick += OnBtnMenuClicked;
                btn = (Button)mContent.FindChild("BtnNextShot");
                if (btn != null) btn.OnClick += OnBtnNextShotClicked;
                btn = (Button)mContent.FindChild("BtnTryAgain");
                if (btn != null) btn.OnClick += OnBtnTryAgainClicked;
                
                mBtnNextLevel = (Button)mContent.FindChild("BtnNextLevel");
                if (mBtnNextLevel != null) mBtnNextLevel.OnClick += OnBtnNextLevelClicked;

                btn = (Button)mContent.FindChild("BtnNoteOk");
                if (btn != null) btn.OnClick += OnBtnNoteOk;
                btn = (Button)mContent.FindChild("BtnExitOk");
                if (btn != null) btn.OnClick += OnBtnExitOk;
                btn = (Button)mContent.FindChild("BtnExitCancel");
                if (btn != null) btn.OnClick += OnBtnExitCancel;

                mProgressPower = (Progress)mContent.FindChild("ProgressPower");

                mLblWindSpeed = (Label)mContent.FindChild("LblWind");
                // Shows the length of the wind vector with one decimal; for example (3,0,4) gives
                // "5.0 km/h".
                if (mLblWindSpeed != null) mLblWindSpeed.Text = string.Format("{0:0.0} km/h", mWindDirection.Magnitude());

                mImgWindArrow = (Image)mContent.FindChild("ImgWindArrow");
                if (mImgWindArrow != null)
                {
                    // The origin is set to the texture centre so the rotation set in Update turns
                    // the indicator about its middle.
                    XnaImage image = (XnaImage)mImgWindArrow;
                    mImgWindArrow.Origin.x = image.Sprite.Texture.Width / 2;
                    mImgWindArrow.Origin.y = image.Sprite.Texture.Height / 2;
                }

                mLblNumShotsRemaining = (Label)mContent.FindChild("LblShotsRemaining");
                if (mLblNumShotsRemaining != null) mLblNumShotsRemaining.Text = GoldenArrowModel.Instance.Level.TotalShots.ToString();

                mLblScore1 = (Label)mContent.FindChild("LblScore1");
                mLblScore2 = (Label)mContent.FindChild("LblScore2");
                mLblScore3 = (Label)mContent.FindChild("LblScore3");
                mLblTotalScore = (Label)mContent.FindChild("LblTotalScore");

                mLblNote = (Label)mContent.FindChild("LblNote");

                Storyboard storyboard;

                storyboard = mStoryboard.GetStoryboard("IntroCamera");
                if (storyboard != null)
                {
                    storyboard.OnStart += OnStoryIntroCameraStart;
                    storyboard.OnUpdate += OnStoryIntroCameraUpdate;
                    storyboard.OnEnd += OnStoryIntroCameraEnd;
                }

                // ArrowDraw, ArrowRelease and ArrowFire share the same handlers, so their
                // storyboards must follow the layout OnStoryDrawStart expects.
                storyboard = mStoryboard.GetStoryboard("ArrowDraw");
                if (storyboard != null)
                {
                    storyboard.OnStart += OnStoryDrawStart;
                    storyboard.OnUpdate += OnStoryDrawUpdate;
                }

                storyboard = mStoryboard.GetStoryboard("ArrowRelease");
                if (storyboard != null)
                {
                    storyboard.OnStart += OnStoryDrawStart;
                    storyboard.OnUpdate += OnStoryDrawUpdate;
                }

                storyboard = mStoryboard.GetStoryboard("ArrowFire");
                if (storyboard != null)
                {
                    storyboard.OnStart += OnStoryDrawStart;
                    storyboard.OnUpdate += OnStoryDrawUpdate;
                }

                storyboard = mStoryboard.GetStoryboard("HideAim");
                if (storyboard != null)
                {
                    storyboard.OnStart += OnStoryAimStart;
                    storyboard.OnUpdate += OnStoryAimUpdate;
                }
            }
            
            // Relies on mViewMatrix having been set by the camera node and on the bow and arrow
            // models being loaded.
            MoveBowAndArrowToCamera();
            
            base.OnLoadComplete();
        }

        /// <summary>
        /// Builds the level file path from difficulty and id; for example difficulty easy and id 3
        /// give ".../scene/easy/3.xml".
        /// </summary>
        public override void Start()
        {
            mResourcePath = "ca/talvetec/GoldenArrow/resource/scene/"
                + GoldenArrowModel.Instance.Level.Difficulty + "/" +
                + GoldenArrowModel.Instance.Level.Id + ".xml";

            // Control flags and touch ids are reset on every start so no finger stays assigned
            // from an earlier run.
            base.Start();

            mHasBowControl = false;
            mShowExit = false;
            mCameraFollowScale = 0;
            mLookID = -1;
            mBowID = -1;

            // Before the scene is loaded this creates the matrices, render states and rest poses;
            // once it is loaded it plays the intro, the obstacle animations and the ambience
            // instead.
            if (!mIsLoaded)
            {
                mProjectionMatrix = new XnaMatrix();
                mFOV = 45.0;
                mProjectionMatrix.SetMatrix(ViewMatrix.Perspective(mFOV, mGraphicsDevice.Viewport.AspectRatio, 1.0, mProjectionFar));
                mViewMatrix = new XnaMatrix();
                mViewMatrix.Invert = true;

                mCameraRotate = new Point();

                mRenderState.Rasterizer = RasterizerState.CullNone;
                mRenderState.Blend = BlendState.NonPremultiplied;

                mParticleRenderState = new XnaRenderState();
                mParticleRenderState.Rasterizer = RasterizerState.CullNone;
                mParticleRenderState.Blend = BlendState.Additive;
                mParticleRenderState.DepthStencil = DepthStencilState.None;

                // Bow rest pose is 1 left, 1 down and rolled 45; the arrow offset is 0.05, 0.1 and
                // 0.5 on x, y and z.
                mBowOffsetMatrix.Translate(-1.0, -1.0, 0);
                mBowOffsetMatrix.Rotate(0, 0, 45.0);

                mArrowOffsetMatrix.Rotate(0, 0, 0);
                mArrowOffsetMatrix.Translate(0.05, 0.1, 0.5);

                mArrowFlight = false;
                mArrowHit = false;
                mOvershoot = false;
            }
            else
            {
                // Checked because the intro end handler writes the note into this label.
                if (mLblNote != null)
                {
                    PlayStoryboard("IntroCamera");
                    // Starts ObsticalAnimation1, 2 and so on until PlayStoryboard returns false,
                    // so a level can define any number of them.
                    for (int i = 1; PlayStoryboard("ObsticalAnimation" + i.ToString()); ++i) ;
                    // Ambience plays only when the app may control media and music is enabled.
                    if (AppModel.Instance.CanControlMedia && GoldenArrowModel.Instance.Options.MusicEnabled && mAmbience != null) mAmbience.Play();
                }
            }
        }

        /// <summary>
        /// Clears loaded content and unsubscribes every handler added in OnLoadComplete, so a later
        /// load does not subscribe them twice.
        /// </summary>
        public override void End()
        {
            if (mIsLoaded)
            {
                mModel.Clear();
                mParticleEmitter.Clear();

                mParticleRenderState = null;

                mLand = null;

                mSndButton = null;
                mSndBowRelease = null;
                mSndArrowDraw = null;
                mSndArrowHit.Clear();
                mSndLost = null;
                mSndTadaBronze = null;
                mSndTadaSilver = null;
                mSndTadaGold = null;

                // Timers are stopped so a pending medal sound or overshoot step does not fire
                // after the scene ends.
                mTmrTadaPlayback.Stop();
                mTmrOvershoot.Stop();

                if(mAmbience != null)
                {
                    mAmbience.Stop();
                    mAmbience = null;
                }

                if (mContent != null)
                {
                    Button btn;

                    btn = (Button)mContent.FindChild("BtnMenu");
                    if (btn != null) btn.OnClick -= OnBtnMenuClicked;
                    btn = (Button)mContent.FindChild("BtnNextShot");
                    if (btn != null) btn.OnClick -= OnBtnNextShotClicked;
                    btn = (Button)mContent.FindChild("BtnTryAgain");
                    if (btn != null) btn.OnClick -= OnBtnTryAgainClicked;

                    if(mBtnNextLevel != null)
                    {
                        mBtnNextLevel.OnClick -= OnBtnNextLevelClicked;
                        mBtnNextLevel = null;
                    }

                    btn = (Button)mContent.FindChild("BtnNoteOk");
                    if (btn != null) btn.OnClick -= OnBtnNoteOk;
                    btn = (Button)mContent.FindChild("BtnExitOk");
                    if (btn != null) btn.OnClick -= OnBtnExitOk;
                    btn = (Button)mContent.FindChild("BtnExitCancel");
                    if (btn != null) btn.OnClick -= OnBtnExitCancel;

                    mProgressPower = null;

                    mImgWindArrow = null;
                    mLblWindSpeed = null;
                    mLblNumShotsRemaining = null;
                    mLblScore1 = null;
                    mLblScore2 = null;
                    mLblScore3 = null;
                    mLblTotalScore = null;
                    mLblNote = null;

                    Storyboard storyboard;

                    storyboard = mStoryboard.GetStoryboard("IntroCamera");
                    if (storyboard != null)
                    {
                        storyboard.OnStart -= OnStoryIntroCameraStart;
                        storyboard.OnUpdate -= OnStoryIntroCameraUpdate;
                        storyboard.OnEnd -= OnStoryIntroCameraEnd;
                    }

                    storyboard = mStoryboard.GetStoryboard("ArrowDraw");
                    if (storyboard != null)
                    {
                        storyboard.OnStart -= OnStoryDrawStart;
                        storyboard.OnUpdate -= OnStoryDrawUpdate;
                    }

                    storyboard = mStoryboard.GetStoryboard("ArrowRelease");
                    if (storyboard != null)
                    {
                        storyboard.OnStart -= OnStoryDrawStart;
                        storyboard.OnUpdate -= OnStoryDrawUpdate;
                    }

                    storyboard = mStoryboard.GetStoryboard("ArrowFire");
                    if (storyboard != null)
                    {
                        storyboard.OnStart -= OnStoryDrawStart;
                        storyboard.OnUpdate -= OnStoryDrawUpdate;
                    }

                    storyboard = mStoryboard.GetStoryboard("HideAim");
                    if (storyboard != null)
                    {
                        storyboard.OnStart -= OnStoryAimStart;
                        storyboard.OnUpdate -= OnStoryAimUpdate;
                    }
                }

                mCameraRotate = null;
            }

            base.End();
        }

        /// <summary>
        /// Each frame this advances the flying or stuck arrow, moves the camera, turns the wind
        /// indicator, then draws models, particles and UI in that order.
        /// </summary>
        public override void Update()
        {
            mGraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);

            if (mArrowFlight)
            {
                // A fixed step, not measured time: gravity removes 0.981 times it, about 0.0327 in
                // y per frame, and wind adds 0.001 of each component.
                double deltaTime = 0.03333;

                mFlightDirection += new Point(mWindDirection.x * 0.001, -0.981 * deltaTime, mWindDirection.z * 0.001);

                Point position = mArrow.ModelMatrix.GetTranslation();
                Point newPosition = position + mFlightDirection;

                // A normalized copy of the velocity; the arrow is placed at the new position and
                // oriented along the flight path.
                Point direction = new Point(mFlightDirection);
                direction.Normalize();

                mArrow.ModelMatrix.PointAt(newPosition, newPosition - direction * 10.0);

                if (!mOvershoot)
                {
                    // Follow position 20 units behind the arrow in x and z along its direction and
                    // 2.5 above it.
                    Point cameraPosition = new Point(newPosition.x - direction.x * 20.0, newPosition.y + 2.5, newPosition.z - direction.z * 20.0);

                    // Blends from the current camera position, so over about 34 frames of 0.03
                    // steps the camera eases onto the follow path, after which it tracks it
                    // exactly.
                    if (mCameraFollowScale < 1.0)
                    {
                        Point origin = mViewMatrix.GetTranslation();
                        Point deltaCamera = cameraPosition - origin;

                        cameraPosition = origin + deltaCamera * mCameraFollowScale;
                        mCameraFollowScale += 0.03;
                    }

                    mViewMatrix.PointAt(cameraPosition, newPosition);
                }

                // Leaving the box on any axis counts as a miss with score 0; the arrow keeps
                // flying with the camera fixed and collision off until mTmrOvershoot clears
                // mArrowFlight.
                if (!mOvershoot && (Math.Abs(newPosition.x) > mOvershootRegion.x || Math.Abs(newPosition.y) > mOvershootRegion.y || Math.Abs(newPosition.z) > mOvershootRegion.z))
                {
                    mOvershoot = true;
                    GoldenArrowModel.Instance.ChallengeStats.TotalMisses += 1;
                    GoldenArrowModel.Instance.Player.TotalMisses += 1;
                    GoldenArrowModel.Instance.Level.Score.Add(0);
                    UpdateUI();
                    PlayStoryboard("ShowOvershoot");
                    mTmrOvershoot.Start();
                }

                if (!mOvershoot && mCollisionManager != null)
                {
                    // The collision segment runs from the last position to the new position pushed
                    // forward by the shaft extent's length, so the arrow tip is tested rather than
                    // its centre.
                    CollisionInput input = new CollisionInput();
                    input.PreviousPoint = position;

                    direction = mArrow.ModelMatrix.GetDirection(); // Needs to be updated if modelMatrix has changed
                    double distance = mArrowShaft.Bounding.Extents.Magnitude();
                    input.CurrentPoint = newPosition + direction * distance;
                    input.Transform = mArrow.ModelMatrix.GetMatrix();
                    // Extents are rotated and scaled with the arrow's current transform.
                    input.Extents = input.Transform.ApplyScale(input.Transform.ApplyRotation(mArrowShaft.Bounding.Extents));

                    CollisionOutput output = mCollisionManager.Check(mArrowShaft, input);

                    if (output != null)
                    {
                        mArrowFlight = false;
                        mArrowHit = true;
                        mCameraFollowScale = 0;
                        mCameraRotate.y = 90.0;

                        PlayStoryboard("ShowScoreboard");

                        int score = 0;

                        // Only models whose names start with Target give points; any other hit
                        // scores 0 and counts as a miss.
                        if (output.Model2.Name.StartsWith("Target"))
                        {
                            if (output.Model2.Name == "Target")
                            {
                                // On the main target the score falls by 2 for each 0.9 units from
                                // its centre. Examples: distance 0 gives 12, capped to 10 below;
                                // 0.9 gives 10; 1.8 gives 8.
                                double t = output.Model2.ModelMatrix.GetTranslation().Distance(output.Intersection);
                                t /= 0.9;

                                score = (int)(11.0 - t * 2.0) + 1;
                            }
                            else
                            {
                                // Other target parts carry their score in the last two characters
                                // of the name, so "Target07" gives 7; a non-numeric ending leaves
                                // the score at 0.
                                try
                                {
                                    score = Convert.ToInt32(output.Model2.Name.Substring(output.Model2.Name.Length - 2));
                                }
                                catch { }
                            }

                            // Caps any target score at 10.
                            if (score > 10) score = 10;

                            GoldenArrowModel.Instance.ChallengeStats.TotalScore += score;
                            GoldenArrowModel.Instance.Player.TotalScore += score;
                        }

                        if (score > 0)
                        {
                            GoldenArrowModel.Instance.ChallengeStats.TotalHits += 1;
                            GoldenArrowModel.Instance.Player.TotalHits += 1;
                        }
                        else
                        {
                            GoldenArrowModel.Instance.ChallengeStats.TotalMisses += 1;
                            GoldenArrowModel.Instance.Player.TotalMisses += 1;
                        }

                        // The score list drives UpdateUI: its count is the number of shots taken,
                        // and a third entry ends the level.
                        GoldenArrowModel.Instance.Level.Score.Add(score);

                        UpdateUI();

                        mCollisionOutput = null;
                        mCollisionPosition = null;
                        mCollidedModelPosition = null;
                        
                        // The arrow is moved so its tip sits on the hit point, and the hit model's
                        // position is saved so later frames can follow it.
                        if (output.Intersection != null)
                        {
                            mCollisionPosition = output.Intersection - direction * distance;

                            mArrow.ModelMatrix.Translate(mCollisionPosition);

                            mCollisionOutput = output;
                            if (mCollisionOutput.Model2 != null) mCollidedModelPosition = mCollisionOutput.Model2.ModelMatrix.GetTranslation();
                        }

                        if (GoldenArrowModel.Instance.Options.SoundEnabled)
                        {
                            Rand rand = new Rand();
                            rand.Seed((uint)DateTime.Now.Ticks);

                            // Plays one of the loaded hit sounds, chosen at random.
                            mSndArrowHit[rand.Random(0, mSndArrowHit.Count - 1)].Play();
                        }
                    }
                }
            }
            else if (mArrowHit)
            {
                // Keeps the arrow at the hit point, shifted by how far the hit model has moved
                // since the hit.
                if (mCollisionOutput != null && mCollisionPosition != null)
                {
                    Point moveDistance = mCollisionOutput.Model2.ModelMatrix.GetTranslation() - mCollidedModelPosition;

                    mArrow.ModelMatrix.Translate(mCollisionPosition + moveDistance);
                }

                Point position = mArrow.ModelMatrix.GetTranslation();

                // Converts the orbit angle from degrees to radians; the camera circles 10 units
                // from the arrow and 5 above it, sweeping from 90 to 135 degrees at 1 degree per
                // frame.
                double rx = mCameraRotate.y * 0.0174532925;
                Point cameraPosition = new Point(position.x + Math.Cos(rx) * 10, position.y + 5.0, position.z + Math.Sin(rx) * 10);

                if (mCameraFollowScale < 1.0)
                {
                    Point origin = mViewMatrix.GetTranslation();
                    Point deltaCamera = cameraPosition - origin;

                    cameraPosition = origin + deltaCamera * mCameraFollowScale;
                    mCameraFollowScale += 0.03;
                    
                }

                if (mCameraRotate.y < 135.0) mCameraRotate.y += 1.0;

                mViewMatrix.PointAt(cameraPosition, position);
            }

            // The indicator angle is the camera heading in the xz plane plus the wind heading,
            // both from Atan2 in radians, so it shows the wind relative to the view.
            if (mImgWindArrow != null)
            {
                Point direction = mViewMatrix.GetDirection();
                direction.y = 0;
                direction.Normalize();

                mImgWindArrow.Rotation.z = Math.Atan2(direction.x, direction.z) + Math.Atan2(-mWindDirection.z, mWindDirection.x);
            }

            mRenderState.Update(mGraphicsDevice);

            for(int i = 0; i < mModel.Count; ++i)
            {
                // The bow is hidden while a shot is in progress.
                if (mModel[i] != mBow || !(mArrowHit || mArrowFlight || mOvershoot))
                {
                    mModel[i].Draw(mProjectionMatrix.XMatrix, mViewMatrix.XMatrix);
                }
            }

            // Particles are drawn after the models with additive blending and no depth test, and
            // each emitter is stepped by SceneManager.RenderDelay before it draws.
            mParticleRenderState.Update(mGraphicsDevice);

            for(int i = 0; i < mParticleEmitter.Count; ++i)
            {
                mParticleEmitter[i].Simulate(SceneManager.RenderDelay);
                mParticleEmitter[i].Draw(mProjectionMatrix.XMatrix, mViewMatrix.XMatrix);
            }

            if(mContent != null) mContent.Draw();

            base.Update();
        }

        /// <summary>
        /// Two-finger control: the first free touch becomes the look finger and turns the camera,
        /// and a second touch becomes the bow finger whose drag length sets the power. Lifting the
        /// bow finger fires.
        /// </summary>
        protected override void OnTouch(object sender, List<XnaTouchPoint> list)
        {
            base.OnTouch(sender, list);
            
            // Input is ignored while the exit panel shows, before the note is dismissed, and
            // during any shot.
            if (mShowExit || !mHasBowControl || mArrowFlight || mArrowHit || mOvershoot) return;

            if (mLookID == -1)
            {
                // With one finger down that touch becomes the look finger because mBowID is -1,
                // and the bow search below then finds no other touch.
                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i].Id != mBowID)
                    {
                        mLookID = list[i].Id;
                        break;
                    }
                }
            }

            XnaTouchPoint look = null;

            if (mLookID != -1)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i].Id == mLookID)
                    {
                        look = list[i];
                        break;
                    }
                }
            }

            XnaTouchPoint bow = null;

            // A bow finger is only taken from a touch other than the look finger; assigning it
            // starts the draw animation, the aim UI and the draw sound once.
            if (mBowID == -1)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i].Id != mLookID)
                    {
                        mBowID = list[i].Id;
                        PlayStoryboard("ArrowDraw");
                        PlayStoryboard("ShowAim");

                        if (GoldenArrowModel.Instance.Options.SoundEnabled && mSndArrowDraw != null) mSndArrowDraw.Play();
                        break;
                    }
                }
            }

            if (mBowID != -1)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i].Id == mBowID)
                    {
                        bow = list[i];
                        break;
                    }
                }
            }

            // When the look finger is missing from the list its id is released, so the next new
            // touch can take that role.
            if (look != null)
            {
                Point rotation = mViewMatrix.GetRotation();
                // Turn speed scales with FOV, so zooming in slows it. Example: FOV 30 and a drag
                // of 12 give 12 × 0.25 × 30/45 = 2 degrees; pitch is then kept within ±75.
                rotation.x += look.Delta.y * 0.25 * (mFOV / 45.0);
                rotation.y += look.Delta.x * 0.25 * (mFOV / 45.0);

                if (rotation.x < -75.0) rotation.x = -75.0;
                else if (rotation.x > 75.0) rotation.x = 75.0;

                mViewMatrix.Rotate(rotation.x, rotation.y, 0.0);

                MoveBowAndArrowToCamera();
            }
            else if (mLookID != -1) mLookID = -1;

            if (bow != null)
            {
                if (mProgressPower != null)
                {
                    // Power is the drag length over 150; a drag of 75 gives 0.5, which FireArrow
                    // reads as power 5.
                    Point power = (bow.CurrentPoint - bow.StartPoint);

                    mProgressPower.SetValue(power.Magnitude() / 150.0);
                }
            }
            else if (mBowID != -1)
            {
                // The bow finger is gone from the list, so it is released and the arrow is fired.
                mBowID = -1;

                FireArrow();
            }
        }

        /// <summary>
        /// All touches have ended; a bow finger still held fires here.
        /// </summary>
        protected override void OnTouchEnd(object sender)
        {
            mLookID = -1;

            if (mBowID != -1)
            {
                mBowID = -1;

                FireArrow();
            }

            base.OnTouchEnd(sender);
        }

        protected override void OnKeyboardInput(object sender, string input, Object state)
        {
            base.OnKeyboardInput(sender, input, state);
        }
        
        /// <summary>
        /// Back toggles the exit panel instead of leaving the scene, and it returns true in both
        /// cases.
        /// </summary>
        public override bool CanNavigateBack()
        {
            if(!mShowExit)
            {
                mShowExit = true;
                PlayStoryboard("ShowPanelExit");

                return true;
            }
            else
            {
                PlayStoryboard("HidePanelExit");
                mShowExit = false;
            }

            return true;
        }

        /// <summary>
        /// Shoots only when power reaches 3, where power is the bar value times 10: a value of 0.5
        /// fires, while 0.2 returns the arrow with ArrowRelease. Without a power bar the power is
        /// 10. HideAim runs in both cases, after the value has been read.
        /// </summary>
        private void FireArrow()
        {
            double power = 10;

            if (mProgressPower != null)
            {
                power = mProgressPower.Value * 10.0;
            }

            if (power >= 3.0)
            {
                mFlightDirection = mArrow.ModelMatrix.GetDirection() * power;
                mArrowFlight = true;

                // The remaining count includes this shot, because its score is only added to the
                // list when it lands.
                if (mLblNumShotsRemaining != null) mLblNumShotsRemaining.Text = (GoldenArrowModel.Instance.Level.TotalShots - (1 + GoldenArrowModel.Instance.Level.Score.Count)).ToString();

                PlayStoryboard("ArrowFire");

                if (GoldenArrowModel.Instance.Options.SoundEnabled && mSndBowRelease != null) mSndBowRelease.Play();
            }
            else PlayStoryboard("ArrowRelease");

            PlayStoryboard("HideAim");
        }

        /// <summary>
        /// Each wind component is drawn within its min and max and negated when rand.Random(1)
        /// returns 1; for example an x range of 2 to 4 can give -3.
        /// </summary>
        private void UpdateWind()
        {
            Rand rand = new Rand();
            rand.Seed((uint)DateTime.Now.Ticks);

            mWindDirection.x = rand.Probability(mWindMin.x, mWindMax.x);

            if (rand.Random(1) == 1) mWindDirection.x = -mWindDirection.x;

            mWindDirection.y = rand.Probability(mWindMin.y, mWindMax.y);

            if (rand.Random(1) == 1) mWindDirection.y = -mWindDirection.y;

            mWindDirection.z = rand.Probability(mWindMin.z, mWindMax.z);

            if (rand.Random(1) == 1) mWindDirection.z = -mWindDirection.z;

            if (mLblWindSpeed != null) mLblWindSpeed.Text = string.Format("{0:0.0} km/h", mWindDirection.Magnitude());
        }

        /// <summary>
        /// Refreshes the score labels from Level.Score and handles the end of the level on the
        /// third score.
        /// </summary>
        private void UpdateUI()
        {
            List<int> score = GoldenArrowModel.Instance.Level.Score;
            
            // The next-shot prompt appears while fewer than two scores are recorded.
            if (score.Count < 2) PlayStoryboard("ShowNextShot");

            if (score.Count > 0 && mLblScore1 != null) mLblScore1.Text = score[0].ToString();
            else if (mLblScore1 != null) mLblScore1.Text = null;

            if (score.Count > 1 && mLblScore2 != null) mLblScore2.Text = score[1].ToString();
            else if (mLblScore2 != null) mLblScore2.Text = null;

            if (score.Count > 2 && mLblScore3 != null)
            {
                mLblScore3.Text = score[2].ToString();

                // Integer average of the three shots: 8, 9 and 10 give 9 and gold, while 7, 7 and
                // 6 give 20/3 = 6 and bronze.
                int total = (score[0] + score[1] + score[2]) / 3;

                if (mLblTotalScore != null) mLblTotalScore.Text = total.ToString();

                // Level ids start at 1, so the best-score arrays are indexed from 0; only a higher
                // total replaces the saved value.
                int id = GoldenArrowModel.Instance.Level.Id - 1;
                switch (GoldenArrowModel.Instance.Level.Difficulty)
                {
                    case "easy":
                        if (total > GoldenArrowModel.Instance.Player.LevelEasyScore[id]) GoldenArrowModel.Instance.Player.LevelEasyScore[id] = total;
                        break;

                    case "medium":
                        if (total > GoldenArrowModel.Instance.Player.LevelMediumScore[id]) GoldenArrowModel.Instance.Player.LevelMediumScore[id] = total;
                        break;

                    case "hard":
                        if (total > GoldenArrowModel.Instance.Player.LevelHardScore[id]) GoldenArrowModel.Instance.Player.LevelHardScore[id] = total;
                        break;

                    case "robinhood":
                        if (total > GoldenArrowModel.Instance.Player.LevelRobinHoodScore[id]) GoldenArrowModel.Instance.Player.LevelRobinHoodScore[id] = total;
                        break;
                }

                // The next level unlocks at an average of 5, the bronze threshold.
                if (total < 5 && mBtnNextLevel != null) mBtnNextLevel.CurrentState = Button.State.Disabled;
                else if(mBtnNextLevel != null) mBtnNextLevel.CurrentState = Button.State.Normal;

                PlayStoryboard("ShowEndLevel");

                if (total >= 5 && total <= 6)
                {
                    PlayStoryboard("ShowMedalBronze");
                    mMedalWon = 1;
                }
                else if (total >= 7 && total <= 8)
                {
                    PlayStoryboard("ShowMedalSilver");
                    mMedalWon = 2;
                }
                else if (total >= 9)
                {
                    PlayStoryboard("ShowMedalGold");
                    mMedalWon = 3;
                }
                else mMedalWon = 0;

                // The medal or loss sound follows after the timer interval.
                mTmrTadaPlayback.Start();
            }
            else if (mLblScore3 != null)
            {
                mLblScore3.Text = null;
                if (mLblTotalScore != null) mLblTotalScore.Text = null;
            }

            // Remaining shots; for example 3 total shots with one score recorded shows 2.
            if(mLblNumShotsRemaining != null) mLblNumShotsRemaining.Text = (GoldenArrowModel.Instance.Level.TotalShots - score.Count).ToString();
        }

        /// <summary>
        /// Places the bow and arrow in front of the camera: offset by -3 along the view direction,
        /// faced along it, with the offset matrices applied, and the arrow built on the bow's
        /// matrix.
        /// </summary>
        private void MoveBowAndArrowToCamera()
        {
            Point look = mViewMatrix.GetDirection();
            Point position = mViewMatrix.GetTranslation() + look * -3.0;
            
            if(mBow != null)
            {
                mBow.ModelMatrix.PointAt(position, position + look * 1.0);
                mBow.ModelMatrix.SetMatrix(mBowOffsetMatrix * mBow.ModelMatrix.GetMatrix());
            }

            if (mArrow != null)
            {
                mArrow.ModelMatrix.PointAt(position, position + look * 1.0);
                mArrow.ModelMatrix.SetMatrix(mArrowOffsetMatrix * mBow.ModelMatrix.GetMatrix());
            }
        }
    }
}
