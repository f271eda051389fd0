/*
 * Builds an XnaParticleEmitter from an XML node, or returns null when the node has no maxParticles
 * attribute. The emitter is created with its capacity, an effect looked up by name in the resource
 * DataObject and the app's graphics device, then given optional rate and loop settings, a position
 * and a volume. Each "generator" child becomes a generator chosen by its type and class
 * attributes: creation generators replace the emitter's single creation generator, while initial
 * and update generators are appended to two separate lists. Classes the loader does not know go to
 * the OnUnknown callback, whose result is kept only when it has the expected generator type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.xml;
using ca.talvetec.data;
using ca.talvetec.resource;
using ca.talvetec.mvc.model;
using ca.talvetec.animation;
using ca.talvetec.animation.easing;
using ca.talvetec.renderer.particle.interfaces;
using ca.talvetec.xna.particle;

namespace ca.talvetec.resource
{
    static public class ParticleLoader
    {
        static public XnaParticleEmitter Load(XmlNode node, DataObject resource, ResourceLoaderWorker.OnUnknownDelegate OnUnknown)
        {
            // validate data
            XmlItem attrib = node.GetAttribute("maxParticles");
            // maxParticles is the one required attribute; without it no emitter is built and null
            // is returned.
            if (attrib != null)
            {
                XnaParticleEmitter particles = new XnaParticleEmitter();
                // The effect is found by the "effect" attribute's name; a non-null resource of
                // another type makes the cast throw.
                particles.Create(node.GetAttributeValueInt("maxParticles"),
                    (Effect)resource.GetValue(node.GetAttributeValue("effect")), AppModel.Instance.Interface.Graphics.GraphicsDevice);
                // for pps
                attrib = node.GetAttribute("particlesPerSecond");
                if (attrib != null)
                {
                    // Without particlesPerSecond the emitter keeps whatever rate it starts with.
                    particles.ParticlesPerSecond = attrib.ValueDouble;
                }
                attrib = node.GetAttribute("loop");
                if (attrib != null)
                {
                    particles.Loop = attrib.ValueBool;
                }
                // Position comes from x, y, z and the emitter volume from sx, sy, sz.
                particles.Position.SetPoint(node.GetAttributeValueDouble("x"),node.GetAttributeValueDouble("y"),node.GetAttributeValueDouble("z"));
                particles.Volume.SetPoint(node.GetAttributeValueDouble("sx"),node.GetAttributeValueDouble("sy"),node.GetAttributeValueDouble("sz"));
                
                // now load generators
                int length = node.NumChildren;
                for (int i = 0; i < length; i++)
                {
                    XmlNode child = node.GetChild(i);
                    // Children other than "generator" are ignored.
                    if (child.Name == "generator")
                    {
                        string type = child.GetAttributeValue("type");
                        string className = child.GetAttributeValue("class");
                        // Only "creation", "initial" and "update" types are handled; any other
                        // type value skips the child.
                        switch(type)
                        {
                            case "creation":
                                // create generator
                                ParticleCreationGenerator generator = null;
                                switch (className)
                                {
                                    // An empty class name selects the built-in creation generator;
                                    // a null class matches no case and falls to default.
                                    case "":
                                        ca.talvetec.renderer.particle.generator.ParticleCreationGenerator gene =
                                            new ca.talvetec.renderer.particle.generator.ParticleCreationGenerator();
                                        // Each attribute below is optional and overrides one
                                        // field, so a node can set, for example, only maxLife and
                                        // keep the other defaults.
                                        attrib = child.GetAttribute("minMass");
                                        if (attrib != null)
                                        {
                                            gene.MinMass = attrib.ValueDouble;
                                        }
                                        attrib = child.GetAttribute("maxMass");
                                        if (attrib != null)
                                        {
                                            gene.MaxMass = attrib.ValueDouble;
                                        }
                                        attrib = child.GetAttribute("minLife");
                                        if (attrib != null)
                                        {
                                            gene.MinLife = attrib.ValueDouble;
                                        }
                                        attrib = child.GetAttribute("maxLife");
                                        if (attrib != null)
                                        {
                                            gene.MaxLife = attrib.ValueDouble;
                                        }
                                        // Scale bounds are set per axis, so minSx alone changes
                                        // only MinScale.x.
                                        attrib = child.GetAttribute("minSx");
                                        if (attrib != null)
                                        {
                                            gene.MinScale.x = attrib.ValueDouble;
                                        }
                                        attrib = child.GetAttribute("minSy");
                                        if (attrib != null)
                                        {
                                            gene.MinScale.y = attrib.ValueDouble;
                                        }
                                        attrib = child.GetAttribute("minSz");
                                        if (attrib != null)
                                        {
                                            gene.MinScale.z = attrib.ValueDouble;
                                        }
                                        attrib = child.GetAttribute("maxSx");
                                        if (attrib != null)
                                        {
                                            gene.MaxScale.x = attrib.ValueDouble;
                                        }
                                        attrib = child.GetAttribute("maxSy");
                                        if (attrib != null)
                                        {
                                            gene.MaxScale.y = attrib.ValueDouble;
                                        }
                                        attrib = child.GetAttribute("maxSz");
                                        if (attrib != null)
                                        {
                                            gene.MaxScale.z = attrib.ValueDouble;
                                        }
                                        attrib = child.GetAttribute("lockScale");
                                        if (attrib != null)
                                        {
                                            gene.LockScale = attrib.ValueBool;
                                        }
                                        generator = gene;
                                        break;
                                    default:
                                        // OnUnknown receives the child with a null context;
                                        // without a callback, or with a result of another type,
                                        // the generator stays null.
                                        if (OnUnknown != null)
                                        {
                                            // unknown node, send off
                                            object replacement = OnUnknown(child, null);
                                            if (replacement is ParticleCreationGenerator)
                                            {
                                                generator = (ParticleCreationGenerator)replacement;
                                            }
                                        }
                                        break;
                                }
                                // Assigned even when null, so an unrecognized creation class
                                // clears any creation generator set by an earlier child, and with
                                // several creation children the last one wins.
                                particles.ParticleCreationGenerator = generator;
                                break;
                            case "initial":
                            // Initial and update generators share the same class handling and
                            // differ only in which list they join below.
                            case "update":
                                // create generator
                                ParticleUpdateGenerator updateGenerator = null;
                                switch (className)
                                {
                                    // The built-in constant-force generator takes two points, read
                                    // from fx, fy, fz and ax, ay, az.
                                    case "constantForce":
                                        updateGenerator = new ca.talvetec.renderer.particle.generator.ParticleConstantForceGenerator(
                                            new ca.talvetec.math.Point(
                                                child.GetAttributeValueDouble("fx"),
                                                child.GetAttributeValueDouble("fy"),
                                                child.GetAttributeValueDouble("fz")),
                                                new ca.talvetec.math.Point(
                                                child.GetAttributeValueDouble("ax"),
                                                child.GetAttributeValueDouble("ay"),
                                                child.GetAttributeValueDouble("az")));
                                        break;
                                    case "force":
                                        // The force generator takes four points: minimum and
                                        // maximum f values, then minimum and maximum a values,
                                        // each read per axis.
                                        updateGenerator = new ca.talvetec.renderer.particle.generator.ParticleForceGenerator(
                                            new ca.talvetec.math.Point(
                                                child.GetAttributeValueDouble("minFx"),
                                                child.GetAttributeValueDouble("minFy"),
                                                child.GetAttributeValueDouble("minFz")),
                                                new ca.talvetec.math.Point(
                                                child.GetAttributeValueDouble("maxFx"),
                                                child.GetAttributeValueDouble("maxFy"),
                                                child.GetAttributeValueDouble("maxFz")),
                                                new ca.talvetec.math.Point(
                                                child.GetAttributeValueDouble("minAx"),
                                                child.GetAttributeValueDouble("minAy"),
                                                child.GetAttributeValueDouble("minAz")),
                                                new ca.talvetec.math.Point(
                                                child.GetAttributeValueDouble("maxAx"),
                                                child.GetAttributeValueDouble("maxAy"),
                                                child.GetAttributeValueDouble("maxAz")));
                                        break;
                                    case "update":
                                        updateGenerator = new ca.talvetec.renderer.particle.generator.ParticleUpdateGenerator();
                                        ((ca.talvetec.renderer.particle.generator.ParticleUpdateGenerator)updateGenerator).LifeFalloff = child.GetAttributeValueDouble("lifeFalloff");
                                        break;
                                    default:
                                        if (OnUnknown != null)
                                        {
                                            // unknown node, send off
                                            object replacement = OnUnknown(child, null);
                                            // A callback result that is not a
                                            // ParticleUpdateGenerator is dropped and nothing is
                                            // added.
                                            if (replacement is ParticleUpdateGenerator)
                                            {
                                                updateGenerator = (ParticleUpdateGenerator)replacement;
                                            }
                                        }
                                        break;
                                }
                                // A null generator is skipped rather than added to either list.
                                if (updateGenerator != null)
                                {
                                    // Initial generators go to InitialUpdateGenerator and update
                                    // generators to ParticleUpdateGenerator, each appended in
                                    // document order.
                                    if (type == "initial")
                                    {
                                        particles.InitialUpdateGenerator.AddLast(updateGenerator);
                                    }
                                    else
                                    {
                                        particles.ParticleUpdateGenerator.AddLast(updateGenerator);
                                    }
                                }
                                break;
                       }
                   }
                }
                // Returned even when no generators were found.
                return particles;
            }
            return null;
        }
    }
}
