using System;
using System.Collections.Generic;

namespace ca.talvetec.common
{
    /**
     * @brief The TreeNode class is a struct that stores data in a tree-like fashion (whether it is normal tree or binary tree is not dictated).
     */
    public class TreeNode<T>
    {
        /** Stored item. */
        private T mItem;

        /** The parent node. */
        private TreeNode<T> mParent;

        /** The list of TreeNodes that are children of this one. */
        private List<TreeNode<T>> mChildren;

        /**
         * @return The stored item.
         */
        public T Item
        {
            get { return mItem; }
            set { mItem = value; }
        }

        /**
         * @return The parent node. Can be null.
         */
        public TreeNode<T> Parent
        {
            get { return mParent; }
            set
            {
                if (mParent != null)
                {
                    mParent.RemoveChild(this);
                }
                if (value != null)
                {
                    value.Children.Add(this);
                }
                mParent = value;
            }
        }

        /**
         * @return The list of TreeNodes that are direct children of this one.
         */
        public List<TreeNode<T>> Children
        {
            get { return mChildren; }
            set { mChildren = value; }
        }

        /**
         * @return The direct number of children that this TreeNode has.
         */
        public int NumChildren
        {
            get { return mChildren.Count; }
        }

        /**
         * @return The number of all children that this TreeNode has.
         */
        public int Size
        {
            get { return TreeNode<T>.GetSize(this); }
        }

        /**
         * @brief Copies source into destination
         *
         * @param destination Destination node
         * @param source Source node
         */
        private static void Copy(TreeNode<T> destination, TreeNode<T> source)
        {
            if (destination != null && source != null)
            {
                destination.mItem = source.mItem;
                for (int i = 0; i < source.NumChildren; i++)
                {
                    destination.AddChild(source.GetChild(i).Item);
                    Copy(destination.GetChild(destination.NumChildren - 1), source.GetChild(i));
                }
            }
        }

        /**
         * @brief Searches for the specified item using a breadth first search
         *
         * @param node The list of children to search through
         * @param item The item to search for
         * @return The tree node.
         */
        private static TreeNode<T> BreadthSearch(List<TreeNode<T>> node, T item)
        {
            if (node.Count == 0)
            {
                return null;
            }
            
            List<TreeNode<T>> childNode = new List<TreeNode<T>>();
            for (int i = 0; i < node.Count; i++)
            {
                if (node[i].Item.Equals(item))
                {
                    return node[i];
                }
                else
                {
                    for (int j = 0; j < node[i].NumChildren; j++)
                    {
                        childNode.Add(node[i].mChildren[j]);
                    }
                }
            }
            return BreadthSearch(childNode, item);
        }

        /**
         * @brief Searches for the specified item using a depth first search
         *
         * @param node The list of children to search through
         * @param item The item to search for
         * @return The tree node.
         */
        private static TreeNode<T> DepthSearch(List<TreeNode<T>> node, T item)
        {
            for (int i = 0; i < node.Count; i++)
            {
                if (node[i].Item.Equals(item))
                {
                    return node[i];
                }
                else
                {
                    TreeNode<T> tmpNode;
                    if ((tmpNode = DepthSearch(node[i].mChildren, item)) != null)
                    {
                        return tmpNode;
                    }
                }
            }
            return null;
        }

        /**
         * @brief Breadth first search to get all items inside the hierarchy of this node
         *
         * @param list List to insert items into
         * @param node List to search into
         * @return List of all items
         */
        private static void BreadthFlatten(List<T> list, List<TreeNode<T>> node)
        {
            // Breadth-first
            List<TreeNode<T>> childNode = new List<TreeNode<T>>();
            for (int i = 0; i < node.Count; i++)
            {
                list.Add(node[i].Item);
                childNode.AddRange(node[i].Children);
            }
            if (childNode.Count > 0)
            {
                BreadthFlatten(list, childNode);
            }
        }

        /**
         * @brief Depth first search to get all items inside the hierarchy of this node
         *
         * @param list List to insert items into
         * @param node List to search into
         * @return List of all items
         */
        private static void DepthFlatten(List<T> list, List<TreeNode<T>> node)
        {
            // Depth-first
            for (int i = 0; i < node.Count; i++)
            {
                list.Add(node[i].Item);
                DepthFlatten(list, node[i].Children);
            }
        }

