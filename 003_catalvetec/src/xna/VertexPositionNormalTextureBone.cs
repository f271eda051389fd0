/*
 * A vertex for CPU-skinned models (XnaSkeleton): position, normal and texture coordinates, then
 * the index of the one bone that moves the vertex and that bone's weight, each a float.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ca.talvetec.xna
{
	public struct VertexPositionNormalTextureBone : IVertexType
	{
		public Vector3 Position;
		public Vector3 Normal;
		public Vector2 TextureCoordinate;
		public float BoneIndex;
		public float BoneWeight;

		public static readonly VertexDeclaration StaticVertexDeclaration = new VertexDeclaration(
			new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
			new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
			new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
			new VertexElement(32, VertexElementFormat.Single, VertexElementUsage.BlendIndices, 0),
			new VertexElement(36, VertexElementFormat.Single, VertexElementUsage.BlendWeight, 0));

		VertexDeclaration IVertexType.VertexDeclaration
		{
			get { return StaticVertexDeclaration; }
		}
	}
}
