/*
 * A model made from a renderer Heightmap mesh that keeps the mesh, so the floor height can be
 * asked for after the model is built. GetFloor works in the mesh's unit space: x and z from 0 to
 * 1, the answer in the mesh's own heights; the caller maps through ModelMatrix.
 */
using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.renderer.shape;

namespace ca.talvetec.xna
{
	public class XnaHeightmap : XnaModel
	{
		private Heightmap mHeightmap;

		public XnaHeightmap()
		{
			mHeightmap = null;
		}

		public override void Create(PolygonMesh mesh, DrawType drawType, VertexDeclaration vertexDeclaration, GraphicsDevice graphicsDevice)
		{
			mHeightmap = mesh as Heightmap;

			base.Create(mesh, drawType, vertexDeclaration, graphicsDevice);
		}

		/// <summary>
		/// Height of the ground at (x, z), both from 0 to 1; 0 when the model was not built from
		/// a Heightmap.
		/// </summary>
		public double GetFloor(double x, double z)
		{
			if (mHeightmap == null)
				return 0.0;

			return mHeightmap.GetFloor(x, z);
		}
	}
}
