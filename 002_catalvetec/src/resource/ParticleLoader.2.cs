using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.xml;
using ca.talvetec.xna;
using ca.talvetec.data;

namespace ca.talvetec.resource
{	
	/// <summary>
	/// A helper class to load up a texture particle.
	/// </summary>
	public static class ParticleLoader
	{
		/// <summary>Load up a texture particle from XNA Effect resource. (Not XAML Effect)</summary>
		/// <param name="node">The XML node.</param>
		/// <returns>An initialized texture particle.</returns>
		public static TextureParticle Load(XmlNode node, DataObject resource, ResourceLoaderWorker.OnUnknownDelegate OnUnknown)
		{
			TextureParticle particle = new TextureParticle();
                        
            XmlNode oTextureNode = node.GetChildByPath("texture[0]");
            if (oTextureNode != null)
            {
                object resObj = resource.GetValue(oTextureNode.GetAttributeValue("name"));
                if (resObj != null && resObj is XnaTexture)
                {
                    particle.Texture = new XnaTexture((XnaTexture)resObj);
					particle.Texture.WrapMode = (XnaTexture.TextureWrapMode)oTextureNode.GetAttributeValueEnum("wrapMode", typeof(XnaTexture.TextureWrapMode));
                }
            }
            
            XmlNode oDistributionNode = node.GetChildByPath("distribution[0]");
            if (oDistributionNode != null)
            {
                particle.Distribution = (XmlHelper.ParticleDistribution)oDistributionNode.GetAttributeValueEnum("value", typeof(XmlHelper.ParticleDistribution));
            }

            particle.Lifetime = (uint)node.GetAttributeValueLong("lifetime");
            particle.Source.x = node.GetAttributeValueFloat("sourceX");
            particle.Source.y = node.GetAttributeValueFloat("sourceY");
            particle.Source.z = node.GetAttributeValueFloat("sourceZ");
            particle.Radius = (uint)node.GetAttributeValueLong("radius");

            XmlNode oSpriteSheetNode = node.GetChildByPath("spriteSheet[0]");
            if (oSpriteSheetNode != null)
            {
                XnaSpriteSheet spriteSheet = new XnaSpriteSheet();
                spriteSheet.Columns = (uint)oSpriteSheetNode.GetAttributeValueLong("column");
                spriteSheet.Rows = (uint)oSpriteSheetNode.GetAttributeValueLong("row");

                particle.SpriteSheet = spriteSheet;
            }

            XmlNode oTransitionNode = node.GetChildByPath("transition[0]");
            if (oTransitionNode != null)
            {
                particle.Transition = (byte)oTransitionNode.GetAttributeValueByte("value");
            }

            XmlNode oScaleNode = node.GetChildByPath("scale[0]");
            if (oScaleNode != null)
            {
                XnaParticleAttribute<float> scale = new XnaParticleAttribute<float>();
                scale.From = oScaleNode.GetAttributeValueFloat("from");
                scale.To = oScaleNode.GetChild(0).GetAttributeValueFloat("to");
                scale.Variance = oScaleNode.GetAttributeValueFloat("variance");
                scale.FixedValue = oScaleNode.GetAttributeValueBool("fixedValue");
                scale.UseVariance = oScaleNode.GetAttributeValueBool("useVariance");
                
                particle.Scale = scale;
            }

            XmlNode oAlphaNode = node.GetChildByPath("alpha[0]");
            if (oAlphaNode != null)
            {
                XnaParticleAttribute<byte> alpha = new XnaParticleAttribute<byte>();
                alpha.From = oAlphaNode.GetAttributeValueByte("from");
                alpha.To = oAlphaNode.GetChild(0).GetAttributeValueByte("to");
                alpha.Variance = oAlphaNode.GetAttributeValueByte("variance");
                alpha.FixedValue = oAlphaNode.GetAttributeValueBool("fixedValue");
                alpha.UseVariance = oAlphaNode.GetAttributeValueBool("useVariance");
                
                particle.Alpha = alpha;
            }

            XmlNode oRedNode = node.GetChildByPath("red[0]");
            if (oRedNode != null)
            {
                XnaParticleAttribute<byte> red = new XnaParticleAttribute<byte>();
                red.From = oRedNode.GetAttributeValueByte("from");
                red.To = oRedNode.GetChild(0).GetAttributeValueByte("to");
                red.Variance = oRedNode.GetAttributeValueByte("variance");
                red.FixedValue = oRedNode.GetAttributeValueBool("fixedValue");
                red.UseVariance = oRedNode.GetAttributeValueBool("useVariance");
                
                particle.Red = red;
            }
            
            XmlNode oGreenNode = node.GetChildByPath("green[0]");
            if (oGreenNode != null)
            {
                XnaParticleAttribute<byte> green = new XnaParticleAttribute<byte>();
                green.From = oGreenNode.GetAttributeValueByte("from");
                green.To = oGreenNode.GetChild(0).GetAttributeValueByte("to");
                green.Variance = oGreenNode.GetAttributeValueByte("variance");
                green.FixedValue = oGreenNode.GetAttributeValueBool("fixedValue");
                green.UseVariance = oGreenNode.GetAttributeValueBool("useVariance");
                
                particle.Green = green;
            }
            
            XmlNode oBlueNode = node.GetChildByPath("blue[0]");
            if (oBlueNode != null)
            {
                XnaParticleAttribute<byte> blue = new XnaParticleAttribute<byte>();
                blue.From = oBlueNode.GetAttributeValueByte("from");
                blue.To = oBlueNode.GetChild(0).GetAttributeValueByte("to");
                blue.Variance = oBlueNode.GetAttributeValueByte("variance");
                blue.FixedValue = oBlueNode.GetAttributeValueBool("fixedValue");
                blue.UseVariance = oBlueNode.GetAttributeValueBool("useVariance");
                
                particle.Blue = blue;
            }

            XmlNode oVelocityNode = node.GetChildByPath("velocity[0]");
            if (oVelocityNode != null)
            {
                XmlNode oVelocityFromNode = oVelocityNode.GetChildByPath("from[0]");
                XnaParticleAttribute<float> velocityX = new XnaParticleAttribute<float>();
                velocityX.From = oVelocityFromNode.GetAttributeValueFloat("x");
                velocityX.To = oVelocityFromNode.GetChild(0).GetAttributeValueFloat("toX");
                velocityX.Variance = oVelocityFromNode.GetAttributeValueFloat("variance");
                velocityX.FixedValue = oVelocityFromNode.GetAttributeValueBool("fixedValue");
                velocityX.UseVariance = oVelocityFromNode.GetAttributeValueBool("useVariance");
                
                XnaParticleAttribute<float> velocityY = new XnaParticleAttribute<float>();
                velocityY.From = oVelocityFromNode.GetAttributeValueFloat("y");
                velocityY.To = oVelocityFromNode.GetChild(0).GetAttributeValueFloat("toY");
                velocityY.Variance = oVelocityFromNode.GetAttributeValueFloat("variance");
                velocityY.FixedValue = oVelocityFromNode.GetAttributeValueBool("fixedValue");
                velocityY.UseVariance = oVelocityFromNode.GetAttributeValueBool("useVariance");
                
                XnaParticleAttribute<float> velocityZ = new XnaParticleAttribute<float>();
                velocityZ.From = oVelocityFromNode.GetAttributeValueFloat("z");
                velocityZ.To = oVelocityFromNode.GetChild(0).GetAttributeValueFloat("toZ");
                velocityZ.Variance = oVelocityFromNode.GetAttributeValueFloat("variance");
                velocityZ.FixedValue = oVelocityFromNode.GetAttributeValueBool("fixedValue");
                velocityZ.UseVariance = oVelocityFromNode.GetAttributeValueBool("useVariance");
                
                particle.Velocity = new XnaParticleVector3Attribute(velocityX, velocityY, velocityZ);
            }

            XmlNode oWindNode = node.GetChildByPath("wind[0]");
            if (oWindNode != null)
            {
                XmlNode oWindVelocityNode = oWindNode.GetChildByPath("velocity[0]");
                XnaParticleAttribute<float> windVelocityX = new XnaParticleAttribute<float>();
                windVelocityX.From = oWindVelocityNode.GetAttributeValueFloat("x");
                windVelocityX.To = oWindVelocityNode.GetChild(0).GetAttributeValueFloat("toX");
                windVelocityX.Variance = oWindVelocityNode.GetAttributeValueFloat("variance");
                windVelocityX.FixedValue = oWindVelocityNode.GetAttributeValueBool("fixedValue");
                windVelocityX.UseVariance = oWindVelocityNode.GetAttributeValueBool("useVariance");
                
                XnaParticleAttribute<float> windVelocityY = new XnaParticleAttribute<float>();
                windVelocityY.From = oWindVelocityNode.GetAttributeValueFloat("y");
                windVelocityY.To = oWindVelocityNode.GetChild(0).GetAttributeValueFloat("toY");
                windVelocityY.Variance = oWindVelocityNode.GetAttributeValueFloat("variance");
                windVelocityY.FixedValue = oWindVelocityNode.GetAttributeValueBool("fixedValue");
                windVelocityY.UseVariance = oWindVelocityNode.GetAttributeValueBool("useVariance");
                
                XnaParticleAttribute<float> windVelocityZ = new XnaParticleAttribute<float>();
                windVelocityZ.From = oWindVelocityNode.GetAttributeValueFloat("z");
                windVelocityZ.To = oWindVelocityNode.GetChild(0).GetAttributeValueFloat("toZ");
                windVelocityZ.Variance = oWindVelocityNode.GetAttributeValueFloat("variance");
                windVelocityZ.FixedValue = oWindVelocityNode.GetAttributeValueBool("fixedValue");
                windVelocityZ.UseVariance = oWindVelocityNode.GetAttributeValueBool("useVariance");
                XnaParticleVector3Attribute windVelocity = new XnaParticleVector3Attribute(windVelocityX, windVelocityY, windVelocityZ);

                XmlNode oWindAccelerationNode = oWindNode.GetChildByPath("acceleration[0]");
                XnaParticleAttribute<float> windAccelerationX = new XnaParticleAttribute<float>();
                windAccelerationX.From = oWindAccelerationNode.GetAttributeValueFloat("x");
                windAccelerationX.To = oWindAccelerationNode.GetChild(0).GetAttributeValueFloat("toX");
                windAccelerationX.Variance = oWindAccelerationNode.GetAttributeValueFloat("variance");
                windAccelerationX.FixedValue = oWindAccelerationNode.GetAttributeValueBool("fixedValue");
                windAccelerationX.UseVariance = oWindAccelerationNode.GetAttributeValueBool("useVariance");
                
                XnaParticleAttribute<float> windAccelerationY = new XnaParticleAttribute<float>();
                windAccelerationY.From = oWindAccelerationNode.GetAttributeValueFloat("y");
                windAccelerationY.To = oWindAccelerationNode.GetChild(0).GetAttributeValueFloat("toY");
                windAccelerationY.Variance = oWindAccelerationNode.GetAttributeValueFloat("variance");
                windAccelerationY.FixedValue = oWindAccelerationNode.GetAttributeValueBool("fixedValue");
                windAccelerationY.UseVariance = oWindAccelerationNode.GetAttributeValueBool("useVariance");
                
                XnaParticleAttribute<float> windAccelerationZ = new XnaParticleAttribute<float>();
                windAccelerationZ.From = oWindAccelerationNode.GetAttributeValueFloat("z");
                windAccelerationZ.To = oWindAccelerationNode.GetChild(0).GetAttributeValueFloat("toZ");
                windAccelerationZ.Variance = oWindAccelerationNode.GetAttributeValueFloat("variance");
                windAccelerationZ.FixedValue = oWindAccelerationNode.GetAttributeValueBool("fixedValue");
                windAccelerationZ.UseVariance = oWindAccelerationNode.GetAttributeValueBool("useVariance");
                XnaParticleVector3Attribute windAcceleration = new XnaParticleVector3Attribute(windAccelerationX, windAccelerationY, windAccelerationZ);
                
                particle.Wind = new XnaParticleWindAttribute(windVelocity, windAcceleration);
            }

            XmlNode oGravityNode = node.GetChildByPath("gravity[0]");
            if (oGravityNode != null)
            {
                XmlNode oGravityVelocityNode = oGravityNode.GetChildByPath("velocity[0]");
                XnaParticleAttribute<float> gravityVelocityX = new XnaParticleAttribute<float>();
                gravityVelocityX.From = oGravityVelocityNode.GetAttributeValueFloat("x");
                gravityVelocityX.To = oGravityVelocityNode.GetChild(0).GetAttributeValueFloat("toX");
                gravityVelocityX.Variance = oGravityVelocityNode.GetAttributeValueFloat("variance");
                gravityVelocityX.FixedValue = oGravityVelocityNode.GetAttributeValueBool("fixedValue");
                gravityVelocityX.UseVariance = oGravityVelocityNode.GetAttributeValueBool("useVariance");
                
                XnaParticleAttribute<float> gravityVelocityY = new XnaParticleAttribute<float>();
                gravityVelocityY.From = oGravityVelocityNode.GetAttributeValueFloat("y");
                gravityVelocityY.To = oGravityVelocityNode.GetChild(0).GetAttributeValueFloat("toY");
                gravityVelocityY.Variance = oGravityVelocityNode.GetAttributeValueFloat("variance");
                gravityVelocityY.FixedValue = oGravityVelocityNode.GetAttributeValueBool("fixedValue");
                gravityVelocityY.UseVariance = oGravityVelocityNode.GetAttributeValueBool("useVariance");
                
                XnaParticleAttribute<float> gravityVelocityZ = new XnaParticleAttribute<float>();
                gravityVelocityZ.From = oGravityVelocityNode.GetAttributeValueFloat("z");
                gravityVelocityZ.To = oGravityVelocityNode.GetChild(0).GetAttributeValueFloat("toZ");
                gravityVelocityZ.Variance = oGravityVelocityNode.GetAttributeValueFloat("variance");
                gravityVelocityZ.FixedValue = oGravityVelocityNode.GetAttributeValueBool("fixedValue");
                gravityVelocityZ.UseVariance = oGravityVelocityNode.GetAttributeValueBool("useVariance");
                XnaParticleVector3Attribute gravityVelocity = new XnaParticleVector3Attribute(gravityVelocityX, gravityVelocityY, gravityVelocityZ);
                
                XmlNode oGravityAccelerationNode = oGravityNode.GetChildByPath("acceleration[0]");
                XnaParticleAttribute<float> gravityAccelerationX = new XnaParticleAttribute<float>();
                gravityAccelerationX.From = oGravityAccelerationNode.GetAttributeValueFloat("x");
                gravityAccelerationX.To = oGravityAccelerationNode.GetChild(0).GetAttributeValueFloat("toX");
                gravityAccelerationX.Variance = oGravityAccelerationNode.GetAttributeValueFloat("variance");
                gravityAccelerationX.FixedValue = oGravityAccelerationNode.GetAttributeValueBool("fixedValue");
                gravityAccelerationX.UseVariance = oGravityAccelerationNode.GetAttributeValueBool("useVariance");
                
                XnaParticleAttribute<float> gravityAccelerationY = new XnaParticleAttribute<float>();
                gravityAccelerationY.From = oGravityAccelerationNode.GetAttributeValueFloat("y");
                gravityAccelerationY.To = oGravityAccelerationNode.GetChild(0).GetAttributeValueFloat("toY");
                gravityAccelerationY.Variance = oGravityAccelerationNode.GetAttributeValueFloat("variance");
                gravityAccelerationY.FixedValue = oGravityAccelerationNode.GetAttributeValueBool("fixedValue");
                gravityAccelerationY.UseVariance = oGravityAccelerationNode.GetAttributeValueBool("useVariance");
                
                XnaParticleAttribute<float> gravityAccelerationZ = new XnaParticleAttribute<float>();
                gravityAccelerationZ.From = oGravityAccelerationNode.GetAttributeValueFloat("z");
                gravityAccelerationZ.To = oGravityAccelerationNode.GetChild(0).GetAttributeValueFloat("toZ");
                gravityAccelerationZ.Variance = oGravityAccelerationNode.GetAttributeValueFloat("variance");
                gravityAccelerationZ.FixedValue = oGravityAccelerationNode.GetAttributeValueBool("fixedValue");
                gravityAccelerationZ.UseVariance = oGravityAccelerationNode.GetAttributeValueBool("useVariance");
                XnaParticleVector3Attribute gravityAcceleration = new XnaParticleVector3Attribute(gravityAccelerationX, gravityAccelerationY, gravityAccelerationZ);
                
                particle.Gravity = new XnaParticleGravityAttribute(gravityVelocity, gravityAcceleration);
            }
            particle.Init();
			return particle;
		}
	}
}
