/*
 * Loads a sprite sheet description from XML and checks the frames it holds. It plays a named
 * animation by pumping the shared timer until the end event fires, recording each update to
 * compare the frames shown. It then checks Play with a step number, SetFrame by name, and the copy
 * constructor.
 */
namespace ca.talvetec.tests.renderer
{
    using System.Collections.Generic;
    using System.Threading;
    using ca.talvetec.resource;
    using ca.talvetec.xml;
    using Xunit;

    public class SpriteTest
    {
        [Fact]
        public void PlaysANamedAnimationFromItsXml()
        {
            Sprite sprite = new Sprite();
            // The 2,2 array expands to four 8 by 6 cells, and icon makes five frames in all. The
            // range 1-2,4 names frame indices 1, 2 and 4, and the third cell lies at y 6.
            sprite.Import(Xml.Load(
                "<sprite file=\"sheet.png\" fps=\"200\">" +
                "<frame name=\"cell\" array=\"2,2\" w=\"8\" h=\"6\" x=\"0\" y=\"0\"/>" +
                "<frame name=\"icon\" x=\"16\" y=\"0\" w=\"4\" h=\"4\"/>" +
                "<animation name=\"walk\" frames=\"1-2,4\" fps=\"200\" loop=\"false\"/>" +
                "</sprite>"));
            List<SpriteFrame> shown = new List<SpriteFrame>();
            string ended = null;
            sprite.OnUpdate += (sender, frame) => shown.Add(frame);
            sprite.OnAnimationEnd += (sender, name) => ended = name;

            Assert.Equal("sheet.png", sprite.Image);
            Assert.Equal(5, sprite.Frame.Count);
            Assert.Equal(6, sprite.GetFrame(2).Y);
            Assert.Equal(16, sprite.GetFrame("icon").X);

            sprite.Play("walk");
            // At 200 frames a second each step lasts 5 ms. The loop sleeps 2 ms and fires the
            // timer by hand, up to 200 times, until the end event names the animation.
            for (int i = 0; i < 200 && ended == null; i++)
            {
                Thread.Sleep(2);
                ca.talvetec.common.Timer.SigTimer();
            }

            Assert.Equal("walk", ended);
            Assert.False(sprite.IsPlaying());
            Assert.Equal(new[] { sprite.Frame[1], sprite.Frame[2], sprite.Frame[4] }, shown);

            // Play(int) shows the step it is given first.
            shown.Clear();
            // Step 2 of walk is frame 4. Calling Stop right after keeps only that first update.
            sprite.Play(2);
            sprite.Stop();
            Assert.Equal(new[] { sprite.Frame[4] }, shown);

            // A frame named while an animation is selected is the named one, not a step.
            shown.Clear();
            sprite.SetFrame("icon");
            Assert.Equal(new[] { sprite.GetFrame("icon") }, shown);

            // A copy draws from the same sheet.
            Assert.Equal("sheet.png", new Sprite(sprite).Image);
        }
    }
}
