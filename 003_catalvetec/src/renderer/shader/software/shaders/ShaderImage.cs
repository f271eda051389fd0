/*
 * Samples a stored image at shader coordinates and returns its pixel as a point with channels from
 * 0 to 1. It keeps a backup of the image and can rebuild the working image from that backup with a
 * filter. When no image has a size, Process passes through its first input, or returns an empty
 * point if there is none.
 */
using ca.talvetec.math;
using ca.talvetec.resource;
using ca.talvetec.resource.filters;

namespace ca.talvetec.renderer.shader.software.shaders
{
    public class ShaderImage : ShaderTreeItem
    {
        /// <summary>
        /// Of these values, ApplyFilter acts only on NormalMap; the others return the image
        /// unchanged.
        /// </summary>
        public enum FilterType
        {
            None,
            Blur,
            Border,
            EdgeDetect,
            Emboss,
            LuaScript,
            NormalMap,
            Rotate,
            Sharpen
        }

        //----------------------------------------------------------------------
        // Const
        //----------------------------------------------------------------------
  
        private const double InvByte        = 1.0 / 255.0;
        
        //----------------------------------------------------------------------
        // Public Variables
        //----------------------------------------------------------------------

        public FilterType ImageFilter;

        //----------------------------------------------------------------------
        // Private Variables
        //----------------------------------------------------------------------

        protected Image                     mImage;
        /// <summary>
        /// The image as it was last assigned. Init always filters from this backup, so repeated
        /// Init calls do not stack filters.
        /// </summary>
        private Image                       mImageBackup;

        //----------------------------------------------------------------------
        // Properties
        //----------------------------------------------------------------------

        public virtual Image Image
        {
            get { return mImage; }
            set 
            { 
                mImage = value; 
                // The backup is built with the Image(Image) constructor every time a new image is
                // set.
                mImageBackup = new Image(mImage);
            }
        }

        public Image BackupImage
        {
            get { return mImageBackup; }
            // Assignments are ignored. The backup changes only through the Image setter.
            set { }
        }
        //----------------------------------------------------------------------
        // Functions - Public
        //----------------------------------------------------------------------

        public ShaderImage()
        {
            ImageFilter = FilterType.None;
            mImage      = new Image();
            mImageBackup= new Image(mImage);
        }

        public Image ApplyFilter(Image image)
        {
            if(ImageFilter == ShaderImage.FilterType.NormalMap)
            {
                FilterNormalMap nmFilter    = new FilterNormalMap();
                return nmFilter.ApplyFilter(image);
            }

            return image;
        }

        //----------------------------------------------------------------------
        // Parser Blocks
        //----------------------------------------------------------------------

        public override void Init(ca.talvetec.resource.Image image)
        {
            // The parameter is not used. The filter runs only when an image is loaded and a filter
            // is chosen.
            if (mImage.Size > 0 && ImageFilter != FilterType.None)
            {
                mImage = ApplyFilter(mImageBackup);
            }
        }

        public override Point Process(double x, double y, System.Collections.Generic.List<ca.talvetec.math.Point> input)
        {
            if (mImage.Width > 0 && mImage.Height > 0)
            {
                // Unpacks ARGB from bits 16–23, 8–15, 0–7 and 24–31. For example, 0x80FF0000 gives
                // (1, 0, 0, 128/255 ≈ 0.502).
                int pixel = mImage.GetPixel(x,y);
                return new Point( ((pixel & 0xff0000) >> 16) * InvByte,
                                  ((pixel & 0x00ff00) >>  8) * InvByte,
                                  ( pixel & 0x0000ff) * InvByte,
                                  ((pixel >> 24) & 0xff) * InvByte
                                  );
            }

            if (input.Count > 0)
            {            
                return input[0];
            }

            return new Point();
        }


    }
}
