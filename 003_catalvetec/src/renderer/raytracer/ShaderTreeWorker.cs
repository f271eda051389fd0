/*
 * Renders scanlines of the Raytracer's image. Run keeps claiming lines from Raytracer.GetScanline
 * until it gets -1 or the worker stops. For each pixel, or each antialiasing sub-sample, it builds
 * a camera ray and passes it to GetColour. GetColour traces the ray through the RayScene and
 * shades the hit with Phong lighting or flat material colour. It then adds recursive reflection
 * and darkens the result for shadows. Run gamma-corrects and clamps the colour before writing it
 * into the shared Image.
 */
using System;
using ca.talvetec.resource;
using ca.talvetec.math;

namespace ca.talvetec.renderer.raytracer
{
    public class ShaderTreeWorker : common.ThreadWorker
    {
        /// <summary>
        /// Distance a reflection or shadow ray is pushed along its own direction before it starts,
        /// so it does not hit the surface it just left.
        /// </summary>
        private const double EPSILON = 0.000001;
        public Raytracer Raytracer;

        /// <summary>
        /// Returns the colour seen along ray. depth is how many more reflection bounces are
        /// allowed: it drops by one per recursive call, and at 0 reflection stops.
        /// </summary>
        private Point GetColour(Ray ray, RayScene scene, int depth)
        {
            //background color.
            Point colour = new Point(scene.BackgroundColour);
            // With no hit, the background copy is returned unchanged, alpha included.
            RayIntersectTest inter = scene.FindIntersection(ray);

            if (inter != null)
            {
                Material mat = inter.Object.Material;
                if (scene.Light.Count > 0)
                {
                    colour = math.lighting.Lighting.PhongReflection(ray.Origin, inter.Point, inter.Normal, mat.Ambient * mat.Ka, mat.GetColour(inter.UV.x, inter.UV.y), mat.Specular * mat.Ks, mat.Shininess, scene.Light);
                }
                else // no lights in our scene, render with some flat shading.
                {
                    colour = mat.GetColour(inter.UV.x, inter.UV.y);
                }

                // handle reflection.
                if (inter.Object.Material.Reflection > 0 && depth > 0)
                {
                    Point R = ray.Direction.Reflect(inter.Normal);
                    // The reflected colour is traced recursively and added scaled by Reflection,
                    // so components can exceed 1 here; Run clamps them later.
                    Point reflection = GetColour(new Ray(inter.Point + R * EPSILON, R), scene, depth - 1);
                    colour += reflection * inter.Object.Material.Reflection;
                }

                // handle shadows.
                if (inter.Object.Material.Shadow > 0)
                {
                    // figure out what kind of light.
                    for (int l = 0; l < scene.Light.Count; l++)
                    {
                        // Each shadow-casting light multiplies the colour again, so shadows from
                        // several lights compound.
                        if (scene.Light[l].CastShadow)
                        {
                            if (scene.Light[l].LightType == Light.LightSourceType.Point)
                            {
                                // direction to light source.
                                Point pos = (scene.Light[l].Position - inter.Point).Normalize();
                                RayIntersectTest r = scene.FindShadowIntersection(new Ray(inter.Point + pos * EPSILON, pos));
                                if (r != null) // in shadow!
                                {
                                    // A fully blocked point light keeps 1 - Shadow of the colour;
                                    // for example, Shadow 0.8 leaves 20%.
                                    colour *= 1 - inter.Object.Material.Shadow;
                                }
                            }
                            else if (scene.Light[l].LightType == Light.LightSourceType.Area)
                            {
                                int hits = 0;
                                // Samples form a samples-by-samples grid across Area, centred on
                                // Position. For example, samples 3 gives sampleSize 0.5 and
                                // fractions 0, 0.5 and 1 of Area from lstart.
                                Point lstart = scene.Light[l].Position - scene.Light[l].Area*0.5;
                                Point larea = scene.Light[l].Area;
                                int samples = scene.Light[l].Samples;
                                double sampleSize = 1.0/(samples-1);
                                for (int x = 0; x < samples; x++)
                                {
                                    for (int y = 0; y < samples; y++)
                                    {
                                        // The inner index y steps along Area.x, while the outer
                                        // index x steps along both Area.y and Area.z.
                                        Point sample = new Point(lstart.x + larea.x*(y*sampleSize),lstart.y + larea.y*(x*sampleSize),lstart.z + larea.z*(x*sampleSize));
                                        Point pos = (sample - inter.Point).Normalize();
                                        RayIntersectTest r = scene.FindShadowIntersection(new Ray(inter.Point + pos * EPSILON, pos));
                                        if (r == null)
                                        {
                                            hits++;
                                        }
                                    }
                                }

                                // Unblocked samples restore light in proportion: Shadow 0.8 with 4
                                // of 9 samples clear gives 0.2 + 0.8 × 4/9 ≈ 0.556.
                                colour *= (1 - inter.Object.Material.Shadow) + (inter.Object.Material.Shadow * ((double)(hits)/(samples*samples)));
                            }
                        }
                    }
                }

                // reflection and shadow change the colour only: the surface stays opaque.
                colour.w = 1;
            }

            return colour;
        }

