/*
 * Drives a set of keyframe animations from a timer. Play resets every animation and records a
 * start time. Each timer tick then computes the elapsed play time, interpolates one keyframe per
 * animation and hands the list to OnUpdate. When every animation has reached its end time, the
 * storyboard either restarts its clock (Loop) or stops and raises OnEnd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ca.talvetec.common;

namespace ca.talvetec.animation
{
    public class Storyboard
    {
        public string Name;
        List<KeyframeAnimation> mAnimation;
        public bool Loop;
        public double PlayTime;
        /// <summary>
        /// Time origin for PlayTime: Play sets it back by the requested offset, and looping resets
        /// it to the current time.
        /// </summary>
        double mStartTime;

        Timer mTimer;

        public delegate void OnStartDelegate(object sender);
        public event OnStartDelegate OnStart;

        public delegate void OnUpdateDelegate(object sender, List<Keyframe> keyframe);
        public event OnUpdateDelegate OnUpdate;

        public delegate void OnEndDelegate(object sender);
        public event OnEndDelegate OnEnd;

        void OnTimer()
        {
            // Update animated parameters
            List<Keyframe> data = new List<Keyframe>();
            // Elapsed time since the origin. For example, Play(2) at clock 10 sets the origin to
            // 8, so a tick at 10.5 gives PlayTime 2.5.
            this.PlayTime = Timer.GetTime() - this.mStartTime;
            int completed = 0;

            for (int i = 0; i < this.mAnimation.Count; i++)
            {
                // Record keyframes
                data.Add(this.mAnimation[i].Interpolate(this.PlayTime));

                // Check if animation is complete
                if (data[i].Time >= this.mAnimation[i].GetEndTime())
                {
                    // The i-th keyframe was appended at index i, so data[i] belongs to
                    // mAnimation[i].
                    completed++;
                }
            }

            // Execute update delegate
            if (this.OnUpdate != null)
            {
                this.OnUpdate(this, data);
            }

            // Stop animation if it's done
            if (completed == data.Count)
            {
                // Reached only once every animation is done. With no animations both counts are 0,
                // so the first tick already ends or restarts the storyboard.
                if (this.Loop)
                {
                    // Reset and keep looping
                    this.mStartTime = Timer.GetTime();
                }
                else
                {
                    // Stop raises OnEnd after OnUpdate has already delivered this tick's final
                    // keyframes.
                    this.Stop();
                }
            }
        }

        public List<KeyframeAnimation> Animation
        {
            get { return this.mAnimation; }
        }

        public bool IsPlaying
        {
            // Starts or stops the timer directly. Unlike Play and Stop, no keyframes are reset and
            // neither OnStart nor OnEnd is raised, so setting true resumes against the old start
            // time.
            set
            {
                if (value == true)
                {
                    this.mTimer.Start();
                }
                else
                {
                    this.mTimer.Stop();
                }
            }
            get { return this.mTimer.IsEnabled(); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Storyboard"/> class.
        /// </summary>
        public Storyboard()
        {
            this.mAnimation = new List<KeyframeAnimation>();
            this.mTimer = new Timer();
            this.mTimer.SetInterval(0);
            this.mTimer.OnTimer += new Timer.OnTimerDelegate(this.OnTimer);
            this.Loop = false;
        }

        /// <summary>
        /// Plays the storyboard
        /// </summary>
        public void Play()
        {
            this.Play(0);
        }

        /// <summary>
        /// Plays the specified time.
        /// </summary>
        /// <param name="time">The time.</param>
        public void Play(double time)
        {
            this.PlayTime = time;
            // Reset all animation
            for(int i = 0; i < this.mAnimation.Count; i++)
            {
                this.mAnimation[i].InitializeKeyframes();
            }
            // Backdating the origin by time makes the first tick continue from that offset rather
            // than from zero.
            this.mStartTime = Timer.GetTime() - time;
            this.mTimer.Start();

            if (this.OnStart != null)
            {
                this.OnStart(this);
            }
        }

        /// <summary>
        /// Stops the animation
        /// </summary>
        public void Stop()
        {
            // The enabled check makes repeated Stop calls raise OnEnd only once.
            if (this.mTimer.IsEnabled() == true)
            {
                this.mTimer.Stop();
                if (this.OnEnd != null)
                {
                    this.OnEnd(this);
                }
            }
        }
    }
}
