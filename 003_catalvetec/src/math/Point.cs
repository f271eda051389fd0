/*
 * Mutable 4 component point / vector, also used as an RGBA colour.
 * The operators return a new Point; SetPoint, Normalize and the compound forms change the point itself.
 */
namespace ca.talvetec.math {
	using System;

	public class Point {
		public double x;
		public double y;
		public double z;
		public double w;

		/********************************************************
		* @constructor
		*/
		public Point() {
		}

		/********************************************************
		* @constructor
		* @param x
		* @param y
		*/
		public Point(double x, double y) {
			SetPoint(x, y);
		}

		/********************************************************
		* @constructor
		* @param x
		* @param y
		* @param z
		*/
		public Point(double x, double y, double z) {
			SetPoint(x, y, z);
		}

		/********************************************************
		* @constructor
		* @param x
		* @param y
		* @param z
		* @param w
		*/
		public Point(double x, double y, double z, double w) {
			SetPoint(x, y, z, w);
		}

		/********************************************************
		* @constructor copy
		* @param point point to copy
		*/
		public Point(Point point) {
			SetPoint(point.x, point.y, point.z, point.w);
		}

		public void SetPoint(double x, double y) {
			this.x = x;
			this.y = y;
		}

		public void SetPoint(double x, double y, double z) {
			SetPoint(x, y);
			this.z = z;
		}

		public void SetPoint(double x, double y, double z, double w) {
			SetPoint(x, y, z);
			this.w = w;
		}

		/********************************************************
		* Length of the x, y, z vector
		* @return length
		*/
		public double Magnitude() {
			return Math.Sqrt(x * x + y * y + z * z);
		}

		/********************************************************
		* Scale the x, y, z vector to unit length (a zero vector stays zero)
		* @return this point
		*/
		public virtual Point Normalize() {
			double length = Magnitude();
			if (length > 0.0) {
				x /= length;
				y /= length;
				z /= length;
			}
			return this;
		}

		/********************************************************
		* Dot product of the x, y, z vectors
		* @param point other vector
		* @return dot product
		*/
		public double Dot(Point point) {
			return x * point.x + y * point.y + z * point.z;
		}

		/********************************************************
		* Cross product of the x, y, z vectors
		* @param point other vector
		* @return this x point
		*/
		public Point Cross(Point point) {
			return new Point(y * point.z - z * point.y, z * point.x - x * point.z, x * point.y - y * point.x);
		}

		/********************************************************
		* Distance between two points (x, y, z)
		* @param point other point
		* @return distance
		*/
		public double Distance(Point point) {
			return (this - point).Magnitude();
		}

		/********************************************************
		* Reflect this direction about a normal
		* @param normal unit normal
		* @return reflected direction
		*/
		public Point Reflect(Point normal) {
			return this - normal * (2.0 * Dot(normal));
		}

		/********************************************************
		* Clamp every component into a range
		* @param min minimum
		* @param max maximum
		* @return clamped point
		*/
		public Point Clamp(double min, double max) {
			return new Point(Math.Min(max, Math.Max(min, x)), Math.Min(max, Math.Max(min, y)), Math.Min(max, Math.Max(min, z)), Math.Min(max, Math.Max(min, w)));
		}

		/********************************************************
		* Absolute value of every component
		* @return absolute point
		*/
		public Point Absolute() {
			return new Point(Math.Abs(x), Math.Abs(y), Math.Abs(z), Math.Abs(w));
		}

		public static Point operator +(Point p1, Point p2) {
			return new Point(p1.x + p2.x, p1.y + p2.y, p1.z + p2.z, p1.w + p2.w);
		}

		public static Point operator -(Point p1, Point p2) {
			return new Point(p1.x - p2.x, p1.y - p2.y, p1.z - p2.z, p1.w - p2.w);
		}

		public static Point operator *(Point p1, Point p2) {
			return new Point(p1.x * p2.x, p1.y * p2.y, p1.z * p2.z, p1.w * p2.w);
		}

		public static Point operator /(Point p1, Point p2) {
			return new Point(p1.x / p2.x, p1.y / p2.y, p1.z / p2.z, p1.w / p2.w);
		}

		public static Point operator +(Point p, double value) {
			return new Point(p.x + value, p.y + value, p.z + value, p.w + value);
		}

		public static Point operator -(Point p, double value) {
			return new Point(p.x - value, p.y - value, p.z - value, p.w - value);
		}

		public static Point operator *(Point p, double value) {
			return new Point(p.x * value, p.y * value, p.z * value, p.w * value);
		}

		public static Point operator /(Point p, double value) {
			return new Point(p.x / value, p.y / value, p.z / value, p.w / value);
		}
	}
}
