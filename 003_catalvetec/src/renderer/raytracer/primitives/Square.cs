/*
 * A plane-based square primitive stored as a centre position and a half-extent scale. It tests
 * rays against itself and reports the hit point, the normal, and texture coordinates taken from
 * the two axes the normal points least along.
 */
using System;
using ca.talvetec.math;
using ca.talvetec.math.intersection;

namespace ca.talvetec.renderer.raytracer.primitives {
	public class Square : Plane {
		public Square() : base() {
			Normal.SetPoint(0, 1, 0);
			SetScale(1, 0, 1);
		}
		public Square(Point bottomLeft, Point bottomRight, Point topRight, Point topLeft) : base() {
			// The normal is the cross product of the left edge and the top edge, so the corner
			// order decides which side it faces.
			Normal = (topLeft - bottomLeft).Cross(topRight - topLeft).Normalize();
			// Scale is half the diagonal from bottomLeft to topRight, and the position is
			// bottomLeft plus that half-diagonal, which is the centre.
			SetScale((topRight - bottomLeft) * 0.5);
			SetPosition(bottomLeft + GetScale());
		}

		public override RayIntersectTest IntersectTest(Ray ray) {
			Point _point;
			if(Intersect.RaySquare(ray.Origin, ray.Direction, GetPosition(), Normal, GetScale(), out _point)) {
				RayIntersectTest _result = new RayIntersectTest(this);
				_result.Point = _point;
				Point _topLeft = GetPosition() - GetScale();
				// Each UV coordinate is 0 at position minus scale, 0.5 at the centre and 1 at
				// position plus scale.
				Point _tmpUV = (_result.Point - _topLeft) / (GetScale() * 2.0);
				Point _absNormal = Normal.Absolute();
				// The dominant normal axis is dropped and the other two become UV. Ties prefer x,
				// then y.
				if(_absNormal.x >= _absNormal.y && _absNormal.x >= _absNormal.z)
					_result.UV.SetPoint(_tmpUV.y, _tmpUV.z);
				else if(_absNormal.y >= _absNormal.x && _absNormal.y >= _absNormal.z)
					_result.UV.SetPoint(_tmpUV.x, _tmpUV.z);
				else
					_result.UV.SetPoint(_tmpUV.x, _tmpUV.y);
				_result.Normal = Normal;
				return _result;
			}
			return null;
		}
	}
}
