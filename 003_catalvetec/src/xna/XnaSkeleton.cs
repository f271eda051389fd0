/*
 * Draws a mesh whose vertices follow a Skeleton's bones. Create tags every vertex with the index
 * of one bone at full weight, matched by the name of the mesh group it belongs to. Each Draw then
 * calls UpdateSkeleton, which updates the bone transforms and moves every vertex from its source
 * position into the dynamic vertex buffer. Create must run with SkeletonObject set before the
 * bones can move the mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using ca.talvetec.animation.skeleton;
using ca.talvetec.renderer.shape;

namespace ca.talvetec.xna
{
    public class XnaSkeleton : XnaModel
    {
        /// <summary>
        /// Bones in the order given by RootBone.DepthFlatten(); the numbers stored in the vertices
        /// are positions in this list.
        /// </summary>
        private List<Bone> mBone;
        /// <summary>
        /// Source positions taken from the mesh, three doubles per vertex, that are read but never
        /// written, so each update starts from the same data; inside this class the field name
        /// hides the Point type, which is why the math type is written in full below.
        /// </summary>
        private double[] Point;
        private double[] Normal;

        public Skeleton SkeletonObject;

        public XnaSkeleton()
        {
        }

        public override void Create(PolygonMesh mesh, XnaModel.DrawType drawType, VertexDeclaration vertexDeclaration, GraphicsDevice graphicsDevice)
        {
            // The drawType and vertexDeclaration arguments are not used: the model is always built
            // as dynamic, with the bone vertex layout.
            base.Create(mesh, DrawType.Dynamic, VertexPositionNormalTextureBone.StaticVertexDeclaration, graphicsDevice);

            Point = mesh.Point;
            Normal = mesh.Normal;

            if (SkeletonObject != null)
            {
                int boneIndexOffset = mVertexDeclaration.BoneIndexOffset;
                int boneWeightOffset = mVertexDeclaration.BoneWeightOffset;

                mBone = SkeletonObject.RootBone.DepthFlatten();

                for (int i = 0; i < mesh.Group.Count; i++)
                {
                    int boneIndex;
                    for (boneIndex = 0; boneIndex < mBone.Count; boneIndex++)
                    {
                        if (mBone[boneIndex].Name == mesh.Group[i].Name)
                            break;
                    }

                    // A group with no bone of the same name is bound to bone 0, the first in the
                    // list.
                    if (boneIndex == mBone.Count)
                        boneIndex = 0;

                    // Marks each vertex referenced by the group's slice of the index list; a
                    // vertex used by several groups keeps the last group's bone.
                    for (int j = mesh.Group[i].StartIndex + mesh.Group[i].Count, k = mesh.Group[i].StartIndex; k < j; k++)
                    {
                        int l = Index[k] * StrideSize;

                        Vertex[l + boneIndexOffset] = (float)boneIndex;
                        Vertex[l + boneWeightOffset] = 1;
                    }
                }

                if(mVertexBuffer != null)
                    mVertexBuffer.SetData<float>(Vertex);
            }
        }

        public void UpdateSkeleton()
        {
            SkeletonObject.Update();

            ca.talvetec.math.Point point = new ca.talvetec.math.Point();
            Bone bone;
            int boneIndexOffset = mVertexDeclaration.BoneIndexOffset;

            int pointIndex = 0;
            int vertexIndex = 0, vertexIndexLength = Vertex.Length;
           
            while (vertexIndex < vertexIndexLength)
            {
                bone = mBone[(int)Vertex[vertexIndex + boneIndexOffset]];

                // Vertex n reads Point at 3n and writes the first three floats of its stride, so
                // positions must sit at the start of each vertex, in the same order as the mesh
                // points.
                point.x = Point[pointIndex] - bone.Offset.x;
                point.y = Point[pointIndex + 1] - bone.Offset.y;
                point.z = Point[pointIndex + 2] - bone.Offset.z;
                point.w = 1;

                point = point * bone.TransformedMatrix;

                Vertex[vertexIndex]     = (float)point.x;
                Vertex[vertexIndex + 1] = (float)point.y;
                Vertex[vertexIndex + 2] = (float)point.z;

                pointIndex += 3;
                vertexIndex += StrideSize;
            }

            ((DynamicVertexBuffer)mVertexBuffer).SetData<float>(Vertex, 0, Vertex.Length, SetDataOptions.Discard);
        }

        public override void Draw(Matrix projectionMatrix, Matrix viewMatrix)
        {
            // Created without a skeleton, the model has no bones to move and draws as it is
            if (mBone != null)
                UpdateSkeleton();
            
            base.Draw(projectionMatrix, viewMatrix);
        }
    }
}
