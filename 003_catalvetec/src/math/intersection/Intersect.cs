using System;

namespace ca.talvetec.math.intersection
{
    /// <summary>
    /// Intersection tests between rays, line segments, planes, triangles, spheres and axis aligned boxes.
    /// A ray starts at its origin and runs forever along its direction; a line runs from its start to its end point only.
    /// Extents are half sizes (a box spans centre - extents to centre + extents).
    /// An out point is null when the test fails.
    /// </summary>
    public static class Intersect
    {
        private const double EPSILON = 0.000001;

        /// <summary>
        /// Ray against a plane, hit from either side
        /// </summary>
        /// <param name="origin">ray origin</param>
        /// <param name="direction">ray direction</param>
        /// <param name="planePosition">a point on the plane</param>
        /// <param name="planeNormal">plane normal</param>
        /// <param name="intersection">hit point</param>
        /// <returns>true when the plane lies in front of the origin</returns>
        public static bool RayPlane(Point origin, Point direction, Point planePosition, Point planeNormal, out Point intersection)
        {
            intersection = null;

            double denominator = direction.Dot(planeNormal);
            if (Math.Abs(denominator) < EPSILON)
            {
                return false;
            }

            double t = (planePosition - origin).Dot(planeNormal) / denominator;
            if (t < 0.0)
            {
                return false;
            }

            intersection = origin + direction * t;
            return true;
        }

        /// <summary>
        /// Ray against a sphere
        /// </summary>
        /// <param name="origin">ray origin</param>
        /// <param name="direction">ray direction</param>
        /// <param name="centre">sphere centre</param>
        /// <param name="radius">sphere radius</param>
        /// <param name="intersectionNear">the nearest hit in front of the origin (the exit point when the origin is inside)</param>
        /// <param name="intersectionFar">the far hit (where the ray leaves the sphere)</param>
        /// <returns>true when the sphere lies (partly) in front of the origin</returns>
        public static bool RaySphere(Point origin, Point direction, Point centre, double radius, out Point intersectionNear, out Point intersectionFar)
        {
            intersectionNear = null;
            intersectionFar = null;

            Point offset = origin - centre;
            double a = direction.Dot(direction);
            double b = 2.0 * direction.Dot(offset);
            double c = offset.Dot(offset) - radius * radius;
            double discriminant = b * b - 4.0 * a * c;

            if (a < EPSILON || discriminant < 0.0)
            {
                return false;
            }

            double root = Math.Sqrt(discriminant);
            double t1 = (-b - root) / (2.0 * a);
            double t2 = (-b + root) / (2.0 * a);

            if (t2 < 0.0)
            {
                return false;
            }

            if (t1 < 0.0)
            {
                t1 = t2;
            }

            intersectionNear = origin + direction * t1;
            intersectionFar = origin + direction * t2;
            return true;
        }

        /// <summary>
        /// Ray against a square (or rectangle) lying in a plane
        /// </summary>
        /// <param name="origin">ray origin</param>
        /// <param name="direction">ray direction</param>
        /// <param name="position">centre of the square</param>
        /// <param name="normal">square normal</param>
        /// <param name="scale">half size of the square along each axis</param>
        /// <param name="intersection">hit point</param>
        /// <returns>true when the ray hits the plane within the square</returns>
        public static bool RaySquare(Point origin, Point direction, Point position, Point normal, Point scale, out Point intersection)
        {
            if (RayPlane(origin, direction, position, normal, out intersection) && PointCube(intersection, position, scale))
            {
                return true;
            }

            intersection = null;
            return false;
        }

