/*
 * A shape made of vertices stored in three flat parallel arrays: three doubles of position and
 * three of normal per vertex, and two of texture coordinate per vertex. Vertex n lives at n*3 in
 * Point and Normal and at n*2 in UV. Every accessor scales its index that way and returns null, or
 * does nothing, when the index runs past the end. Positions are kept untransformed; the
 * Transformed accessors apply the inherited matrix when reading.
 */
using ca.talvetec.math;
using System;

namespace ca.talvetec.renderer.shape
{
    public class Polygon : Shape
    {
        /// <summary>
        /// Untransformed positions, x, y, z for each vertex; NumPoints is derived from this array's
        /// length.
        /// </summary>
        public double[] Point;
        public double[] UV;
        public double[] Normal;

        /// <summary>
        /// E.g. a Point array of 12 doubles gives 4; a null array gives 0.
        /// </summary>
        public int NumPoints
        {
            get 
            {
                if (Point != null)
                {
                    return Point.Length / 3; 
                }
                else
                {
                    return 0;
                }
            }
        }

        public Polygon()
        {        
        }

        /// <summary>
        /// Copies all three arrays element by element, so the two polygons share no arrays; all
        /// three must be non-null in the source. The material and matrix come fresh from the Shape
        /// constructor, not from the source.
        /// </summary>
        public Polygon(Polygon polygon)
        {
            Point = new double[polygon.Point.Length];
            UV = new double[polygon.UV.Length];
            Normal = new double[polygon.Normal.Length];
            Array.Copy(polygon.Point, Point, polygon.Point.Length);
            Array.Copy(polygon.UV, UV, polygon.UV.Length);
            Array.Copy(polygon.Normal, Normal, polygon.Normal.Length);
        }

        /// <summary>
        /// Allocates zero-filled arrays for numPoint vertices, replacing any earlier data.
        /// </summary>
        public virtual void Create(int numPoint)
        {
            Point = new double[numPoint * 3];
            UV = new double[numPoint * 2];
            Normal = new double[numPoint * 3];
        }  

        /// <summary>
        /// Projects each vertex onto one axis plane and maps it into the bounding box, so
        /// coordinates run from 0 to 1 across the polygon. Plane 0 uses x and y, plane 1 uses y and
        /// z, plane 2 uses x and z, and any other value leaves UV unchanged. Normal must be filled
        /// in first, because the sign of the normal along the dropped axis decides whether u is
        /// mirrored.
        /// </summary>
        public void CreatePlanarUV(int plane)
        {
            if (Point != null)
            {
                int length = Point.Length;

                Point origin;
                Point extents;

                GetBoundingBox(out origin, out extents);

                // start is the minimum corner and scale the full size of the box. E.g. x from -2
                // to 6 gives centre 2 and extents 4, so start.x is -2 and scale.x is 8; a vertex
                // at x 0 gets u 0.25, or 0.75 when its z normal is not positive.
                Point start = origin - extents;
                Point scale = extents * 2;

                int uvIndex = 0;

                for (int i = 0; i < length; i += 3)
                {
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
                    // UV advances two slots per vertex while i advances three.
                    uvIndex += 2;
                }
            }
        }

