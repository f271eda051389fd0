/*
 * Tests a tree of panels, buttons, labels and frames: lookup by name, hit testing in screen
 * coordinates, and how mouse and key input sent only to the root panel reaches the element under
 * the point. Each test builds its own tree, feeds down, up or key events to the root, and checks
 * the element's state, the events it raised or its text.
 */
namespace ca.talvetec.tests.xna
{
    using ca.talvetec.math;
    using ca.talvetec.xna.ui;
    using Xunit;

    public class UITreeTest
    {
        // Root panel at (10, 10) holding a panel at (100, 50) that holds a 40x20 button at (5, 5):
        // the button covers (115..155, 65..85) on the screen.
        private static Panel CreateTree(out Button button)
        {
            Panel root = new Panel() { Name = "Root" };
            root.Position.SetPoint(10, 10);
            root.SetSize(800, 480);

            Panel inner = new Panel() { Name = "Inner" };
            inner.Position.SetPoint(100, 50);
            inner.SetSize(200, 100);

            button = new Button() { Name = "BtnPlay" };
            button.Position.SetPoint(5, 5);
            button.SetSize(40, 20);

            root.Children.Add(inner);
            inner.Children.Add(button);

            return root;
        }

        [Fact]
        public void FindsAnElementByNameAndHitTestsItOnTheScreen()
        {
            Panel root = CreateTree(out Button button);

            Assert.Same(button, root.FindChild("BtnPlay"));
            Assert.Null(root.FindChild("BtnMissing"));

            // Worked check: x 120 lies in 115..155 and y 70 in 65..85, so it hits; (20, 20) is
            // inside the root but left of and above the button.
            Assert.True(button.IsPointInside(new Point(120, 70)));
            Assert.False(button.IsPointInside(new Point(20, 20)));
        }

        [Fact]
        public void AButtonClicksOnlyWhenReleasedInsideIt()
        {
            Panel root = CreateTree(out Button button);
            int clicks = 0;
            button.OnClick += sender => clicks++;

            // The press sets the button to Pressed; the release at (121, 71) is still inside the
            // button, so one click follows.
            root.MouseLeftButtonDown(new Point(120, 70));
            Assert.Equal(Button.State.Pressed, button.CurrentState);
            root.MouseLeftButtonUp(new Point(121, 71));
            Assert.Equal(1, clicks);

            // Pressed inside but released at (400, 300), outside the button, so the count stays at
            // 1.
            root.MouseLeftButtonDown(new Point(120, 70));
            root.MouseLeftButtonUp(new Point(400, 300));
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void DisabledHiddenAndTransparentElementsTakeNoInput()
        {
            Panel root = CreateTree(out Button button);
            int clicks = 0;
            button.OnClick += sender => clicks++;

            // Each case sets back the previous flag before the next, so each flag is tested on its
            // own.
            button.Enabled = false;
            root.MouseLeftButtonDown(new Point(120, 70));
            root.MouseLeftButtonUp(new Point(120, 70));

            button.Enabled = true;
            button.Visible = false;
            root.MouseLeftButtonDown(new Point(120, 70));
            root.MouseLeftButtonUp(new Point(120, 70));

            button.Visible = true;
            ((Panel)root.FindChild("Inner")).Opacity = 0;
            root.MouseLeftButtonDown(new Point(120, 70));
            root.MouseLeftButtonUp(new Point(120, 70));

            Assert.Equal(0, clicks);
        }

        [Fact]
        public void FocusMovesToTheTouchedLabelWhichTakesTheKeys()
        {
            Panel root = new Panel();
            root.SetSize(800, 480);
            Label name = new Label() { Name = "LblName" };
            name.Position.SetPoint(0, 0);
            name.SetSize(100, 20);
            Label code = new Label() { Name = "LblCode" };
            code.Position.SetPoint(0, 40);
            code.SetSize(100, 20);
            root.Children.Add(name);
            root.Children.Add(code);

            // (10, 10) lies on LblName (0..100, 0..20), which takes the focus; A and B are typed,
            // backspace removes B, and the text ends as "A".
            root.MouseLeftButtonDown(new Point(10, 10));
            root.KeyDown(0x41); // A
            root.KeyDown(0x42); // B
            root.KeyDown(0x08); // backspace
            root.KeyDown(0x20); // space: not taken

            // (10, 50) lies on LblCode (y 40..60), so focus moves and 7 goes there while LblName
            // keeps "A".
            root.MouseLeftButtonDown(new Point(10, 50));
            root.KeyDown(0x37); // 7

            Assert.Equal("A", name.Text);
            Assert.Equal("7", code.Text);
        }

        [Fact]
        public void AFrameRaisesMouseLeftButtonUpWhenReleasedOverIt()
        {
            Panel root = new Panel();
            root.SetSize(800, 480);
            Frame level = new Frame() { Name = "BtnLevel3" };
            level.Position.SetPoint(200, 100);
            level.SetSize(80, 80);
            root.Children.Add(level);

            string raised = null;
            level.OnMouseLeftButtonUp += (sender, point) => raised = ((UIElement)sender).Name;

            // The frame covers (200..280, 100..180): a release at (500, 400) raises nothing even
            // after a press inside, while one at (250, 150) raises the event with the frame as
            // sender.
            root.MouseLeftButtonDown(new Point(210, 110));
            root.MouseLeftButtonUp(new Point(500, 400));
            Assert.Null(raised);

            root.MouseLeftButtonDown(new Point(210, 110));
            root.MouseLeftButtonUp(new Point(250, 150));
            Assert.Equal("BtnLevel3", raised);
        }
    }
}
