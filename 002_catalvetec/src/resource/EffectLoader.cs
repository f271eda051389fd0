/*
 * Builds an XNA Effect from an XML node, looking up named effects and textures in the resource
 * DataObject. A "copy" attribute can clone an existing effect when its type fits; otherwise a new
 * BasicEffect or DualTextureEffect is created on the app's graphics device. The node's children
 * are then applied in document order, each setting colours, alpha, textures, up to three
 * directional lights or fog. Settings the DualTextureEffect does not offer (ambient, specular,
 * emission, light) are skipped for it, and unknown child names are ignored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.xml;
using ca.talvetec.data;
using ca.talvetec.resource;
using ca.talvetec.mvc.model;
using ca.talvetec.animation;
using ca.talvetec.animation.easing;

namespace ca.talvetec.resource
{
    static public class EffectLoader
    {
        static public Effect Load(XmlNode node, DataObject resource)
        {
            Effect effect = null;

            // The effect type hinges on GetChild("texture", 1) returning a node; the texture case
            // below fills Texture and then Texture2 in child order to match.
            bool dual = (node.GetChild("texture", 1) != null);
            // copy method
            XmlItem copy = node.GetAttribute("copy");
            // The copy attribute names another effect in the resource object; it is reused only
            // when its type agrees with the dual choice above.
            if (copy != null)
            {
                // The cast throws if the named resource exists but is not an Effect.
                Effect source = (Effect)resource.GetValue(copy.Value);
                if (source != null)
                {
                    // A type mismatch, such as copying a BasicEffect when two textures are listed,
                    // leaves effect null so a fresh one is built below.
                    if ((dual && source is DualTextureEffect) ||
                        (!dual && source is BasicEffect))
                    {
                        effect = source.Clone();
                        // Clone leaves the textures out, so the copy takes them from the source
                        if (effect is BasicEffect)
                        {
                            ((BasicEffect)effect).Texture = ((BasicEffect)source).Texture;
                        }
                        else
                        {
                            ((DualTextureEffect)effect).Texture = ((DualTextureEffect)source).Texture;
                            ((DualTextureEffect)effect).Texture2 = ((DualTextureEffect)source).Texture2;
                        }
                    }
                }
            }
            // Reached with null when there is no copy attribute, the named effect is missing, or
            // its type did not match.
            if (effect == null)
            {
                // build it from scratch
                if (dual)
                {
                    effect = new DualTextureEffect(AppModel.Instance.Interface.Graphics.GraphicsDevice);
                }
                else
                {
                    effect = new BasicEffect(AppModel.Instance.Interface.Graphics.GraphicsDevice);
                    ((BasicEffect)effect).DirectionalLight0.Enabled = false;
                }
            }

            // Children are applied in order, so a later child of the same kind overwrites the
            // values an earlier one set.
            int length = node.NumChildren;
            int texIndex = 0;
            for (int i = 0; i < length; i++)
            {
                XmlNode child = node.GetChild(i);
                switch (child.Name)
                {
                    // Ambient light exists only on BasicEffect, so it is skipped for a
                    // dual-texture effect.
                    case "ambient":
                        if (!(effect is BasicEffect))
                            break;
                        ((BasicEffect)effect).AmbientLightColor = new Vector3(
                            (float)child.GetAttributeValueDouble("r"),
                            (float)child.GetAttributeValueDouble("g"),
                            (float)child.GetAttributeValueDouble("b"));
                        break;
                    // Diffuse colour applies to both effect types; the cast in the else branch
                    // holds because only these two types are ever built or copied above.
                    case "diffuse":
                        if (effect is BasicEffect)
                        {
                            ((BasicEffect)effect).DiffuseColor = new Vector3(
                                (float)child.GetAttributeValueDouble("r"),
                                (float)child.GetAttributeValueDouble("g"),
                                (float)child.GetAttributeValueDouble("b"));
                        }
                        else
                        {
                            ((DualTextureEffect)effect).DiffuseColor = new Vector3(
                                (float)child.GetAttributeValueDouble("r"),
                                (float)child.GetAttributeValueDouble("g"),
                                (float)child.GetAttributeValueDouble("b"));
                        }
                        // Alpha is optional; without "a" the effect keeps its current or cloned
                        // alpha.
                        XmlItem alpha = child.GetAttribute("a");
                        if (alpha != null)
                        {
                            if (effect is BasicEffect)
                            {
                                ((BasicEffect)effect).Alpha = (float)alpha.ValueDouble;
                            }
                            else
                            {
                                ((DualTextureEffect)effect).Alpha = (float)alpha.ValueDouble;
                            }
                        }
                        break;
                    case "specular":
                        if (!(effect is BasicEffect))
                            break;
                        ((BasicEffect)effect).SpecularColor = new Vector3(
                            (float)child.GetAttributeValueDouble("r"),
                            (float)child.GetAttributeValueDouble("g"),
                            (float)child.GetAttributeValueDouble("b"));
                        // Specular power "p" is optional and only set when present.
                        XmlItem power = child.GetAttribute("p");
                        if (power != null)
                        {
                            ((BasicEffect)effect).SpecularPower = (float)power.ValueDouble;
                        }
                        break;
                    case "emission":
                        if (!(effect is BasicEffect))
                            break;
                        ((BasicEffect)effect).EmissiveColor = new Vector3(
                            (float)child.GetAttributeValueDouble("r"),
                            (float)child.GetAttributeValueDouble("g"),
                            (float)child.GetAttributeValueDouble("b"));
                        break;
                    // The name is looked up in the resource object; anything that is not a
                    // Texture2D is skipped.
                    case "texture":
                        object texture = resource.GetValue(child.GetAttributeValue("name"));
                        if (texture != null && texture is Texture2D)
                        {
                            if (effect is BasicEffect)
                            {
                                ((BasicEffect)effect).TextureEnabled = true;
                                ((BasicEffect)effect).Texture = (Texture2D)texture;
                            }
                            else
                            {
                                // For a dual effect the first texture child fills Texture and
                                // every later one fills Texture2.
                                if (texIndex == 0)
                                {
                                    ((DualTextureEffect)effect).Texture = (Texture2D)texture;
                                }
                                else
                                {
                                    ((DualTextureEffect)effect).Texture2 = (Texture2D)texture;
                                }
                            }
                        }
                        // texIndex advances even when the lookup failed, so if the first texture
                        // name is missing, the second texture goes to Texture2 and Texture keeps
                        // its earlier value.
                        texIndex++;
                        break;
                    // Each light child takes the first disabled of the three directional light
                    // slots.
                    case "light":
                        if (!(effect is BasicEffect))
                            break;
                        // find open slot
                        DirectionalLight light = null;
                        // Lighting is switched on before the free-slot check, so it stays enabled
                        // even when a fourth light finds no slot and is dropped.
                        if (!((BasicEffect)effect).LightingEnabled)
                        {
                            ((BasicEffect)effect).LightingEnabled = true;
                        }
                        if (!((BasicEffect)effect).DirectionalLight0.Enabled)
                        {
                            light = ((BasicEffect)effect).DirectionalLight0;
                            light.Enabled = true;
                        }
                        else if (!((BasicEffect)effect).DirectionalLight1.Enabled)
                        {
                            light = ((BasicEffect)effect).DirectionalLight1;
                            light.Enabled = true;
                        }
                        else if (!((BasicEffect)effect).DirectionalLight2.Enabled)
                        {
                            light = ((BasicEffect)effect).DirectionalLight2;
                            light.Enabled = true;
                        }

                        // All three slots already in use: this light child and its settings are
                        // ignored.
                        if (light == null)
                            break;

                        int lightLength = child.NumChildren;
                        for (int l = 0; l < lightLength; l++)
                        {
                            XmlNode lightChild = child.GetChild(l);
                            switch (lightChild.Name)
                            {
                                case "direction":
                                    light.Direction = new Vector3(
                                        (float)lightChild.GetAttributeValueDouble("x"),
                                        (float)lightChild.GetAttributeValueDouble("y"),
                                        (float)lightChild.GetAttributeValueDouble("z"));
                                    // A zero vector is left as is because normalizing it would
                                    // divide by a zero length; otherwise, for example, (0, -2, 0)
                                    // becomes (0, -1, 0).
                                    if (light.Direction != Vector3.Zero)
                                    {
                                        light.Direction = Vector3.Normalize(light.Direction);
                                    }
                                    break;
                                case "diffuse":
                                    light.DiffuseColor = new Vector3(
                                        (float)lightChild.GetAttributeValueDouble("r"),
                                        (float)lightChild.GetAttributeValueDouble("g"),
                                        (float)lightChild.GetAttributeValueDouble("b"));
                                    break;
                                case "specular":
                                    light.SpecularColor = new Vector3(
                                        (float)lightChild.GetAttributeValueDouble("r"),
                                        (float)lightChild.GetAttributeValueDouble("g"),
                                        (float)lightChild.GetAttributeValueDouble("b"));
                                    break;
                            }
                        }
                        break;
                    // Fog is turned on and its start, end and colour are set on whichever effect
                    // type was built.
                    case "fog":
                        if (effect is BasicEffect)
                        {
                            ((BasicEffect)effect).FogEnabled = true;
                            ((BasicEffect)effect).FogStart = (float)child.GetAttributeValueDouble("start");
                            ((BasicEffect)effect).FogEnd = (float)child.GetAttributeValueDouble("end");
                            ((BasicEffect)effect).FogColor = new Vector3(
                                (float)child.GetAttributeValueDouble("r"),
                                (float)child.GetAttributeValueDouble("g"),
                                (float)child.GetAttributeValueDouble("b"));
                        }
                        else
                        {
                            ((DualTextureEffect)effect).FogEnabled = true;
                            ((DualTextureEffect)effect).FogStart = (float)child.GetAttributeValueDouble("start");
                            ((DualTextureEffect)effect).FogEnd = (float)child.GetAttributeValueDouble("end");
                            ((DualTextureEffect)effect).FogColor = new Vector3(
                                (float)child.GetAttributeValueDouble("r"),
                                (float)child.GetAttributeValueDouble("g"),
                                (float)child.GetAttributeValueDouble("b"));
                        }
                        break;
                }
            }
            // Returns the effect built on the app's graphics device or cloned from a resource.
            return effect;
        }
    }
}
