/*
 * Tints a sprite's background image by multiplying each pixel's red, green and blue by a colour
 * held in a dependency property. Setting the property runs the static change callback. The first
 * time, the callback saves the brush's original bitmap. Each time, it builds a new tinted bitmap
 * from that saved copy and puts it in the brush. The constructor hooks the sprite's load event,
 * and the load handler drops the saved bitmap and runs the callback again with the current colour
 * (assigning the property its own value would raise no change).
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace ca.talvetec.view.controls
{
    public class SpriteColour : Sprite
    {
        #region Variables
        public static readonly DependencyProperty ColourProperty = DependencyProperty.Register("Colour", typeof(Color), typeof(SpriteColour), new PropertyMetadata(Colors.White, OnColourChange));

        /// <summary>
        /// Untinted image, taken on the first recolour after each load. Each new colour is
        /// applied to this original rather than to the previous tint.
        /// </summary>
        private BitmapSource mBackup;
        #endregion

        void OnSpriteLoaded(object sender)
        {
            mBackup = null;
            OnColourChange(this, default(DependencyPropertyChangedEventArgs));
        }

        public Color Colour
        {
            get
            {
                return (Color)GetValue(ColourProperty);
            }
            set
            {
                SetValue(ColourProperty, value);
            }
        }

        /// <summary>
        /// Expects the background to be an ImageBrush holding a BitmapSource, or the casts throw. A
        /// sprite with no background is left alone.
        /// </summary>
        public static void OnColourChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SpriteColour sprite = (SpriteColour)sender;
            Color color = sprite.Colour;

            if (sprite.Background != null)
            {
                if (sprite.mBackup == null)
                {
                    sprite.mBackup = (BitmapSource)((ImageBrush)sprite.Background).ImageSource;
                }

                WriteableBitmap dstBitmap = new WriteableBitmap(sprite.mBackup.PixelWidth, sprite.mBackup.PixelHeight);
                WriteableBitmap srcBitmap = new WriteableBitmap(sprite.mBackup);

                MultiplyBlend(dstBitmap, srcBitmap, color.R / 255.0, color.G / 255.0, color.B / 255.0);

                ((ImageBrush)sprite.Background).ImageSource = dstBitmap;
            }
        }

        /// <summary>
        /// Loops over the destination's size but indexes the source by its own width, so the source
        /// must be at least as wide and tall. With a multiplier of 0.5, a red of 200 becomes 100.
        /// </summary>
        public static void MultiplyBlend(WriteableBitmap dstBitmap, WriteableBitmap srcBitmap, double r, double g, double b)
        {
            int width = dstBitmap.PixelWidth;
            int height = dstBitmap.PixelHeight;

            for (int j = 0; j < height; ++j)
            {
                for (int i = 0; i < width; ++i)
                {
                    int srcPixel = srcBitmap.Pixels[j * srcBitmap.PixelWidth + i];

                    double srcRed = ((srcPixel & 0x00ff0000) >> 16) / 255.0;
                    double srcGreen = ((srcPixel & 0x0000ff00) >> 8) / 255.0;
                    double srcBlue = (srcPixel & 0x000000ff) / 255.0;

                    srcRed *= r;
                    srcGreen *= g;
                    srcBlue *= b;

                    // Shifting right and then left by 24 keeps only the alpha byte. Every
                    // multiplier is at most 1, so each scaled channel stays within 0..255, and the
                    // int cast truncates it.
                    dstBitmap.Pixels[j * dstBitmap.PixelWidth + i] = (srcPixel >> 24 << 24) |
                                                                     ((int)(srcRed * 255.0) << 16) |
                                                                     ((int)(srcGreen * 255.0) << 8) |
                                                                     ((int)(srcBlue * 255.0));
                }
            }
        }

        public SpriteColour()
            :
            base()
        {
            OnLoad += new OnLoadDelegate(OnSpriteLoaded);
        }
    }
}
