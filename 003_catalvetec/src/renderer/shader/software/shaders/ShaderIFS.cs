/*
 * Renders an iterated-function-system fractal into the image it inherits, then samples that image
 * like any other image shader. Init seeds the random generators, builds five randomly varied
 * transform functions and runs the orbit for twenty warm-up steps. Each Process call advances the
 * orbit by NumIteration steps. Every step that lands inside the unit square is plotted, and the
 * plotted pixel's alpha rises by Intensity. The orbit's point, its colour and the final outputs
 * are kept in fields, so the fractal grows across successive Process calls. Init must run before
 * Process, because Init sizes the image.
 */
using System;
using ca.talvetec.math;
using ca.talvetec.math.fractal;
using ca.talvetec.math.random;
using ca.talvetec.resource;
using ca.talvetec.resource.filters;

namespace ca.talvetec.renderer.shader.software.shaders
{
    public class ShaderIFS : ShaderImage
    {
        //----------------------------------------------------------------------
        // Public Members
        //----------------------------------------------------------------------
        
        public IFS.Transform                       Transform;
        /// <summary>
        /// FinalTransform and the shared Transform are handed to the IFS unchanged. Init rebuilds
        /// TransformFunction, so anything added to it beforehand is lost.
        /// </summary>
        public IFS.TransformFunction               FinalTransform;
        public System.Collections.Generic.List<IFS.TransformFunction>
                                                   TransformFunction;

        public uint             Seed;
        public int              NumIteration;
        /// <summary>
        /// Added to a pixel's alpha on each hit, so alpha counts hits, capped at 255.
        /// </summary>
        public int              Intensity;
        public double           Scale;
        
        //----------------------------------------------------------------------
        // Properties
        //----------------------------------------------------------------------

        public override Image Image
        {
            get { return base.Image; }
            // Values assigned here are dropped. The image is created and drawn by this shader, not
            // supplied from outside.
            set { }
        }

        //----------------------------------------------------------------------
        // Private Members
        //----------------------------------------------------------------------

        private IFS                 mIFS;
        private ca.talvetec.math.random.Rand mRandom;
        
        /// <summary>
        /// mPoint carries the orbit position from one Process call to the next. mColour,
        /// mFinalPoint and mFinalColour are updated in place through ref by every GetFractal step.
        /// </summary>
        private Point               mPoint;
        private Point               mColour;
        private Point               mFinalPoint;
        private Point               mFinalColour;
        
        //----------------------------------------------------------------------
        // Functions - Public
        //----------------------------------------------------------------------
        
        public ShaderIFS()
        {
            mIFS                = new IFS();
            mRandom             = new Rand();

            mFinalPoint         = new Point();
            mFinalColour        = new Point();
            
            TransformFunction   = new System.Collections.Generic.List<IFS.TransformFunction>();
            Seed                = 0;
            NumIteration        = 20;
            Intensity           = 1;
            Scale               = 1;
        }