        protected override void Run()
        {
            int line = 0;
            Image img = Raytracer.Image;
            RayScene scene = Raytracer.Scene;
            int aa = Raytracer.AntiAlias;
            double xStepAA = 0;
            double yStepAA = 0;
            int samples = 0;

            // An aa value below 2 means one ray per pixel.
            if (aa >= 2)
            {
                // Each pixel spans aa sub-sample columns of a grid Width*aa wide, and pixel x
                // averages indices x*aa-samples through x*aa+samples, scaled into 0..1. For
                // example, aa 4 and Width 100 give samples 2 and xStepAA 1/399, so pixel 10 uses
                // indices 38 to 42.
                samples = aa / 2;
                xStepAA = 1.0 / (img.Width * aa - 1);
                yStepAA = 1.0 / (img.Height * aa - 1);
            }

            double invW = 1.0 / img.Width;
            double invH = 1.0 / img.Height;

            // setup our initial ray
            Ray ray = new Ray();
            // apply camera modelMatrix.
            ray.Origin = scene.ModelMatrix.ApplyTranslation(ray.Origin);

            // The ray's origin is set once above, and each sample rewrites only Direction. Work
            // ends when GetScanline returns -1 or IsRunning turns false.
            while (IsRunning && line != -1)
            {
                // acquire a scanline.
                line = Raytracer.GetScanline();

                if (line != -1)
                {
                    if (aa >= 2)
                    {
                        for (int x = 0; x < img.Width; x++)
                        {
                            Point p = new Point();
                            double count = 0.0;

                            for (int y = -samples; y <= samples; y++)
                            {
                                double Y = (line * aa + y) * yStepAA;
                                // Sub-samples outside 0..1 at the image edges are skipped rather
                                // than clamped, and count records how many were used. The centre
                                // index line*aa or x*aa is always in range, so count is at least
                                // 1.
                                if (Y >= 0 && Y <= 1)
                                {
                                    for (int xx = -samples; xx <= samples; xx++)
                                    {
                                        double X = (x * aa + xx) * xStepAA;
                                        if (X >= 0 && X <= 1)
                                        {
                                            // Screen coordinates are centred in -0.5..0.5, with
                                            // FOV as the forward component; the direction is then
                                            // normalized and rotated by the camera matrix.
                                            ray.Direction.x = -0.5 + X;
                                            ray.Direction.y = -0.5 + Y;
                                            ray.Direction.z = Raytracer.FOV;

                                            ray.Direction.Normalize();
                                            ray.Direction = scene.ModelMatrix.ApplyRotation(ray.Direction);
                                            p += GetColour(ray, scene, Raytracer.Depth);
                                            count++;
                                        }
                                    }
                                }
                            }

                            // average it.
                            p /= count;

                            // Gamma is applied to the averaged colour. Only x, y and z are then
                            // clamped to 0..1 before scaling to 0..255; w is scaled as it is.
                            p = math.image.Colour.InverseGamma(p, Raytracer.Gamma);
                            p.x = p.x < 0 ? 0 : p.x > 1 ? 1 : p.x;
                            p.y = p.y < 0 ? 0 : p.y > 1 ? 1 : p.y;
                            p.z = p.z < 0 ? 0 : p.z > 1 ? 1 : p.z;

                            Raytracer.Image.SetPixel(x, line, (int)(p.x * 255), (int)(p.y * 255), (int)(p.z * 255), (int)(p.w * 255));
                        }
                    }
                    else
                    {
                        for (int x = 0; x < img.Width; x++)
                        {
                            // Without antialiasing, x*invW runs from 0 to (Width-1)/Width, so each
                            // ray aims at the low edge of its pixel rather than its centre.
                            ray.Direction.x = -0.5 + x * invW;
                            ray.Direction.y = -0.5 + line * invH;
                            ray.Direction.z = Raytracer.FOV;

                            ray.Direction.Normalize();
                            ray.Direction = scene.ModelMatrix.ApplyRotation(ray.Direction);

                            Point o = math.image.Colour.InverseGamma(GetColour(ray, scene, Raytracer.Depth), Raytracer.Gamma);
                            o.x = o.x < 0 ? 0 : o.x > 1 ? 1 : o.x;
                            o.y = o.y < 0 ? 0 : o.y > 1 ? 1 : o.y;
                            o.z = o.z < 0 ? 0 : o.z > 1 ? 1 : o.z;

                            Raytracer.Image.SetPixel(x, line, (int)(o.x * 255), (int)(o.y * 255), (int)(o.z * 255), (int)(o.w * 255));
                        }
                    }
                }
            }

            // base.Run is reached only when every scanline has been taken, not when the worker
            // stopped early.
            if (line == -1)
            {
                base.Run();
            }
        }
    }
}
