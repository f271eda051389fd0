/*
 * Builds per-pixel colours from a tree of ShaderTreeItem nodes and renders them into an Image.
 * SetTree stores the tree and initialises every node against an image, children before parents.
 * After that, GetValue, GetImage and SetImage evaluate the tree at coordinates in the 0 to 1
 * range, and each node combines the colours its children return. Results are clamped to 0..1 per
 * channel before they are returned or written as 0..255 pixel values.
 */
using System.Collections.Generic;
using ca.talvetec.common;
using ca.talvetec.math;
using ca.talvetec.resource;

namespace ca.talvetec.renderer.shader.software
{
    public class ShaderTree
    {
        private TreeNode<ShaderTreeItem> mShaderTree;

        /// <summary>
        /// Post-order walk: every child is initialised before its parent's Init runs.
        /// </summary>
        private void Init( TreeNode<ShaderTreeItem> node, Image image )
        {
            for ( int i = 0; i < node.NumChildren; i++ )
            {
                Init( node.GetChild( i ), image );
            }
            node.Item.Init( image );
        }

        /// <summary>
        /// Evaluates the children first, in child order, and hands their colours to this node's
        /// Process as a list; a leaf receives an empty list.
        /// </summary>
        private Point ProcessPixel( double x, double y, TreeNode<ShaderTreeItem> node )
        {
            List<Point> queue = new List<Point>();
            for ( int i = 0; i < node.NumChildren; i++ )
            {
                queue.Add( ProcessPixel( x, y, node.GetChild( i ) ) );
            }
            return node.Item.Process( x, y, queue );
        }

        public ShaderTree()
        {
        }

        /// <summary>
        /// Must be called before GetValue, GetImage or SetImage, which read mShaderTree without a
        /// null check.
        /// </summary>
        public void SetTree( TreeNode<ShaderTreeItem> tree, Image image )
        {
            mShaderTree = tree;
            Init( mShaderTree, image );
        }

        public TreeNode<ShaderTreeItem> GetTree()
        {
            return mShaderTree;
        }

        /// <summary>
        /// Clamps x, y and z to 0..1; w is returned just as Process produced it.
        /// </summary>
        public Point GetValue( double x, double y )
        {
            Point colour = ProcessPixel( x, y, mShaderTree );
            colour.x = colour.x < 0.0 ? 0.0 : ( colour.x > 1.0 ? 1.0 : colour.x );
            colour.y = colour.y < 0.0 ? 0.0 : ( colour.y > 1.0 ? 1.0 : colour.y );
            colour.z = colour.z < 0.0 ? 0.0 : ( colour.z > 1.0 ? 1.0 : colour.z );

            return colour;
        }

        public Image GetImage( int width, int height, int antiAlias )
        {
            Image image = new Image();
            image.Create( width, height );

            SetImage( 0, 0, width, height, image, antiAlias );

            return image;
        }

        /// <summary>
        /// Pixel (j, i) maps to (j * xstep, i * ystep), so with a width of 5, xstep is 0.25 and
        /// columns 0..4 sample 0, 0.25, 0.5, 0.75 and 1. x, y, width and height are the start and
        /// end bounds of the loops, not a size. The steps come from the whole image, so a
        /// sub-rectangle samples the same positions it would in a full render.
        /// </summary>
        public void SetImage( int x, int y, int width, int height, Image image, int antiAlias )
        {
            double xstep = 1.0 / ( image.Width - 1 );
            double ystep = 1.0 / ( image.Height - 1 );
            Point colour = new Point();

            double xstepAA = 0.0;
            double ystepAA = 0.0;
            int n = 0;
            // An antiAlias of 2 or more averages a (2n+1) by (2n+1) block of sub-samples, with n =
            // antiAlias / 2, on a grid antiAlias times finer. With antiAlias 4 and width 100,
            // xstepAA is 1/399 and column 10 samples 38/399 through 42/399.
            if ( antiAlias >= 2 )
            {
                n = antiAlias / 2;
                xstepAA = 1.0 / ( image.Width * antiAlias - 1 );
                ystepAA = 1.0 / ( image.Height * antiAlias - 1 );
            }

            double iy = 0.0;

            double yt;
            for ( int i = y; i < height; i++ )
            {
                double xt;
                iy = i * ystep;

                for ( int j = x; j < width; j++ )
                {
                    // anti-alias
                    if ( antiAlias >= 2 )
                    {
                        // Resets the accumulator, which is reused across pixels.
                        colour.SetPoint( 0.0, 0.0, 0.0, 0.0 );
                        int count = 0;
                        for ( int k = -n; k <= n; k++ )
                        {
                            yt = ( i * antiAlias + k ) * ystepAA;
                            // Sub-samples outside 0..1 are skipped and not counted, so edge pixels
                            // average fewer samples; column 0 with n = 2 keeps 3 of its 5 columns.
                            if ( yt >= 0.0 && yt <= 1.0 )
                            {
                                for ( int f = -n; f <= n; f++ )
                                {
                                    xt = ( j * antiAlias + f ) * xstepAA;
                                    if ( xt >= 0.0 && xt <= 1.0 )
                                    {
                                        colour += ProcessPixel( xt, yt , mShaderTree );
                                        ++count;
                                    }
                                }
                            }

                        }
                        colour /= count;
                    }
                    // NO ANTI-ALIASING
                    else
                    {
                        xt = j * xstep;
                        colour = ProcessPixel( xt, iy , mShaderTree );
                    }
                    colour.x = colour.x < 0.0 ? 0.0 : ( colour.x > 1.0 ? 1.0 : colour.x );
                    colour.y = colour.y < 0.0 ? 0.0 : ( colour.y > 1.0 ? 1.0 : colour.y );
                    colour.z = colour.z < 0.0 ? 0.0 : ( colour.z > 1.0 ? 1.0 : colour.z );
                    colour.w = colour.w < 0.0 ? 0.0 : ( colour.w > 1.0 ? 1.0 : colour.w );

                    // The cast truncates, so 0.999 becomes 254 and only exactly 1.0 gives 255.
                    image.SetPixel( j, i , (int)( colour.x * 255.0 ), (int)( colour.y * 255.0 ), (int)( colour.z * 255.0 ), (int)( colour.w * 255.0 ) );
                }
            }
        }
    }
}
