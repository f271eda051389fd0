/*
 * Represents a slice of a model's index buffer, starting at StartIndex and covering Count
 * triangles, with its own texture-coordinate transform and matrix. Create rewrites only the
 * texture coordinates of vertices the slice references. Draw sets the effect matrices and issues
 * one indexed draw per effect pass.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using ca.talvetec.renderer.shape;

namespace ca.talvetec.xna
{
    public class XnaModelGroup : XnaModel
    {
        public int StartIndex;
        public int Count;

        public XnaModelGroup()
        {
        }

        public override void Create( PolygonMesh mesh, DrawType drawType, VertexDeclaration vertexDeclaration, GraphicsDevice graphicsDevice )
        {
            int offset = 0;
            int vsStart = 0;
            int uvsStart = 0;

            // Count is in triangles, so the slice covers Count * 3 indices.
            int end = StartIndex + Count * 3;
            for ( int i = StartIndex; i < end; i++ )
            {
                // Each index names a vertex whose floats start at index * StrideSize and whose two
                // UV values start at index * 2. With a stride of 8 and a Texture1Offset of 6,
                // index 7 writes Vertex[62] and Vertex[63].
                vsStart = Index[ i ] * mVertexDeclaration.StrideSize;
                uvsStart = Index[ i ] * 2;
                offset = mVertexDeclaration.Texture1Offset;
                // -1 means the vertex layout has no texture coordinates, so nothing is written.
                if ( offset != -1 )
                {
                    Vertex[ vsStart + offset ] = (float)(UVTranslate.x + mesh.UV[ uvsStart ] * UVScale.x);
                    Vertex[ vsStart + offset + 1 ] = (float)(UVTranslate.y + mesh.UV[ uvsStart + 1 ] * UVScale.y);
                }
            }
        }

        public void Draw( Matrix projectionMatrix, Matrix viewMatrix, XnaMatrix modelMatrix )
        {
            if ( ShaderEffect != null )
            {
                if ( ShaderEffect is IEffectMatrices )
                {
                    XnaMatrix xmtx = new XnaMatrix();
                    // The world matrix is this group's ModelMatrix multiplied by the passed
                    // modelMatrix, in that order.
                    xmtx.SetMatrix( ModelMatrix.GetMatrix() * modelMatrix.GetMatrix() );

                    ( (IEffectMatrices)ShaderEffect ).Projection = projectionMatrix;
                    ( (IEffectMatrices)ShaderEffect ).View = viewMatrix;
                    ( (IEffectMatrices)ShaderEffect ).World = xmtx.XMatrix;
                }

                EffectPassCollection effectPassCollection = ShaderEffect.CurrentTechnique.Passes;
                int numPasses = effectPassCollection.Count;
                for ( int i = 0; i < numPasses; i++ )
                {
                    effectPassCollection[ i ].Apply();

                    // Draws Count triangles starting at StartIndex, with base vertex 0, across
                    // mNumVertices vertices.
                    mGraphicsDevice.DrawIndexedPrimitives(
                        PrimitiveType.TriangleList,
                        0,
                        0,
                        mNumVertices,
                        StartIndex,
                        Count );
                }
            }
        }
    }
}
