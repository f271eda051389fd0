/*
 * A vertex for models drawn with a DualTextureEffect: position, normal and two sets of texture
 * coordinates, each a float. XnaModel writes the first set through UVTranslate/UVScale and copies
 * the mesh UVs unchanged into the second.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ca.talvetec.xna
{
	public struct VertexPositionDualTexture : IVertexType
	{
		public Vector3 Position;
		public Vector3 Normal;
		public Vector2 TextureCoordinate;
		public Vector2 TextureCoordinate2;

		public static readonly VertexDeclaration StaticVertexDeclaration = new VertexDeclaration(
			new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
			new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
			new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
			new VertexElement(32, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 1));

		VertexDeclaration IVertexType.VertexDeclaration
		{
			get { return StaticVertexDeclaration; }
		}
	}
}
