/*
 * Builds flat circular meshes in the XY plane. Each constructor calls Create for the vertex and
 * index counts, then fills points, UVs and triangle indices, then calls CreateNormals. One
 * constructor makes a filled disc from a center point and a ring of rim points. The other makes a
 * ring, or part of a ring, from inner and outer point pairs joined into quads.
 */
using System;

namespace ca.talvetec.renderer.shape.primitives
{
	public class Circle : PolygonMesh
	{
		public Circle( int numPoint, double radius )
		{
			// One center vertex plus numPoint rim vertices, and one triangle per rim edge. For
			// numPoint 4 that is 5 vertices and 12 indices.
			Create( numPoint + 1, numPoint * 3 );

			// front
			SetPoint( 0, new ca.talvetec.math.Point( 0.0, 0.0 ) );
			SetUV( 0, new ca.talvetec.math.Point( 0.5, 0.5 ) );

			for ( int i = 0; i < numPoint; i++ )
			{
				double angle = (double)i / (double)numPoint * 6.283185308;

				SetPoint( i + 1, new ca.talvetec.math.Point( Math.Cos( angle ) * radius, Math.Sin( angle ) * radius, 0.0 ) );
				SetUV( i + 1, new ca.talvetec.math.Point( ( Math.Cos( angle ) + 1 ) * 0.5, ( Math.Sin( angle ) + 1 ) * 0.5 ) );

				Index[i * 3 + 0] = 0;
				// The last triangle wraps back to rim vertex 1, so for numPoint 4 it is (0, 4, 1).
				if ( i == numPoint - 1 )
				{
					Index[i * 3 + 1] = i + 1;
					Index[i * 3 + 2] = 1;
				}
				else
				{
					Index[i * 3 + 1] = i + 1;
					Index[i * 3 + 2] = i + 2;
				}
			}

			CreateNormals();
		}

		public Circle( int numPoint, double innerRadius, double outerRadius, double cutoff )
		{
			// The sweep is 2π times (1 - cutoff), clamped to 0..1. A cutoff of 0.5 gives a half
			// ring.
			cutoff = 1.0 - cutoff;
			bool isFill = ( cutoff != 0 );

			// Points come in inner/outer pairs, so an odd count such as 7 becomes 8.
			if ( numPoint % 2 != 0 )
				++numPoint;

			Create( numPoint, ( numPoint - 2 ) * 3 );

			cutoff = cutoff < 0 ? 0 : ( cutoff > 1 ? 1 : cutoff );

			cutoff *= 2;
			double uOffset = 0.5 - ( innerRadius / outerRadius ) * 0.5;

			for ( int i = 0; i < numPoint; i += 2 )
			{
				// The last pair lands exactly on the full sweep. For numPoint 8 with a π sweep,
				// the angles are 0, π/3, 2π/3 and π.
				double angle = ( isFill ? ( (double)i / (double)( numPoint - 2 ) * ( cutoff * ca.talvetec.math.CMath.PI ) ) : ( (double)i / (double)numPoint * ( cutoff * ca.talvetec.math.CMath.PI ) ) );

				ca.talvetec.math.Point inner = new ca.talvetec.math.Point( Math.Cos( angle ) * innerRadius, Math.Sin( angle ) * innerRadius );
				ca.talvetec.math.Point outer = new ca.talvetec.math.Point( Math.Cos( angle ) * outerRadius, Math.Sin( angle ) * outerRadius );
				ca.talvetec.math.Point normalUV = new ca.talvetec.math.Point( ( Math.Cos( angle ) + 1 ) * 0.5, ( Math.Sin( angle ) + 1 ) * 0.5 );

				SetPoint( i + 0, inner );
				SetPoint( i + 1, outer );

				ca.talvetec.math.Point diff = ( outer - inner ).Normalize();
				// The inner UV steps back from the outer UV along the radial direction by uOffset.
				// Radii 1 and 2 give 0.25.
				diff.x = normalUV.x - diff.x * uOffset;
				diff.y = normalUV.y - diff.y * uOffset;

				SetUV( i + 0, diff );
				SetUV( i + 1, normalUV );

				if ( i < numPoint - 2 )
				{
					// Each pair is joined to the next pair by two triangles, which adds 6 indices
					// per step.
					Index[( i ) * 3 + 0] = i;
					Index[( i ) * 3 + 1] = i + 1;
					Index[( i ) * 3 + 2] = i + 3;

					Index[( i ) * 3 + 3] = i + 3;
					Index[( i ) * 3 + 4] = i + 2;
					Index[( i ) * 3 + 5] = i;
				}
			}

			CreateNormals();
		}
	}
}