        /// <summary>
        /// Ray against a triangle, hit from either side (Moller-Trumbore)
        /// </summary>
        /// <param name="origin">ray origin</param>
        /// <param name="direction">ray direction</param>
        /// <param name="p1">first corner</param>
        /// <param name="p2">second corner</param>
        /// <param name="p3">third corner</param>
        /// <param name="intersection">hit point</param>
        /// <returns>true when the triangle lies in front of the origin</returns>
        public static bool RayTriangle(Point origin, Point direction, Point p1, Point p2, Point p3, out Point intersection)
        {
            intersection = null;

            Point edge1 = p2 - p1;
            Point edge2 = p3 - p1;
            Point h = direction.Cross(edge2);
            double a = edge1.Dot(h);

            if (Math.Abs(a) < EPSILON)
            {
                return false;
            }

            double f = 1.0 / a;
            Point s = origin - p1;
            double u = f * s.Dot(h);
            if (u < 0.0 || u > 1.0)
            {
                return false;
            }

            Point q = s.Cross(edge1);
            double v = f * direction.Dot(q);
            if (v < 0.0 || u + v > 1.0)
            {
                return false;
            }

            double t = f * edge2.Dot(q);
            if (t < 0.0)
            {
                return false;
            }

            intersection = origin + direction * t;
            return true;
        }

        /// <summary>
        /// Line segment against a plane
        /// </summary>
        /// <param name="start">start of the line</param>
        /// <param name="end">end of the line</param>
        /// <param name="planePosition">a point on the plane</param>
        /// <param name="planeNormal">plane normal</param>
        /// <param name="intersection">crossing point</param>
        /// <returns>true when the segment touches or crosses the plane</returns>
        public static bool LinePlane(Point start, Point end, Point planePosition, Point planeNormal, out Point intersection)
        {
            intersection = null;

            Point line = end - start;
            double denominator = line.Dot(planeNormal);
            if (Math.Abs(denominator) < EPSILON)
            {
                return false;
            }

            double t = (planePosition - start).Dot(planeNormal) / denominator;
            if (t < 0.0 || t > 1.0)
            {
                return false;
            }

            intersection = start + line * t;
            return true;
        }

        /// <summary>
        /// Line segment against a sphere
        /// </summary>
        /// <param name="start">start of the line</param>
        /// <param name="end">end of the line</param>
        /// <param name="centre">sphere centre</param>
        /// <param name="radius">sphere radius</param>
        /// <param name="intersectionNear">first point of the segment on the sphere surface (the start when it begins inside)</param>
        /// <param name="intersectionFar">last point of the segment on the sphere surface (the end when it ends inside)</param>
        /// <returns>true when some part of the segment is inside the sphere</returns>
        public static bool LineSphere(Point start, Point end, Point centre, double radius, out Point intersectionNear, out Point intersectionFar)
        {
            intersectionNear = null;
            intersectionFar = null;

            Point line = end - start;
            Point offset = start - centre;
            double a = line.Dot(line);
            double b = 2.0 * line.Dot(offset);
            double c = offset.Dot(offset) - radius * radius;

            if (a < EPSILON)
            {
                if (c > 0.0)
                {
                    return false;
                }

                intersectionNear = new Point(start);
                intersectionFar = new Point(start);
                return true;
            }

            double discriminant = b * b - 4.0 * a * c;
            if (discriminant < 0.0)
            {
                return false;
            }

            double root = Math.Sqrt(discriminant);
            double t1 = (-b - root) / (2.0 * a);
            double t2 = (-b + root) / (2.0 * a);

            if (t1 > 1.0 || t2 < 0.0)
            {
                return false;
            }

            intersectionNear = start + line * Math.Max(t1, 0.0);
            intersectionFar = start + line * Math.Min(t2, 1.0);
            return true;
        }

