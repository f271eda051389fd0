/*
 * Turns SVG text into a PathGroup of Bezier paths. Load reads the whole stream as XML, and Parse
 * walks the tree and reads the d attribute of each childless path element. Every subpath becomes a
 * Path that holds a BezierPath of BezierPoints, where C1 is the control entering a point and C2
 * the control leaving it. A curve therefore sets C2 on the previous point and C1 on the new one.
 * Quadratic curves and elliptical arcs are stored as matching cubic segments, and lines are points
 * without controls.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using ca.talvetec.renderer.shape;
using ca.talvetec.xml;
using System.IO;
using ca.talvetec.math;
using System.Globalization;
using ca.talvetec.math.bezier;
using Path = ca.talvetec.renderer.shape.Path;

namespace ca.talvetec.resource.files
{
    public static class SVG
    {
        /// <summary>
        /// Reads the next number at or after index and moves index just past it, skipping anything
        /// before it that can't start a number, such as spaces, commas, '+' or letters. A second
        /// '.', a '-' that isn't an exponent's sign, or any other non-digit ends the number, so
        /// "10-5.5.25" reads as 10, then −5.5, then .25. With no number left it returns 0.0 and
        /// leaves index unchanged.
        /// </summary>
        private static double GetNumber(ref string str, ref int index)
        {
            bool dotFound = false;

            for (int i = index; i < str.Length; i++)
            {
                if (str[i] == '-' || str[i] == '.' ||
                    str[i] >= '0' && str[i] <= '9')
                {
                    int r = i + 1;
                    dotFound = str[i] == '.';

                    for (; r < str.Length; r++)
                    {
                        if (str[r] == '.' && !dotFound)
                        {
                            dotFound = true;
                        }
                        else if (str[r] == 'e' || str[r] == 'E')
                        {
                            // An exponent, with its own sign, ends the number's fraction.
                            dotFound = true;

                            if (r + 1 < str.Length && (str[r + 1] == '-' || str[r + 1] == '+'))
                            {
                                r++;
                            }
                        }
                        else if (str[r] == '.' ||
                            str[r] < '0' ||
                            str[r] > '9')
                        {
                            break;
                        }
                    }

                    index = r;
                    // InvariantCulture keeps '.' as the decimal separator whatever the system's
                    // locale.
                    return Convert.ToDouble(str.Substring(i, r - i), CultureInfo.InvariantCulture);
                }
            }

            return 0.0;
        }

        // Adds a quadratic segment as the cubic one that draws the same curve: each cubic control
        // point lies two thirds of the way from its end of the segment to the quadratic one.
        private static void AddQuadratic(BezierPath bezierPath, BezierPoint previousBezierPoint, Point control, Point point)
        {
            // Without a previous point the curve has no start, so only the new point's control is
            // set.
            if (previousBezierPoint != null)
            {
                previousBezierPoint.C2 = previousBezierPoint.Point + (control - previousBezierPoint.Point) * (2.0 / 3.0);
                previousBezierPoint.C2Type = true;
            }

            // From (0, 0) through control (3, 3) to (6, 0), the start gets C2 (2, 2) and the end
            // gets C1 (4, 2).
            bezierPath.AddPoint(new BezierPoint(point, point + (control - point) * (2.0 / 3.0), true, new Point(), false));
        }

        // Adds an elliptical arc from its centre form (as in the SVG specification's notes on arcs),
        // as cubic segments of at most a quarter turn each; without a start, a radius or a way to go it is a line.
        private static void AddArc(BezierPath bezierPath, BezierPoint previousBezierPoint, double rx, double ry, double angle, bool largeArc, bool sweep, Point point)
        {
            // A zero radius, or an end equal to the start, gives a straight line. When the ends
            // differ, x1 and y1 aren't both 0, which keeps the divisor in f from being zero.
            if (previousBezierPoint == null || rx == 0 || ry == 0 || point.x == previousBezierPoint.Point.x && point.y == previousBezierPoint.Point.y)
            {
                bezierPath.AddPoint(new BezierPoint(point, new Point(), false, new Point(), false));
                return;
            }

            Point start = previousBezierPoint.Point;
            // angle is given in degrees.
            double cos = Math.Cos(angle * Math.PI / 180.0);
            double sin = Math.Sin(angle * Math.PI / 180.0);
            // half the chord, turned into the ellipse's axes
            double x1 = (cos * (start.x - point.x) + sin * (start.y - point.y)) / 2.0;
            double y1 = (cos * (start.y - point.y) - sin * (start.x - point.x)) / 2.0;
            // radii too small to reach the end point grow until they do
            double scale = Math.Sqrt(Math.Max(1.0, x1 * x1 / (rx * rx) + y1 * y1 / (ry * ry)));
            // A negative radius counts by its size.
            rx = Math.Abs(rx) * scale;
            ry = Math.Abs(ry) * scale;
            // f puts the centre on the side the flags choose, and is negated when largeArc equals
            // sweep; Max(0, …) absorbs a slightly negative value that rounding can leave after the
            // radii grow.
            double f = Math.Sqrt(Math.Max(0.0, (rx * rx * ry * ry - rx * rx * y1 * y1 - ry * ry * x1 * x1) / (rx * rx * y1 * y1 + ry * ry * x1 * x1))) * (largeArc == sweep ? -1.0 : 1.0);
            double cx = f * rx * y1 / ry;
            double cy = -f * ry * x1 / rx;
            // theta is the start angle on the unit circle of the scaled ellipse, and delta is the
            // angle swept to the end.
            double theta = Math.Atan2((y1 - cy) / ry, (x1 - cx) / rx);
            double delta = Math.Atan2((-y1 - cy) / ry, (-x1 - cx) / rx) - theta;

            // The sweep flag sets delta's sign, positive for sweep and negative otherwise, adding
            // or removing a full turn when Atan2 went the other way.
            if (sweep && delta < 0)
            {
                delta += 2.0 * Math.PI;
            }
            else if (!sweep && delta > 0)
            {
                delta -= 2.0 * Math.PI;
            }

            // the centre in the path's axes
            double mx = cos * cx - sin * cy + (start.x + point.x) / 2.0;
            double my = sin * cx + cos * cy + (start.y + point.y) / 2.0;
            // Segments of at most a quarter turn keep each cubic close to the ellipse; for a half
            // turn, delta = π gives n = 2, d = π/2 and k = 4/3·tan(π/8) ≈ 0.552.
            int n = (int)Math.Ceiling(Math.Abs(delta) / (Math.PI / 2.0));
            double d = delta / n;
            // control points lie along the tangents, k times the derivative away
            double k = 4.0 / 3.0 * Math.Tan(d / 4.0);

            for (int i = 1; i <= n; i++)
            {
                double a0 = theta + d * (i - 1);
                double a1 = theta + d * i;
                // The last segment ends exactly on the given point, so rounding in the ellipse
                // formula can't move the end.
                Point end = i == n ? point : new Point(mx + rx * Math.Cos(a1) * cos - ry * Math.Sin(a1) * sin, my + rx * Math.Cos(a1) * sin + ry * Math.Sin(a1) * cos);

                // The leaving control is the segment's start plus k times the ellipse's derivative
                // at a0, turned into the path's axes.
                previousBezierPoint.C2 = previousBezierPoint.Point + new Point(-rx * Math.Sin(a0) * cos - ry * Math.Cos(a0) * sin, -rx * Math.Sin(a0) * sin + ry * Math.Cos(a0) * cos) * k;
                previousBezierPoint.C2Type = true;
                // The new point's entering control lies k times the derivative at a1 back from the
                // end. The point then becomes previousBezierPoint, so the next segment sets its
                // C2; the caller's own previousBezierPoint is updated afterwards from the path's
                // last point.
                previousBezierPoint = new BezierPoint(end, end - new Point(-rx * Math.Sin(a1) * cos - ry * Math.Cos(a1) * sin, -rx * Math.Sin(a1) * sin + ry * Math.Cos(a1) * cos) * k, true, new Point(), false);
                bezierPath.AddPoint(previousBezierPoint);
            }
        }

        /// <summary>
        /// Walks node's children depth first. A child that has children is only searched, so only
        /// childless elements named path, in any letter case, are read, and each subpath they give
        /// is appended to group in order.
        /// </summary>
        private static void Parse(XmlNode node, ref PathGroup group)
        {
            for (int i = 0; i < node.NumChildren; i++)
            {
                XmlNode child = node.GetChild(i);

                if (child.NumChildren > 0)
                {
                    // recursive search
                    XmlItem style = child.GetAttribute("style");
                    Parse(child, ref group);
                }
                else
                {
                    if (child.Name.ToLower() == "path")
                    {
                        XmlItem style = child.GetAttribute("style");
                        XmlItem d = child.GetAttribute("d");

                        // A path element without a d attribute adds nothing.
                        if (d != null)
                        {
                            // State for one d string: path and bezierPath hold the open subpath,
                            // addedPoints says whether an M has started it, cmd is the last
                            // command letter, and index is where GetNumber reads next.
                            BezierPath bezierPath = new BezierPath();
                            Path path = new Path();
                            bool addedPoints = false;
                            bool setC2 = false;
                            char cmd = '\0';
                            int index = 0;

                            // previousBezierPoint is the current point that relative commands add
                            // to. c2 is the control leaving it and c1 the control entering the new
                            // point; both keep their values between commands, so T can read the c2
                            // left by the command before it.
                            Point currentPoint = null;
                            Point c2 = null;
                            Point c1 = null;
                            BezierPoint previousBezierPoint = null;

                            string dStr = d.Value;

                            int index0 = 0;

                            // index0 is the scan position. A command letter sets cmd, and its
                            // numbers start just after the letter; a digit, '-' or '.' repeats the
                            // last command with a new coordinate group; anything else is stepped
                            // over. So "L 1 2 3 4" draws two lines.
                            while (index0 < dStr.Length)
                            {
                                char c = dStr[index0];

                                if (c == 'M' || c == 'm' || c == 'Z' || c == 'z'
                                    || c == 'L' || c == 'l' || c == 'H' || c == 'h'
                                    || c == 'V' || c == 'v' || c == 'C' || c == 'c'
                                    || c == 'S' || c == 's' || c == 'Q' || c == 'q'
                                    || c == 'T' || c == 't' || c == 'A' || c == 'a')
                                {
                                    cmd = c;
                                    index = index0 + 1;
                                }
                                else if (c >= '0' && c <= '9' || c == '-' || c == '.')
                                {
                                    index = index0;
                                }
                                else
                                {
                                    index0++;
                                    continue;
                                }

                                // setC2 stays true after C, Q or T and through any S, s, T or t;
                                // every other command clears it. Only T reads it, to decide
                                // whether to mirror c2.
                                if (setC2)
                                {
                                    if (cmd != 'S' && cmd != 's' && cmd != 'T' && cmd != 't')
                                    {
                                        setC2 = false;
                                    }
                                }

                                // Numbers before the first command leave cmd as '\0', which
                                // matches no case, so they are skipped one character at a time.
                                switch (cmd)
                                {
                                    // move to point
                                    case 'M':
                                    case 'm':

                                        // A new M while a subpath is open stores that subpath
                                        // first.
                                        if (addedPoints)
                                        {
                                            path.BezierPath = bezierPath;
                                            group.Path.Add(path);
                                            path = new Path();
                                            bezierPath = new BezierPath();
                                        }

                                        addedPoints = true;

                                        currentPoint = new Point();
                                        currentPoint.x = GetNumber(ref dStr, ref index);
                                        currentPoint.y = GetNumber(ref dStr, ref index);

                                        // A relative m counts from the current point; the first m
                                        // in a d string has no current point, so it is taken as
                                        // absolute.
                                        if (cmd == 'm' && previousBezierPoint != null)
                                        {
                                            currentPoint += previousBezierPoint.Point;
                                        }

                                        // A point with empty controls and both flags false is a
                                        // plain corner.
                                        bezierPath.AddPoint(new BezierPoint(currentPoint, new Point(), false, new Point(), false));
                                        // Further pairs draw lines.
                                        cmd = cmd == 'M' ? 'L' : 'l';
                                        break;

                                    // end shape
                                    case 'Z':
                                    case 'z':

                                        // Clearing addedPoints keeps the next M and the end of the
                                        // string from storing this subpath a second time.
                                        addedPoints = false;
                                        // The current point goes back to the start of the subpath.
                                        previousBezierPoint = bezierPath.NumPoints > 0 ? new BezierPoint(bezierPath.GetPoint(0).Point, new Point(), false, new Point(), false) : previousBezierPoint;

                                        // previousBezierPoint is a new object, so a curve after Z
                                        // sets its C2 there and not on the stored first point;
                                        // Loop marks the subpath as closed.
                                        bezierPath.Loop = true;

                                        path.BezierPath = bezierPath;
                                        group.Path.Add(path);
                                        bezierPath = new BezierPath();
                                        path = new Path();
                                        break;

                                    // draw line
                                    case 'L':
                                    case 'l':

                                        currentPoint = new Point();
                                        currentPoint.x = GetNumber(ref dStr, ref index);
                                        currentPoint.y = GetNumber(ref dStr, ref index);

                                        // A relative l counts from the current point, and is
                                        // absolute while there is none.
                                        if (cmd == 'l' && previousBezierPoint != null)
                                        {
                                            currentPoint += previousBezierPoint.Point;
                                        }

                                        bezierPath.AddPoint(new BezierPoint(currentPoint, new Point(), false, new Point(), false));
                                        break;

                                    // draw horizontal line
                                    case 'H':
                                    case 'h':

                                        currentPoint = new Point();
                                        currentPoint.x = GetNumber(ref dStr, ref index);

                                        // Only x is read, and y comes from the current point; with
                                        // no current point, y keeps its constructed value and h is
                                        // taken as absolute.
                                        if (previousBezierPoint != null)
                                        {
                                            currentPoint.y = previousBezierPoint.Point.y;

                                            if (cmd == 'h')
                                            {
                                                currentPoint.x += previousBezierPoint.Point.x;
                                            }
                                        }

                                        bezierPath.AddPoint(new BezierPoint(currentPoint, new Point(), false, new Point(), false));
                                        break;

                                    // draw vertical line
                                    case 'V':
                                    case 'v':

                                        currentPoint = new Point();
                                        currentPoint.y = GetNumber(ref dStr, ref index);

                                        // Same as H with the axes swapped.
                                        if (previousBezierPoint != null)
                                        {
                                            currentPoint.x = previousBezierPoint.Point.x;

                                            if (cmd == 'v')
                                            {
                                                currentPoint.y += previousBezierPoint.Point.y;
                                            }
                                        }

                                        bezierPath.AddPoint(new BezierPoint(currentPoint, new Point(), false, new Point(), false));
                                        break;

                                    // draw curve
                                    case 'C':
                                    case 'c':

                                        // Marks that c2 now holds a curve control that a following
                                        // T may mirror.
                                        setC2 = true;

                                        c2 = new Point();
                                        c2.x = GetNumber(ref dStr, ref index);
                                        c2.y = GetNumber(ref dStr, ref index);

                                        c1 = new Point();
                                        c1.x = GetNumber(ref dStr, ref index);
                                        c1.y = GetNumber(ref dStr, ref index);

                                        currentPoint = new Point();
                                        currentPoint.x = GetNumber(ref dStr, ref index);
                                        currentPoint.y = GetNumber(ref dStr, ref index);

                                        // In c, all three coordinate pairs are offsets from the
                                        // same current point.
                                        if (cmd == 'c' && previousBezierPoint != null)
                                        {
                                            currentPoint += previousBezierPoint.Point;
                                            c2 += previousBezierPoint.Point;
                                            c1 += previousBezierPoint.Point;
                                        }

                                        // From current point (0, 0), "c 1 1 2 1 3 0" gives the old
                                        // point C2 (1, 1) and adds the point (3, 0) with C1 (2,
                                        // 1).
                                        if (previousBezierPoint != null)
                                        {
                                            previousBezierPoint.C2 = c2;
                                            previousBezierPoint.C2Type = true;
                                        }
                                        bezierPath.AddPoint(new BezierPoint(currentPoint, c1, true, new Point(), false));
                                        break;

                                    // draw smooth curve
                                    case 'S':
                                    case 's':

                                        c1 = new Point();
                                        c1.x = GetNumber(ref dStr, ref index);
                                        c1.y = GetNumber(ref dStr, ref index);

                                        currentPoint = new Point();
                                        currentPoint.x = GetNumber(ref dStr, ref index);
                                        currentPoint.y = GetNumber(ref dStr, ref index);

                                        if (cmd == 's' && previousBezierPoint != null)
                                        {
                                            currentPoint += previousBezierPoint.Point;
                                            c1 += previousBezierPoint.Point;
                                        }

                                        // The leaving control mirrors the previous point's
                                        // entering control through that point, so (3, 0) with C1
                                        // (2, 1) gives c2 = (4, −1). After a line the point has no
                                        // C1, so c2 equals the point itself.
                                        if (previousBezierPoint != null && previousBezierPoint.C1Type)
                                        {
                                            c2 = previousBezierPoint.Point + (previousBezierPoint.Point - previousBezierPoint.C1);
                                        }
                                        else if(previousBezierPoint != null)
                                        {
                                            c2 = new Point(previousBezierPoint.Point);
                                        }

                                        // Without a current point c2 isn't applied, and the curve
                                        // keeps only its entering control.
                                        if (previousBezierPoint != null)
                                        {
                                            previousBezierPoint.C2 = c2;
                                            previousBezierPoint.C2Type = true;
                                        }
                                        bezierPath.AddPoint(new BezierPoint(currentPoint, c1, true, new Point(), false));
                                        break;

                                    // draw quadratic bezier
                                    case 'Q':
                                    case 'q':

                                        // c2 holds the quadratic control itself, not its cubic
                                        // form, so a following T mirrors the true control.
                                        setC2 = true;

                                        c2 = new Point();
                                        c2.x = GetNumber(ref dStr, ref index);
                                        c2.y = GetNumber(ref dStr, ref index);

                                        currentPoint = new Point();
                                        currentPoint.x = GetNumber(ref dStr, ref index);
                                        currentPoint.y = GetNumber(ref dStr, ref index);

                                        if (cmd == 'q' && previousBezierPoint != null)
                                        {
                                            currentPoint += previousBezierPoint.Point;
                                            c2 += previousBezierPoint.Point;
                                        }

                                        // AddQuadratic sets the previous point's C2 and appends
                                        // the new point.
                                        AddQuadratic(bezierPath, previousBezierPoint, c2, currentPoint);
                                        break;

                                    // draw smooth quadratic bezier
                                    case 'T':
                                    case 't':

                                        currentPoint = new Point();
                                        currentPoint.x = GetNumber(ref dStr, ref index);
                                        currentPoint.y = GetNumber(ref dStr, ref index);

                                        if (cmd == 't' && previousBezierPoint != null)
                                        {
                                            currentPoint += previousBezierPoint.Point;
                                        }

                                        // The control point mirrors the previous quadratic one
                                        // through the start, or is the start after other commands.
                                        if (previousBezierPoint == null)
                                        {
                                            c2 = new Point(currentPoint);
                                        }
                                        else if (setC2)
                                        {
                                            // After Q with control (3, 3) ending at (6, 0), "T 12
                                            // 0" uses the control (9, −3).
                                            c2 = previousBezierPoint.Point + (previousBezierPoint.Point - c2);
                                        }
                                        else
                                        {
                                            c2 = new Point(previousBezierPoint.Point);
                                        }

                                        // Kept true so that a chain of T commands goes on
                                        // mirroring.
                                        setC2 = true;
                                        AddQuadratic(bezierPath, previousBezierPoint, c2, currentPoint);
                                        break;

                                    // draw elliptical arc
                                    case 'A':
                                    case 'a':

                                        // The flags are read as numbers and count as set when
                                        // nonzero, so they need separators: "11" reads as one
                                        // number, 11.
                                        double rx = GetNumber(ref dStr, ref index);
                                        double ry = GetNumber(ref dStr, ref index);
                                        double angle = GetNumber(ref dStr, ref index);
                                        bool largeArc = GetNumber(ref dStr, ref index) != 0;
                                        bool sweep = GetNumber(ref dStr, ref index) != 0;

                                        currentPoint = new Point();
                                        currentPoint.x = GetNumber(ref dStr, ref index);
                                        currentPoint.y = GetNumber(ref dStr, ref index);

                                        // Only the end point is relative; the radii and angle are
                                        // used as read.
                                        if (cmd == 'a' && previousBezierPoint != null)
                                        {
                                            currentPoint += previousBezierPoint.Point;
                                        }

                                        AddArc(bezierPath, previousBezierPoint, rx, ry, angle, largeArc, sweep, currentPoint);
                                        break;
                                }

                                // previousBezierPoint follows the last stored point; after Z the
                                // new path is empty, so the point set in the Z case is kept.
                                if (bezierPath.NumPoints > 0)
                                {
                                    previousBezierPoint = bezierPath.GetPoint(bezierPath.NumPoints - 1);
                                }
                            
                                // Moves past the numbers read when there are any, otherwise one
                                // character on, so the loop always advances.
                                index0 = index > index0 ? index : index0 + 1;
                            }

                            // A subpath still open at the end of the string is stored with Loop
                            // false.
                            if (addedPoints)
                            {
                                bezierPath.Loop = false;

                                path.BezierPath = bezierPath;
                                group.Path.Add(path);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns an empty group when Xml.Load yields no root node.
        /// </summary>
        public static PathGroup Load(Stream stream)
        {
            PathGroup group = new PathGroup();
            
            string str = new StreamReader(stream).ReadToEnd();
            
            if (str != null)
            {
                XmlNode root = Xml.Load(str);

                if (root != null)
                {
                    Parse(root, ref group);
                }
            }

            return group;
        }

    }
}
