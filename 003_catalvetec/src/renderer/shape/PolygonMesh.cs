/*
 * Adds an optional index buffer to the flat vertex arrays. Each run of three entries names the
 * vertices of one triangle, so vertices can be shared. When Index is null the mesh is unindexed
 * and GetIndex returns its argument, which lets CreateNormals, GetPolygon and SetPolygon walk
 * either layout. Ranges of the index buffer can be cut out as standalone Polygon copies and
 * written back. Planar UVs and bounding boxes can also be limited to such a range.
 */
using ca.talvetec.animation.skeleton;
using ca.talvetec.math;
using System;
using System.Collections.Generic;

namespace ca.talvetec.renderer.shape
{
    public class PolygonMesh : Polygon
    {
        public int[] Index;
        public List<PolygonGroup> Group;
        public Skeleton SkeletonObject;

        public int NumIndices
        {
            get
            {
                if (Index != null)
                {
                    return Index.Length;
                }

                return 0;
            }
        }

        public PolygonMesh()
        {
            Group = new List<PolygonGroup>();
        }

        /// <summary>
        /// A count of zero or less leaves Index null, making the mesh unindexed. Otherwise the
        /// index array starts zero-filled, so every entry names vertex 0 until it is set.
        /// </summary>
        public virtual void Create(int numPoint, int numIndices)
        {
            Create(numPoint);

            if (numIndices > 0)
            {
                Index = new int[numIndices];
            }
            else
            {
                Index = null;
            }
        }

        /// <summary>
        /// Planar mapping as in Polygon, but only for vertices reached through Index entries from
        /// startIndex up to startIndex + count, clamped to the end of the buffer. The box is
        /// measured over those vertices alone. UV is stored per vertex, so a vertex shared with
        /// another range keeps the value from whichever range was mapped last.
        /// </summary>
        public void CreatePlanarUV(int plane, int startIndex, int count)
        {
            if (Point != null &&
                Index != null)
            {
                int endIndex = startIndex + count;

                if (endIndex > Index.Length)
                {
                    endIndex = Index.Length;
                }

                Point origin;
                Point extents;

                GetBoundingBox(out origin, out extents, startIndex, count);

                Point start = origin - extents;
                Point scale = extents * 2;

                int i = 0;
                int uvIndex = 0;
                
                for (int j = startIndex; j < endIndex; j++)
                {
                    // i and uvIndex address the referenced vertex, not the index entry, so a
                    // vertex named several times is simply written again with the same value.
                    i = Index[j] * 3;
                    uvIndex = Index[j] * 2;

                    if (plane == 0)
                    {
                        if (Normal[i + 2] > 0)
                        {
                            UV[uvIndex] = (Point[i] - start.x) / scale.x;
                        }
                        else
                        {
                            UV[uvIndex] = 1.0 - (Point[i] - start.x) / scale.x;
                        }

                        UV[uvIndex + 1] = (Point[i + 1] - start.y) / scale.y;
                    }
                    else if (plane == 1)
                    {
                        if (Normal[i] > 0)
                        {
                            UV[uvIndex] = (Point[i + 1] - start.y) / scale.y;
                        }
                        else
                        {
                            UV[uvIndex] = 1.0 - (Point[i + 1] - start.y) / scale.y;
                        }

                        UV[uvIndex + 1] = (Point[i + 2] - start.z) / scale.z;
                    }
                    else if (plane == 2)
                    {
                        if (Normal[i + 1] > 0)
                        {
                            UV[uvIndex] = (Point[i] - start.x) / scale.x;
                        }
                        else
                        {
                            UV[uvIndex] = 1.0 - (Point[i] - start.x) / scale.x;
                        }

                        UV[uvIndex + 1] = (Point[i + 2] - start.z) / scale.z;
                    }
                }
            }
        }

        /// <summary>
        /// Builds smooth per-vertex normals in three passes. It zeroes all normals, adds each
        /// triangle's unnormalized face normal to its three vertices, then normalizes every vertex
        /// the triangles reach. The cross product grows with triangle area, so larger triangles
        /// weigh more in the sum. Vertices that no triangle names keep a zero normal.
        /// </summary>
        public void CreateNormals()
        {
            int count = 0;

            if (Index != null)
            {
                count = Index.Length;
            }
            else
            {
                // When unindexed, the vertices themselves are taken three at a time as triangles.
                count = NumPoints;
            }

            int vertexCount = NumPoints * 3;
            for (int i = 0; i < vertexCount; i++)
            {
                Normal[i] = 0;
            }

            for (int i = 0; i < count; i += 3)
            {
                int index1 = GetIndex(i);
                int index2 = GetIndex(i + 1);
                int index3 = GetIndex(i + 2);

                Point v1 = GetPoint(index1);
                Point v2 = GetPoint(index2);
                Point v3 = GetPoint(index3);

                // Both edges start at v2, so the normal's direction depends on the triangle's
                // winding; reversing the vertex order flips it.
                Point u = v1 - v2;
                Point v = v3 - v2;

                Point n = u.Cross(v);

                SetNormal(index1, GetNormal(index1) + n);
                SetNormal(index2, GetNormal(index2) + n);
                SetNormal(index3, GetNormal(index3) + n);
            }

            // A vertex named by several triangles is normalized once per mention.
            for (int i = 0; i < count; i++)
            {
                int index = GetIndex(i);

                SetNormal(index, GetNormal(index).Normalize());
            }
        }

