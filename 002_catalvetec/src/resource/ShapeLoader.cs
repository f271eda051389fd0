/*
 * Turns a shape node into an XnaModel ready to draw. Load first builds a PolygonMesh from the
 * "type" attribute: an OBJ file, a parametric primitive, a heightmap from an image or from noise
 * settings, or whatever the unknown-node callback returns. It then picks the model class, applies
 * UV offset and scale, whole-mesh and per-group planar UVs, and the shader effect looked up by
 * name. Only after that does it create the model on the shared graphics device and compose its
 * model matrix. Group children are read twice: against the mesh's groups before creation, and
 * against the created model's groups afterwards.
 */
using System;
using System.Threading;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ca.talvetec.xml;
using ca.talvetec.io;
using ca.talvetec.data;
using ca.talvetec.animation;
using ca.talvetec.animation.skeleton;
using ca.talvetec.view;
using ca.talvetec.view.mvc;
using ca.talvetec.resource;
using ca.talvetec.resource.files;
using ca.talvetec.renderer.shape;
using ca.talvetec.renderer.shape.primitives;
using ca.talvetec.xna;
using ca.talvetec.ui;
using ca.talvetec.xna.ui;
using ca.talvetec.xna.animation;
using ca.talvetec.mvc.model;


namespace ca.talvetec.resource
{
    public static class ShapeLoader
    {
        /// <summary>
        /// Overload with no callback, so any unrecognised type yields a null mesh and this returns
        /// null.
        /// </summary>
        public static XnaModel Load(XmlNode node, DataObject resource)
        {
            return Load(node, resource, null);
        }

