namespace ca.talvetec.tests.xna
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using ca.talvetec.xna.io;
    using Microsoft.Xna.Framework;
    using Xunit;

    /// <summary>
    /// DesktopGL has no touch panel, so XnaTouch reads the mouse; the test drives the X pointer of
    /// the test Game's window with xdotool.
    /// </summary>
    [Collection("Graphics")]
    public class TouchTest
    {
        private readonly GraphicsFixture mFixture;

        public TouchTest(GraphicsFixture fixture)
        {
            mFixture = fixture;
        }

        private static void XDoTool(string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Lets the pointer change reach the game, then runs one XnaTouch.Update and returns the
        /// list it raised (null if none) and whether OnTouchEnd followed.
        /// </summary>
        private List<XnaTouchPoint> Step(XnaTouch touch, string xdotool, out bool ended)
        {
            if (xdotool != null) XDoTool(xdotool);
            Thread.Sleep(100); // the X server may not have taken the pointer change when xdotool returns
            mFixture.Invoke(() => { });
            mFixture.Invoke(() => { });

            List<XnaTouchPoint> raised = null;
            bool end = false;
            XnaTouch.OnTouchDelegate onTouch = (sender, list) => raised = list;
            XnaTouch.OnTouchEndDelegate onTouchEnd = sender => end = true;
            touch.OnTouch += onTouch;
            touch.OnTouchEnd += onTouchEnd;
            mFixture.Invoke(() => touch.Update());
            touch.OnTouch -= onTouch;
            touch.OnTouchEnd -= onTouchEnd;

            ended = end;
            return raised;
        }

        private static void AssertTouch(XnaTouchPoint point, int id, XnaTouchPoint.StateType state, double x, double y, double dx, double dy)
        {
            Assert.Equal(id, point.Id);
            Assert.Equal(state, point.State);
            Assert.Equal(x, point.CurrentPoint.x);
            Assert.Equal(y, point.CurrentPoint.y);
            Assert.Equal(dx, point.Delta.x);
            Assert.Equal(dy, point.Delta.y);
        }

        [Fact]
        public void TheMouseGivesOneTouchAndASecondWhileTheFirstIsHeld()
        {
            Rectangle bounds = mFixture.Invoke(() => mFixture.Window.ClientBounds);
            XnaTouch touch = new XnaTouch();
            bool ended;

            Assert.Null(Step(touch, $"mousemove {bounds.X + 100} {bounds.Y + 100}", out ended));

            List<XnaTouchPoint> list = Step(touch, "mousedown 1", out ended);
            Assert.Single(list);
            AssertTouch(list[0], 1, XnaTouchPoint.StateType.Pressed, 100, 100, 0, 0);

            list = Step(touch, "mousemove_relative 10 5", out ended);
            AssertTouch(list[0], 1, XnaTouchPoint.StateType.Moved, 110, 105, 10, 5);

            // The right button adds a second touch at the pointer; dragging moves only that one.
            list = Step(touch, "mousedown 3", out ended);
            Assert.Equal(2, list.Count);
            AssertTouch(list[1], 2, XnaTouchPoint.StateType.Pressed, 110, 105, 0, 0);

            list = Step(touch, "mousemove_relative 30 0", out ended);
            AssertTouch(list[0], 1, XnaTouchPoint.StateType.Moved, 110, 105, 0, 0);
            AssertTouch(list[1], 2, XnaTouchPoint.StateType.Moved, 140, 105, 30, 0);
            Assert.Equal(110, list[1].StartPoint.x);

            list = Step(touch, "mouseup 3", out ended);
            Assert.Equal(XnaTouchPoint.StateType.Released, list[1].State);
            Assert.False(ended);

            // The first touch carries on from the pointer, without a jump.
            list = Step(touch, "mousemove_relative 0 4", out ended);
            Assert.Single(list);
            AssertTouch(list[0], 1, XnaTouchPoint.StateType.Moved, 140, 109, 0, 4);

            list = Step(touch, "mouseup 1", out ended);
            AssertTouch(list[0], 1, XnaTouchPoint.StateType.Released, 140, 109, 0, 0);
            Assert.True(ended);

            Assert.Null(Step(touch, null, out ended));
        }
    }
}
