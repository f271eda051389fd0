/*
 * Builds a torus mesh with one vertex per ring and segment pair. Each vertex starts two triangles
 * that join it to the next segment and the next ring, wrapping round at both ends. Normals are
 * derived once every point and index is in place.
 */
using System;
using ca.talvetec.math;

namespace ca.talvetec.renderer.shape.primitives
{
	public class Torus : PolygonMesh
	{
		public Torus (int numSegments, int numRings, double radius, double distance)
		{
			// Every vertex starts two triangles, so there are six indices per vertex; 4 segments
			// and 3 rings give 12 points and 72 indices.
			Create (numSegments * numRings, numSegments * 6 * numRings);
			
			double x, y;
			int kIndex = 0;
			int pIndex = 0;
			
			for (int i=0; i < numRings; i++) 
			{
				// Angle around the tube's cross-section; the constant is a full turn in radians.
				y = ((double)i / (double)numRings) * 6.283185308;
				
				for (int j=0; j < numSegments; j++) 
				{
					x = ((double)j / (double)numSegments) * 6.283185308;
					
					// Distance of this point of the tube from the torus axis.
					double r = distance + radius * Math.Cos(y);
					
					double tx = r * Math.Cos(x);
					double ty = r * Math.Sin(x);
					double tz = radius * Math.Sin(y);
					
					SetPoint (kIndex, new Point(tx, ty, tz));
					SetUV (kIndex, new Point((double)i / (double)numRings, (double)j / (double)numSegments));
					
					if (i < numRings - 1) 
					{
						// The last segment wraps back to its ring's first vertex, kIndex -
						// (numSegments - 1); with 4 segments, vertex 3 makes (3,0,4) and (4,7,3).
						if(j == numSegments - 1)
						{
							Index[pIndex * 3] = kIndex;
							Index[pIndex * 3 + 1] = kIndex - (numSegments - 1);
							Index[pIndex * 3 + 2] = kIndex + 1;
							pIndex++;
							Index[pIndex * 3] = kIndex + 1;
							Index[pIndex * 3 + 1] = kIndex + numSegments;
							Index[pIndex * 3 + 2] = kIndex;
						}
						else
						{	
							Index[pIndex * 3] = kIndex;
							Index[pIndex * 3 + 1] = kIndex + 1;
							Index[pIndex * 3 + 2] = kIndex + 1 + numSegments;
							pIndex++;
							Index[pIndex * 3] = kIndex + 1 + numSegments;
							Index[pIndex * 3 + 1] = kIndex + numSegments;
							Index[pIndex * 3 + 2] = kIndex;
						}
					}
					else 
					{
						// On the last ring the next ring is ring 0, whose vertex for segment j is
						// simply j; with 4 segments and 3 rings, vertex 8 makes (8,9,1) and
						// (1,0,8).
						if(j == numSegments - 1)
						{
							Index[pIndex * 3] = kIndex;
							Index[pIndex * 3 + 1] = kIndex - (numSegments - 1);
							Index[pIndex * 3 + 2] = 0;
							pIndex++;
							Index[pIndex * 3] = 0;
							Index[pIndex * 3 + 1] = numSegments - 1;
							Index[pIndex * 3 + 2] = kIndex;
						}
						else
						{
							Index[pIndex * 3] = kIndex;
							Index[pIndex * 3 + 1] = kIndex + 1;
							Index[pIndex * 3 + 2] = j + 1;
							pIndex++;
							Index[pIndex * 3] = j + 1;
							Index[pIndex * 3 + 1] = j;
							Index[pIndex * 3 + 2] = kIndex;
						}
					}
					
					pIndex++;
					kIndex++;
				}
			}
            
            CreateNormals();
		}
	}
}
