/*
 * Holds one vertex's position, texture coordinate, normal and colour as Points.
 */
using ca.talvetec.math;

namespace ca.talvetec.renderer.shape
{
	public class Vertex
	{
		public Point Point;
		public Point UV;
        public Point Normal;
        public Point Colour;

        public Vertex()
		{
		}
	}
}
