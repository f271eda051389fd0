/*
 * Draws UI controls and bitmap-font text into an off-screen target through the fixture, then reads
 * single pixels back as rows of the given width. Every sprite is built in code from solid-colour
 * textures, so each sampled pixel can be tied to one frame, glyph or colour. Areas with nothing
 * drawn are checked by an alpha of 0.
 */
namespace ca.talvetec.tests.xna
{
    using ca.talvetec.xna;
    using ca.talvetec.xna.controls;
    using ca.talvetec.xna.ui;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Xunit;

    /// <summary>
    /// Classes in this collection do not run in parallel with each other, and the fixture reaches
    /// them through the constructor.
    /// </summary>
    [Collection("Graphics")]
    public class DrawnControlsTest
    {
        private readonly GraphicsFixture mFixture;

        public DrawnControlsTest(GraphicsFixture fixture)
        {
            mFixture = fixture;
        }

        /// <summary>
        /// A sprite whose frames are squares of side cell in one row, in the given colours.
        /// </summary>
        private static XnaSprite CreateStrip(GraphicsDevice device, int cell, params Color[] colours)
        {
            // Pixel i sits in column i % width, and its frame is column / cell. For example, with
            // cell 4 and four colours the width is 16, so column 9 belongs to frame 2.
            int width = colours.Length * cell;
            Color[] pixels = new Color[width * cell];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = colours[(i % width) / cell];
            Texture2D texture = new Texture2D(device, width, cell);
            texture.SetData(pixels);
            XnaSprite sprite = new XnaSprite() { Texture = texture };
            for (int i = 0; i < colours.Length; i++)
            {
                // Frame i starts at x = i · cell, so frame numbers follow colour order.
                sprite.AddFrame(null, i * cell, 0, cell, cell);
            }
            return sprite;
        }

        /// <summary>
        /// Adds no frames; callers use `ShowFullFrame` so the whole texture is drawn.
        /// </summary>
        private static XnaSprite CreateFill(GraphicsDevice device, int width, int height, Color colour)
        {
            Texture2D texture = new Texture2D(device, width, height);
            Color[] pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = colour;
            texture.SetData(pixels);
            return new XnaSprite() { Texture = texture };
        }

        /// <summary>
        /// A 16x16 ASCII sheet of 8x8 glyphs, 256 frames; only 'A' is drawn (solid white).
        /// </summary>
        private static XnaBitmapFont CreateFont(GraphicsDevice device)
        {
            // Unset entries of the new array are transparent black, so only the glyph for 'A'
            // shows.
            Color[] pixels = new Color[128 * 128];
            // 'A' is code 65, so its cell is column 65 % 16 = 1 and row 65 / 16 = 4, which puts it
            // at (8, 32).
            int cellX = ('A' % 16) * 8, cellY = ('A' / 16) * 8;
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 8; x++)
                    pixels[(cellY + y) * 128 + cellX + x] = Color.White;
            Texture2D texture = new Texture2D(device, 128, 128);
            texture.SetData(pixels);

            XnaSprite sheet = new XnaSprite() { Texture = texture };
            // Frames are added row by row, so the frame index equals the character code.
            for (int row = 0; row < 16; row++)
                for (int column = 0; column < 16; column++)
                    sheet.AddFrame(null, column * 8, row * 8, 8, 8);
            return new XnaBitmapFont(sheet);
        }

        private static Color At(Color[] pixels, int width, int x, int y)
        {
            // Row-major index: row y starts at y · width.
            return pixels[y * width + x];
        }

