/*
 * Keeps a list of keyframes sorted by time and produces a frame for any time. For that time it
 * either returns a stored keyframe or blends the two keyframes on either side of it. Add is the
 * only method that keeps the order, and FindFrame, GetEndTime and Interpolate all depend on it, so
 * code that edits Frames directly must keep the list sorted. An optional Easing reshapes the blend
 * fraction before the keyframes interpolate themselves.
 */
using System;
using System.Collections.Generic;
using ca.talvetec.animation.easing;

namespace ca.talvetec.animation
{
    public class KeyframeAnimation
    {
        /// <summary>
        /// Kept in ascending Time order by Add; frames with equal times stay in the order they were
        /// added.
        /// </summary>
        private List<Keyframe> mKeyframe;

        public EasingFunction Easing;

        public List<Keyframe> Frames
        {
            get { return mKeyframe; }
        }

        public KeyframeAnimation()
        {
            mKeyframe = new List<Keyframe>();
        }

        /// <summary>
        /// Inserts before the first frame with a strictly greater time, so a frame whose time is
        /// already present goes after the existing one; e.g. times 0, 10 plus a new 5 gives 0, 5,
        /// 10.
        /// </summary>
        public void Add(Keyframe keyframe)
        {
            if (mKeyframe.Count == 0)
            {
                mKeyframe.Add(keyframe);
            }
            else
            {
                int i = 0;
                for (; i < mKeyframe.Count; i++)
                {
                    if (mKeyframe[i].Time > keyframe.Time)
                    {
                        mKeyframe.Insert(i, keyframe);
                        break;
                    }
                }

                // After an insert the loop breaks with i below the now larger Count, so this
                // appends only when no later frame was found.
                if (i == mKeyframe.Count)
                {
                    mKeyframe.Add(keyframe);
                }
            }
        }

        public void Remove(int index)
        {
            mKeyframe.RemoveAt(index);
        }

        public void Clear()
        {
            mKeyframe.Clear();
        }

        public Keyframe Frame(int index)
        {
            if (index < mKeyframe.Count)
            {
                return mKeyframe[index];
            }

            return null;
        }

        public double GetEndTime()
        {
            if (mKeyframe.Count > 0)
            {
                return mKeyframe[mKeyframe.Count - 1].Time;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the first frame at or after time, falls back to the last frame when time is past
        /// the end, and returns null when there are no frames.
        /// </summary>
        public Keyframe FindFrame(double time)
        {
            for (int i = 0; i < mKeyframe.Count; i++)
            {
                if (mKeyframe[i].Time >= time)
                {
                    return mKeyframe[i];
                }
            }

            if (mKeyframe.Count > 0)
            {
                return mKeyframe[mKeyframe.Count - 1];
            }
            else
            {
                return null;
            }
        }

        public void InitializeKeyframes()
        {
            for (int i = 0; i < mKeyframe.Count; i++)
            {
                mKeyframe[i].Initialize();
            }
        }
    
        /// <summary>
        /// With frames at 0, 10 and 20: time -3 returns frame 0, time 20 returns the stored frame
        /// 20, time 25 returns the last frame, and time 15 blends frames 10 and 20 with t 0.5 into
        /// a new frame stamped 15.
        /// </summary>
        public Keyframe Interpolate(double time)
        {
            int index = -1;

            for (int i = 0; i < mKeyframe.Count; i++)
            {
                if (mKeyframe[i].Time >= time)
                {
                    index = i;
                    break;
                }
            }

            if (index != -1)
            {
                // Before the first frame, or exactly on the last one, there is nothing to blend,
                // so the stored object itself is returned and any change to it changes the
                // animation.
                if (index == 0 ||
                    (index == (mKeyframe.Count - 1) && mKeyframe[index].Time <= time))
                {
                    return mKeyframe[index];
                }
                else
                {
                    Keyframe previous = mKeyframe[index - 1];
                    Keyframe next = mKeyframe[index];

                    // previous.Time is below time and next.Time is at or above it, so t lies in
                    // (0, 1] and the divisor is never zero.
                    double t = (time - previous.Time) / (next.Time - previous.Time);

                    if (Easing != null)
                    {
                        t = Easing.Ease(t);
                    }

                    Keyframe frame = previous.Interpolate(next, t);
                    frame.Time = time;

                    return frame;
                }
            }
            else
            {
                if (mKeyframe.Count > 0)
                {
                    return mKeyframe[mKeyframe.Count - 1];
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
