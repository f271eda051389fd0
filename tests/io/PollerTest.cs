/*
 * Runs a Poller to completion and counts its start, poll and end events. It then starts the same
 * finished Poller again to see that the second run ends without polling. The event counters are
 * plain fields shared with the handlers.
 */
namespace ca.talvetec.tests.io
{
    using System.Threading;
    using ca.talvetec.utility;
    using Xunit;

    public class PollerTest
    {
        [Fact]
        public void PollsCountTimesBetweenStartAndEnd()
        {
            int started = 0, polls = 0, ends = 0, pollsAtEnd = -1;
            ManualResetEventSlim ended = new ManualResetEventSlim();
            // The second argument is the number of polls that the asserts below expect.
            Poller poller = new Poller(0.02, 3);
            poller.OnPollStart += sender => started++;
            poller.OnPoll += sender => polls++;
            // pollsAtEnd records the poll count at the first end only, so it shows whether all
            // polls came before that end.
            poller.OnPollEnd += sender => { if (pollsAtEnd < 0) pollsAtEnd = polls; ends++; ended.Set(); };

            poller.Start();
            // started is already 1 when Start returns, so OnPollStart fires inside Start itself.
            Assert.Equal(1, started);
            Assert.True(poller.IsRunning);
            Assert.True(ended.Wait(5000));
            // The pause leaves time for any stray tick, which would show up as an extra poll or
            // end in the counts below.
            Thread.Sleep(200);

            Assert.Equal(3, pollsAtEnd);
            Assert.Equal(3, polls);
            Assert.Equal(1, ends);
            Assert.False(poller.IsRunning);

            // A finished run started again without a reset ends at its first tick, without a poll.
            ended.Reset();
            // The poll count stays at 3 while ends rises to 2, so the second run fires an end and
            // no poll.
            poller.Start();
            Assert.True(ended.Wait(5000));
            Thread.Sleep(200);
            Assert.Equal(3, polls);
            Assert.Equal(2, ends);
            Assert.False(poller.IsRunning);
        }
    }
}