        /// <summary>
        /// Box over only the vertices reached through Index entries in the clamped range. With no
        /// positions or no index buffer, it returns fresh Points from the parameterless
        /// constructor.
        /// </summary>
        public void GetBoundingBox(out Point centre, out Point extents, int startIndex, int count)
        {            
            if (Point != null &&
                Index != null)
            {
                int endIndex = startIndex + count;

                if (endIndex > Index.Length)
                {
                    endIndex = Index.Length;
                }

                Point min = new Point(double.MaxValue, double.MaxValue, double.MaxValue);
                Point max = new Point(double.MinValue, double.MinValue, double.MinValue);

                for (int j = startIndex; j < endIndex; j++)
                {
                    int i = Index[j] * 3;

                    if (Point[i] < min.x)
                    {
                        min.x = Point[i];
                    }
                    if (Point[i] > max.x)
                    {
                        max.x = Point[i];
                    }

                    if (Point[i + 1] < min.y)
                    {
                        min.y = Point[i + 1];
                    }
                    if (Point[i + 1] > max.y)
                    {
                        max.y = Point[i + 1];
                    }

                    if (Point[i + 2] < min.z)
                    {
                        min.z = Point[i + 2];
                    }
                    if (Point[i + 2] > max.z)
                    {
                        max.z = Point[i + 2];
                    }
                }

                centre = (min + max) * 0.5;
                extents = max - centre;
            }
            else
            {
                centre = new Point();
                extents = new Point();
            }
        }
    
        /// <summary>
        /// Maps a position in the index buffer to a vertex number; when unindexed it is the
        /// identity, so entry 7 is vertex 7.
        /// </summary>
        public int GetIndex(int index)
        {
            if (Index != null)
            {
                return Index[index];
            }
            else
            {
                return index;
            }
        }

        /// <summary>
        /// Copies numPoints consecutive entries starting at index into a new Polygon, with
        /// position, rotation and scale passed through the Shape accessors so the copy carries the
        /// same placement. E.g. index 6 and numPoints 3 with Index[6..8] = 4, 5, 9 puts vertex 4's
        /// data, read from Point[12..14], into slot 0 of the copy. Shared vertices are duplicated,
        /// so edits to the copy stay there until SetPolygon.
        /// </summary>
        public Polygon GetPolygon(int index, int numPoints)
        {
            Polygon polygon = new Polygon();
            polygon.Create(numPoints);
            polygon.SetPosition(GetPosition());
            polygon.SetRotation(GetRotation());
            polygon.SetScale(GetScale());

            for (int i = 0; i < numPoints; i++)
            {
                int index3 = 0;
                int uvIndex = 0;

                if (Index != null)
                {
                    index3 = Index[index + i] * 3;
                    uvIndex = Index[index + i] * 2;
                }                
                else
                {
                    index3 = (index + i) * 3;
                    uvIndex = (index + i) * 2;
                }

                int scIndex = i * 3;
                int sUVIndex = i * 2;
                
                polygon.Point[scIndex] = Point[index3];
                polygon.Point[scIndex + 1] = Point[index3 + 1];
                polygon.Point[scIndex + 2] = Point[index3 + 2];

                polygon.UV[sUVIndex] = UV[uvIndex];
                polygon.UV[sUVIndex + 1] = UV[uvIndex + 1];

                polygon.Normal[scIndex] = Normal[index3];
                polygon.Normal[scIndex + 1] = Normal[index3 + 1];
                polygon.Normal[scIndex + 2] = Normal[index3 + 2];        
            }

            return polygon;
        }

        /// <summary>
        /// Inverse of GetPolygon: writes each of the polygon's vertices back to the mesh vertex
        /// named by entry index + i. The transform is not copied back. If the same vertex appears
        /// twice, the later slot wins.
        /// </summary>
        public void SetPolygon(int index, Polygon polygon)
        {
            for (int i = 0; i < polygon.NumPoints; i++)
            {
                int index3 = i * 3;
                int uvIndex = i * 2;

                int pIndex = 0;
                int pUVIndex = 0;

                if (Index != null)
                {
                    pIndex = Index[index + i] * 3;
                    pUVIndex = Index[index + i] * 2;
                }
                else
                {
                    pIndex = (index + i) * 3;
                    pUVIndex = (index + i) * 2;
                }

                Point[pIndex] = polygon.Point[index3];
                Point[pIndex + 1] = polygon.Point[index3 + 1];
                Point[pIndex + 2] = polygon.Point[index3 + 2];

                UV[pUVIndex] = polygon.UV[uvIndex];
                UV[pUVIndex + 1] = polygon.UV[uvIndex + 1];

                Normal[pIndex] = polygon.Normal[index3];
                Normal[pIndex + 1] = polygon.Normal[index3 + 1];
                Normal[pIndex + 2] = polygon.Normal[index3 + 2]; 
            }
        }   
    }
}