        /// <summary>
        /// Returns the centre and half-size of the axis-aligned box around all vertices. min starts
        /// at the largest double and max at the most negative one, so the first vertex sets both.
        /// With no Point array, both outputs are fresh Points from the parameterless constructor.
        /// </summary>
        public void GetBoundingBox(out Point centre, out Point extents)
        {
            if (Point != null)
            {
                int length = Point.Length;
                Point min = new Point(double.MaxValue, double.MaxValue, double.MaxValue);
                Point max = new Point(double.MinValue, double.MinValue, double.MinValue);

                for (int i = 0; i < length; i += 3)
                {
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
        /// Returns a new Point copied from the array, so changing it does not change the polygon;
        /// SetPoint writes values back.
        /// </summary>
        public Point GetPoint(int index)
        {
            index *= 3;

            if (index + 2 < Point.Length)
            {
                return new Point(Point[index], Point[index + 1], Point[index + 2]);
            }
            else
            {
                return null;
            }
        }

        public Point GetTransformedPoint(int index)
        {
            index *= 3;

            if (index + 2 < Point.Length)
            {
                // The raw position is rotated by the matrix, multiplied by the scale and then
                // offset by the position, so rotation comes before scaling.
                return GetPosition() + GetScale() * mMatrix.ApplyRotation(new Point(Point[index], Point[index + 1], Point[index + 2]));
            }
            else
            {
                return null;
            }
        }

        public void SetPoint(int index, Point point)
        {
            index *= 3;

            if (index + 2 < Point.Length)
            {
                Point[index] = point.x; 
                Point[index + 1] = point.y; 
                Point[index + 2] = point.z;
            }
        }

        public Point GetUV(int index)
        {
            index *= 2;

            if (index + 1 < UV.Length)
            {
                return new Point(UV[index], UV[index + 1]);
            }
            else
            {
                return null;
            }
        }

        public void SetUV(int index, Point uv)
        {
            index *= 2;

            if (index + 1 < UV.Length)
            {
                UV[index] = uv.x;
                UV[index + 1] = uv.y;
            }
        }

        /// <summary>
        /// Computes a face normal from the first three positions instead of reading the Normal
        /// array. It is the cross product of p1 - p0 and p0 - p2, normalized, so its direction
        /// follows the winding of those points. Fewer than three vertices gives null.
        /// </summary>
        public Point GetNormal()
        {
            if (Point.Length >= 3 * 3)
            {
                Point p0 = GetPoint(0);
                Point p1 = GetPoint(1);
                Point p2 = GetPoint(2);
                Point u = p1 - p0;
                Point v = p0 - p2;
                return u.Cross(v).Normalize();
            }
            else
            {
                return null;
            }
        }

        public Point GetTransformedNormal()
        {
            Point normal = GetNormal();

            if (normal != null)
            {
                // Only rotation is applied; translation does not affect a direction.
                return mMatrix.ApplyRotation(normal);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the stored per-vertex normal, unlike the parameterless overload, which computes
        /// one from positions.
        /// </summary>
        public Point GetNormal(int index)
        {
            index *= 3;

            if (index + 2 < Normal.Length)
            {
                return new Point(Normal[index], Normal[index + 1], Normal[index + 2]);
            }
            else
            {
                return null;
            }
        }

        public Point GetTransformedNormal(int index)
        {
            Point normal = GetNormal(index);

            if (normal != null)
            {
                return mMatrix.ApplyRotation(normal);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Bundles the three per-vertex values; an index out of range yields null members instead
        /// of an exception.
        /// </summary>
        public Vertex GetVertex(int index)
        {
            return new Vertex
            {
                Point = GetPoint(index),
                UV = GetUV(index),
                Normal = GetNormal(index)
            };
        }

        /// <summary>
        /// Same bundle after the matrix: position and normal are transformed, and the UV is copied
        /// as stored.
        /// </summary>
        public Vertex GetTransformedVertex(int index)
        {
            return new Vertex
            {
                Point = GetTransformedPoint(index),
                UV = GetUV(index),
                Normal = GetTransformedNormal(index)
            };
        }

        public void SetNormal(int index, Point normal)
        {
            index *= 3;

            if (index + 2 < Normal.Length)
            {
                Normal[index] = normal.x;
                Normal[index + 1] = normal.y;
                Normal[index + 2] = normal.z;
            }
        }

        /// <summary>
        /// Writes position, UV and normal of one vertex together. uvIndex is taken before index is
        /// multiplied by three because UV has two slots per vertex.
        /// </summary>
        public void SetPoint(int index, Point point, Point uv, Point normal)
        {            
            int uvIndex = index * 2;
            index *= 3;

            if (index < Point.Length)
            {
                Point[index] = point.x; 
                Point[index + 1] = point.y; 
                Point[index + 2] = point.z;

                UV[uvIndex] = uv.x;
                UV[uvIndex + 1] = uv.y;

                Normal[index] = normal.x;
                Normal[index + 1] = normal.y;
                Normal[index + 2] = normal.z;
            }
        }
    }
}