        [Fact]
        public void APanelDrawsItsWholeTreeOfControls()
        {
            const int W = 600, H = 60;
            XnaButton pressed = null;

            Color[] pixels = mFixture.Render(W, H, device =>
            {
                SpriteBatch batch = new SpriteBatch(device);
                XnaPanel root = new XnaPanel();
                root.SetSize(W, H);

                // Button frames: Normal red, Hover green, Pressed blue, Disabled grey.
                XnaButton button = new XnaButton() { Sprite = CreateStrip(device, 4, Color.Red, Color.Lime, Color.Blue, Color.Gray) };
                button.Position.SetPoint(10, 10);
                button.SetSize(20, 20);
                button.Font = CreateFont(device);
                button.Font.Colour = Color.Black;
                button.Text = "A";
                XnaButton disabled = new XnaButton() { Sprite = CreateStrip(device, 4, Color.Red, Color.Lime, Color.Blue, Color.Gray) };
                disabled.Position.SetPoint(40, 10);
                disabled.SetSize(20, 20);
                // This picks the fourth, grey frame.
                disabled.CurrentState = Button.State.Disabled;

                XnaLabel label = new XnaLabel() { Font = CreateFont(device), Text = "AA" };
                // The glyphs are 8 wide, so the second 'A' spans x 108 to 115.
                label.Position.SetPoint(100, 10);

                XnaImage image = new XnaImage();
                image.SetSprite(CreateFill(device, 2, 2, Color.Lime));
                image.Sprite.ShowFullFrame();
                image.Position.SetPoint(200, 10);
                // The 2×2 texture is stretched to cover x 200 to 239 and y 10 to 49.
                image.SetSize(40, 40);

                // Frame 1 (lime) of a 16x8 sheet of 8x8 frames, stretched to 16x16.
                XnaImage sheet = new XnaImage();
                sheet.SetSprite(CreateStrip(device, 8, Color.Red, Color.Lime));
                sheet.Sprite.SetFrame(1);
                sheet.Position.SetPoint(250, 10);
                // Covers x 250 to 265 and y 10 to 25.
                sheet.SetSize(16, 16);

                XnaProgress progress = new XnaProgress();
                progress.SetSprite(CreateFill(device, 4, 8, Color.White));
                progress.Sprite.ShowFullFrame();
                progress.Position.SetPoint(300, 10);
                progress.SetSize(100, 8);
                // At a quarter of 100, only x 300 to 324 is drawn.
                progress.SetValue(0.25);

                XnaFrame frame = new XnaFrame();
                // Eight frames, all yellow, so any piece the frame draws reads yellow.
                frame.SetSprite(CreateStrip(device, 2, Color.Yellow, Color.Yellow, Color.Yellow, Color.Yellow, Color.Yellow, Color.Yellow, Color.Yellow, Color.Yellow));
                frame.Position.SetPoint(420, 10);
                frame.SetSize(40, 30);

                XnaPanel inner = new XnaPanel();
                inner.Position.SetPoint(500, 0);
                // Children are placed relative to this panel: `nested` lands at x 510 to 519 and
                // `hidden` at x 540 to 549.
                inner.SetSize(100, 60);
                XnaImage nested = new XnaImage();
                nested.SetSprite(CreateFill(device, 1, 1, Color.Blue));
                nested.Sprite.ShowFullFrame();
                nested.Position.SetPoint(10, 10);
                nested.SetSize(10, 10);
                XnaImage hidden = new XnaImage();
                hidden.SetSprite(CreateFill(device, 1, 1, Color.Red));
                hidden.Sprite.ShowFullFrame();
                hidden.Position.SetPoint(40, 10);
                hidden.SetSize(10, 10);
                hidden.Visible = false;

                root.Children.Add(button);
                root.Children.Add(disabled);
                root.Children.Add(label);
                root.Children.Add(image);
                root.Children.Add(sheet);
                root.Children.Add(progress);
                root.Children.Add(frame);
                root.Children.Add(inner);
                inner.Children.Add(nested);
                inner.Children.Add(hidden);
                // Every control, the panels included, is handed the same `SpriteBatch`.
                foreach (UIElement element in new UIElement[] { root, button, disabled, label, image, sheet, progress, frame, inner, nested, hidden })
                {
                    ((IXnaControl)element).SetRenderer(batch);
                }

                // The point falls inside the button (x and y 10 to 29), which puts it in the
                // Pressed state and so selects the blue frame.
                root.MouseLeftButtonDown(new ca.talvetec.math.Point(12, 12));
                // Captured so that the state can be checked after the render returns.
                pressed = button;
                root.Draw();
            });

            Assert.Equal(Button.State.Pressed, pressed.CurrentState);
            Assert.Equal(Color.Blue, At(pixels, W, 12, 12));     // pressed button frame
            // The 8-wide glyph centred in 20 starts at 10 + (20 − 8) / 2 = 16 and spans 16 to 23,
            // drawn in the font's black colour.
            Assert.Equal(Color.Black, At(pixels, W, 19, 19));    // its text, centred
            Assert.Equal(Color.Gray, At(pixels, W, 45, 15));     // disabled button frame
            Assert.Equal(Color.White, At(pixels, W, 112, 12));   // second glyph of the label
            Assert.Equal(Color.Lime, At(pixels, W, 235, 45));    // image stretched to 40x40
            Assert.Equal(Color.Lime, At(pixels, W, 263, 23));    // sheet frame stretched to 16x16
            Assert.Equal(Color.White, At(pixels, W, 320, 12));   // progress: first quarter
            Assert.Equal(0, At(pixels, W, 330, 12).A);           // ... and nothing after it
            Assert.Equal(Color.Yellow, At(pixels, W, 440, 10));  // frame: top edge
            Assert.Equal(Color.Yellow, At(pixels, W, 440, 39));  // frame: bottom edge
            Assert.Equal(0, At(pixels, W, 440, 25).A);           // frame: no centre fill
            Assert.Equal(0, At(pixels, W, 465, 10).A);           // ... and no edge past its 40x30
            Assert.Equal(0, At(pixels, W, 420, 45).A);
            Assert.Equal(Color.Blue, At(pixels, W, 515, 15));    // image in a nested panel
            Assert.Equal(0, At(pixels, W, 545, 15).A);           // hidden image
        }

