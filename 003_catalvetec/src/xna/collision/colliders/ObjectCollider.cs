/*
 * Tests a point's move from its previous to its current position against a model. A line-box test
 * against the model's transformed extents comes first; then every triangle is moved to world space
 * and ray-tested. The nearest hit within the segment is returned, and no model, no box hit or no
 * triangle hit gives null.
 */
using System;
using ca.talvetec.math;
using ca.talvetec.math.intersection;

namespace ca.talvetec.xna.collision.colliders
{
	
	public class ObjectCollider : ICollider
	{
		public ObjectCollider()
		{
			
		}
		
		public override CollisionOutput Check (CollisionInput input)
		{
			CollisionOutput output = new CollisionOutput();
			
			if (Model != null)
			{
				CurrentPoint = Model.ModelMatrix.GetTranslation();
				
				Matrix modelMatrix = Model.ModelMatrix.GetMatrix();
				Point scale = modelMatrix.ApplyScale(modelMatrix.ApplyRotation(Extents)).Absolute();
				
				if (Intersect.LineBox(input.PreviousPoint, input.CurrentPoint, CurrentPoint, scale) == true)
				{
					Point startPoint = input.PreviousPoint;
					Point direction = (input.CurrentPoint-input.PreviousPoint).Normalize();
					// Starting at the segment length rejects hits beyond the current point; each
					// closer hit then shrinks it.
					double nearest = input.CurrentPoint.Distance(input.PreviousPoint);
					Point intersection;
					
					int maxLength = Model.Index.Length;
					int i1 = 0;
					int i2 = 0;
					int i3 = 0;
					
					for (int i = 0; i < maxLength; i += 3)
					{				
						// Each vertex spans StrideSize values, and its position is the first
						// three.
						i1 = Model.Index[i]*Model.StrideSize;
						i2 = Model.Index[i+1]*Model.StrideSize;
						i3 = Model.Index[i+2]*Model.StrideSize;
						
						Point p1 = new Point(Model.Vertex[i1], Model.Vertex[i1+1], Model.Vertex[i1+2], 1.0);
						Point p2 = new Point(Model.Vertex[i2], Model.Vertex[i2+1], Model.Vertex[i2+2], 1.0);
						Point p3 = new Point(Model.Vertex[i3], Model.Vertex[i3+1], Model.Vertex[i3+2], 1.0);
						
						p1 *= modelMatrix;
						p2 *= modelMatrix;
						p3 *= modelMatrix;
						
						if (Intersect.RayTriangle(startPoint, direction, p1, p2, p3, out intersection) == true && intersection.Distance(startPoint) <= nearest)
						{
							nearest = intersection.Distance(startPoint);
							output.Intersection = intersection;
						}
					}	
					if (output.Intersection != null)
					{
						return output;
					}
				}
			}
			return null;
		}
	}
}
