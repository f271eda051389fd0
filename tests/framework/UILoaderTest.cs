/*
 * Loads a resource file synchronously, then runs UILoaderWorker over a UI file with each element
 * kind, ticking Timer.SigTimer until OnLoaded hands back the root panel. The assertions check how
 * attributes map onto the built controls, that unknown elements go through OnUnknown, that
 * extension files are inlined as children, and that storyboards declared in the UI are registered
 * in the StoryboardManager given to the worker. Playing one storyboard to its end moves the
 * elements it targets, and a final render checks that the red image shows in the drawn pixels.
 */
namespace ca.talvetec.tests.framework
{
    using ca.talvetec.animation;
    using ca.talvetec.common;
    using ca.talvetec.data;
    using ca.talvetec.resource;
    using ca.talvetec.ui;
    using ca.talvetec.xna.controls;
    using ca.talvetec.xna.ui;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Xunit;

    [Collection("Graphics")]
    public class UILoaderTest
    {
        private readonly GraphicsFixture mFixture;

        public UILoaderTest(GraphicsFixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void BuildsAPanelTreeWhoseStoryboardsPlayOnItsElements()
        {
            using (FrameworkData data = new FrameworkData(mFixture))
            {
                // The three sheet files declare 1 by 1 frames with an array attribute; the font's
                // 16,16 matches the 16 by 16 white texture.
                string white = data.Png("white.png", 16, 16, Color.White);
                string red = data.Png("red.png", 4, 4, Color.Red);
                string fontSheet = data.Text("font.xml", "<sheet><frame w=\"1\" h=\"1\" array=\"16,16\"/></sheet>");
                string buttonSheet = data.Text("button.xml", "<sheet><frame w=\"1\" h=\"1\" array=\"4,1\"/></sheet>");
                string frameSheet = data.Text("frame.xml", "<sheet><frame w=\"1\" h=\"1\" array=\"8,1\"/></sheet>");
                string resources = data.Text("resources.xml",
                    "<resources>" +
                    "<texture name=\"TexWhite\" file=\"" + white + "\"/>" +
                    "<texture name=\"TexRed\" file=\"" + red + "\"/>" +
                    "<sprite name=\"SpriteFont\" texture=\"TexWhite\" file=\"" + fontSheet + "\"/>" +
                    "<sprite name=\"SpriteButton\" texture=\"TexWhite\" file=\"" + buttonSheet + "\"/>" +
                    "<sprite name=\"SpriteFrame\" texture=\"TexWhite\" file=\"" + frameSheet + "\"/>" +
                    "<sprite name=\"SpriteRed\" texture=\"TexRed\"/>" +
                    "<font name=\"FontDefault\" sprite=\"SpriteFont\"/>" +
                    "</resources>");
                string extension = data.Text("ext.xml",
                    "<panel name=\"PanelExt\" x=\"0\" y=\"300\" w=\"100\" h=\"100\">" +
                    "<label name=\"LblExt\" font=\"FontDefault\" text=\"x\" w=\"10\" h=\"10\"/></panel>");
                // The C# "\\n" puts a backslash and n into the XML, which the loader turns into a
                // newline; a="0" gives opacity 0, and angle is stored as given while storyboard
                // rotation is in degrees.
                string ui = data.Text("ui.xml",
                    "<ui name=\"Root\" w=\"800\" h=\"480\">" +
                    "<image name=\"ImgBack\" sprite=\"SpriteRed\" angle=\"0.25\" x=\"10\" y=\"10\" w=\"20\" h=\"20\"/>" +
                    "<label name=\"LblTitle\" font=\"FontDefault\" text=\"Hi\\nthere\" ha=\"1\" va=\"2\" w=\"100\" h=\"20\"/>" +
                    "<button name=\"BtnPlay\" sprite=\"SpriteButton\" font=\"FontDefault\" text=\"Play\" x=\"100\" y=\"100\" w=\"80\" h=\"20\"/>" +
                    "<panel name=\"PanelOptions\" x=\"200\" y=\"50\" w=\"300\" h=\"200\" a=\"0\">" +
                    "<frame name=\"FrmBox\" sprite=\"SpriteFrame\" x=\"5\" y=\"5\" w=\"50\" h=\"50\"/>" +
                    "<progress name=\"Bar\" sprite=\"SpriteRed\" minimum=\"0\" maximum=\"1\" value=\"0.5\" y=\"60\" w=\"100\" h=\"8\"/>" +
                    "</panel>" +
                    "<mystery name=\"Custom\" x=\"1\" y=\"2\" w=\"3\" h=\"4\"/>" +
                    "<extension>" + extension + "</extension>" +
                    "<storyboard name=\"ShowOptions\">" +
                    "<keyframes target=\"PanelOptions\" property=\"alpha\"><keyframeDouble time=\"0\" value=\"0\"/><keyframeDouble time=\"0.05\" value=\"1\"/></keyframes>" +
                    "<keyframes target=\"BtnPlay\" property=\"position\"><keyframePoint time=\"0\" x=\"100\" y=\"100\"/><keyframePoint time=\"0.05\" x=\"150\" y=\"120\"/></keyframes>" +
                    "<keyframes target=\"BtnPlay\" property=\"rotation\"><keyframePoint time=\"0\" z=\"0\"/><keyframePoint time=\"0.05\" z=\"90\"/></keyframes>" +
                    "</storyboard>" +
                    "<storyboardGroup name=\"Panels\"><storyboard name=\"HideOptions\">" +
                    "<keyframes target=\"PanelOptions\" property=\"alpha\"><keyframeDouble time=\"0\" value=\"1\"/><keyframeDouble time=\"0.05\" value=\"0\"/></keyframes>" +
                    "</storyboard></storyboardGroup>" +
                    "</ui>");

                DataObject app = new DataObject();
                DataObject scene = new DataObject();
                StoryboardManager storyboards = new StoryboardManager();
                XnaPanel content = null;
                UILoaderWorker worker = null;
                mFixture.Invoke(() =>
                {
                    // Resources go into the scene object first, because the UI looks up sprites
                    // and fonts by name while it builds.
                    new ResourceLoaderWorker(resources, scene, app).LoadSynchronous();
                    worker = new UILoaderWorker(ui, new SpriteBatch(mFixture.GraphicsDevice), scene, app, storyboards);
                    worker.OnLoaded += panel => content = panel;
                    // This OnUnknown takes only the node; the Label it returns still gets the
                    // element's position and size, so Size.x is 3.
                    worker.OnUnknown = node => new Label();
                    worker.Start();
                });
                // The UI loads across ticks; the 10-tick bound keeps a stalled load from hanging
                // the test.
                for (int frame = 0; frame < 10 && content == null; frame++)
                {
                    mFixture.Invoke(() => Timer.SigTimer());
                }

                Assert.NotNull(content);
                Assert.Equal("Root", content.Name);
                XnaImage image = Assert.IsType<XnaImage>(content.FindChild("ImgBack"));
                // The image's sprite points at the scene's TexRed texture.
                Assert.Same(scene.GetValue("TexRed"), image.Sprite.Texture);
                // angle="0.25" reaches Rotation.z unchanged.
                Assert.Equal(0.25, image.Rotation.z, 6);
                XnaLabel title = Assert.IsType<XnaLabel>(content.FindChild("LblTitle"));
                Assert.Equal("Hi\nthere", title.Text);
                Assert.Equal(1, title.Font.TextHorizontalAlignment);
                Assert.Equal(2, title.Font.TextVerticalAlignment);
                XnaButton play = Assert.IsType<XnaButton>(content.FindChild("BtnPlay"));
                Assert.Equal("Play", play.Text);
                Assert.NotNull(play.Font);
                XnaPanel options = Assert.IsType<XnaPanel>(content.FindChild("PanelOptions"));
                Assert.Equal(0.0, options.Opacity);
                // Children keep document order, so FrmBox comes before Bar.
                Assert.Equal(2, options.Children.Count);
                Assert.Same(options.Children[0], Assert.IsType<XnaFrame>(content.FindChild("FrmBox")));
                // value 0.5 on a 0 to 1 range gives progress 0.5.
                Assert.Equal(0.5, Assert.IsType<XnaProgress>(content.FindChild("Bar")).GetProgress(), 6);
                Assert.Equal(3.0, Assert.IsType<Label>(content.FindChild("Custom")).Size.x);
                // FindChild on the root finds nested elements, including the panel inlined from
                // the extension file.
                Assert.IsType<XnaLabel>(Assert.IsType<XnaPanel>(content.FindChild("PanelExt")).FindChild("LblExt"));
                // A storyboard inside a storyboardGroup can be fetched by its own name.
                Assert.NotNull(storyboards.GetStoryboard("HideOptions"));

                Assert.True(storyboards.Play("ShowOptions", 0));
                Storyboard show = storyboards.GetStoryboard("ShowOptions");
                // The keyframes end at 0.05, so the 200-tick bound leaves room while keeping a
                // stuck storyboard from hanging the test.
                for (int frame = 0; frame < 200 && show.IsPlaying; frame++)
                {
                    mFixture.Invoke(() => Timer.SigTimer());
                }
                Assert.Equal(1.0, options.Opacity, 6);
                Assert.Equal(150.0, play.Position.x, 6);
                Assert.Equal(120.0, play.Position.y, 6);
                // The last rotation keyframe is 90 degrees, stored as PI/2 radians, while position
                // and alpha end at their last keyframe values.
                Assert.Equal(System.Math.PI / 2, play.Rotation.z, 6);

                // The pixels come back row by row, so 15 * 800 + 15 is the pixel at (15,15),
                // inside the 20 by 20 red image placed at (10,10).
                Color[] pixels = mFixture.Render(800, 480, device => content.Draw());
                Assert.Equal(Color.Red, pixels[15 * 800 + 15]);
            }
        }
    }
}
