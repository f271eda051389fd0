/*
 * Holds the objects and lights of a ray-traced scene and answers nearest-hit queries. For a ray,
 * it finds the closest hit among all objects, or among shadow-casting objects only. Both lookups
 * test every object and keep the hit nearest the ray origin.
 */
using System;
using System.Collections.Generic;
using ca.talvetec.math;

namespace ca.talvetec.renderer.raytracer {
	public class RayScene {
		public List<RayShape> Object;
		public List<Light> Light;

		public Matrix ModelMatrix;
		public Point BackgroundColour;

		public RayScene() {
			Object = new List<RayShape>();
			Light = new List<Light>();
			ModelMatrix = new Matrix(4,4);
			ModelMatrix.SetIdentity();
			BackgroundColour = new Point();
		}

		public RayIntersectTest FindIntersection(Ray ray) {
			RayIntersectTest _result = null;
			for(int i=0; i<Object.Count; i++) {
				RayIntersectTest _test = Object[i].IntersectTest(ray);
				if(_test != null) {
					// Distance is measured from the ray origin to the hit point and overwrites
					// whatever the shape set. On equal distances the earlier object is kept.
					_test.Distance = _test.Point.Distance(ray.Origin);
					if(_result == null || _test.Distance < _result.Distance)
						_result = _test;
				}
			}
			return (_result);
		}

		public RayIntersectTest FindShadowIntersection(Ray ray) {
			RayIntersectTest _result = null;
			for(int i=0; i<Object.Count; i++) {
				RayIntersectTest _test = Object[i].IntersectTest(ray);
				// Hits on objects whose material has CastShadow false are skipped, so those
				// objects never block a shadow ray.
				if(_test != null && _test.Object.Material.CastShadow) {
					_test.Distance = _test.Point.Distance(ray.Origin);
					if(_result == null || _test.Distance < _result.Distance)
						_result = _test;
				}
			}
			return (_result);
		}
	}
}
