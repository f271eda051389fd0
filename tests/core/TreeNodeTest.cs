/*
 * Checks TreeNode traversal order, search, deep copy and reparenting, all on the same six-node
 * tree.
 */
namespace ca.talvetec.tests.core
{
    using ca.talvetec.common;
    using Xunit;

    public class TreeNodeTest
    {
        /** a has children b (with d, e) and c (with f). */
        private static TreeNode<string> Make()
        {
            TreeNode<string> root = new TreeNode<string>("a", null);
            root.AddChild("b");
            root.AddChild("c");
            root.GetChild(0).AddChild("d");
            root.GetChild(0).AddChild("e");
            root.GetChild(1).AddChild("f");
            return root;
        }

        [Fact]
        public void FlattensDepthAndBreadthFirst()
        {
            TreeNode<string> root = Make();

            Assert.Equal(new[] { "a", "b", "d", "e", "c", "f" }, root.DepthFlatten());
            Assert.Equal(new[] { "a", "b", "c", "d", "e", "f" }, root.BreadthFlatten());
            // Size counts the five nodes below the root, not the root itself.
            Assert.Equal(5, root.Size);
        }

        [Fact]
        public void SearchesTheWholeTreeButFindOnlyTheChildren()
        {
            TreeNode<string> root = Make();

            Assert.Equal("b", root.DepthSearch("e").Parent.Item);
            Assert.Equal("c", root.BreadthSearch("f").Parent.Item);
            Assert.Null(root.DepthSearch("z"));
            Assert.Null(root.BreadthSearch("z"));
            Assert.Equal("c", root.Find("c").Item);
            // f is a grandchild, so Find, which looks only at direct children, returns null while
            // both searches reach the whole tree.
            Assert.Null(root.Find("f"));
        }

        [Fact]
        public void CopyIsADeepAndSeparateTree()
        {
            TreeNode<string> root = Make();

            // The copy constructor builds new nodes all the way down: adding g to the copy leaves
            // the source at size 5, and the copy's parent links point at its own nodes.
            TreeNode<string> copy = new TreeNode<string>(root);
            copy.GetChild(1).AddChild("g");

            Assert.Equal(new[] { "a", "b", "d", "e", "c", "f", "g" }, copy.DepthFlatten());
            Assert.Same(copy.GetChild(0), copy.DepthSearch("d").Parent);
            Assert.Equal(5, root.Size);
        }

        [Fact]
        public void SettingTheParentMovesTheNodeIntoItsChildren()
        {
            TreeNode<string> root = Make();
            TreeNode<string> g = new TreeNode<string>() { Item = "g" };

            g.Parent = root.GetChild(1);
            Assert.Same(g, root.DepthSearch("g"));
            // Reparenting detaches g from c: in breadth order it appears once, after c, and the
            // size grows only by that one node.
            g.Parent = root;
            Assert.Equal(new[] { "a", "b", "c", "g", "d", "e", "f" }, root.BreadthFlatten());
            Assert.Equal(6, root.Size);
        }
    }
}
