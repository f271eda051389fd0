using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.xml;
using ca.talvetec.xna;
using ca.talvetec.data;
using Microsoft.Xna.Framework;

namespace ca.talvetec.resource
{	
	/// <summary>
	/// A helper class to load a 3D shape.
	/// </summary>
	public static class ShapeLoader
	{
		/// <summary>Load a 3D shape from XML node.</summary>
		/// <param name="node">The XML node.</param>
		/// <returns>An initialized shape.</returns>
		public static XnaShape Load(XmlNode node, DataObject resource, ResourceLoaderWorker.OnUnknownDelegate OnUnknown)
		{			
			XnaShape shape = XnaShape.CreateInstance(node.GetAttributeValue("type"));
			
			object obj = resource.GetValue(node.GetAttributeValue("texture"));
			if (obj != null && obj is XnaTexture)
			{
				shape.Texture = new XnaTexture((XnaTexture)obj);
			}

            switch (node.GetAttributeValue("cullMode"))
            {
                case "ccw":
                    shape.Shader.RasterizerState.CullMode = CullMode.CullCounterClockwiseFace;
                    break;
                case "cw":
                    shape.Shader.RasterizerState.CullMode = CullMode.CullClockwiseFace;
                    break;
                case "none":
                default:
                    shape.Shader.RasterizerState.CullMode = CullMode.None;
                    break;
            }

			uint wrap = node.GetAttributeValueUInt("wrap");
			if (wrap == 0) 
			{	// legacy support.
				wrap = node.GetAttributeValueUInt("wrapMode");
			}

			switch (wrap)
			{
			default:
			case (uint)XnaTexture.TextureWrapMode.Clip:
				shape.Sampler.AddressU = TextureAddressMode.Clamp;
				shape.Sampler.AddressV = TextureAddressMode.Clamp;
				break;
			case (uint)XnaTexture.TextureWrapMode.Wrap:
				shape.Sampler.AddressU = TextureAddressMode.Wrap;
				shape.Sampler.AddressV = TextureAddressMode.Wrap;
				break;
			}
			
			return shape;
		}
	}
}