        [Fact]
        public void TheBitmapFontWrapsAlignsAndMasksText()
        {
            const int W = 200, H = 40;

            Color[] pixels = mFixture.Render(W, H, device =>
            {
                SpriteBatch batch = new SpriteBatch(device);
                // Unlike `root.Draw` above, the fonts draw into a batch that the test begins and
                // ends itself.
                batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

                // Wrapped: "AA" (16) and the space (8) fit in 30, the next "AA" goes below.
                XnaBitmapFont wrapped = CreateFont(device);
                // Traced: "AA" is 16 wide and the space makes 24, which is within 30. The second
                // "AA" would reach 40, so it moves to the next line at y = 8.
                wrapped.SetText("AA AA");
                wrapped.TextAreaWidth = 30;
                wrapped.Position = new Vector2(0, 0);
                wrapped.Draw(batch);

                // Centred in 40: "A" starts at (40 - 8) / 2 = 16.
                XnaBitmapFont centred = new XnaBitmapFont(wrapped);
                centred.SetText("A");
                centred.TextAreaWidth = 40;
                centred.TextHorizontalAlignment = 1;
                // Its glyph spans 76 to 83, so x 80 is inside and x 66 is not.
                centred.Position = new Vector2(60, 0);
                centred.Draw(batch);

                // Masked: every character is drawn as the password character.
                XnaBitmapFont masked = new XnaBitmapFont(wrapped);
                masked.SetText("xy");
                // No wrapping width. Only 'A' exists in the sheet, so "xy" shows only because it
                // is masked.
                masked.TextAreaWidth = 0;
                masked.Passworded = true;
                masked.PasswordChr = 'A';
                masked.Position = new Vector2(120, 0);
                masked.Draw(batch);

                batch.End();
            });

            Assert.Equal(Color.White, At(pixels, W, 4, 4));     // first word
            Assert.Equal(0, At(pixels, W, 28, 4).A);            // no second word on line one
            Assert.Equal(Color.White, At(pixels, W, 12, 12));   // second word on line two
            Assert.Equal(0, At(pixels, W, 66, 4).A);            // centred: not at the left
            Assert.Equal(Color.White, At(pixels, W, 80, 4));
            Assert.Equal(Color.White, At(pixels, W, 132, 4));   // masked: two glyphs
        }
    }
}
