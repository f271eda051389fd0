/*
 * Holds a tree of bones and the animation manager that drives them. Bones are found by name with a
 * depth-first search. Update walks the tree from the root and turns each bone's local BoneMatrix
 * into a TransformedMatrix that includes every ancestor.
 */
using System;
using ca.talvetec.math;
using ca.talvetec.common;

namespace ca.talvetec.animation.skeleton
{
    public class Skeleton
    {
        public TreeNode<Bone> RootBone;
        public StoryboardManager Animation;

        /// <summary>
        /// The search is depth-first, with a parent checked before its children, so when names
        /// repeat the first match in that order wins; null means no bone in this subtree has the
        /// name.
        /// </summary>
        private Bone GetBone(String name, TreeNode<Bone> bone)
        {
            if (bone.Item.Name == name)
                return bone.Item;

            for (int i = 0; i < bone.Children.Count; i++)
            {
                Bone check = GetBone(name, bone.Children[i]);

                if (check != null)
                    return check;
            }

            return null;
        }

        private void Update(TreeNode<Bone> bone)
        {
            // The parent's TransformedMatrix is already current here, because a node is set before
            // the loop recurses into its children; the root has no parent and keeps its own
            // matrix.
            bone.Item.TransformedMatrix = bone.Parent != null ? bone.Item.BoneMatrix * bone.Parent.Item.TransformedMatrix : bone.Item.BoneMatrix;
    

            for (int i = 0; i < bone.Children.Count; i++)
            {
                Update(bone.Children[i]);
            }
        }


        public Skeleton()
        {
            RootBone = new TreeNode<Bone>();
            Animation = new StoryboardManager();
        }

        public Skeleton(Skeleton skeleton)
        {
            RootBone = new TreeNode<Bone>(skeleton.RootBone);
            // The copied tree holds the same bones, so the animation that moves them is shared too
            Animation = skeleton.Animation;
        }

        public Bone GetBone(String name)
        {
            return GetBone(name, RootBone);
        }

        public void Update()
        {
            Update(RootBone);
        }
    }
}