        public override void Init(Image image)
        {
            // Both generators are seeded from Seed, so Init starts from the same state for the
            // same Seed.
            mRandom.Seed(Seed);
            mIFS.SetSeed(Seed);
            
            // Only the size of the given image is used; its pixels are not copied. base.Init is
            // not called, so ImageFilter has no effect here.
            mImage.Create(image.Width, image.Height);

            TransformFunction.Clear();
            
            for (int i = 0; i < 5; ++i)
            {
                
                IFS.TransformFunction funcTrans = mIFS.GenerateTransform(  new Point(), // translate
                                                                new Point(360, 360, 360), //rotation
                                                                new Point(-1.0, -1.0, -1.0), // shear
                                                                new Point(1, 1, 1), //mod
                                                                new Point(1, 1, 1), //multiply
                                                                new Point(1, 1, 1), // localScale
                                                                new Point(0, 0, 0), // localTranslate
                                                                new Point(1,1,1));
                    
                // Every function gets the shared Transform as a variation, weighted by a random
                // probability.
                funcTrans.Variance.Add(new IFS.VarianceFunction(Transform, mRandom.Probability()));
                
                for (int j = 0; j < 2; ++j)
                {
                    // Each of the two slots adds an extra variation with probability 0.25, so a
                    // function ends up with one, two or three variations.
                    if(mRandom.Probability() < 0.25)
                    {
                        // Any value not matched by a case falls to default and adds nothing.
                        switch(mRandom.Random(0, 8))
                        {
                            case 0: funcTrans.Variance.Add( new IFS.VarianceFunction( new IFS.Transform(IFS.Spherical),         mRandom.Probability()) ); break;
                            case 1: funcTrans.Variance.Add( new IFS.VarianceFunction( new IFS.Transform(IFS.Swirl),             mRandom.Probability()) ); break;
                            case 2: funcTrans.Variance.Add( new IFS.VarianceFunction( new IFS.Transform(IFS.Horseshoe),         mRandom.Probability()) ); break;
                            case 3: funcTrans.Variance.Add( new IFS.VarianceFunction( new IFS.Transform(IFS.Handkerchief),      mRandom.Probability()) ); break;
                            case 4: funcTrans.Variance.Add( new IFS.VarianceFunction( new IFS.Transform(IFS.Disc),              mRandom.Probability()) ); break;
                            case 5: funcTrans.Variance.Add( new IFS.VarianceFunction( new IFS.Transform(IFS.Spiral),            mRandom.Probability()) ); break;
                            case 6: funcTrans.Variance.Add( new IFS.VarianceFunction( new IFS.Transform(IFS.Ex),                mRandom.Probability()) ); break;
                            case 7: funcTrans.Variance.Add( new IFS.VarianceFunction( new IFS.Transform(IFS.Fisheye),           mRandom.Probability()) ); break;
                            case 8: funcTrans.Variance.Add( new IFS.VarianceFunction( new IFS.Transform(IFS.Eyefish),           mRandom.Probability()) ); break;
                            default: break;
                        }
                    }
                }

                
                TransformFunction.Add(funcTrans);
            }

            mPoint      = mIFS.GenerateRandomPoint();
            mColour     = mIFS.GenerateRandomPoint();

            // Twenty warm-up steps move the orbit before anything is plotted. Their outputs are
            // not drawn.
            for (int i = 0; i < 20; ++i)
            {                
                mIFS.GetFractal(TransformFunction, FinalTransform, ref mPoint, ref mColour, ref mFinalPoint, ref mFinalColour);
            } 
        }
        //----------------------------------------------------------------------
        // Parser Blocks
        //----------------------------------------------------------------------

        public override Point Process(double x, double y, System.Collections.Generic.List<Point> input)
        {
            // The orbit runs on a copy and is saved back to mPoint at the end, so the next call
            // continues from there.
            Point           point   = new Point(mPoint);

            byte[] pixels = new byte[4];

            for (int i = 0; i < NumIteration; ++i)
            {                
                mIFS.GetFractal(TransformFunction, FinalTransform, ref point, ref mColour, ref mFinalPoint, ref mFinalColour);

                // Maps the final point from [-1, 1] to [0, 1], then scales it about 0.5. For
                // example, x = 0.6 becomes 0.8, and with Scale 2 that becomes (0.3 × 2) + 0.5 =
                // 1.1.
                mFinalPoint = ((mFinalPoint+1) * 0.5);
                mFinalPoint = ((mFinalPoint - 0.5) * Scale ) + 0.5;

                // Points outside the unit square, such as the 1.1 above, are dropped without being
                // plotted.
                if (mFinalPoint.x >= 0 && mFinalPoint.x <= 1 && mFinalPoint.y >= 0 && mFinalPoint.y <= 1)
                {
                    // Multiplying by Width - 1 and truncating maps 1.0 to the last column and
                    // keeps the index in range.
                    int             pixX = (int)(mFinalPoint.x * (mImage.Width - 1));
                    int             pixY = (int)(mFinalPoint.y * (mImage.Height - 1));
                    
                    pixels[0] = (byte)(mFinalColour.x * 255);
                    pixels[1] = (byte)(mFinalColour.y * 255);
                    pixels[2] = (byte)(mFinalColour.z * 255);
                    
                    // Alpha builds up density: with Intensity 1, a pixel at 254 goes to 255 and
                    // stays there on later hits.
                    int a = mImage.GetRGBA(pixX, pixY)[3] + Intensity;
                    if (a > 255) a = 255;
                    pixels[3] = (byte)(a);
                                        
                    mImage.SetPixel(pixX ,pixY, pixels[0],pixels[1],pixels[2],pixels[3]);
                }
            }

            mPoint = point;
            // The pixel at (x, y) is read from the image as it stands at this point, after this
            // call's new hits.
            return base.Process(x, y, input);
        }
    }
}
