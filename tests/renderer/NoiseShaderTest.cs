/*
 * Exercises the noise and fractal shader nodes by making each node the only root of a ShaderTree
 * over a blank square image and sampling it. Cell noise is checked at a seeded cell point and half
 * a unit away from it. Perlin noise is checked for repeatability and for giving grey. The IFS node
 * is checked once through a full tree render and once by calling Init and Process directly, then
 * summing the alpha it leaves in its image.
 */
namespace ca.talvetec.tests.renderer
{
    using ca.talvetec.common;
    using ca.talvetec.math;
    using ca.talvetec.math.random;
    using ca.talvetec.renderer.shader.software;
    using ca.talvetec.renderer.shader.software.shaders;
    using ca.talvetec.resource;
    using Xunit;

    public class NoiseShaderTest
    {
        /// <summary>
        /// Builds a one-node tree: the item becomes a childless root, and a blank image of size by
        /// size pixels is handed to SetTree with it.
        /// </summary>
        private static ShaderTree Tree(ShaderTreeItem item, int size)
        {
            ShaderTree tree = new ShaderTree();
            TreeNode<ShaderTreeItem> root = new TreeNode<ShaderTreeItem>();
            root.Item = item;
            Image image = new Image();
            image.Create(size, size);
            tree.SetTree(root, image);
            return tree;
        }

        /// <summary>
        /// Each sample builds a fresh 16-pixel tree, so no state carries over from one call to the
        /// next.
        /// </summary>
        private static Point Render(ShaderTreeItem item, double x, double y)
        {
            return Tree(item, 16).GetValue(x, y);
        }

        [Fact]
        public void CellNoiseIsDarkOnACellAndLightFarFromIt()
        {
            ShaderCellNoise cells = new ShaderCellNoise();
            cells.Init(7, 4);
            cells.CellOrder = 1;
            cells.CellDistance = 0.05;

            // The same seed 7 given to Init. The first two Probability draws are taken as the
            // first cell's x and y, so the test expects the node to place that cell from this same
            // sequence.
            Rand rand = new Rand();
            rand.Seed(7);
            Point firstCell = new Point(rand.Probability(), rand.Probability());

            // On the cell the value is 0 to six places. Half a unit off on both axes it is 1.
            Assert.Equal(0.0, Render(cells, firstCell.x, firstCell.y).x, 6);
            Assert.Equal(1.0, Render(cells, firstCell.x + 0.5, firstCell.y + 0.5).x, 6);
        }

        [Fact]
        public void PerlinNodeGivesTheSameGreyForTheSameSeed()
        {
            ShaderPerlin first = new ShaderPerlin();
            // Identical Init arguments on both nodes, so their outputs at one point must agree to
            // 12 places.
            first.Init(3, 4, 4.0, 2.0, 0.5);
            ShaderPerlin second = new ShaderPerlin();
            second.Init(3, 4, 4.0, 2.0, 0.5);

            Point a = Render(first, 0.3, 0.7);
            Assert.Equal(a.x, Render(second, 0.3, 0.7).x, 12);
            // x equal to y means the node's output is grey.
            Assert.Equal(a.x, a.y, 12);
            // A second point must give another value, so the output is not constant.
            Assert.NotEqual(a.x, Render(first, 0.6, 0.1).x, 6);
        }

        [Fact]
        public void IfsNodeDrawsItsFractalIntoTheRender()
        {
            ShaderIFS ifs = new ShaderIFS();
            ifs.Transform = ca.talvetec.math.fractal.IFS.Linear;
            // The tree is drawn into a 24 by 24 image, and more than 100 of its 576 pixels must
            // end up non-zero.
            Image image = Tree(ifs, 24).GetImage(24, 24, 0);

            int set = 0;
            for (int i = 0; i < 24 * 24; i++)
            {
                if (image.GetPixel(i % 24, i / 24) != 0)
                {
                    set++;
                }
            }
            Assert.True(set > 100);
        }

        [Fact]
        public void IfsNodeAddsItsIntensityForEachHitOnAPixel()
        {
            ShaderIFS ifs = new ShaderIFS();
            ifs.Transform = ca.talvetec.math.fractal.IFS.Linear;
            ifs.NumIteration = 40;
            Image image = new Image();
            image.Create(8, 8);
            // Init is given the target image before Process runs. Process is called once at the
            // origin with an empty input list, and its drawing is read back from ifs.Image.
            ifs.Init(image);
            ifs.Process(0, 0, new System.Collections.Generic.List<Point>());

            // forty hits at most, each worth 1 on the pixel it lands on
            int alpha = 0;
            for (int i = 0; i < 64; i++)
            {
                // Channel 3 is alpha, summed over all 64 pixels.
                alpha += ifs.Image.GetRGBA(i % 8, i / 8)[3];
            }
            Assert.InRange(alpha, 1, 40);
        }
    }
}
