/*
 * Drives one SoundEffect from a time-sorted list of note events. Process sends every pending note
 * whose time has been reached to the effect before rendering a buffer, and Seek moves the play
 * position. mCurrentTimelineIndex marks the first note not yet sent, and IsFinished is true once
 * all notes are sent and the effect has stopped playing.
 */
namespace ca.talvetec.resource.sound
{
    using ca.talvetec.data;

    public class SynthesizerTrack
    {
        public SoundEffect Effect;
        public Collection<SynthesizerNote> Timeline
        {
            get{ return this.mTimeline; }
        }

        private Collection<SynthesizerNote> mTimeline;
        private int mCurrentTimelineIndex;

        public SynthesizerTrack()
        {
            this.mTimeline = new Collection<SynthesizerNote>();
            this.mCurrentTimelineIndex = 0;
        }

        public void AddTimeline(SynthesizerNote timeline)
        {
            // Inserts before the first note with a strictly later Time, so notes that share a time
            // stay in the order they were added.
            for (int i = 0; i < this.mTimeline.Count; i++)
            {
                if (this.mTimeline[i].Time > timeline.Time)
                {
                    this.mTimeline.Insert(i, timeline);
                    return;
                }
            }
            this.mTimeline.Add(timeline);
        }

        public void Process(double[] input, double[] output, int size, double time)
        {
            if (this.Effect != null)
            {
                for (int i = this.mCurrentTimelineIndex; i < this.mTimeline.Count; i++)
                {
                    if (this.mTimeline[i].Time <= time)
                    {
                        this.Effect.ProcessEvent(this.mTimeline[i].Message);
                        this.mCurrentTimelineIndex++;
                    }
                }
                this.Effect.Process(input, output, size);
            }
        }

        public bool IsFinished()
        {
            return (this.mCurrentTimelineIndex == this.Timeline.Count && this.Effect != null && !this.Effect.IsPlaying());
        }

        /// <summary>
        /// The effect is suspended and resumed, then the index skips every note with Time at or
        /// before time. With notes at 0, 1 and 2, Seek(1.5) leaves only the note at 2 to fire. A
        /// time of 0 or less replays everything.
        /// </summary>
        public void Seek(double time)
        {
            if (this.Effect != null)
            {
                this.Effect.Suspend();
                this.Effect.Resume();
            }
            this.mCurrentTimelineIndex = 0;
            if (time > 0)
            {
                for (int i = 0; i < this.Timeline.Count; i++)
                {
                    if (this.Timeline[i].Time > time)
                        break;

                    this.mCurrentTimelineIndex++;
                }
            }
        }
    }
}
