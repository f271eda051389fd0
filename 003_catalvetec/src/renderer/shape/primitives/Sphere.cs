/*
 * Builds an indexed sphere, or a cap of one, as a grid of rings and segments. Each ring is a
 * circle at a polar angle, and each cell between two rings becomes two triangles. Normals are then
 * generated smoothly, replaced at the poles and averaged along the seam where the first and last
 * segments meet.
 */
using ca.talvetec.math;
using System;

namespace ca.talvetec.renderer.shape.primitives
{   
    public class Sphere : renderer.shape.PolygonMesh
    {
        public Sphere(int numSegments, int numRings, double radius, double cutoff)
        {
            // cutoff is the fraction of rings dropped from the end; e.g. numRings 20 with cutoff
            // 0.25 keeps (int)(20 * 0.75) = 15 rings, and cutoff 0 keeps all of them.
            cutoff = 1.0 - cutoff;
            int ringExtent = (int)(numRings * cutoff);

            // Each of the ringExtent - 1 gaps between rings has numSegments - 1 cells of two
            // triangles, with three indices per triangle.
            Create(numSegments * ringExtent, (numSegments - 1) * 3 * 2 * (ringExtent - 1));

            int triIndex = 0;
            int pIndex = 0;

            for(int i = 0; i < ringExtent; i++)
            {
                // Ring spacing always uses the full numRings, so a cut sphere keeps the same ring
                // angles and just stops early.
                double s = i / (numRings - 1.0);
                double ringAngle = s * CMath.PI;
                double y = Math.Cos(ringAngle) * radius;
                double r = Math.Sin(ringAngle) * radius;

                for (int j = 0; j < numSegments; j++ )
                {
                    double t = j / (numSegments - 1.0);
                    // One full turn; t reaches 1 at the last segment, so that segment repeats the
                    // first position with u 1 instead of 0.
                    double segmentAngle = t * 6.283185308;
                    double x = Math.Cos(segmentAngle) * r;
                    double z = Math.Sin(segmentAngle) * r;

                    // The height y goes into the third component, so the sphere's axis is z.
                    SetPoint(pIndex, new Point(x, z, y));
                    SetUV(pIndex, new Point(t, s));

                    if(i > 0 && j < (numSegments - 1))
                    {
                        // p0 and p3 are the same and the next segment on the previous ring; p1 and
                        // p2 are the same pair on this ring.
                        int p0 = pIndex - numSegments;
                        int p1 = pIndex;                        
                        int p2 = pIndex + 1;
                        int p3 = p0 + 1;

                        // Triangle 1                
                        Index[triIndex * 3 + 0] = p0;
                        Index[triIndex * 3 + 1] = p1;
                        Index[triIndex * 3 + 2] = p2;
                        triIndex++;

                        // Triangle 2
                        Index[triIndex * 3 + 0] = p2;
                        Index[triIndex * 3 + 1] = p3;
                        Index[triIndex * 3 + 2] = p0;
                        triIndex++;
                    }

                    pIndex++;                  
                }
            }                        

            // Generates normals
            CreateNormals();

            // Ring 0 has radius zero, so all its points coincide. Their normals, and those of the
            // last ring when no rings were cut, are replaced with fixed axis vectors. offset1
            // counts back from the last vertex, so with 8 segments i = 7 reaches the first vertex
            // of the last ring.
            for (int i = 0; i < numSegments; i++)
            {
                int offset0 = i * 3;

                Normal[offset0] = 0;
                Normal[offset0 + 1] = 0;
                Normal[offset0 + 2] = -1;

                if (ringExtent == numRings)
                {
                    int offset1 = Point.Length - 3 - offset0;

                    Normal[offset1] = 0;
                    Normal[offset1 + 1] = 0;
                    Normal[offset1 + 2] = 1;
                }
            }

            // The first and last vertex of each inner ring share a position but got separate
            // normals from their own triangles; averaging the two hides the seam.
            for (int i = 1; i < (ringExtent - 1); i++)
            {
                int offset0 = i * numSegments * 3;
                int offset1 = offset0 + (numSegments - 1) * 3;

                // Average normals for overlapping points
                Normal[offset0] = (Normal[offset0] + Normal[offset1]) * 0.5;
                Normal[offset0 + 1] = (Normal[offset0 + 1] + Normal[offset1 + 1]) * 0.5;
                Normal[offset0 + 2] = (Normal[offset0 + 2] + Normal[offset1 + 2]) * 0.5;

                Normal[offset1] = Normal[offset0];
                Normal[offset1 + 1] = Normal[offset0 + 1];
                Normal[offset1 + 2] = Normal[offset0 + 2];
            }
        }
    }
}
