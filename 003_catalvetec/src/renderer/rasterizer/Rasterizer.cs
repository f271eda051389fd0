/*
 * Draws triangle meshes in software into a WriteableBitmap, with a per-pixel depth array of the
 * same size. Init must run first, because it allocates both buffers and keeps the bitmap's pixel
 * array in mPixel; ClearColourBuffer and ClearDepthBuffer then reset them between frames. Render
 * and RenderSimple take each index triple through the same steps: transform by ModelView, optional
 * back-face culling, multiplication by Projection, division by w, and mapping to pixel coordinates
 * through ViewPort and the half size. The triangle is then filled row by row, interpolating depth
 * and texture coordinates along its edges and across each span; Render also lights the vertices
 * and interpolates their colours.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using ca.talvetec.renderer.shape;
using ca.talvetec.math;
using ca.talvetec.math.lighting;
using ca.talvetec.renderer.texture;
using ca.talvetec.resource;

namespace ca.talvetec.renderer.rasterizer
{
    /// <summary>
    /// The transforms, viewport, lights and culling flag are public so callers can change them
    /// between Render calls. The buffers are private and are assigned only in Init.
    /// </summary>
    public class Rasterizer
    {

        #region Variables

        // Some constants for later
        private const double InvByte = (1 / 255.0);

        // Specifies the width and height of the framebuffer
        private int mWidth;
        /// <summary>
        /// Row indices in the render methods count upward from the bottom. mHeight flips a row into
        /// a bitmap line and bounds row clipping.
        /// </summary>
        private int mHeight;

        // The frame buffer and depth buffer
        private WriteableBitmap mFrameBuffer;
        /// <summary>
        /// Holds one entry per pixel, laid out like mPixel. Smaller values are nearer, and a pixel
        /// is written only when its depth is non-negative and below the stored one.
        /// </summary>
        private double[] mDepthBuffer;

        // The projection and modelview matrix
        public Matrix Projection;
        /// <summary>
        /// ModelView is applied as point *= ModelView, while Projection is applied as Projection *
        /// point. Each matrix must be filled for its own side of the multiplication.
        /// </summary>
        public Matrix ModelView;

        // Projects screen space coordinates into framebuffer space coordinates
        public Point ViewPort;

        // The list of lights
        public List<Light> Light;

        // Specifies if this Rasterizer will perform backfacing culling or not
        public bool EnableBackfaceCulling;

        // This isn't a buffer, rather an array access of the pixel array for the framebuffer
        private int[] mPixel;
        /// <summary>
        /// Both clear methods bound their loops by this cached length, so the depth buffer is
        /// cleared over as many entries as the bitmap has pixels.
        /// </summary>
        private int mPixelLength;

        // A stack variable used for caching a vector
        private Point mViewVector;
        /// <summary>
        /// Half the buffer width and height, set by Init. It is added after viewport scaling, so
        /// with a zero ViewPort offset, normalized coordinate 0 lands on the buffer centre.
        /// </summary>
        private Point mFrameBufferHalfSize;

        #endregion

        #region Getters

        /// <summary>
        /// Retrieves the width of the rasterizer.
        /// </summary>
        public int Width
        {
            get
            {
                return mWidth;
            }
        }

        /// <summary>
        /// Retrieves the height of the rasterizer.
        /// </summary>
        public int Height
        {
            get
            {
                return mHeight;
            }
        }

        /// <summary>
        /// Retrieves the framebuffer of the rasterizer.
        /// </summary>
        public WriteableBitmap FrameBuffer
        {
            get
            {
                return mFrameBuffer;
            }
        }

        /// <summary>
        /// Retrieves the depthbuffer of the rasterizer.
        /// </summary>
        public double[] DepthBuffer
        {
            get
            {
                // Returns the array itself, so writes made through it change later depth tests.
                return mDepthBuffer;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of a rasterizer.
        /// 
        /// NOTE: You must call Init to properly use this rasterizer.
        /// </summary>
        public Rasterizer( )
        {
            this.Projection = new Matrix( 4, 4 );

            // ModelView starts as identity, so meshes render untransformed until a caller sets it.
            // Projection gets no such setup here.
            this.ModelView = new Matrix( 4, 4 );
            this.ModelView.SetIdentity( );

            this.ViewPort = new Point( );

            // Culling starts enabled; both render methods read this flag once per triangle.
            this.EnableBackfaceCulling = true;

            // Scratch points allocated once and overwritten for every triangle.
            // mFrameBufferHalfSize stays zero until Init sets it.
            mViewVector = new Point( );
            mFrameBufferHalfSize = new Point( );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initialize the rasterizer and specified the framebuffer size.
        /// </summary>
        /// <param name="width">The width of the framebuffer</param>
        /// <param name="height">The height of the framebuffer</param>
        public void Init( int width, int height )
        {
            // Calling Init again replaces both buffers, so any bitmap or array taken earlier
            // through FrameBuffer or DepthBuffer still refers to the old one.
            mFrameBuffer = new WriteableBitmap( width, height );
            mDepthBuffer = new double[width * height];

            // mPixel holds the bitmap's Pixels array, and every clear and draw writes through it
            // as packed 32-bit ARGB.
            mPixel = mFrameBuffer.Pixels;
            mPixelLength = mPixel.Length;

            mWidth = width;
            mHeight = height;

            // Example: a 640x480 buffer gives a half size of (320, 240).
            mFrameBufferHalfSize.x = width * 0.5;
            mFrameBufferHalfSize.y = height * 0.5;
        }

        /// <summary>
        /// Clears the colour buffer
        /// </summary>
        public void ClearColourBuffer( int colour )
        {
            // colour is a packed ARGB value in the layout Render writes, with alpha in the top
            // byte.
            for( int i = 0; i < mPixelLength; i++ )
            {
                mPixel[i] = colour;
            }

        }

        /// <summary>
        /// Resets the values in the depth buffer to an arbitrary value for all pixels
        /// </summary>
        public void ClearDepthBuffer( )
        {
            // With Double.MaxValue stored, any finite non-negative depth passes the first test at
            // each pixel.
            for( int i = 0; i < mPixelLength; i++ )
            {
                mDepthBuffer[i] = Double.MaxValue;
            }
        }

        /// <summary>
        /// Renders the specified mesh to the frame buffer
        /// 
        /// NOTE: This rendering function supports back face culling
        /// </summary>
        /// <param name="mesh">The mesh to render</param>
        /// <returns>The number of polygons that were rendered</returns>
        public int Render( PolygonMesh mesh )
        {
            // Naming scheme for the edge terms: suffix 0 is the long edge from smallest to largest
            // y, 1 is the edge from smallest to middle, and 2 is the edge from middle to largest.
            // Each d-value is a change per pixel row.
            int count = 0, offset, col, startX, endX, row, maxRow, minRow, midRow, steps, skipLow, skipMid, step;
            double invSpan, inv0, inv1, inv2;
            double dx0, dx1, dx2, dz0, dz1, dz2, du0, du1, du2, dv0, dv1, dv2;
            double dr0, dr1, dr2, dg0, dg1, dg2, db0, db1, db2;
            double zStart, zEnd, zCur, zStep, uStart, uEnd, uCur, uStep, u, vStart, vEnd, vCur, vStep, v;
            double rStart, rEnd, rCur, rStep, gStart, gEnd, gCur, gStep, bStart, bEnd, bCur, bStep;

            Vertex p0, p1, p2, smallest, largest, middle;

            // These receive each vertex position before ModelView is applied, and the per-light
            // diffuse term is computed from that position.
            Point v0point = new Point( );
            Point v1point = new Point( );
            Point v2point = new Point( );

            // If the mesh has an image texture, we need
            // to perform a bit of uv mapping
            int textureCount = 0;
            // These stay null when textureCount is 0; the pixel loop indexes them only in the
            // textured branches.
            int[][] textureData = null;
            int[] textureWidth = null;
            int[] textureHeight = null;
            int texel0, texel1;

            // The texture must be an ImageTexture or the cast throws. Its images are gathered into
            // flat arrays so the pixel loop can index them directly. With an empty image list,
            // textureCount stays 0 and plain vertex colour is drawn.
            if( mesh.Material.Texture != null )
            {
                List<Image> img = ( (ImageTexture)mesh.Material.Texture ).Image;
                textureCount = img.Count;

                if( textureCount > 0 )
                {
                    textureData = new int[img.Count][];
                    textureWidth = new int[img.Count];
                    textureHeight = new int[img.Count];

                    for( int i = 0; i < textureCount; ++i )
                    {
                        textureData[i] = img[i].ImageData;
                        textureWidth[i] = img[i].Width;
                        textureHeight[i] = img[i].Height;
                    }
                }
            }

            // Every three consecutive indices form one triangle.
            for( int i = 0, length = mesh.NumIndices; i < length; i += 3 )
            {

                p0 = mesh.GetTransformedVertex( mesh.GetIndex( i ) );
                p1 = mesh.GetTransformedVertex( mesh.GetIndex( i + 1 ) );
                p2 = mesh.GetTransformedVertex( mesh.GetIndex( i + 2 ) );

                // Copied now because the vertex points are overwritten by the transforms below.
                v0point.SetPoint( p0.Point.x, p0.Point.y, p0.Point.z );
                v1point.SetPoint( p1.Point.x, p1.Point.y, p1.Point.z );
                v2point.SetPoint( p2.Point.x, p2.Point.y, p2.Point.z );

                // w is set to 1 so the 4x4 ModelView multiplication applies its translation part.
                p0.Point.w = 1;
                p1.Point.w = 1;
                p2.Point.w = 1;

                p0.Point *= ModelView;
                p1.Point *= ModelView;
                p2.Point *= ModelView;

                if( EnableBackfaceCulling )
                {
                    mViewVector.x = -p0.Point.x;
                    mViewVector.y = -p0.Point.y;
                    mViewVector.z = -p0.Point.z;

                    mViewVector.Normalize( );

                    // The normal is (p1-p0)x(p0-p2), the negation of the usual (p1-p0)x(p2-p0).
                    // The view vector points from p0 towards the origin, where the eye sits in
                    // view space.
                    Point normal = ( p1.Point - p0.Point ).Cross( p0.Point - p2.Point ).Normalize( );

                    // A positive dot product means this reversed normal faces the eye, so the
                    // triangle is skipped and not counted. Swapping the cross-product operands
                    // would cull the opposite winding.
                    if( mViewVector.Dot( normal ) > 0 )
                    {
                        continue;
                    }
                }

                // Without lights, every vertex takes the material's diffuse colour unchanged,
                // which gives a flat colour after interpolation.
                p0.Colour = mesh.Material.Diffuse;
                p1.Colour = mesh.Material.Diffuse;
                p2.Colour = mesh.Material.Diffuse;

                if( Light != null && Light.Count > 0 )
                {
                    // Colours restart at zero. Each light's diffuse term is added and the sum
                    // clamped to [0,1] after every light, so two lights each giving 0.7 in red end
                    // at 1.0, not 1.4.
                    p0.Colour = p1.Colour = p2.Colour = new Point( );

                    for( int l = 0; l < Light.Count; l++ )
                    {
                        p0.Colour = ( p0.Colour + Lighting.Diffuse( v0point, p0.Normal, mesh.Material.Diffuse, Light[l].Position, Light[l].Colour, Light[l].Exponent ) ).Clamp( 0, 1 );
                        p1.Colour = ( p1.Colour + Lighting.Diffuse( v1point, p1.Normal, mesh.Material.Diffuse, Light[l].Position, Light[l].Colour, Light[l].Exponent ) ).Clamp( 0, 1 );
                        p2.Colour = ( p2.Colour + Lighting.Diffuse( v2point, p2.Normal, mesh.Material.Diffuse, Light[l].Position, Light[l].Colour, Light[l].Exponent ) ).Clamp( 0, 1 );
                    }
                }

                // Projection multiplies from the left, unlike ModelView above.
                p0.Point = Projection * p0.Point;
                p1.Point = Projection * p1.Point;
                p2.Point = Projection * p2.Point;

                // The triangle is dropped only when all three w values are negative. A NaN w does
                // not count as negative, so it passes.
                if( !( p0.Point.w < 0 ) || !( p1.Point.w < 0 ) || !( p2.Point.w < 0 ) )
                {

                    // A w of exactly 0 is replaced by 0.01 to avoid dividing by zero, which pushes
                    // that vertex far out instead.
                    p0.Point /= ( p0.Point.w == 0 ? 0.01 : p0.Point.w );
                    p1.Point /= ( p1.Point.w == 0 ? 0.01 : p1.Point.w );
                    p2.Point /= ( p2.Point.w == 0 ? 0.01 : p2.Point.w );

                    // A triangle is rejected only when x lies wholly beyond one side and y also
                    // lies wholly beyond one side. A triangle entirely right of x = 1 but with y
                    // inside passes here and is left to the row and column clipping below.
                    if( ( !( p0.Point.x > 1 && p1.Point.x > 1 && p2.Point.x > 1 )
                          && !( p0.Point.x < -1 && p1.Point.x < -1 && p2.Point.x < -1 ) )
                        || ( !( p0.Point.y > 1 && p1.Point.y > 1 && p2.Point.y > 1 )
                          && !( p0.Point.y < -1 && p1.Point.y < -1 && p2.Point.y < -1 ) ) )
                    {

                        // Viewport mapping: ViewPort.x and .y offset, and ViewPort.z and .w scale,
                        // the normalized coordinates before halving and centring. With ViewPort
                        // (0,0,640,480) on a 640x480 buffer, x = -1 gives (-640)*0.5+320 = 0 and x
                        // = 1 gives 640.
                        p0.Point.x = ( ViewPort.x + p0.Point.x * ViewPort.z ) * 0.5 + mFrameBufferHalfSize.x;
                        p0.Point.y = ( ViewPort.y + p0.Point.y * ViewPort.w ) * 0.5 + mFrameBufferHalfSize.y;
                        p1.Point.x = ( ViewPort.x + p1.Point.x * ViewPort.z ) * 0.5 + mFrameBufferHalfSize.x;
                        p1.Point.y = ( ViewPort.y + p1.Point.y * ViewPort.w ) * 0.5 + mFrameBufferHalfSize.y;
                        p2.Point.x = ( ViewPort.x + p2.Point.x * ViewPort.z ) * 0.5 + mFrameBufferHalfSize.x;
                        p2.Point.y = ( ViewPort.y + p2.Point.y * ViewPort.w ) * 0.5 + mFrameBufferHalfSize.y;

                        // Vertices are ordered by pixel y. On ties, p0.y == p1.y > p2.y gives
                        // largest p1, smallest p2 and middle p0. With all three equal, largest and
                        // smallest are both p2 and middle is p0, and the row loop then runs zero
                        // times.
                        largest = ( p0.Point.y > p1.Point.y ? ( p0.Point.y > p2.Point.y ? p0 : p2 ) : ( p1.Point.y > p2.Point.y ? p1 : p2 ) );
                        smallest = ( p0.Point.y < p1.Point.y ? ( p0.Point.y < p2.Point.y ? p0 : p2 ) : ( p1.Point.y < p2.Point.y ? p1 : p2 ) );
                        middle = ( ( largest != p0 && smallest != p0 ) ? p0 : ( largest != p1 && smallest != p1 ? p1 : p2 ) );

                        // Casting truncates toward zero, so rows run from minRow up to but
                        // excluding maxRow: y from 2.3 to 5.8 fills rows 2, 3 and 4. A y of -0.5
                        // truncates to 0, not -1.
                        maxRow = (int)largest.Point.y;
                        minRow = (int)smallest.Point.y;
                        midRow = (int)middle.Point.y;

                        // skipLow and skipMid count rows cut off below the buffer, so edge
                        // interpolation can still start from the unclipped vertex.
                        skipLow = 0; skipMid = 0;

                        // A triangle lying wholly below row 0 is skipped without being counted.
                        // maxRow is capped at mHeight because the loop excludes it.
                        if( maxRow >= 0 )
                        {

                            if( maxRow > mHeight )
                            {
                                maxRow = mHeight;
                            }

                            // Example: minRow -3 becomes 0 with skipLow 3, so row 0 evaluates the
                            // long edge 3 rows past the smallest vertex. A triangle starting at or
                            // above mHeight is skipped.
                            if( minRow < 0 )
                            {
                                skipLow = -minRow;
                                minRow = 0;
                            }
                            else if( minRow >= mHeight )
                            {
                                continue;
                            }

                            // The same offset applies to the upper edge. A middle vertex above the
                            // buffer is held at the last row, so the rows below it keep using the
                            // lower edge.
                            if( midRow < 0 )
                            {
                                skipMid = -midRow;
                                midRow = 0;
                            }
                            else if( midRow >= mHeight )
                            {
                                midRow = mHeight - 1;
                            }

                            // Edge heights in pixel rows are turned into reciprocals. A zero
                            // height gives 0 instead of a division by zero, so a horizontal edge
                            // contributes no slope. Example: y from 2 to 10 gives inv0 0.125, and
                            // x from 4 to 12 then gives dx0 = 1 pixel per row.
                            inv0 = ( largest.Point.y - smallest.Point.y );
                            inv1 = ( middle.Point.y - smallest.Point.y );
                            inv2 = ( largest.Point.y - middle.Point.y );

                            inv0 = ( inv0 == 0 ? 0 : 1 / inv0 );
                            inv1 = ( inv1 == 0 ? 0 : 1 / inv1 );
                            inv2 = ( inv2 == 0 ? 0 : 1 / inv2 );

                            dx0 = ( largest.Point.x - smallest.Point.x ) * inv0;
                            dx1 = ( middle.Point.x - smallest.Point.x ) * inv1;
                            dx2 = ( largest.Point.x - middle.Point.x ) * inv2;

                            // Depth is interpolated linearly in screen space, after the division
                            // by w.
                            dz0 = ( largest.Point.z - smallest.Point.z ) * inv0;
                            dz1 = ( middle.Point.z - smallest.Point.z ) * inv1;
                            dz2 = ( largest.Point.z - middle.Point.z ) * inv2;

                            // Texture slopes, and the start values below, are pre-multiplied by
                            // TextureScale. A scale of 2 makes u run from 0 to 2 across the
                            // triangle, and the wrap repeats the texture twice.
                            du0 = ( largest.UV.x - smallest.UV.x ) * inv0 * mesh.Material.TextureScale.x;
                            du1 = ( middle.UV.x - smallest.UV.x ) * inv1 * mesh.Material.TextureScale.x;
                            du2 = ( largest.UV.x - middle.UV.x ) * inv2 * mesh.Material.TextureScale.x;

                            dv0 = ( largest.UV.y - smallest.UV.y ) * inv0 * mesh.Material.TextureScale.y;
                            dv1 = ( middle.UV.y - smallest.UV.y ) * inv1 * mesh.Material.TextureScale.y;
                            dv2 = ( largest.UV.y - middle.UV.y ) * inv2 * mesh.Material.TextureScale.y;

                            // Colour slopes let the lit vertex colours blend across the triangle,
                            // row by row and then pixel by pixel.
                            dr0 = ( largest.Colour.x - smallest.Colour.x ) * inv0;
                            dr1 = ( middle.Colour.x - smallest.Colour.x ) * inv1;
                            dr2 = ( largest.Colour.x - middle.Colour.x ) * inv2;

                            dg0 = ( largest.Colour.y - smallest.Colour.y ) * inv0;
                            dg1 = ( middle.Colour.y - smallest.Colour.y ) * inv1;
                            dg2 = ( largest.Colour.y - middle.Colour.y ) * inv2;

                            db0 = ( largest.Colour.z - smallest.Colour.z ) * inv0;
                            db1 = ( middle.Colour.z - smallest.Colour.z ) * inv1;
                            db2 = ( largest.Colour.z - middle.Colour.z ) * inv2;

                            // Each row takes one point on the long edge and one on the short edge
                            // of its half. Which of the two is on the left is not known in
                            // advance.
                            for( row = minRow; row < maxRow; row++ )
                            {

                                // Row 0 maps to the last bitmap line, so pixel y grows upward: on
                                // a 640x480 buffer, row 0 starts at offset 479*640 = 306560.
                                offset = ( mHeight - 1 - row ) * mWidth;
                                // steps counts whole rows from the lowest vertex, including rows
                                // clipped off below the buffer.
                                steps = row - minRow + skipLow;
                                startX = (int)( smallest.Point.x + dx0 * steps );
                                zStart = smallest.Point.z + dz0 * steps;
                                uStart = smallest.UV.x * mesh.Material.TextureScale.x + du0 * steps;
                                vStart = smallest.UV.y * mesh.Material.TextureScale.y + dv0 * steps;
                                rStart = smallest.Colour.x + dr0 * steps;
                                gStart = smallest.Colour.y + dg0 * steps;
                                bStart = smallest.Colour.z + db0 * steps;

                                // Below the middle vertex, the span ends on the smallest-to-middle
                                // edge. From midRow on, it ends on the middle-to-largest edge,
                                // with steps restarting at the middle vertex.
                                if( row < midRow )
                                {
                                    endX = (int)( smallest.Point.x + dx1 * steps );
                                    zEnd = smallest.Point.z + dz1 * steps;
                                    uEnd = smallest.UV.x * mesh.Material.TextureScale.x + du1 * steps;
                                    vEnd = smallest.UV.y * mesh.Material.TextureScale.y + dv1 * steps;
                                    rEnd = smallest.Colour.x + dr1 * steps;
                                    gEnd = smallest.Colour.y + dg1 * steps;
                                    bEnd = smallest.Colour.z + db1 * steps;
                                }
                                else
                                {
                                    steps = row - midRow + skipMid;
                                    endX = (int)( middle.Point.x + dx2 * steps );
                                    zEnd = middle.Point.z + dz2 * steps;
                                    uEnd = middle.UV.x * mesh.Material.TextureScale.x + du2 * steps;
                                    vEnd = middle.UV.y * mesh.Material.TextureScale.y + dv2 * steps;
                                    rEnd = middle.Colour.x + dr2 * steps;
                                    gEnd = middle.Colour.y + dg2 * steps;
                                    bEnd = middle.Colour.z + db2 * steps;
                                }

                                // like maxRow, the right edge's column is not covered
                                if( startX == endX )
                                {
                                    continue;
                                }

                                // Spans may run left or right, and the end column is excluded
                                // either way. Example: start 3, end 7 gives step 1 and pixels 3 to
                                // 6; start 7, end 3 gives step -1 and pixels 6 down to 3, the same
                                // columns.
                                step = ( startX < endX ? 1 : -1 );
                                if( step == 1 ) endX--; else startX--;
                                zCur = zStart;
                                uCur = uStart;
                                vCur = vStart;
                                rCur = rStart;
                                gCur = gStart;
                                bCur = bStart;
                                // invSpan is one over the pixel distance from the first to the
                                // last column, or 0 for a one-pixel span. Each attribute therefore
                                // moves from its start value at the first pixel to its end value
                                // at the last.
                                invSpan = ( startX == endX ? 0 : startX < endX ? 1d / ( endX - startX ) : 1d / ( startX - endX ) );
                                zStep = ( zEnd - zStart ) * invSpan;
                                uStep = ( uEnd - uStart ) * invSpan;
                                vStep = ( vEnd - vStart ) * invSpan;
                                rStep = ( rEnd - rStart ) * invSpan;
                                gStep = ( gEnd - gStart ) * invSpan;
                                bStep = ( bEnd - bStart ) * invSpan;

                                // Left clipping: a span that starts left of column 0 and moves
                                // left, or ends at or before column 0, is skipped. Otherwise every
                                // attribute is advanced past the cut-off pixels, so startX -5 adds
                                // five steps before drawing from column 0.
                                if( startX < 0 )
                                {
                                    if( endX <= 0 || step == -1 )
                                    {
                                        continue;
                                    }

                                    zCur = zStart + zStep * -startX;
                                    uCur = uStart + uStep * -startX;
                                    vCur = vStart + vStep * -startX;
                                    rCur = rStart + rStep * -startX;
                                    gCur = gStart + gStep * -startX;
                                    bCur = bStart + bStep * -startX;
                                    startX = 0;
                                }
                                else if( startX >= mWidth )
                                {
                                    if( endX >= mWidth || step == 1 )
                                    {
                                        continue;
                                    }
                                    zCur = zStart + zStep * ( startX - ( mWidth - 1 ) );
                                    uCur = uStart + uStep * ( startX - ( mWidth - 1 ) );
                                    vCur = vStart + vStep * ( startX - ( mWidth - 1 ) );
                                    rCur = rStart + rStep * ( startX - ( mWidth - 1 ) );
                                    gCur = gStart + gStep * ( startX - ( mWidth - 1 ) );
                                    bCur = bStart + bStep * ( startX - ( mWidth - 1 ) );
                                    startX = mWidth - 1;
                                }

                                // The end is clamped last. Clamping shortens the span but leaves
                                // the per-pixel steps unchanged, so the drawn pixels keep their
                                // unclipped values.
                                if( endX < 0 )
                                {
                                    endX = 0;
                                }
                                else if( endX >= mWidth )
                                {
                                    endX = mWidth - 1;
                                }

                                // After the checks above, col and endX both lie inside the row and
                                // endX is reachable in the step direction, so the loop ends when
                                // col reaches endX.
                                col = startX;
                                do
                                {
                                    // Depth test: only non-negative depths nearer than the stored
                                    // value are written, and the depth is stored before the
                                    // colour.
                                    if( zCur >= 0.0d && zCur < mDepthBuffer[offset + col] )
                                    {
                                        mDepthBuffer[offset + col] = zCur;

                                        // wrap u, v 0~1
                                        u = uCur > 1 ? uCur - (int)uCur : ( uCur < 0 ? uCur - (int)uCur + 1 : uCur );
                                        // Worked wrap values: 2.3 gives 0.3, -0.25 gives 0.75 and
                                        // -1.25 gives 0.75. Exactly 1 stays 1 and reads the last
                                        // texel.
                                        v = vCur > 1 ? vCur - (int)vCur : ( vCur < 0 ? vCur - (int)vCur + 1 : vCur );
                                        // Without a texture, the interpolated colour is packed
                                        // with full alpha. Example: r 1, g 0.5, b 0 gives
                                        // 0xFFFF7F00, since 255 * 0.5 truncates to 127.
                                        if( textureCount == 0 )
                                        {
                                            mPixel[offset + col] = unchecked( (int)0xFF000000 | ( ( (int)( 255 * rCur ) << 16 ) ) | ( ( (int)( 255 * gCur ) ) << 8 ) | ( (int)( 255 * bCur ) ) );
                                        }
                                        else if( textureCount == 1 )
                                        {
                                            // The texel lookup scales u and v by size minus one
                                            // and truncates: on a 256x256 image, u 0.5 and v 0.25
                                            // give row 63, column 127, index 63*256+127 = 16255.
                                            // Each channel is then multiplied by the vertex
                                            // colour, so red 200 under r 0.5 becomes 100.
                                            texel0 = textureData[0][(int)( v * ( textureHeight[0] - 1 ) ) * textureWidth[0] + (int)( u * ( textureWidth[0] - 1 ) )];
                                            mPixel[offset + col] = unchecked( (int)0xFF000000
                                                                 | ( (int)( rCur * ( ( texel0 & 0x00FF0000 ) >> 16 ) ) ) << 16
                                                                 | ( (int)( gCur * ( ( texel0 & 0x0000FF00 ) >> 8 )) ) << 8
                                                                 | ( (int)( bCur * ( ( texel0 & 0x000000FF ) ) ) ) );
                                        }
                                        else
                                        {
                                            // With two or more images, only the first two are
                                            // read. Each channel is multiplied across them, scaled
                                            // back by InvByte and then by the vertex colour; red
                                            // 200 and 128 give about 100.4 before the colour is
                                            // applied.
                                            texel0 = textureData[0][(int)( v * ( textureHeight[0] - 1 ) ) * textureWidth[0] + (int)( u * ( textureWidth[0] - 1 ) )];
                                            texel1 = textureData[1][(int)( v * ( textureHeight[1] - 1 ) ) * textureWidth[1] + (int)( u * ( textureWidth[1] - 1 ) )];
                                            mPixel[offset + col] = unchecked( (int)0xFF000000
                                                                 | ( (int)( rCur * ( ( texel0 & 0x00FF0000 ) >> 16 ) * ( ( texel1 & 0x00FF0000 ) >> 16 ) * InvByte ) ) << 16
                                                                 | ( (int)( gCur * ( ( texel0 & 0x0000FF00 ) >> 8 ) * ( ( texel1 & 0x0000FF00 ) >> 8 ) * InvByte ) ) << 8
                                                                 | ( (int)( bCur * ( ( texel0 & 0x000000FF ) ) * ( ( texel1 & 0x000000FF ) ) * InvByte ) ) );
                                        }
                                    }

                                    // Attributes advance only while col has not reached endX, so
                                    // the last pixel drawn is exactly endX.
                                    if( col != endX )
                                    {
                                        zCur += zStep;
                                        uCur += uStep;
                                        vCur += vStep;
                                        rCur += rStep;
                                        gCur += gStep;
                                        bCur += bStep;
                                        col += step;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                } while( true );

                            }

                            // Counts every triangle that reached row filling, even if all of its
                            // pixels failed the depth test or all of its rows were clipped.
                            count++;
                        }
                    }
                }
            }
            // Culled and rejected triangles are not in this count.
            return count;
        }

        /// <summary>
        /// Renders the specified mesh to the frame buffer
        /// 
        /// NOTE: This rendering function supports back face culling
        /// </summary>
        /// <param name="mesh">The mesh to render</param>
        /// <returns>The number of polygons that were rendered</returns>
        public int RenderSimple( PolygonMesh mesh )
        {
            // Texture-only variant of Render, with no lighting and no vertex colour. It draws
            // nothing and returns 0 unless the material has an ImageTexture with at least one
            // image.
            int textureCount = 0;
            int[][] textureData;
            int[] textureWidth, textureHeight;
            int texel0, texel1;

            if( mesh.Material.Texture != null )
            {
                List<Image> img = ( (ImageTexture)mesh.Material.Texture ).Image;
                textureCount = img.Count;

                if( textureCount == 0 )
                {
                    return 0;
                }

                textureData = new int[img.Count][];
                textureWidth = new int[img.Count];
                textureHeight = new int[img.Count];

                for( int i = 0; i < textureCount; ++i )
                {
                    textureData[i] = img[i].ImageData;
                    textureWidth[i] = img[i].Width;
                    textureHeight[i] = img[i].Height;
                }
            }
            else
            {
                return 0;
            }

            int count = 0, offset, col, startX, endX, row, maxRow, minRow, midRow, steps, skipLow, skipMid, step;
            double invSpan, inv0, inv1, inv2;
            double dx0, dx1, dx2, dz0, dz1, dz2, du0, du1, du2, dv0, dv1, dv2;
            double zStart, zEnd, zCur, zStep, uStart, uEnd, uCur, uStep, u, vStart, vEnd, vCur, vStep, v;
            Vertex p0, p1, p2, smallest, largest, middle;

            // Transform, culling, projection, clipping and edge setup match Render, without the
            // colour terms.
            for( int i = 0, length = mesh.NumIndices; i < length; i += 3 )
            {
                p0 = mesh.GetTransformedVertex( mesh.GetIndex( i ) );
                p1 = mesh.GetTransformedVertex( mesh.GetIndex( i + 1 ) );
                p2 = mesh.GetTransformedVertex( mesh.GetIndex( i + 2 ) );

                p0.Point.w = 1;
                p1.Point.w = 1;
                p2.Point.w = 1;

                p0.Point *= ModelView;
                p1.Point *= ModelView;
                p2.Point *= ModelView;

                if( EnableBackfaceCulling )
                {
                    mViewVector.x = -p0.Point.x;
                    mViewVector.y = -p0.Point.y;
                    mViewVector.z = -p0.Point.z;

                    mViewVector.Normalize( );

                    Point normal = ( p1.Point - p0.Point ).Cross( p0.Point - p2.Point ).Normalize( );

                    if( mViewVector.Dot( normal ) > 0 )
                    {
                        continue;
                    }
                }

                // No lighting happens between culling and projection here, so vertex colours are
                // never read or written.
                p0.Point = Projection * p0.Point;
                p1.Point = Projection * p1.Point;
                p2.Point = Projection * p2.Point;

                if( !( p0.Point.w < 0 ) || !( p1.Point.w < 0 ) || !( p2.Point.w < 0 ) )
                {

                    p0.Point /= ( p0.Point.w == 0 ? 0.01 : p0.Point.w );
                    p1.Point /= ( p1.Point.w == 0 ? 0.01 : p1.Point.w );
                    p2.Point /= ( p2.Point.w == 0 ? 0.01 : p2.Point.w );

                    if( ( !( p0.Point.x > 1 && p1.Point.x > 1 && p2.Point.x > 1 )
                          && !( p0.Point.x < -1 && p1.Point.x < -1 && p2.Point.x < -1 ) )
                        || ( !( p0.Point.y > 1 && p1.Point.y > 1 && p2.Point.y > 1 )
                          && !( p0.Point.y < -1 && p1.Point.y < -1 && p2.Point.y < -1 ) ) )
                    {

                        p0.Point.x = ( ViewPort.x + p0.Point.x * ViewPort.z ) * 0.5 + mFrameBufferHalfSize.x;
                        p0.Point.y = ( ViewPort.y + p0.Point.y * ViewPort.w ) * 0.5 + mFrameBufferHalfSize.y;
                        p1.Point.x = ( ViewPort.x + p1.Point.x * ViewPort.z ) * 0.5 + mFrameBufferHalfSize.x;
                        p1.Point.y = ( ViewPort.y + p1.Point.y * ViewPort.w ) * 0.5 + mFrameBufferHalfSize.y;
                        p2.Point.x = ( ViewPort.x + p2.Point.x * ViewPort.z ) * 0.5 + mFrameBufferHalfSize.x;
                        p2.Point.y = ( ViewPort.y + p2.Point.y * ViewPort.w ) * 0.5 + mFrameBufferHalfSize.y;

                        largest = ( p0.Point.y > p1.Point.y ? ( p0.Point.y > p2.Point.y ? p0 : p2 ) : ( p1.Point.y > p2.Point.y ? p1 : p2 ) );
                        smallest = ( p0.Point.y < p1.Point.y ? ( p0.Point.y < p2.Point.y ? p0 : p2 ) : ( p1.Point.y < p2.Point.y ? p1 : p2 ) );
                        middle = ( ( largest != p0 && smallest != p0 ) ? p0 : ( largest != p1 && smallest != p1 ? p1 : p2 ) );

                        maxRow = (int)largest.Point.y;
                        minRow = (int)smallest.Point.y;
                        midRow = (int)middle.Point.y;

                        skipLow = 0; skipMid = 0;

                        if( maxRow >= 0 )
                        {

                            if( maxRow > mHeight )
                            {
                                maxRow = mHeight;
                            }

                            if( minRow < 0 )
                            {
                                skipLow = -minRow;
                                minRow = 0;
                            }
                            else if( minRow >= mHeight )
                            {
                                continue;
                            }

                            if( midRow < 0 )
                            {
                                skipMid = -midRow;
                                midRow = 0;
                            }
                            else if( midRow >= mHeight )
                            {
                                midRow = mHeight - 1;
                            }

                            inv0 = ( largest.Point.y - smallest.Point.y );
                            inv1 = ( middle.Point.y - smallest.Point.y );
                            inv2 = ( largest.Point.y - middle.Point.y );

                            inv0 = ( inv0 == 0 ? 0 : 1 / inv0 );
                            inv1 = ( inv1 == 0 ? 0 : 1 / inv1 );
                            inv2 = ( inv2 == 0 ? 0 : 1 / inv2 );

                            dx0 = ( largest.Point.x - smallest.Point.x ) * inv0;
                            dx1 = ( middle.Point.x - smallest.Point.x ) * inv1;
                            dx2 = ( largest.Point.x - middle.Point.x ) * inv2;

                            dz0 = ( largest.Point.z - smallest.Point.z ) * inv0;
                            dz1 = ( middle.Point.z - smallest.Point.z ) * inv1;
                            dz2 = ( largest.Point.z - middle.Point.z ) * inv2;

                            du0 = ( largest.UV.x - smallest.UV.x ) * inv0 * mesh.Material.TextureScale.x;
                            du1 = ( middle.UV.x - smallest.UV.x ) * inv1 * mesh.Material.TextureScale.x;
                            du2 = ( largest.UV.x - middle.UV.x ) * inv2 * mesh.Material.TextureScale.x;

                            dv0 = ( largest.UV.y - smallest.UV.y ) * inv0 * mesh.Material.TextureScale.y;
                            dv1 = ( middle.UV.y - smallest.UV.y ) * inv1 * mesh.Material.TextureScale.y;
                            dv2 = ( largest.UV.y - middle.UV.y ) * inv2 * mesh.Material.TextureScale.y;

                            // The row and span loop follows Render step for step, interpolating
                            // only depth and texture coordinates.
                            for( row = minRow; row < maxRow; row++ )
                            {

                                offset = ( mHeight - 1 - row ) * mWidth;
                                steps = row - minRow + skipLow;
                                startX = (int)( smallest.Point.x + dx0 * steps );
                                zStart = smallest.Point.z + dz0 * steps;
                                uStart = smallest.UV.x * mesh.Material.TextureScale.x + du0 * steps;
                                vStart = smallest.UV.y * mesh.Material.TextureScale.y + dv0 * steps;

                                if( row < midRow )
                                {
                                    endX = (int)( smallest.Point.x + dx1 * steps );
                                    zEnd = smallest.Point.z + dz1 * steps;
                                    uEnd = smallest.UV.x * mesh.Material.TextureScale.x + du1 * steps;
                                    vEnd = smallest.UV.y * mesh.Material.TextureScale.y + dv1 * steps;
                                }
                                else
                                {
                                    steps = row - midRow + skipMid;
                                    endX = (int)( middle.Point.x + dx2 * steps );
                                    zEnd = middle.Point.z + dz2 * steps;
                                    uEnd = middle.UV.x * mesh.Material.TextureScale.x + du2 * steps;
                                    vEnd = middle.UV.y * mesh.Material.TextureScale.y + dv2 * steps;
                                }

                                // like maxRow, the right edge's column is not covered
                                if( startX == endX )
                                {
                                    continue;
                                }

                                step = ( startX < endX ? 1 : -1 );
                                if( step == 1 ) endX--; else startX--;
                                zCur = zStart;
                                uCur = uStart;
                                vCur = vStart;
                                invSpan = ( startX == endX ? 0 : startX < endX ? 1d / ( endX - startX ) : 1d / ( startX - endX ) );
                                zStep = ( zEnd - zStart ) * invSpan;
                                uStep = ( uEnd - uStart ) * invSpan;
                                vStep = ( vEnd - vStart ) * invSpan;

                                if( startX < 0 )
                                {
                                    if( endX <= 0 || step == -1 )
                                    {
                                        continue;
                                    }

                                    zCur = zStart + zStep * -startX;
                                    uCur = uStart + uStep * -startX;
                                    vCur = vStart + vStep * -startX;
                                    startX = 0;
                                }
                                else if( startX >= mWidth )
                                {
                                    if( endX >= mWidth || step == 1 )
                                    {
                                        continue;
                                    }
                                    zCur = zStart + zStep * ( startX - ( mWidth - 1 ) );
                                    uCur = uStart + uStep * ( startX - ( mWidth - 1 ) );
                                    vCur = vStart + vStep * ( startX - ( mWidth - 1 ) );
                                    startX = mWidth - 1;
                                }

                                if( endX < 0 )
                                {
                                    endX = 0;
                                }
                                else if( endX >= mWidth )
                                {
                                    endX = mWidth - 1;
                                }

                                col = startX;
                                do
                                {
                                    if( zCur >= 0.0d && zCur < mDepthBuffer[offset + col] )
                                    {
                                        mDepthBuffer[offset + col] = zCur;

                                        // wrap u, v 0~1
                                        u = uCur > 1 ? uCur - (int)uCur : ( uCur < 0 ? uCur - (int)uCur + 1 : uCur );
                                        v = vCur > 1 ? vCur - (int)vCur : ( vCur < 0 ? vCur - (int)vCur + 1 : vCur );
                                        // With one image, the texel is copied unchanged, including
                                        // its own alpha byte.
                                        if( textureCount == 1 )
                                        {
                                            mPixel[offset + col] = textureData[0][(int)( v * ( textureHeight[0] - 1 ) ) * textureWidth[0] + (int)( u * ( textureWidth[0] - 1 ) )];
                                        }
                                        else
                                        {
                                            texel0 = textureData[0][(int)( v * ( textureHeight[0] - 1 ) ) * textureWidth[0] + (int)( u * ( textureWidth[0] - 1 ) )];
                                            texel1 = textureData[1][(int)( v * ( textureHeight[1] - 1 ) ) * textureWidth[1] + (int)( u * ( textureWidth[1] - 1 ) )];
                                            // With two or more images, the first two are
                                            // multiplied channel by channel and scaled by InvByte,
                                            // with alpha forced to full; 200 and 128 give about
                                            // 100.4, stored as 100.
                                            mPixel[offset + col] = unchecked( (int)0xFF000000
                                                                 | ( (int)( ( ( texel0 & 0x00FF0000 ) >> 16 ) * ( ( texel1 & 0x00FF0000 ) >> 16 ) * InvByte ) ) << 16
                                                                 | ( (int)( ( ( texel0 & 0x0000FF00 ) >> 8 ) * ( ( texel1 & 0x0000FF00 ) >> 8 ) * InvByte ) ) << 8
                                                                 | ( (int)( ( ( texel0 & 0x000000FF ) ) * ( ( texel1 & 0x000000FF ) ) * InvByte ) ) );
                                        }
                                    }

                                    if( col != endX )
                                    {
                                        zCur += zStep;
                                        uCur += uStep;
                                        vCur += vStep;
                                        col += step;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                } while( true );

                            }

                            // Counted as in Render, once a triangle reaches row filling.
                            count++;
                        }
                    }
                }
            }
            return count;
        }

        #endregion
    }
}
