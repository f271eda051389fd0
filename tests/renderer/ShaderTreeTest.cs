/*
 * Checks the shader tree renderer on several threads, a material textured by a tree, single blend
 * nodes, and the normal-map filter. A shared helper builds a colour node over a fill node, and the
 * first test reads its pixels back after the finish event. That test then reruns the manager on a
 * tree that routes a node's output through an image node into the node again. Blend and colour
 * balance are called directly with lists of input colours.
 */
namespace ca.talvetec.tests.renderer
{
    using System.Threading;
    using ca.talvetec.common;
    using ca.talvetec.math;
    using ca.talvetec.renderer;
    using ca.talvetec.renderer.shader.software;
    using ca.talvetec.renderer.shader.software.shaders;
    using ca.talvetec.renderer.texture;
    using ca.talvetec.resource;
    using Xunit;

    public class ShaderTreeTest
    {
        // A red disc (ShaderFill) with blue added over the whole image (ShaderColour with Add).
        private static TreeNode<ShaderTreeItem> CreateTree()
        {
            ShaderFill fill = new ShaderFill();
            fill.InnerColour = new Point(1, 0, 0, 1);
            // Equal inner and outer colours make the disc a uniform red.
            fill.OuterColour = new Point(1, 0, 0, 1);

            ShaderColour colour = new ShaderColour();
            // Blue 0.5 shows as 0x7F in the finished image.
            colour.Colour = new Point(0, 0, 0.5, 1);

            TreeNode<ShaderTreeItem> root = new TreeNode<ShaderTreeItem>();
            root.Item = colour;
            // The fill node is the colour node's only child, so it is the input the addition works
            // on.
            root.AddChild(fill);
            return root;
        }

        [Fact]
        public void RendersATreeIntoAnImageOnSeveralThreads()
        {
            ShaderTreeManager manager = new ShaderTreeManager();
            manager.Init(4);
            ManualResetEventSlim done = new ManualResetEventSlim();
            // The finish handler sets the event that the test then waits on for up to ten seconds.
            manager.OnShaderFinish += sender => done.Set();

            manager.Start(33, 64, 0, CreateTree());

            Assert.True(done.Wait(10000));
            Assert.Equal(1.0, manager.GetProgress());
            Image image = manager.Image;
            // Every row is rendered: the left edge is outside the disc (blue) on each of them.
            for (int y = 0; y < image.Height; y++)
            {
                Assert.Equal(unchecked((int)0xFF00007F), image.GetPixel(0, y));
            }
            // Pixel (16, 32) lies inside the disc: red FF plus blue 7F.
            Assert.Equal(unchecked((int)0xFFFF007F), image.GetPixel(16, 32));

            // Blue 0.25 added over an image node of the disc with blue 0.25 takes two passes; the
            // second reads the first pass's pixels, not its own, and starts without a fault.
            for (int run = 0; run < 3; run++)
            {
                // The same quarter instance is both the root and the image node's child, so one
                // node object sits at two levels of the tree.
                ShaderColour quarter = new ShaderColour();
                quarter.Colour = new Point(0, 0, 0.25, 1);
                TreeNode<ShaderTreeItem> root = new TreeNode<ShaderTreeItem>();
                root.Item = quarter;
                root.AddChild(new ShaderImage());
                root.GetChild(0).AddChild(quarter);
                // Only the fill node is taken from a fresh tree, without its blue parent.
                root.GetChild(0).GetChild(0).AddChild(CreateTree().GetChild(0).Item);
                // The slim event is reset before each run so the wait sees this run's finish.
                done.Reset();
                manager.Start(8, 8, 0, root);
                Assert.True(done.Wait(10000));
                for (int i = 0; i < 64; i++)
                {
                    // Two additions of 0.25 blue must give 126 in every pixel, on each of the
                    // three runs.
                    Assert.Equal(126, manager.Image.GetRGBA(i % 8, i / 8)[2]);
                }
            }
        }

        [Fact]
        public void ShaderTextureColoursAMaterialFromItsTree()
        {
            ShaderTexture texture = new ShaderTexture();
            Image image = new Image();
            image.Create(8, 8);
            texture.Shader.SetTree(CreateTree(), image);
            Material material = new Material();
            // A white diffuse leaves the tree's colour as it is, so GetColour returns the tree's
            // value at each UV.
            material.Diffuse = new Point(1, 1, 1);
            material.Texture = texture;

            Point centre = material.GetColour(0.5, 0.5);
            // UV (0.5, 0.5) is the disc's centre and (0, 0) is a corner outside it.
            Point corner = material.GetColour(0.0, 0.0);

            Assert.Equal(1.0, centre.x, 6);
            Assert.Equal(0.5, centre.z, 6);
            Assert.Equal(0.0, corner.x, 6);
            Assert.Equal(0.5, corner.z, 6);
        }

        [Fact]
        public void BlendsAndMasksItsInputs()
        {
            Point black = new Point(0, 0, 0, 1);
            Point white = new Point(1, 1, 1, 1);
            Point half = new Point(0.5, 0.2, 0.4, 0.5);

            ShaderBlend blend = new ShaderBlend();
            blend.SrcBlendType = ca.talvetec.resource.filters.FilterBlend.BlendType.SrcAlpha;
            blend.DstBlendType = ca.talvetec.resource.filters.FilterBlend.BlendType.OneMinusSrcAlpha;
            // half is the source, with alpha 0.5, and white is the destination. x = 0.5 * 0.5 + 1
            // * 0.5 = 0.75 and y = 0.2 * 0.5 + 1 * 0.5 = 0.6.
            Point mixed = blend.Process(0, 0, new System.Collections.Generic.List<Point> { half, white });
            Assert.Equal(0.75, mixed.x, 6);
            Assert.Equal(0.6, mixed.y, 6);

            // the mask leaves its input (a child's own colour) as it was
            blend.BlendFunction = ShaderBlend.MaskWhite;
            // MaskWhite with black first and half second gives a result with full alpha.
            Point masked = blend.Process(0, 0, new System.Collections.Generic.List<Point> { black, half });
            Assert.Equal(1.0, masked.w, 6);
            Assert.Equal(0.5, half.w, 6);

            // colour balance keeps its input's alpha
            Assert.Equal(0.5, new ShaderColourBalance().Process(0, 0, new System.Collections.Generic.List<Point> { half }).w, 6);
        }

        [Fact]
        public void ShaderImageMakesANormalMapFromHeights()
        {
            // Height rises to the right, so the normals lean to the left (red below the middle).
            Image heights = new Image();
            heights.Create(4, 4);
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                    heights.SetPixel(x, y, x * 60, x * 60, x * 60, 255);
            ShaderImage node = new ShaderImage();
            node.ImageFilter = ShaderImage.FilterType.NormalMap;

            Image normals = node.ApplyFilter(heights);

            // Pixel (1, 1) lies on the slope. Red below 120 leans left, green near 127 shows no
            // vertical slope, blue above 200 points mostly outward, and alpha is opaque.
            byte[] slope = normals.GetRGBA(1, 1);
            Assert.True(slope[0] < 120);
            Assert.InRange(slope[1], 126, 129);
            Assert.True(slope[2] > 200);
            Assert.Equal(255, slope[3]);
        }
    }
}
