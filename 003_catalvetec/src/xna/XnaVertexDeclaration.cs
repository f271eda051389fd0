/*
 * Reads a VertexDeclaration into the float offsets XnaModel and XnaSkeleton write vertices with:
 * each offset counts floats from the start of the vertex, and -1 marks a component the layout
 * lacks. Texture1 and Texture2 are texture coordinate sets 0 and 1.
 */
using Microsoft.Xna.Framework.Graphics;

namespace ca.talvetec.xna
{
	public class XnaVertexDeclaration
	{
		/// <summary>
		/// Floats per vertex.
		/// </summary>
		public int StrideSize;

		public int PositionOffset;
		public int NormalOffset;
		public int Texture1Offset;
		public int Texture2Offset;
		public int BoneIndexOffset;
		public int BoneWeightOffset;

		public XnaVertexDeclaration(VertexDeclaration vertexDeclaration)
		{
			StrideSize = vertexDeclaration.VertexStride / sizeof(float);

			PositionOffset = -1;
			NormalOffset = -1;
			Texture1Offset = -1;
			Texture2Offset = -1;
			BoneIndexOffset = -1;
			BoneWeightOffset = -1;

			VertexElement[] elements = vertexDeclaration.GetVertexElements();
			for (int i = 0; i < elements.Length; i++)
			{
				int offset = elements[i].Offset / sizeof(float);
				switch (elements[i].VertexElementUsage)
				{
					case VertexElementUsage.Position:
						PositionOffset = offset;
						break;
					case VertexElementUsage.Normal:
						NormalOffset = offset;
						break;
					case VertexElementUsage.TextureCoordinate:
						if (elements[i].UsageIndex == 0)
							Texture1Offset = offset;
						else if (elements[i].UsageIndex == 1)
							Texture2Offset = offset;
						break;
					case VertexElementUsage.BlendIndices:
						BoneIndexOffset = offset;
						break;
					case VertexElementUsage.BlendWeight:
						BoneWeightOffset = offset;
						break;
				}
			}
		}
	}
}
