/*
 * Renders a shader tree into an image on several worker threads, in one or more passes. Start
 * splits the tree into passes. Each image node that has children becomes its own subtree, with
 * deeper image nodes cut down to leaves, and the root is put first whenever any were found. Passes
 * run from the end of that list back to the root. GetScanline hands out each row once and returns
 * -1 after the last. When the threads finish, OnThreadsFinished either starts the next pass or,
 * after the last one, raises OnShaderFinish.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ca.talvetec.common;
using ca.talvetec.resource;


namespace ca.talvetec.renderer.shader.software
{
    public class ShaderTreeManager : ThreadManager
    {
        public delegate void OnShaderFinishDelegate(object sender);

        public event OnShaderFinishDelegate OnShaderFinish;

        /// <summary>
        /// Next row to hand out. It goes past Height because each call after the last row still
        /// increments it, which is why GetProgress caps its result at 1.
        /// </summary>
        private int mScanline;
        private List<TreeNode<ShaderTreeItem>> mTreeNode;
        /// <summary>
        /// Index in mTreeNode of the running pass, counting down. When no passes were extracted,
        /// Start sets it to 0, so the single run ends when it drops to -1.
        /// </summary>
        private int mCurrentNode;
        private ShaderTree mTree;

        public int AntiAlias;
        public Image Image;

        private void OnThreadsFinished(object sender)
        {
            mCurrentNode--;

            // At -1 every pass is done. Otherwise the pass at mCurrentNode + 1 has just finished:
            // its image node is given a copy of the rendered image, and the next pass restarts from
            // row 0 on the same Image with the same workers (Start may still be walking them).
            if(mCurrentNode == -1)
            {
                if(mTree.GetTree().Item is shaders.ShaderImage)
                {
                    Image = ((shaders.ShaderImage)mTree.GetTree().Item).ApplyFilter(Image);
                }

                if(OnShaderFinish != null)
                {
                    OnShaderFinish(this);
                }
            }
            else
            {
                Image rendered = new Image();
                rendered.Create(Image.Width, Image.Height);
                rendered.Copy(Image);
                ((shaders.ShaderImage)mTreeNode[mCurrentNode + 1].Item).Image = rendered;

                mScanline = 0;
                mTree.SetTree(mTreeNode[mCurrentNode], Image);

                Start();
            }
        }

        /// <summary>
        /// Adds copies depth first, each parent before its descendants, so working the list from
        /// the end renders nested image nodes before the nodes that contain them.
        /// </summary>
        private void GetTreeNodes(List<TreeNode<ShaderTreeItem>> list, TreeNode<ShaderTreeItem> node)
        {
            for(int i = 0; i < node.NumChildren; i++)
            {
                if(node.GetChild(i).Item is shaders.ShaderImage && node.GetChild(i).NumChildren > 0)
                {
                    TreeNode<ShaderTreeItem> newNode = new TreeNode<ShaderTreeItem>(node.GetChild(i));

                    CleanTreeNode(newNode);
                    list.Add(newNode);
                }

                if(node.GetChild(i).NumChildren > 0)
                {
                    GetTreeNodes(list, node.GetChild(i));
                }
            }

            // Only the outermost call sees a node with no parent, so the root copy goes to index 0
            // and runs last.
            if(node.Parent == null && list.Count > 0)
            {
                TreeNode<ShaderTreeItem> newNode = new TreeNode<ShaderTreeItem>(node);

                CleanTreeNode(newNode);
                list.Insert(0, newNode);
            }
        }

        private void CleanTreeNode(TreeNode<ShaderTreeItem> node)
        {
            for(int i = 0; i < node.NumChildren; i++)
            {
                if(node.GetChild(i).Item is shaders.ShaderImage)
                {
                    node.GetChild(i).RemoveChildren();
                    continue;
                }

                if(node.GetChild(i).NumChildren > 0)
                {
                    CleanTreeNode(node.GetChild(i));
                }
            }
        }

        public ShaderTree Tree
        {
            get
            {
                return mTree;
            }
        }

        public ShaderTreeManager()
            :
            base()
        {
            mTreeNode   = new List<TreeNode<ShaderTreeItem>>();
            mScanline	= 0;
            AntiAlias	= 0;

            // The pass chaining relies on this subscription, because OnThreadsFinished is what
            // advances to the next pass.
            OnFinished += OnThreadsFinished;
        }

        /// <summary>
        /// Discards the previous workers and gives each new one a reference back to this manager.
        /// </summary>
        public void Init(int numThread)
        {
            Clear();

            Create<ShaderTreeWorker>(numThread);

            foreach(ShaderTreeWorker worker in WorkerThread)
            {
                worker.Manager = this;
            }
        }

        public void Start(int antiAlias, TreeNode<ShaderTreeItem> shaderTree, Image image)
        {
            mScanline = 0;

            AntiAlias 	= antiAlias;
            Image		= image;

            mTree = new ShaderTree();

            mTreeNode.Clear();
            GetTreeNodes(mTreeNode, shaderTree);

            if(mTreeNode.Count == 0)
            {
                mCurrentNode = 0;

                mTree.SetTree(shaderTree, Image);
            }
            else
            {
                mCurrentNode = mTreeNode.Count - 1;
                mTree.SetTree(mTreeNode[mCurrentNode], Image);
            }

            Start();
        }

        public void Start(int width, int height, int antiAlias, TreeNode<ShaderTreeItem> shaderTree)
        {
            Image = new Image();
            Image.Create(width, height);

            Start(antiAlias, shaderTree, Image);
        }

        public int GetScanline()
        {
            int scanline = Interlocked.Increment(ref mScanline) - 1;

            if(scanline < Image.Height)
            {
                return scanline;
            }

            return -1;
        }

        /// <summary>
        /// Example with three passes while index 1 is halfway done: step is 1/3, start is (3 - 1 -
        /// 1)/3 = 1/3, and progress is 1/3 + 0.5/3 = 0.5.
        /// </summary>
        public double GetProgress()
        {
            double progress = mScanline / Convert.ToDouble(Image.Height);

            if(mTreeNode.Count > 0)
            {
                double step = 1.0 / mTreeNode.Count;
                double start = (mTreeNode.Count - 1 - mCurrentNode) * step;

                progress = start + progress * step;
            }

            if(progress > 1.0)
            {
                progress = 1.0;
            }

            return progress;
        }
    }
}