        /// <summary>
        /// Line segment against an axis aligned box (separating axis test)
        /// </summary>
        /// <param name="start">start of the line</param>
        /// <param name="end">end of the line</param>
        /// <param name="centre">box centre</param>
        /// <param name="extents">box half size</param>
        /// <returns>true when the segment touches the box</returns>
        public static bool LineBox(Point start, Point end, Point centre, Point extents)
        {
            Point halfLine = (end - start) * 0.5;
            Point mid = start + halfLine - centre;
            Point absHalf = halfLine.Absolute();

            if (Math.Abs(mid.x) > extents.x + absHalf.x ||
                Math.Abs(mid.y) > extents.y + absHalf.y ||
                Math.Abs(mid.z) > extents.z + absHalf.z)
            {
                return false;
            }

            if (Math.Abs(mid.y * halfLine.z - mid.z * halfLine.y) > extents.y * absHalf.z + extents.z * absHalf.y + EPSILON ||
                Math.Abs(mid.z * halfLine.x - mid.x * halfLine.z) > extents.x * absHalf.z + extents.z * absHalf.x + EPSILON ||
                Math.Abs(mid.x * halfLine.y - mid.y * halfLine.x) > extents.x * absHalf.y + extents.y * absHalf.x + EPSILON)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Point inside an axis aligned box
        /// </summary>
        /// <param name="point">point to test</param>
        /// <param name="centre">box centre</param>
        /// <param name="extents">box half size (the sign is ignored)</param>
        /// <returns>true when the point is inside or on the box</returns>
        public static bool PointCube(Point point, Point centre, Point extents)
        {
            Point distance = (point - centre).Absolute();
            Point size = extents.Absolute();

            return distance.x <= size.x + EPSILON &&
                distance.y <= size.y + EPSILON &&
                distance.z <= size.z + EPSILON;
        }

        /// <summary>
        /// Point inside a sphere
        /// </summary>
        /// <param name="point">point to test</param>
        /// <param name="centre">sphere centre</param>
        /// <param name="radius">sphere radius</param>
        /// <returns>true when the point is inside or on the sphere</returns>
        public static bool PointSphere(Point point, Point centre, double radius)
        {
            Point offset = point - centre;

            return offset.Dot(offset) <= radius * radius;
        }

        /// <summary>
        /// Sphere against an axis aligned box
        /// </summary>
        /// <param name="centre">sphere centre</param>
        /// <param name="radius">sphere radius</param>
        /// <param name="boxCentre">box centre</param>
        /// <param name="boxExtents">box half size</param>
        /// <returns>true when they overlap</returns>
        public static bool SphereAABB(Point centre, double radius, Point boxCentre, Point boxExtents)
        {
            Point distance = (centre - boxCentre).Absolute() - boxExtents.Absolute();

            double x = Math.Max(distance.x, 0.0);
            double y = Math.Max(distance.y, 0.0);
            double z = Math.Max(distance.z, 0.0);

            return x * x + y * y + z * z <= radius * radius;
        }

        /// <summary>
        /// Two spheres each moving along a line during the same time step
        /// </summary>
        /// <param name="start1">first sphere centre at the start of the step</param>
        /// <param name="end1">first sphere centre at the end of the step</param>
        /// <param name="radius1">first sphere radius</param>
        /// <param name="start2">second sphere centre at the start of the step</param>
        /// <param name="end2">second sphere centre at the end of the step</param>
        /// <param name="radius2">second sphere radius</param>
        /// <param name="centre1">first sphere centre at the first contact</param>
        /// <param name="centre2">second sphere centre at the first contact</param>
        /// <param name="intersection">contact point</param>
        /// <returns>true when the spheres touch during the step</returns>
        public static bool SphereSphereSweep(Point start1, Point end1, double radius1, Point start2, Point end2, double radius2, out Point centre1, out Point centre2, out Point intersection)
        {
            centre1 = null;
            centre2 = null;
            intersection = null;

            Point move1 = end1 - start1;
            Point move2 = end2 - start2;
            Point offset = start2 - start1;
            Point relative = move2 - move1;
            double radius = radius1 + radius2;

            double a = relative.Dot(relative);
            double b = 2.0 * relative.Dot(offset);
            double c = offset.Dot(offset) - radius * radius;
            double t;

            if (c <= 0.0)
            {
                // already touching at the start of the step
                t = 0.0;
            }
            else
            {
                double discriminant = b * b - 4.0 * a * c;
                if (a < EPSILON || discriminant < 0.0)
                {
                    return false;
                }

                t = (-b - Math.Sqrt(discriminant)) / (2.0 * a);
                if (t < 0.0 || t > 1.0)
                {
                    return false;
                }
            }

            centre1 = start1 + move1 * t;
            centre2 = start2 + move2 * t;
            intersection = centre1 + (centre2 - centre1) * (radius1 / radius);
            return true;
        }
    }
}
