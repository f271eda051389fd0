/*
 * Holds one ray hit: the shape struck, the hit Point, UV, Normal and Distance, with the Point
 * fields created up front so callers can fill them in.
 */
using System;

using ca.talvetec.math;

namespace ca.talvetec.renderer.raytracer {
	public class RayIntersectTest {
		public RayShape Object;
		public Point Point;
		public Point UV;
		public Point Normal;
		public double Distance;

		public RayIntersectTest(RayShape rayObject) {
			Object = rayObject;
			Point = new Point();
			UV = new Point();
			Normal = new Point();
		}
	}
}
