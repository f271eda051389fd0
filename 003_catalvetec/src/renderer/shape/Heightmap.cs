/*
 * Builds a terrain mesh over the unit square, with x and z running from 0 to 1 and the height
 * taken from image brightness or from fractal noise. Both Create overloads write the vertices row
 * by row, add two triangles per cell and then compute normals. They also keep Width and Height,
 * which GetFloor needs to find the cell under a point.
 */
using System;
using ca.talvetec.resource;
using ca.talvetec.math;
using ca.talvetec.math.noise;
using ca.talvetec.math.intersection;

namespace ca.talvetec.renderer.shape
{
	public class Heightmap : PolygonMesh
	{
		public int		Width;
		public int		Height;
		
		public Point	StartPoint;
		public UInt32	NoiseSeed;
		public int		NoiseNumIteration;
		public double	NoiseScale;
		public double	NoiseMultiplier;
		public double	NoiseWeight;
		
		public Heightmap()
		{
			StartPoint = new Point();
		}
		
		public void Create(Image image)
		{
			int width = image.Width;
			int height  = image.Height;
			base.Create(width*height, (width-1)*(height-1)*6);
			
			Width = width;
			Height = height;
			
			int index = 0;
			int idx = 0;
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					Point point = new Point();
					
					point.x = j/(width-1.0D);
					point.z = i/(height-1.0D);
					
					int rgb = image.ImageData[i*width + j];
					
					// The height is the mean of the three 8-bit channels scaled to [0,1]: white
					// gives 765/765 = 1.0, and 0x808080 gives 384/765 ≈ 0.502.
					point.y = (((rgb&0xFF0000)>>16) + ((rgb&0xFF00)>>8) + (rgb&0xFF)) / 765.0D;
					
					SetPoint(index, point);
					SetUV(index, new Point(point.x, point.z));
					
					// Every vertex off the last row and column owns one cell with triangles (v,
					// v+width, v+width+1) and (v+width+1, v+1, v); for width 3, cell 0 gets
					// 0,3,4,4,1,0.
					if (i < height-1 && j < width-1)
					{
						Index[idx] = index;
						Index[idx+1] = index + width;
						Index[idx+2] = index + 1 + width;
						
						Index[idx+3] = index + 1 + width;
						Index[idx+4] = index + 1;
						Index[idx+5] = index;
						idx += 6;
					}
					index++;
				}
			}
			
			CreateNormals();
		}
		
		public override void Create(int width, int height)
		{
			FBM noise = new FBM(NoiseSeed);
			base.Create(width*height, (width-1)*(height-1)*6);
			
			Width = width;
			Height = height;
			
			int index = 0;
			int idx = 0;
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					Point point = new Point();
					
					point.x = j/(width-1.0D);
					point.z = i/(height-1.0D);
					
					// StartPoint x and y shift the sampled area along x and z, and its z is a
					// fixed third noise coordinate.
					point.y = noise.GetNoise( StartPoint.x + point.x, StartPoint.y + point.z, StartPoint.z, NoiseNumIteration, NoiseScale, NoiseMultiplier, NoiseWeight);
					
					SetPoint(index, point);
					SetUV(index, new Point(point.x, point.z));
					
					if (i < height-1 && j < width-1)
					{
						Index[idx] = index;
						Index[idx+1] = index + width;
						Index[idx+2] = index + 1 + width;
						
						Index[idx+3] = index + 1 + width;
						Index[idx+4] = index + 1;
						Index[idx+5] = index;
						idx += 6;
					}
					index++;
				}
			}
			
			CreateNormals();
		}
		
		public double GetFloor(double x, double y)
		{
			// Clamp to [0, 1]
			x = (x<0.0)?0.0:((x>1.0)?1.0:x);
			y = (y<0.0)?0.0:((y>1.0)?1.0:y);
			
			// The cell number is the coordinate times (Width-1), truncated; 1.0 is pinned to the
			// last cell. With Width 5, x = 0.6 gives 2.4, so cell 2.
			int ri = ((x>=1.0)?Width-2:(int)(x/(1.0/(Width-1))));
			int ci = ((y>=1.0)?Height-2:(int)(y/(1.0/(Height-1))));
			
			// Cells are stored row by row, Width-1 per row, six indices each, as Create wrote
			// them.
			int index = (ri + ci*(Width-1))*6;
			
			int a = Index[index]*3;
			int b = Index[index+1]*3;
			int c = Index[index+2]*3;
			int d = Index[index+4]*3;
			
			Point p1 = new Point(Point[a], Point[a+1], Point[a+2]);
			Point p2 = new Point(Point[b], Point[b+1], Point[b+2]);
			Point p3 = new Point(Point[c], Point[c+1], Point[c+2]);
			Point p4 = new Point(Point[d], Point[d+1], Point[d+2]);
			
			// The ray starts one unit above the first corner and points straight down; if neither
			// triangle is hit, the result is 0.
			Point p = new Point(x, p1.y+1.0D, y);
			Point direction = new Point(0.0D, -1.0D, 0.0D);
			Point intersect;
			
			if (Intersect.RayTriangle(p, direction, p1, p2, p3, out intersect) == true)
			{
				return intersect.y;
			}
			if (Intersect.RayTriangle(p, direction, p3, p4, p1, out intersect) == true)
			{
				return intersect.y;
			}
			
			return 0.0D;
		}
	}
	
}
