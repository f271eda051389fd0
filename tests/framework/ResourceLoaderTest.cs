/*
 * Drives ResourceLoaderWorker over a resource file with one element of each kind and checks the
 * order, thread and result of every load. A first worker loads an application-level file
 * synchronously into the app DataObject. A second worker gets the scene DataObject and the same
 * app object, is started asynchronously, and is advanced by calling Timer.SigTimer through the
 * fixture until OnFinished fires. The assertions then check which dictionary each item landed in,
 * how effect copies inherit textures, and the values that the sound, model and heightmap carry.
 */
namespace ca.talvetec.tests.framework
{
    using System;
    using System.Collections.Generic;
    using ca.talvetec.animation;
    using ca.talvetec.common;
    using ca.talvetec.data;
    using ca.talvetec.resource;
    using ca.talvetec.xna;
    using ca.talvetec.xna.animation;
    using ca.talvetec.xna.collision;
    using ca.talvetec.xna.particle;
    using ca.talvetec.xna.sound;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using Xunit;

    [Collection("Graphics")]
    public class ResourceLoaderTest
    {
        private readonly GraphicsFixture mFixture;

        public ResourceLoaderTest(GraphicsFixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void LoadsEveryKindInOrderIntoTheSceneAndTheApplication()
        {
            using (FrameworkData data = new FrameworkData(mFixture))
            {
                string white = data.Png("white.png", 2, 2, Color.White);
                // 51 of 255 is 0.2 on each channel, the floor height expected from the heightmap
                // built on this image.
                string grey = data.Png("grey.png", 4, 4, new Color(51, 51, 51));
                string wav = data.Wav("click.wav");
                // ext.xml uses TexWhite, which is defined in scene.xml, so extension files resolve
                // names against what the enclosing file has already loaded.
                string ext = data.Text("ext.xml", "<resources><sprite name=\"SpriteExt\" texture=\"TexWhite\"/></resources>");
                // TexShared is declared here and again in scene.xml; the scene copy is reported as
                // loaded but is not stored in the scene object.
                string global = data.Text("global.xml", "<resources><texture name=\"TexShared\" file=\"" + white + "\"/></resources>");
                string scene = data.Text("scene.xml",
                    "<resources>" +
                    "<texture name=\"TexWhite\" file=\"" + white + "\"/>" +
                    "<texture name=\"TexShared\" file=\"" + white + "\"/>" +
                    "<sound name=\"SndClick\" file=\"" + wav + "\"/>" +
                    "<music name=\"Music\" file=\"" + wav + "\" loop=\"true\"/>" +
                    "<effect name=\"EffPlain\"><diffuse r=\"1\" g=\"0\" b=\"0\"/></effect>" +
                    "<effect name=\"EffDual\"><texture name=\"TexWhite\"/><texture name=\"TexShared\"/></effect>" +
                    "<effect name=\"EffSwap\" copy=\"EffDual\"><texture name=\"TexShared\"/><texture name=\"TexWhite\"/></effect>" +
                    "<effect name=\"EffTex\"><texture name=\"TexWhite\"/></effect><effect name=\"EffTexCopy\" copy=\"EffTex\"/>" +
                    "<sprite name=\"SpriteWhite\" texture=\"TexWhite\"/>" +
                    "<font name=\"FontDefault\" sprite=\"SpriteWhite\"/>" +
                    "<shape name=\"Box\" type=\"cube\" extentX=\"1\" extentY=\"1\" extentZ=\"1\" effect=\"EffDual\" x=\"2\"/>" +
                    "<shape name=\"Land\" type=\"heightmap\" image=\"" + grey + "\" effect=\"EffPlain\"/>" +
                    "<particle name=\"Sparks\" maxParticles=\"8\" effect=\"EffPlain\"><generator type=\"creation\"/></particle>" +
                    "<storyboard name=\"MoveBox\"><keyframes target=\"Box\" property=\"position\">" +
                    "<keyframePoint time=\"0\" x=\"0\" y=\"0\" z=\"0\"/><keyframePoint time=\"1\" x=\"1\" y=\"2\" z=\"3\"/></keyframes></storyboard>" +
                    "<storyboardGroup name=\"Intro\"><storyboard name=\"IntroA\"><keyframes><keyframeDouble time=\"0\" value=\"1\"/></keyframes></storyboard></storyboardGroup>" +
                    "<collision name=\"Collision\"><object name=\"Box\" volume=\"sphere\"/></collision>" +
                    "<extension>" + ext + "</extension>" +
                    "<custom name=\"Custom\"/>" +
                    "</resources>");

                DataObject app = new DataObject();
                // With null for the scene object, TexShared lands in app, where the scene load
                // later finds it.
                mFixture.Invoke(() => new ResourceLoaderWorker(global, null, app).LoadSynchronous());
                Texture2D shared = Assert.IsAssignableFrom<Texture2D>(app.GetValue("TexShared"));

                DataObject sceneResource = new DataObject();
                ResourceLoaderWorker worker = new ResourceLoaderWorker(scene, sceneResource, app);
                List<string> names = new List<string>();
                List<int> indices = new List<int>();
                HashSet<int> threads = new HashSet<int>();
                bool finished = false;
                worker.OnItemLoaded += (name, item, index, count) =>
                {
                    names.Add(name);
                    indices.Add(index);
                    threads.Add(Environment.CurrentManagedThreadId);
                };
                worker.OnFinished += sender => finished = true;
                // Called for each element the loader has no kind for; its return value is stored
                // under the element's name, and null for any other name.
                worker.OnUnknown = (node, state) => node.Name == "custom" ? "made by OnUnknown" : null;

                // Start returns at once; the items load on the game thread in a later frame.
                int gameThread = mFixture.Invoke(() =>
                {
                    // Start runs inside Invoke so the thread id returned below is the one the item
                    // callbacks are compared with.
                    worker.Start();
                    return Environment.CurrentManagedThreadId;
                });
                Assert.Empty(names);
                // Each tick loads part of the file; the 10-tick bound keeps a stalled loader from
                // hanging the test.
                for (int frame = 0; frame < 10 && !finished; frame++)
                {
                    mFixture.Invoke(() => Timer.SigTimer());
                }

                Assert.True(finished);
                // Every OnItemLoaded callback ran on the single thread that called Start.
                Assert.Equal(new[] { gameThread }, threads);
                // Items come back in document order; the empty name is the extension element,
                // reported before the SpriteExt it brings in, and the storyboard group is reported
                // once as "Intro" without its inner IntroA.
                Assert.Equal(new[] { "TexWhite", "TexShared", "SndClick", "Music", "EffPlain", "EffDual", "EffSwap", "EffTex", "EffTexCopy", "SpriteWhite", "FontDefault",
                    "Box", "Land", "Sparks", "MoveBox", "Intro", "Collision", "", "SpriteExt", "Custom" }, names);
                Assert.Equal(names.Count, indices.Count);
                // The index is a running position from 0, here 0 through 19 for the 20 names.
                for (int i = 0; i < indices.Count; i++)
                {
                    Assert.Equal(i, indices[i]);
                }

                Assert.IsAssignableFrom<Texture2D>(sceneResource.GetValue("TexWhite"));
                // Null because the application object already held TexShared.
                Assert.Null(sceneResource.GetValue("TexShared"));
                Assert.IsType<SoundEffect>(sceneResource.GetValue("SndClick"));
                XnaSound click = new XnaSound((SoundEffect)sceneResource.GetValue("SndClick"));
                // With a limit of 2, the third CreateInstance returns null; both instances are
                // disposed and the limit is set to 16 again for later tests.
                XnaSound.SetMaxInstance(2);
                XnaSound first = click.CreateInstance(), second = click.CreateInstance();
                Assert.NotNull(second);
                Assert.Null(click.CreateInstance());
                first.Dispose();
                second.Dispose();
                XnaSound.SetMaxInstance(16);
                Assert.True(Assert.IsType<XnaMedia>(sceneResource.GetValue("Music")).Loop);
                Assert.IsType<BasicEffect>(sceneResource.GetValue("EffPlain"));
                DualTextureEffect dual = Assert.IsType<DualTextureEffect>(sceneResource.GetValue("EffDual"));
                // EffDual's second texture is the application's TexShared, not a new scene
                // texture.
                Assert.Same(shared, dual.Texture2);
                // A copy keeps the source's textures and puts each of its own in its slot, in order.
                DualTextureEffect swap = Assert.IsType<DualTextureEffect>(sceneResource.GetValue("EffSwap"));
                Assert.Same(shared, swap.Texture);
                // EffSwap lists the same two textures in reverse, so its slots hold them swapped.
                Assert.Same(dual.Texture, swap.Texture2);
                // EffTexCopy declares no textures, so it keeps EffTex's single texture and is a
                // BasicEffect like it.
                Assert.Same(dual.Texture, Assert.IsType<BasicEffect>(sceneResource.GetValue("EffTexCopy")).Texture);
                Assert.IsType<XnaSprite>(sceneResource.GetValue("SpriteWhite"));
                Assert.IsType<XnaBitmapFont>(sceneResource.GetValue("FontDefault"));
                XnaModel box = Assert.IsType<XnaModel>(sceneResource.GetValue("Box"));
                // The shape's x="2" becomes the model matrix translation, checked to 6 decimals.
                Assert.Equal(2.0, box.ModelMatrix.GetTranslation().x, 6);
                XnaHeightmap land = Assert.IsType<XnaHeightmap>(sceneResource.GetValue("Land"));
                // The flat grey image at 51/255 gives a floor of 0.2 at the centre, checked to 2
                // decimals.
                Assert.Equal(0.2, land.GetFloor(0.5, 0.5), 2);
                Assert.IsType<XnaParticleEmitter>(sceneResource.GetValue("Sparks"));
                XnaStoryboard move = Assert.IsType<XnaStoryboard>(sceneResource.GetValue("MoveBox"));
                // One keyframes element gives one animation.
                Assert.Single(move.Animation);
                Assert.NotNull(Assert.IsType<StoryboardGroup>(sceneResource.GetValue("Intro")).GetStoryboard("IntroA"));
                // One object element in the collision block gives one collidable.
                Assert.Single(Assert.IsType<CollisionManager>(sceneResource.GetValue("Collision")).CollidableObject);
                Assert.IsType<XnaSprite>(sceneResource.GetValue("SpriteExt"));
                Assert.Equal("made by OnUnknown", sceneResource.GetValue("Custom"));
            }
        }
    }
}
