/*
 * Checks Storyboard playback driven by the static Timer.SigTimer pump: the events it raises,
 * looping, starting part way in, and how StoryboardGroup and StoryboardManager choose what plays
 * by name.
 */
namespace ca.talvetec.tests.core
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using ca.talvetec.animation;
    using ca.talvetec.common;
    using Xunit;

    public class StoryboardTest
    {
        /// <summary>
        /// The single animation goes from 0 at time 0 to 10 at endTime, so the value read back in
        /// OnUpdate shows how far playback has got.
        /// </summary>
        private static Storyboard Make(string name, double endTime)
        {
            KeyframeAnimation animation = new KeyframeAnimation();
            animation.Add(new KeyframeDouble(0.0, 0.0));
            animation.Add(new KeyframeDouble(endTime, 10.0));

            Storyboard storyboard = new Storyboard();
            storyboard.Name = name;
            storyboard.Animation.Add(animation);
            return storyboard;
        }

        /** Pumps the timers as the frame loop does, until done() or a second has passed. */
        private static void RunFrames(System.Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The 2 ms sleep lets real time pass between pumps; if done() never turns true, the
            // loop gives up and the test's assertions then fail instead of hanging.
            while (!done() && watch.Elapsed.TotalSeconds < 1.0)
            {
                Timer.SigTimer();
                System.Threading.Thread.Sleep(2);
            }
        }

        [Fact]
        public void PlaysOverTimeAndRaisesStartUpdateEnd()
        {
            Storyboard storyboard = Make("fade", 0.05);
            List<string> events = new List<string>();
            List<double> values = new List<double>();
            storyboard.OnStart += sender => events.Add("start");
            storyboard.OnEnd += sender => events.Add("end");
            storyboard.OnUpdate += (sender, frames) => values.Add(((KeyframeDouble)frames[0]).Value);

            storyboard.Play();
            RunFrames(() => events.Contains("end"));
            // One more pump after the end; the exact event list below then shows that a finished
            // storyboard raises nothing more.
            Timer.SigTimer();

            Assert.Equal(new[] { "start", "end" }, events);
            Assert.False(storyboard.IsPlaying);
            Assert.True(values.Count >= 2);
            // The last update must land exactly on the final key, 10, and the values never go down
            // during a single pass.
            Assert.Equal(10.0, values[values.Count - 1]);
            for (int i = 1; i < values.Count; i++)
            {
                Assert.True(values[i] >= values[i - 1]);
            }
        }

        [Fact]
        public void PlayFromATimeStartsThere()
        {
            Storyboard storyboard = Make("half", 0.4);
            List<double> values = new List<double>();
            storyboard.OnUpdate += (sender, frames) => values.Add(((KeyframeDouble)frames[0]).Value);

            // Starting at 0.2 of a 0.4-second animation puts the value at 10 × 0.2 / 0.4 = 5, and
            // time only moves on from there.
            storyboard.Play(0.2);
            RunFrames(() => values.Count > 0);
            storyboard.Stop();

            Assert.True(values[0] >= 5.0);
        }

        [Fact]
        public void LoopingStoryboardRestartsUntilStopped()
        {
            Storyboard storyboard = Make("spin", 0.05);
            storyboard.Loop = true;
            int ends = 0;
            int restarts = 0;
            double last = 0;
            storyboard.OnEnd += sender => ends++;
            storyboard.OnUpdate += (sender, frames) =>
            {
                double value = ((KeyframeDouble)frames[0]).Value;
                // A value lower than the one before can only come from wrapping back to the start,
                // which is how a restart is detected.
                if (value < last)
                {
                    restarts++;
                }
                last = value;
            };

            storyboard.Play();
            RunFrames(() => restarts > 0);

            Assert.True(restarts > 0);
            // Looping wraps around without raising OnEnd; OnEnd comes once, from Stop.
            Assert.Equal(0, ends);
            Assert.True(storyboard.IsPlaying);

            storyboard.Stop();
            Assert.Equal(1, ends);
        }

        [Fact]
        public void TimerWaitsForItsInterval()
        {
            Timer timer = new Timer();
            int ticks = 0;
            timer.OnTimer += () => ticks++;
            timer.SetInterval(0.05);

            timer.Start();
            // A pump straight after Start must not tick, because the 0.05-second interval has not
            // yet passed.
            Timer.SigTimer();
            Assert.Equal(0, ticks);

            RunFrames(() => ticks > 0);
            timer.Stop();
            // After Stop, a further pump must leave the count at one.
            Timer.SigTimer();
            Assert.Equal(1, ticks);
        }

        [Fact]
        public void GroupPlaysOneStoryboardAtATime()
        {
            Storyboard show = Make("show", 10.0);
            Storyboard hide = Make("hide", 10.0);
            int showEnds = 0;
            show.OnEnd += sender => showEnds++;
            StoryboardGroup group = new StoryboardGroup();
            group.AddStoryboard(show);
            group.AddStoryboard(hide);

            Assert.True(group.Play("show"));
            // Playing a second storyboard of the group stops the first one and raises its OnEnd,
            // as the assertions below expect.
            Assert.True(group.Play("hide"));

            Assert.False(show.IsPlaying);
            Assert.Equal(1, showEnds);
            Assert.True(hide.IsPlaying);
            // An unknown name returns false and leaves the current storyboard playing.
            Assert.False(group.Play("missing"));
            Assert.True(hide.IsPlaying);

            group.Clear();
            Assert.False(hide.IsPlaying);
        }

        [Fact]
        public void ManagerPlaysByNameAndRefusesUnknownNames()
        {
            Storyboard intro = Make("IntroCamera", 10.0);
            Storyboard draw = Make("ArrowDraw", 10.0);
            StoryboardGroup group = new StoryboardGroup();
            group.AddStoryboard(draw);
            StoryboardManager manager = new StoryboardManager();
            manager.AddStoryboard(intro);
            manager.AddGroup(group);

            // The manager finds storyboards held in its groups as well as its own.
            Assert.Same(draw, manager.GetStoryboard("ArrowDraw"));
            Assert.False(manager.Play("Missing", 0));
            Assert.True(manager.Play("IntroCamera", 0));
            Assert.True(manager.Play("ArrowDraw", 0));
            // The manager's own storyboard and one from its group play at the same time; the
            // one-at-a-time rule holds only within a group.
            Assert.True(intro.IsPlaying && draw.IsPlaying);

            manager.Clear();
            Assert.False(intro.IsPlaying || draw.IsPlaying);
            // Clear both stops everything and forgets it, so lookups then return null.
            Assert.Null(manager.GetStoryboard("IntroCamera"));
        }
    }
}