        public static XnaModel Load(XmlNode node, DataObject resource, ResourceLoaderWorker.OnUnknownDelegate OnUnknown)
        {
            XmlItem item;
            XnaModel model;

            PolygonMesh polygon_mesh = null;
            // The type selects both the mesh builder below and, for "heightmap", the model class
            // chosen later.
            string type = node.GetAttributeValue("type");

            switch ( type )
            {
                case "model":
                    String file = node.GetAttributeValue("file");
                    if ( file != null && file.Length > 0 )
                    {
                        Stream stream = ca.talvetec.io.StreamLoader.Open(file);
                        if ( stream != null )
                        {
                            // The stream is closed right after parsing; normals are then computed
                            // and the skeleton named by the node's "skeleton" attribute is
                            // attached, which later makes the model an XnaSkeleton.
                            polygon_mesh = OBJ.Load(stream);
                            stream.Close();
                            if ( polygon_mesh != null )
                            {
                                polygon_mesh.CreateNormals();
                                polygon_mesh.SkeletonObject = ( Skeleton )resource.GetValue(node.GetAttributeValue("skeleton"));
                            }
                        }
                    }
                    break;
                case "circle":
                    // With innerRadius present, the four-argument Circle with outer radius and
                    // cutoff is used; otherwise only numPoint and radius.
                    item = node.GetAttribute("innerRadius");
                    if ( item != null )
                    {
                        polygon_mesh = new Circle(node.GetAttributeValueInt("numPoint"), item.ValueDouble, node.GetAttributeValueDouble("outerRadius"), node.GetAttributeValueDouble("cutoff"));
                    }
                    else
                    {
                        polygon_mesh = new Circle(node.GetAttributeValueInt("numPoint"), node.GetAttributeValueDouble("radius"));
                    }
                    break;
                case "cone":
                    polygon_mesh = new Cone(node.GetAttributeValueInt("numPoint"), node.GetAttributeValueDouble("radius"), node.GetAttributeValueDouble("height"));
                    break;
                case "cube":
                    polygon_mesh = new Cube(node.GetAttributeValueDouble("extentX"), node.GetAttributeValueDouble("extentY"), node.GetAttributeValueDouble("extentZ"));
                    break;
                case "cylinder":
                    polygon_mesh = new Cylinder(node.GetAttributeValueInt("numPoint"), node.GetAttributeValueDouble("radius"), node.GetAttributeValueDouble("height"));
                    break;
                case "rectangle":
                    polygon_mesh = new ca.talvetec.renderer.shape.primitives.Rectangle(node.GetAttributeValueDouble("extentX"), node.GetAttributeValueDouble("extentY"));
                    break;
                case "sphere":
                    polygon_mesh = new Sphere(node.GetAttributeValueInt("numSegments"), node.GetAttributeValueInt("numRings"), node.GetAttributeValueDouble("radius"), node.GetAttributeValueDouble("cutoff"));
                    break;
                case "torus":
                    polygon_mesh = new Torus(node.GetAttributeValueInt("numSegments"), node.GetAttributeValueInt("numRings"), node.GetAttributeValueDouble("radius"), node.GetAttributeValueDouble("distance"));
                    break;
                case "heightmap":
                    Heightmap heightmap = new Heightmap();

                    item = node.GetAttribute("image");
                    if ( item != null )
                    {
                        bool finished = false;
                        // The image work runs through the dispatcher while this thread polls the
                        // finished flag every millisecond, so the heightmap is filled before the
                        // switch continues; the caller must therefore not be the dispatcher's own
                        // thread, or the wait would never end.
                        Deployment.Current.Dispatcher.BeginInvoke(delegate()
                        {
                            System.IO.Stream image_stream = ca.talvetec.io.StreamLoader.Open(item.Value);
                            if ( image_stream != null )
                            {
                                // Decode errors are caught and ignored, so a bad image leaves the
                                // heightmap created but not filled from the image.
                                try
                                {
                                    // The bitmap's Pixels array is passed to the Image together
                                    // with its pixel width and height, and the heightmap is built
                                    // from that Image.
                                    WriteableBitmap bmp = new WriteableBitmap(0, 0);
                                    bmp.SetSource(image_stream);
                                    image_stream.Close();
                                    Image image = new Image();
                                    image.Create(bmp.Pixels, bmp.PixelWidth, bmp.PixelHeight);
                                    heightmap.Create(image);
                                }
                                catch { }
                            }
                            else
                            {
                                // A missing image stream sets heightmap to null, so polygon_mesh
                                // becomes null and Load returns null.
                                heightmap = null;
                            }
                            finished = true;
                        });

                        while ( !finished )
                        {
                            Thread.Sleep(1);
                        }
                    }
                    else
                    {
                        // Without an image, the heightmap is generated from noise settings (start
                        // point, seed, iteration count, scale, multiplier, weight) and then
                        // created at w by h.
                        heightmap.StartPoint.SetPoint(node.GetAttributeValueDouble("nx"), node.GetAttributeValueDouble("ny"), node.GetAttributeValueDouble("nz"));
                        // The seed is read as int and cast to uint, so a negative value wraps,
                        // e.g. -1 becomes 4294967295.
                        heightmap.NoiseSeed = (uint)node.GetAttributeValueInt("noiseSeed");
                        heightmap.NoiseNumIteration = node.GetAttributeValueInt("noiseNumIteration");
                        heightmap.NoiseScale = node.GetAttributeValueDouble("noiseScale");
                        heightmap.NoiseMultiplier = node.GetAttributeValueDouble("noiseMultiplier");
                        heightmap.NoiseWeight = node.GetAttributeValueDouble("noiseWeight");
                        heightmap.Create(node.GetAttributeValueInt("w"), node.GetAttributeValueInt("h"));
                    }

                    polygon_mesh = heightmap;
                    break;
                default:
                    if ( OnUnknown != null )
                    {
                        object obj = OnUnknown.Invoke(node, null);
                        if ( obj is PolygonMesh )
                        {
                            polygon_mesh = (PolygonMesh)obj;
                        }
                    }
                    break;
            }

            if ( polygon_mesh != null )
            {
                // Heightmap types always become XnaHeightmap; other meshes become XnaSkeleton when
                // a skeleton is attached, otherwise a plain XnaModel.
                if ( type != "heightmap" )
                {
                    model = polygon_mesh.SkeletonObject != null ? new XnaSkeleton() : new XnaModel();
                }
                else
                {
                    model = new XnaHeightmap();
                }

                model.Name = node.GetAttributeValue("name");

                // The cast relies on the skeleton check above having chosen XnaSkeleton for this
                // mesh.
                if( polygon_mesh.SkeletonObject != null )
                {
                    ( ( XnaSkeleton )model ).SkeletonObject = polygon_mesh.SkeletonObject;
                }

                XmlItem ux = node.GetAttribute("ux");
                XmlItem uy = node.GetAttribute("uy");
                // UV offset defaults to 0,0 and UV scale to 1,1 for any missing attribute.
                model.UVTranslate.SetPoint(ux != null ? ux.ValueDouble : 0, uy != null ? uy.ValueDouble : 0);

                XmlItem usx = node.GetAttribute("usx");
                XmlItem usy = node.GetAttribute("usy");
                model.UVScale.SetPoint(usx != null ? usx.ValueDouble : 1, usy != null ? usy.ValueDouble : 1);

                // Whole-mesh planar UVs run before the per-group ones in LoadMeshGroups, which
                // then apply only to each group's index range.
                if ( ( item = node.GetAttribute("uvPlanar") ) != null )
                {
                    polygon_mesh.CreatePlanarUV(item.ValueInt);
                }

                // Mesh-level group settings must be applied before Create so they are part of the
                // mesh the model is built from.
                if ( node.NumChildren > 0 )
                {
                    LoadMeshGroups(node, polygon_mesh, resource);
                }

                // A missing or non-Effect resource leaves ShaderEffect unchanged; the effect must
                // be set before Create because it decides the vertex format.
                object effect = resource.GetValue(node.GetAttributeValue("effect"));
                if ( effect != null && effect is Effect )
                {
                    model.ShaderEffect = ( Effect )effect;
                }

                // DualTextureEffect takes two texture coordinate sets, so it gets
                // VertexPositionDualTexture; any other effect, or none, uses position, normal and
                // texture.
                if ( model.ShaderEffect is DualTextureEffect )
                {
                    // Creation uses the shared graphics device, so Interface.Graphics must be
                    // assigned before any shape is loaded.
                    model.Create(polygon_mesh, XnaModel.DrawType.Triangles, VertexPositionDualTexture.StaticVertexDeclaration, AppModel.Instance.Interface.Graphics.GraphicsDevice);
                }
                else
                {
                    model.Create(polygon_mesh, XnaModel.DrawType.Triangles, VertexPositionNormalTexture.VertexDeclaration, AppModel.Instance.Interface.Graphics.GraphicsDevice);
                }

                // The matrix is composed rotate, then scale, then translate; scale defaults to 1
                // on each axis when absent.
                model.ModelMatrix.Rotate(node.GetAttributeValueDouble("rx"), node.GetAttributeValueDouble("ry"), node.GetAttributeValueDouble("rz"));

                XmlItem sx = node.GetAttribute("sx");
                XmlItem sy = node.GetAttribute("sy");
                XmlItem sz = node.GetAttribute("sz");
                model.ModelMatrix.Scale(sx != null ? sx.ValueDouble : 1, sy != null ? sy.ValueDouble : 1, sz != null ? sz.ValueDouble : 1);
                model.ModelMatrix.Translate(node.GetAttributeValueDouble("x"), node.GetAttributeValueDouble("y"), node.GetAttributeValueDouble("z"));

                // Model groups are configured only after Create, against the created model's Group
                // list.
                if ( node.NumChildren > 0 )
                {
                    LoadModelGroups(node, model, resource);
                }

                return model;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Each "group" child picks a mesh group by index and, if uvPlanar is given, regenerates
        /// UVs only over that group's StartIndex and Count range.
        /// </summary>
        static void LoadMeshGroups(XmlNode node, PolygonMesh model, DataObject resource)
        {
            for ( int i = 0 ; i < node.NumChildren ; i++ )
            {
                XmlNode child = node.GetChild(i);
                if ( child.Name == "group" )
                {
                    int index = child.GetAttributeValueInt("index");
                    // An index at or beyond the group count is ignored, e.g. index 2 on a mesh
                    // with two groups.
                    if ( index < model.Group.Count )
                    {
                        PolygonGroup group = model.Group[index];

                        XmlItem item = child.GetAttribute("uvPlanar");
                        if ( item != null )
                        {
                            model.CreatePlanarUV(item.ValueInt, group.StartIndex, group.Count);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets name, UV offset and scale, transform and effect on each indexed sub-model, with the
        /// same defaults and rotate-scale-translate order as the top-level model, then recurses
        /// into nested group children against that sub-model's own Group list.
        /// </summary>
        static void LoadModelGroups(XmlNode node, XnaModel model, DataObject resource)
        {
            for ( int i = 0 ; i < node.NumChildren ; i++ )
            {
                XmlNode child = node.GetChild(i);
                if ( child.Name == "group" )
                {
                    int index = child.GetAttributeValueInt("index");
                    if ( index < model.Group.Count )
                    {
                        XnaModel group = model.Group[index];

                        XmlItem item = child.GetAttribute("name");
                        if ( item != null )
                        {
                            group.Name = item.Value;
                        }

                        XmlItem ux = child.GetAttribute("ux");
                        XmlItem uy = child.GetAttribute("uy");
                        group.UVTranslate.SetPoint(ux != null ? ux.ValueDouble : 0, uy != null ? uy.ValueDouble : 0);

                        XmlItem usx = child.GetAttribute("usx");
                        XmlItem usy = child.GetAttribute("usy");
                        group.UVScale.SetPoint(usx != null ? usx.ValueDouble : 1, usy != null ? usy.ValueDouble : 1);

                        group.ModelMatrix.Rotate(child.GetAttributeValueDouble("rx"), child.GetAttributeValueDouble("ry"), child.GetAttributeValueDouble("rz"));

                        XmlItem sx = child.GetAttribute("sx");
                        XmlItem sy = child.GetAttribute("sy");
                        XmlItem sz = child.GetAttribute("sz");
                        group.ModelMatrix.Scale(sx != null ? sx.ValueDouble : 1, sy != null ? sy.ValueDouble : 1, sz != null ? sz.ValueDouble : 1);
                        group.ModelMatrix.Translate(child.GetAttributeValueDouble("x"), child.GetAttributeValueDouble("y"), child.GetAttributeValueDouble("z"));

                        // The effect is assigned after the sub-model already exists, so unlike the
                        // top-level effect it plays no part in the vertex format chosen by Create.
                        object effect = resource.GetValue(child.GetAttributeValue("effect"));
                        if ( effect != null && effect is Effect )
                        {
                            group.ShaderEffect = ( Effect )effect;
                        }

                        if ( child.NumChildren > 0 )
                        {
                            LoadModelGroups(child, group, resource);
                        }
                    }
                }
            }
        }
    }
}
