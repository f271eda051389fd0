/*
 * An image element that can be cloned. Silverlight's Image is sealed, so ImageEx wraps one, as
 * TextBlockEx wraps a TextBlock. The copy constructor gives the clone the same ImageSource, so one
 * decoded image serves any number of elements (ParticleImageCreationGenerator makes one clone per
 * particle).
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace ca.talvetec.view.controls
{
    public class ImageEx : UserControl
    {
        public Image ImageControl { get; set; }

        /// <summary>
        /// The Source property sets the image to show.
        /// </summary>
        public ImageSource Source
        {
            get { return ImageControl.Source; }
            set { ImageControl.Source = value; }
        }

        /// <summary>
        /// The Stretch property sets how the image fills the element.
        /// </summary>
        public Stretch Stretch
        {
            get { return ImageControl.Stretch; }
            set { ImageControl.Stretch = value; }
        }

        public ImageEx()
        {
            ImageControl = new Image();
            Content = ImageControl;
        }

        /// <summary>
        /// Copies the image: the same Source (shared, not decoded again), Stretch, Width and
        /// Height.
        /// </summary>
        public ImageEx(ImageEx image)
            : this()
        {
            Source = image.Source;
            Stretch = image.Stretch;
            Width = image.Width;
            Height = image.Height;
        }
    }
}