        /**
         * @brief Searches TreeNode for size
         *
         * @param node      Parent node
         * @return Number of children nodes
         */
        private static int GetSize(TreeNode<T> node)
        {
            int numItems = node.NumChildren;
            for (int i = 0; i < node.NumChildren; i++)
            {
                numItems += GetSize(node.GetChild(i));
            }

            return numItems;
        }

        /**
         * @brief TreeNode0 constructor.
         */ 
        public TreeNode()
        {
            mParent = null;
            mChildren = new List<TreeNode<T>>();
        }

        /**
         * @brief TreeNode1 constructor.
         *
         * @param item      Sets node value
         * @param parent    Sets the parent node
         */ 
        public TreeNode(T item, TreeNode<T> parent)
        {
            mItem = item;
            mParent = parent;
            mChildren = new List<TreeNode<T>>();
        }

        /**
         * @brief TreeNode1 constructor.
         *
         * @param node      Node to be copied
         */
        public TreeNode(TreeNode<T> node)
        {
            mChildren = new List<TreeNode<T>>();
            Clear();
            Copy(this, node);
        }

        /**
         * @brief Removes TreeNode data.
         */
        public void Clear()
        {
            mParent = null;
            RemoveChildren();
        }

        /**
         * @brief Gets the child indicated by index
         *
         * @param index
         * @return TreeNode child
         */
        public TreeNode<T> GetChild(int index)
        {
            if (index < mChildren.Count)
            {
                return mChildren[index];
            }
            return null;
        }
        
        /**
         * @brief Searches the direct children for the specified item
         *
         * @param item The item to search for
         * @return Returns the node that is equal to item
         */
        public TreeNode<T> Find(T item)
        {
            if (item.Equals(mItem))
            {
                return this;
            }
            for (int i = 0; i < mChildren.Count; i++)
            {
                if (mChildren[i].Item.Equals(item))
                {
                    return mChildren[i];
                }
            }
            return null;
        }

        /**
         * @brief Searches all of the children for the specified item
         *
         * @param item The item to search for
         * @return Returns the node that is equal to item using a depth first search.
         */
        public TreeNode<T> DepthSearch(T item)
        {
            if (item.Equals(mItem))
            {
                return this;
            }
            return DepthSearch(mChildren, item);
        }

        /**
         * @brief Searches all of the children for the specified item
         *
         * @param item The item to search for
         * @return Returns the node that is equal to item using a breadth first search.
         */
        public TreeNode<T> BreadthSearch(T item)
        {
            if (item.Equals(mItem))
            {
                return this;
            }
            return BreadthSearch(mChildren, item);
        }

        /**
         * @brief Returns a list of all items inside of and including this one.
         *
         * @return List of all items using a depth first approach
         */
        public List<T> DepthFlatten()
        {
            List<T> list = new List<T>();

            list.Add(Item);
            DepthFlatten(list, mChildren);

            return list;
        }

        /**
         * @brief Returns a list of all items inside of and including this one.
         *
         * @return List of all items using a breadth first approach
         */
        public List<T> BreadthFlatten()
        {
            List<T> list = new List<T>();

            list.Add(Item);
            BreadthFlatten(list, mChildren);

            return list;
        }

        /**
         * @brief Adds a new TreeNode to this one with the specified item and this node as the parent
         *
         * @param item The item of the new node
         */
        public void AddChild(T item)
        {
            mChildren.Add(new TreeNode<T>(item, this));
        }

        public void InsertChild(int index, T item)
        {
            mChildren.Insert(index, new TreeNode<T>(item, this));
        }

        /**
         * @brief Removes the specified TreeNode from this one. 
         *
         * @param node The node to remove
         */
        public void RemoveChild(TreeNode<T> node)
        {
            mChildren.Remove(node);
        }

        /**
         * @brief Removes the specified TreeNode from this one. 
         *
         * @param index The index to remove from
         */
        public void RemoveChild(int index)
        {
            if (index < mChildren.Count)
            {
                mChildren[index].Clear();
                mChildren.RemoveAt(index);
            }
        }

        /**
         * @brief Removes all children from this TreeNode.
         */
        public void RemoveChildren()
        {
            mChildren.Clear();
        }
    }
}
